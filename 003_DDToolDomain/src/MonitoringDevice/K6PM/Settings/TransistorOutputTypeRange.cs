/*
 * Transistor output switch, Off = 0 and On = 1, labelled through nameof on
 * TransistorOutputType_Off and TransistorOutputType_On, so a missing resource property fails
 * compilation.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K6PM.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum TransistorOutputTypeRange
    {
        [Display(Name = nameof(Resources.TransistorOutputType_Off), ResourceType = typeof(Resources))]
        Off = 0,

        [Display(Name = nameof(Resources.TransistorOutputType_On), ResourceType = typeof(Resources))]
        On
    }
}
