/*
 * Which value is shown: ValueTypePV 0, ValueTypeMin 1, ValueTypeMax 2, each labelled through an
 * InitSettingDisplayValueType resource key; the explicit values keep these numbers if members are
 * reordered.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice.K6CM.Settings;

[TypeConverter(typeof(EnumDisplayTypeConverter))]
public enum DisplayValueType
{
    [Display(Name = nameof(Properties.Resources.InitSettingDisplayValueTypePV), ResourceType = typeof(Properties.Resources))]
    ValueTypePV = 0,
    [Display(Name = nameof(Properties.Resources.InitSettingDisplayValueTypeMin), ResourceType = typeof(Properties.Resources))]
    ValueTypeMin = 1,
    [Display(Name = nameof(Properties.Resources.InitSettingDisplayValueTypeMax), ResourceType = typeof(Properties.Resources))]
    ValueTypeMax = 2,
}
