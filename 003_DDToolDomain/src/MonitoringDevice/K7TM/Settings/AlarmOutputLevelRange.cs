/*
 * Alarm output level with WarningOrCritical = 0 and Critical = 1, each labelled through nameof by
 * the Resources property of the same name.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7TM.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum AlarmOutputLevelRange
    {
        [Display(Name = nameof(Resources.WarningOrCritical), ResourceType = typeof(Resources))]
        WarningOrCritical = 0,

        [Display(Name = nameof(Resources.Critical), ResourceType = typeof(Resources))]
        Critical
    }
}
