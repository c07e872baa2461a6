/*
 * Alarm latch switch with explicit values Disable 0 and Enable 1. Its labels use the same Disable
 * and Enable resource keys as SecurityFunctionEnabledDisabled.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice.K6CM.Settings;

[TypeConverter(typeof(EnumDisplayTypeConverter))]
public enum AlarmLatchRange // AlarmLatch
{
    [Display(Name = nameof(Properties.Resources.Disable), ResourceType = typeof(Properties.Resources))]
    Disable = 0,
    [Display(Name = nameof(Properties.Resources.Enable), ResourceType = typeof(Properties.Resources))]
    Enable = 1
}
