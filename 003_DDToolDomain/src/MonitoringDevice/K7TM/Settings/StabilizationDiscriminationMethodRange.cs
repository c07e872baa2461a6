/*
 * Chooses whether stability is judged from power (0) or temperature (1), with each choice labeled
 * through a Resources entry.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7TM.Settings
{
    /// <summary>
    /// 昇圧機安定判定のために用いる判定情報設定範囲を表すクラス。
    /// </summary>    
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum StabilizationDiscriminationMethodRange
    {
        /// <summary>
        /// Power is 0 and so the default value.
        /// </summary>
        [Display(Name = nameof(Resources.Power), ResourceType = typeof(Resources))]
        Power = 0,  // 0=電力を用いて安定を判定する
        [Display(Name = nameof(Resources.Temperature), ResourceType = typeof(Resources))]
        Temperature = 1,  // 1=温度を用いて安定を判定する
    };
}
