/*
 * Lists six phase-and-wire configurations as values 0 to 5, each labeled through a Resources entry
 * named in its Display attribute.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.KM.Settings
{
    /// <summary>
    /// 相・線式設定値を表すクラス。
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]    
    public enum PhaseAndWireTypes
    {
        [Display(Name = nameof(Resources._1P2W), ResourceType = typeof(Resources))]
        _1P2W = 0,
        [Display(Name = nameof(Resources._1P3W), ResourceType = typeof(Resources))]
        _1P3W = 1,
        [Display(Name = nameof(Resources._3P3W), ResourceType = typeof(Resources))]
        _3P3W = 2,
        /// <summary>
        /// The second variants of 1P2W and 1P3W take values 3 and 4.
        /// </summary>
        [Display(Name = nameof(Resources._1P2W2), ResourceType = typeof(Resources))]
        _1P2W2 = 3,
        [Display(Name = nameof(Resources._1P3W2), ResourceType = typeof(Resources))]
        _1P3W2 = 4,
        /// <summary>
        /// This member's label key is _3P4W_forKM, not _3P4W, so the shown text comes from a
        /// separately named resource.
        /// </summary>
        [Display(Name = nameof(Resources._3P4W_forKM), ResourceType = typeof(Resources))]
        _3P4W = 5,
    }
}
