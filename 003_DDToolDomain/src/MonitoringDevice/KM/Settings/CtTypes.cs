using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.KM.Settings
{
    /// <summary>
    /// CT種別を表すクラス。
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]    
    public enum CtTypes
    {
        /** CT=0～5A */
        [Display(Name = nameof(Resources._5A), ResourceType = typeof(Resources))]
        _0to5A = 0,
        /** CT=0～50A */
        [Display(Name = nameof(Resources._50A), ResourceType = typeof(Resources))]
        _0to50A = 1,
        /** CT=0～100A */
        [Display(Name = nameof(Resources._100A), ResourceType = typeof(Resources))]
        _0to100A = 2,
        /** CT=0～200A */
        [Display(Name = nameof(Resources._200A), ResourceType = typeof(Resources))]
        _0to200A = 3,
        /** CT=0～400A */
        [Display(Name = nameof(Resources._400A), ResourceType = typeof(Resources))]
        _0to400A = 4,
        /** CT=0～600A */
        [Display(Name = nameof(Resources._600A), ResourceType = typeof(Resources))]
        _0to600A = 5,
    }
}
