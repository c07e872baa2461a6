/*
 * Enumerates the voltage selections V_R, V_T and V_RT as values 0, 1 and 2, with labels looked up
 * in Resources under the same names.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.KM.Settings
{
    /// <summary>
    /// 電圧選択値を表すクラス。
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]    
    public enum VoltageSelectedTypes
    {
        /// <summary>
        /// V_R is 0, so it is the default.
        /// </summary>
        [Display(Name = nameof(Resources.V_R), ResourceType = typeof(Resources))]
        V_R = 0,
        [Display(Name = nameof(Resources.V_T), ResourceType = typeof(Resources))]
        V_T = 1,
        [Display(Name = nameof(Resources.V_RT), ResourceType = typeof(Resources))]
        V_RT = 2,
    }
}
