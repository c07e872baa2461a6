/*
 * K7TM logging intervals, starting with _5Seconds = 0 and no None member, with the rest numbered
 * implicitly. The extra shortest interval shifts each shared value up by one against
 * K7geLoggingIntervals, so _1Hours is 4 here and 3 there, and the top entry is _1Hours rather than
 * _6Hours.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum K7tmLoggingIntervals
    {
        [Display(Name = nameof(Properties.Resources._5Seconds), ResourceType = typeof(Properties.Resources))]
        _5Seconds = 0,  // 0: 5秒
        [Display(Name = nameof(Properties.Resources._1Minutes), ResourceType = typeof(Properties.Resources))]
        _1Minutes,      // 1 : 1分
        [Display( Name = nameof(Properties.Resources._10Minutes), ResourceType = typeof(Properties.Resources))]
        _10Minutes,     // 2 : 10分
        [Display( Name = nameof(Properties.Resources._30Minutes), ResourceType = typeof(Properties.Resources))]
        _30Minutes,     // 3 : 30分
        [Display( Name = nameof(Properties.Resources._1Hours), ResourceType = typeof(Properties.Resources))]
        _1Hours,        // 4: 1時間
    }
}
