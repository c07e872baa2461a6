/*
 * Output mode with explicit numbers ErrorExistence = 0 and MonitoringExistence = 1, each labelled
 * by the Resources property named like the member.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K6PM.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum Tr3OutputModes
    {
        [Display(Name = "ErrorExistence", ResourceType = typeof(Resources))]
        ErrorExistence = 0,

        [Display(Name = "MonitoringExistence", ResourceType = typeof(Resources))]
        MonitoringExistence = 1,
    }
}
