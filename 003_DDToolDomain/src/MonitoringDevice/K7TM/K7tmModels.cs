/*
 * Model list whose single member TM serializes and describes itself as K7TM-A2.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.K7TM
{
    [DataContract(Namespace = "")]
    public enum K7tmModels
    {
        [EnumMember(Value = "K7TM-A2")]
        [Description("K7TM-A2")]
        TM
    }
}
