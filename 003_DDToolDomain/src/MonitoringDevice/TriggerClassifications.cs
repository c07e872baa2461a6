/*
 * Trigger condition kinds with explicit values Rise 0, Fall 1 and Level 2. Each Display attribute
 * names a Properties.Resources key of the same name, so label text changes belong in the
 * resources.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice;

[TypeConverter(typeof(EnumDisplayTypeConverter))]
public enum TriggerClassifications
{
    [Display(Name = nameof(Properties.Resources.Rise), ResourceType = typeof(Properties.Resources))]
    Rise = 0, // 条件値を上昇時
    [Display( Name = nameof(Properties.Resources.Fall), ResourceType = typeof(Properties.Resources))]
    Fall = 1, // 条件値を下降時
    [Display( Name = nameof(Properties.Resources.Level),ResourceType = typeof(Properties.Resources))]
    Level = 2 // 継続判定
}
