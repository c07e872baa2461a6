/*
 * K6CM logging intervals, numbered implicitly from None = 0, so the numbers in the trailing
 * comments hold only while the order stays. The same names carry other values elsewhere: _1Minutes
 * is 2 here, 0 in K6pmLoggingIntervals and 4 in K7ddLoggingIntervals.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum K6cmLoggingIntervals
    {
        [Display(Name = nameof(Properties.Resources.None), ResourceType = typeof(Properties.Resources))]
        None,       // 0 :なし
        [Display(Name = nameof(Properties.Resources._5Seconds), ResourceType = typeof(Properties.Resources))]
        _5Seconds,  // 1: 5秒
        [Display(Name = nameof(Properties.Resources._1Minutes), ResourceType = typeof(Properties.Resources))]
        _1Minutes,  // 2 : 1分
        [Display(Name = nameof(Properties.Resources._10Minutes), ResourceType = typeof(Properties.Resources))]
        _10Minutes, // 3 : 10分
        [Display(Name = nameof(Properties.Resources._1Hours), ResourceType = typeof(Properties.Resources))]
        _1Hours,    // 4: 1時間
    }
}
