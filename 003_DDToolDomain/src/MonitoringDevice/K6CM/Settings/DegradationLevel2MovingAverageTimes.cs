/*
 * Choices for DegradationLevel2 moving average times, with the same layout and resource keys as
 * the level 1 enum. OFF is 0 and the rest are numbered implicitly.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice.K6CM.Settings;

[TypeConverter(typeof(EnumDisplayTypeConverter))]
public enum DegradationLevel2MovingAverageTimes
{
    [Display(Name = nameof(Properties.Resources.CountTimes0), ResourceType = typeof(Properties.Resources))]
    OFF = 0,
    /// <summary>
    /// Values are positions, not the figure in the name: T2 is 1, T16 is 4 and T32 is 5, and adding
    /// a member shifts every later value.
    /// </summary>
    [Display(Name = nameof(Properties.Resources.CountTimes1), ResourceType = typeof(Properties.Resources))]
    T2,
    [Display(Name = nameof(Properties.Resources.CountTimes2), ResourceType = typeof(Properties.Resources))]
    T4,
    [Display(Name = nameof(Properties.Resources.CountTimes3), ResourceType = typeof(Properties.Resources))]
    T8,
    [Display(Name = nameof(Properties.Resources.CountTimes4), ResourceType = typeof(Properties.Resources))]
    T16,
    [Display(Name = nameof(Properties.Resources.CountTimes5), ResourceType = typeof(Properties.Resources))]
    T32
}
