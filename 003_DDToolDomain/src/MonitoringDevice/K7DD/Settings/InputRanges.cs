/*
 * Two input range choices, current and voltage, each value labelled by the Resources property
 * named like the member.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7DD.Settings
{
    /// <summary>
    /// No explicit numbers: _0to5A is 0 and _0to400A is 4, so inserting a range shifts every later
    /// stored value.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum CurrentInputRanges
    {
        [Display(Name = nameof(Resources._0to5A), ResourceType = typeof(Resources))]
        _0to5A,

        [Display(Name = nameof(Resources._0to25A), ResourceType = typeof(Resources))]
        _0to25A,

        [Display(Name = nameof(Resources._0to100A), ResourceType = typeof(Resources))]
        _0to100A,

        [Display(Name = nameof(Resources._0to200A), ResourceType = typeof(Resources))]
        _0to200A,

        [Display(Name = nameof(Resources._0to400A), ResourceType = typeof(Resources))]
        _0to400A
    }

    /// <summary>
    /// Numbered the same way by order: _0to150V = 0, _0to300V = 1, _0to600V = 2.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum VoltageInputRanges
    {
        [Display(Name = nameof(Resources._0to150V), ResourceType = typeof(Resources))]
        _0to150V,

        [Display(Name = nameof(Resources._0to300V), ResourceType = typeof(Resources))]
        _0to300V,

        [Display(Name = nameof(Resources._0to600V), ResourceType = typeof(Resources))]
        _0to600V
    }
}
