/*
 * Model list whose single member MG serializes and describes itself as K7GE-MG.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.K7GE
{
    [DataContract(Namespace = "")]
    public enum K7geModels
    {
        [EnumMember(Value = "K7GE-MG")]
        [Description("K7GE-MG")]
        MG
    }
}
