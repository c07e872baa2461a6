/*
 * Inversion switch with TriggerSignalReverseOFF = 0 and TriggerSignalReverseON = 1, each labelled
 * through nameof by the Resources property of the same name.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7GE.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum TriggerSignalReverse
    {
        [Display(Name = nameof(Resources.TriggerSignalReverseOFF), ResourceType = typeof(Resources))]
        TriggerSignalReverseOFF = 0,

        [Display(Name = nameof(Resources.TriggerSignalReverseON), ResourceType = typeof(Resources))]
        TriggerSignalReverseON = 1
    }
}
