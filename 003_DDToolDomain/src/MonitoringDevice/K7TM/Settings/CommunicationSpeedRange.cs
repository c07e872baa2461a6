/*
 * Maps six communication speeds to consecutive codes 0 to 5, ordered from slowest to fastest, with
 * each label coming from a Resources key named by nameof.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7TM.Settings
{
    /// <summary>
    /// 通信時の通信速度設定範囲を表すクラス。
    /// </summary>    
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum CommunicationSpeedRange
    {
        /// <summary>
        /// The code is a position, not a rate: each step up doubles the speed except 38.4 to 57.6,
        /// which is 1.5 times.
        /// </summary>
        [Display(Name = nameof(Resources._9_6kbps), ResourceType = typeof(Resources))]
        _9_6kbps = 0,       // 0= 9.6kbit/s 
        [Display(Name = nameof(Resources._19_2kbps), ResourceType = typeof(Resources))]
        _19_2kbps = 1,      // 1=19.2kbit/s 
        [Display(Name = nameof(Resources._38_4kbps), ResourceType = typeof(Resources))]
        _38_4kbps = 2,      // 2=38.4kbit/s 
        [Display(Name = nameof(Resources._57_6kbps), ResourceType = typeof(Resources))]
        _57_6kbps = 3,      // 3=57.6kbit/s 
        [Display(Name = nameof(Resources._115_2kbps), ResourceType = typeof(Resources))]
        _115_2kbps = 4,     // 4=115.2kbit/s 
        /// <summary>
        /// 230.4 kbit/s is code 5, the highest.
        /// </summary>
        [Display(Name = nameof(Resources._230_4kbps), ResourceType = typeof(Resources))]
        _230_4kbps = 5,     // 5=230.4kbit/s 
    };
}
