/*
 * Two-state setting whose stored numbers are OFF = 0 and ON = 1, labelled through the Off and On
 * properties of Resources.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K6CM.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum InverterSpecialMeasurementRange
    {
        [Display(Name = "Off", ResourceType = typeof(Resources))]
        OFF = 0,

        [Display(Name = "On", ResourceType = typeof(Resources))]
        ON
    }
}
