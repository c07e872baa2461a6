/*
 * K7GE logging intervals, numbered implicitly from _1Minutes = 0 up to _6Hours = 4, matching
 * K6pmLoggingIntervals member for member. K7tmLoggingIntervals puts _10Minutes and _30Minutes at 2
 * and 3 rather than 1 and 2. Inserting or reordering members here changes every later number.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum K7geLoggingIntervals
    {
        [Display(Name = nameof(Properties.Resources._1Minutes), ResourceType = typeof(Properties.Resources))]
        _1Minutes,      // 0 : 1分
        [Display(Name = nameof(Properties.Resources._10Minutes), ResourceType = typeof(Properties.Resources))]
        _10Minutes,     // 1 : 10分
        [Display( Name = nameof(Properties.Resources._30Minutes), ResourceType = typeof(Properties.Resources))]
        _30Minutes,     // 2 : 30分
        [Display( Name = nameof(Properties.Resources._1Hours), ResourceType = typeof(Properties.Resources))]
        _1Hours,        // 3: 1時間
        [Display(Name = nameof(Properties.Resources._6Hours), ResourceType = typeof(Properties.Resources))]
        _6Hours,        // 4 : 6時間
    }
}
