/*
 * Trigger modes with explicit values Continuous 0, Outer 1 and Inner 2, labelled from resource
 * keys of the same names. The explicit numbers keep each mode's value if members are reordered.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice;

[TypeConverter(typeof(EnumDisplayTypeConverter))]
public enum TriggerModes
{
   [Display(Name = nameof(Properties.Resources.Continuous), ResourceType = typeof(Properties.Resources))]
    Continuous = 0, // 連続測定
   [Display(Name = nameof(Properties.Resources.Outer), ResourceType = typeof(Properties.Resources))]
    Outer = 1, // 絶縁不良禁止領域ウィンドモード
   [Display(Name = nameof(Properties.Resources.Inner), ResourceType = typeof(Properties.Resources))]
    Inner = 2, // 絶縁不良評価領域ウィンドモード
}
