/*
 * Two-state setting, OFF = 0 and ON = 1, labelled by the UsingInverter0 and UsingInverter1
 * resources rather than the shared Off and On ones.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K6CM.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum UsingInverterRange
    {
        [Display(Name = "UsingInverter0", ResourceType = typeof(Resources))]
        OFF = 0,

        [Display(Name = "UsingInverter1", ResourceType = typeof(Resources))]
        ON
    }
}
