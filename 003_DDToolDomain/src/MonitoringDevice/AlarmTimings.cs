/*
 * Alarm timing choices with labels from Properties.Resources. There are no explicit values, so
 * Early is 0, Middle 1 and Late 2, and inserting a member shifts every one after it.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum AlarmTimings
    {
        [Display(Name = nameof(Properties.Resources.Early), ResourceType = typeof(Properties.Resources))]
        Early,
        [Display(Name = nameof(Properties.Resources.Middle), ResourceType = typeof(Properties.Resources))]
        Middle,
        [Display(Name = nameof(Properties.Resources.Late), ResourceType = typeof(Properties.Resources))]
        Late
    }
}
