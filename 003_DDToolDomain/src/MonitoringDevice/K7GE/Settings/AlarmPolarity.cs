/*
 * Alarm polarity with AlarmPolarityNO = 0 and AlarmPolarityNC = 1, each labelled through nameof by
 * the Resources property of the same name.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7GE.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum AlarmPolarity
    {
        [Display(Name = nameof(Resources.AlarmPolarityNO), ResourceType = typeof(Resources))]
        AlarmPolarityNO = 0,

        [Display(Name = nameof(Resources.AlarmPolarityNC), ResourceType = typeof(Resources))]
        AlarmPolarityNC
    }
}
