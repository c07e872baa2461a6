/*
 * Two-state setting stored as Off = 0 and On = 1, labelled with the same shared Off and On
 * resources as the other switches.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K6PM.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum PredictedArrivalTimeRange
    {
        [Display(Name = "Off", ResourceType = typeof(Resources))]
        Off = 0,

        [Display(Name = "On", ResourceType = typeof(Resources))]
        On
    }
}
