/*
 * Model list: PQ = 0 serializes as K7DD-PQ and TH = 1 as K7DD-TH, through their EnumMember values.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    [DataContract(Namespace = "")]
    public enum K7ddModels
    {
        [EnumMember(Value = "K7DD-PQ")]
        [Description("K7DD-PQ")]
        PQ,

        [EnumMember(Value = "K7DD-TH")]
        [Description("K7DD-TH")]
        TH
    }
}
