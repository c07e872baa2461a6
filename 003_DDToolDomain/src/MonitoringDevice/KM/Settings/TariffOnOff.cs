/*
 * Defines the off and on values for the per-tariff energy accumulation setting, labeled from the
 * Resources class via Display attributes.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.KM.Settings
{
    /// <summary>
    /// 時間帯別積算ON/OFF値を表すクラス。
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]    
    public enum TariffOnOff
    {
        /// <summary>
        /// Off is 0, so an unset field of this type reads as Off.
        /// </summary>
        [Display(Name = nameof(Resources.Off), ResourceType = typeof(Resources))]
        Off = 0x0000,   // 0x0000:OFFに設定
        [Display(Name = nameof(Resources.On), ResourceType = typeof(Resources))]
        On = 0x0001,    // 0x0001:"ON"に設定
    }
}
