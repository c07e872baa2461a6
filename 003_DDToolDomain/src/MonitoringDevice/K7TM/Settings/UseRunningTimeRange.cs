/*
 * Gives the not-used (0) and used (1) choices for the running-time setting, labeled from Resources
 * via Display attributes.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7TM.Settings
{
    /// <summary>
    /// 起動時間利用有無設定範囲を表すクラス。
    /// </summary>    
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum UseRunningTimeRange
    {
        /// <summary>
        /// NotUsed is 0, so the default is not used.
        /// </summary>
        [Display(Name = nameof(Resources.NotUsed), ResourceType = typeof(Resources))]
        NotUsed = 0,    // 0=利用しない
        [Display(Name = nameof(Resources.Used), ResourceType = typeof(Resources))]
        Used = 1,       // 1=利用する
    };
}
