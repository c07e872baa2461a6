/*
 * CT input range with _5A = 0 and the rest counting up to _600A = 5, each labelled by the
 * Resources property of the same name.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7TM.Settings
{
    /// <summary>
    /// Only _5A has an explicit number, so inserting a range before _600A renumbers every later
    /// member and changes stored values.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum CTInputRange
    {
        [Display(Name = nameof(Resources._5A), ResourceType = typeof(Resources))]
        _5A = 0,

        [Display(Name = nameof(Resources._25A), ResourceType = typeof(Resources))]
        _25A,

        [Display(Name = nameof(Resources._100A), ResourceType = typeof(Resources))]
        _100A,

        [Display(Name = nameof(Resources._200A), ResourceType = typeof(Resources))]
        _200A,

        [Display(Name = nameof(Resources._400A), ResourceType = typeof(Resources))]
        _400A,

        [Display(Name = nameof(Resources._600A), ResourceType = typeof(Resources))]
        _600A
    }
}
