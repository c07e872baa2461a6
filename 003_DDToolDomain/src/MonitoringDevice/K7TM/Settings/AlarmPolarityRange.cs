/*
 * Alarm polarity with NormallyOpen = 0 and NormallyClose = 1, the reverse of the K6CM
 * TransistorOutputMethod, where NormallyClose is 0.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7TM.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum AlarmPolarityRange
    {
        [Display(Name = nameof(Resources.NormallyOpen), ResourceType = typeof(Resources))]
        NormallyOpen = 0,

        [Display(Name = nameof(Resources.NormallyClose), ResourceType = typeof(Resources))]
        NormallyClose
    }
}
