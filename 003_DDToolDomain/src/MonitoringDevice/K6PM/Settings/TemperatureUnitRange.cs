/*
 * Unit choice, Celcius = 0 and Fahrenheit = 1; a separate type from the K6CM enum of the same
 * name, whose second unit is Kelvin.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K6PM.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum TemperatureUnitRange
    {
        [Display(Name = "Celcius", ResourceType = typeof(Resources))]
        Celcius = 0,

        [Display(Name = "Fahrenheit", ResourceType = typeof(Resources))]
        Fahrenheit
    }
}
