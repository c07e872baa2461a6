/*
 * Input range choices stored as 0 through 5, in ascending order of the ampere figure in each name,
 * with labels taken from resource keys such as _5A and _600A.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice.K6CM.Settings;

[TypeConverter(typeof(EnumDisplayTypeConverter))]
public enum CurrentInputRanges // Input Range
{
    [Display(Name = nameof(Properties.Resources._5A), ResourceType = typeof(Properties.Resources))]
    _0to5A = 0,
    [Display(Name = nameof(Properties.Resources._25A), ResourceType = typeof(Properties.Resources))]
    _0to25A = 1,
    [Display(Name = nameof(Properties.Resources._100A), ResourceType = typeof(Properties.Resources))]
    _0to100A = 2,
    /// <summary>
    /// Example: a stored 3 maps to _0to200A, labelled by the _200A resource key; the explicit
    /// values keep this mapping even if members move.
    /// </summary>
    [Display(Name = nameof(Properties.Resources._200A), ResourceType = typeof(Properties.Resources))]
    _0to200A = 3,
    [Display(Name = nameof(Properties.Resources._400A), ResourceType = typeof(Properties.Resources))]
    _0to400A = 4,
    [Display(Name = nameof(Properties.Resources._600A), ResourceType = typeof(Properties.Resources))]
    _0to600A = 5
}
