/*
 * Alarm direction used in serialization and display. DataContractSerializer writes the EnumMember
 * values UpperAlarm and LowerAlarm instead of the member names, so renaming Upper or Lower keeps
 * stored data readable, but changing the Value strings would not.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice
{
    [DataContract(Namespace = "")]
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum AlarmClassifications
    {
        [EnumMember(Value = "UpperAlarm")]
        [Display(Name = nameof(Properties.Resources.UpperAlarm), ResourceType = typeof(Properties.Resources))]
        Upper,
        [EnumMember(Value = "LowerAlarm")]
        [Display(Name = nameof(Properties.Resources.LowerAlarm), ResourceType = typeof(Properties.Resources))]
        Lower
    }
}
