/*
 * Numbers the four tariff periods T1 to T4 from zero, so each value is the period number minus
 * one; T3, for example, is 2.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.KM.Settings
{
    /// <summary>
    /// 現在時間帯を表すクラス。
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]    
    public enum CurrentTariffs
    {
        /// <summary>
        /// Each Display name is a Resources key checked by nameof at compile time.
        /// </summary>
        [Display(Name = nameof(Resources.T1), ResourceType = typeof(Resources))]
        T1 = 0,
        [Display(Name = nameof(Resources.T2), ResourceType = typeof(Resources))]
        T2 = 1,
        [Display(Name = nameof(Resources.T3), ResourceType = typeof(Resources))]
        T3 = 2,
        [Display(Name = nameof(Resources.T4), ResourceType = typeof(Resources))]
        T4 = 3,
    }
}
