/*
 * Wiring method choices stored as 0, 1 and 2. Each Display attribute names a Properties.Resources
 * key for the label, and the explicit values stay the same if members are reordered.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;

namespace DDTool.Domain.Measurement;

[TypeConverter(typeof(EnumDisplayTypeConverter))]
public enum WiringMethods // 接続法
{
    [Display(Name = nameof(Properties.Resources._3P3W2M), ResourceType = typeof(Properties.Resources))]
    _3P3W2M = 0,
    [Display(Name = nameof(Properties.Resources._3P4W), ResourceType = typeof(Properties.Resources))]
    _3P4W = 1,
    [Display(Name = nameof(Properties.Resources.SinglePhaseCurrent), ResourceType = typeof(Properties.Resources))]
    SinglePaseCurrent = 2
}
