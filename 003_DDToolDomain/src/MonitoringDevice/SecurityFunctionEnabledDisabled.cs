/*
 * Security function state, Disable 0 and Enable 1, passed as the value to
 * WriteSecurityFunctionEnabledKeepingConnection; labels use the same resource keys as
 * AlarmLatchRange.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice;

[TypeConverter(typeof(EnumDisplayTypeConverter))]
public enum SecurityFunctionEnabledDisabled
{
    [Display(Name = nameof(Properties.Resources.Disable), ResourceType = typeof(Properties.Resources))]
    Disable = 0,
    [Display(Name = nameof(Properties.Resources.Enable), ResourceType = typeof(Properties.Resources))]
    Enable = 1,
}
