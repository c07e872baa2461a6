/*
 * Trigger mode with FreeRun = 0, ExternalTrigger = 1 and InternalTrigger = 2; each TriggerMode
 * resource digit equals the value, so reordering members changes stored numbers.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K6CM.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum TriggerModeRange
    {
        [Display(Name = "TriggerMode0", ResourceType = typeof(Resources))]
        FreeRun = 0,

        [Display(Name = "TriggerMode1", ResourceType = typeof(Resources))]
        ExternalTrigger,

        [Display(Name = "TriggerMode2", ResourceType = typeof(Resources))]
        InternalTrigger
    }
}
