/*
 * Circuit topology choices S (0) and N (1); each Display key ends with the same digit as the
 * member's value.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice.K6CM.Settings;

[TypeConverter(typeof(EnumDisplayTypeConverter))]
public enum CircuitTopologyRange
{
    [Display(Name = nameof(Properties.Resources.CircuitTopology0), ResourceType = typeof(Properties.Resources))]
    S = 0,
    [Display(Name = nameof(Properties.Resources.CircuitTopology1), ResourceType = typeof(Properties.Resources))]
    N = 1
}
