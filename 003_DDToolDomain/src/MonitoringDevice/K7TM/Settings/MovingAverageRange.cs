/*
 * Encodes the moving-average count choices 10, 20 and 40 as codes 0, 1 and 2, with labels from
 * Resources.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7TM.Settings
{
    /// <summary>
    /// 移動平均設定範囲を表すクラス。
    /// </summary>    
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum MovingAverageRange
    {
        /// <summary>
        /// The code is not the count: each code step doubles the count, so code 2 stands for 40.
        /// </summary>
        [Display(Name = nameof(Resources.MovingAverageCount10), ResourceType = typeof(Resources))]
        _10times = 0,	 // 0=移動平均回数10回
        [Display(Name = nameof(Resources.MovingAverageCount20), ResourceType = typeof(Resources))]
        _20times = 1,	 // 1=移動平均回数20回
        [Display(Name = nameof(Resources.MovingAverageCount40), ResourceType = typeof(Resources))]
        _40times = 2,	 // 2=移動平均回数40回
    };
}
