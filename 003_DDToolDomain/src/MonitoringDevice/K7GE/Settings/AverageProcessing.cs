/*
 * Averaging switch with explicit AverageProcessingOFF = 0 and AverageProcessingON = 1, labelled
 * through nameof by Resources properties named like the members.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7GE.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum AverageProcessing
    {
        [Display(Name = nameof(Resources.AverageProcessingOFF), ResourceType = typeof(Resources))]
        AverageProcessingOFF = 0,

        [Display(Name = nameof(Resources.AverageProcessingON), ResourceType = typeof(Resources))]
        AverageProcessingON = 1
    }
}
