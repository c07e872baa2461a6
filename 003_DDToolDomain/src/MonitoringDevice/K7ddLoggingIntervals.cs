/*
 * K7DD logging intervals with explicit values 0 to 4, identical in names and numbers to
 * KmLoggingIntervals. In K6cmLoggingIntervals 2 means _1Minutes, but here 2 is _10Seconds and
 * _1Minutes is 4. The explicit values keep these numbers if members are reordered.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum K7ddLoggingIntervals
    {
        [Display(Name = nameof(Properties.Resources.None), ResourceType = typeof(Properties.Resources))]
        None = 0,       // 0 :なし
        [Display(Name = nameof(Properties.Resources._5Seconds),ResourceType = typeof(Properties.Resources))]
        _5Seconds = 1,  // 1: 5秒
        [Display(Name = nameof(Properties.Resources._10Seconds), ResourceType = typeof(Properties.Resources))]
        _10Seconds = 2,  // 2: 10秒
        [Display(Name = nameof(Properties.Resources._30Seconds), ResourceType = typeof(Properties.Resources))]
        _30Seconds = 3,  // 3: 30秒
        [Display(Name = nameof(Properties.Resources._1Minutes), ResourceType = typeof(Properties.Resources))]
        _1Minutes = 4,  // 4 : 1分
    }
}
