/*
 * Model list whose single member TH serializes and describes itself as K6PM-TH.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.K6PM
{
    [DataContract(Namespace = "")]
    public enum K6pmModels
    {
        [EnumMember(Value = "K6PM-TH")]
        [Description("K6PM-TH")]
        TH
    }
}
