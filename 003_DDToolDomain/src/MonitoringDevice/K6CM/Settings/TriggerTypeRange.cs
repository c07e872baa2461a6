/*
 * Trigger type with RisingEdge = 0, FallingEdge = 1 and Level = 2; each TriggerType resource digit
 * matches the member's number, so new members belong at the end.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K6CM.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum TriggerTypeRange
    {
        [Display(Name = "TriggerType0", ResourceType = typeof(Resources))]
        RisingEdge = 0,

        [Display(Name = "TriggerType1", ResourceType = typeof(Resources))]
        FallingEdge,

        [Display(Name = "TriggerType2", ResourceType = typeof(Resources))]
        Level
    }
}
