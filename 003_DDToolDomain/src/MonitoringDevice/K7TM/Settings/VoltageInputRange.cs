/*
 * Maps input voltages 120, 240, 480 and 600 V to codes 0 to 3, labeled through Resources keys
 * named by nameof.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7TM.Settings
{
    /// <summary>
    /// 入力電圧設定範囲を表すクラス。
    /// </summary>    
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum VoltageInputRange
    {
        /// <summary>
        /// Codes are positions, not volts: code 2 means 480 V, and 600 V is code 3.
        /// </summary>
        [Display(Name = nameof(Resources._120V), ResourceType = typeof(Resources))]
        _120V = 0,  // 0=120V
        [Display(Name = nameof(Resources._240V), ResourceType = typeof(Resources))]
        _240V = 1,  // 1=240V
        [Display(Name = nameof(Resources._480V), ResourceType = typeof(Resources))]
        _480V = 2,  // 2=480V
        [Display(Name = nameof(Resources._600V), ResourceType = typeof(Resources))]
        _600V = 3,  // 3=600V
    };
}
