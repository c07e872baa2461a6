/*
 * Switch with DrivingTotalUseOFF = 0 and DrivingTotalUseOn = 1; the second member is spelled On
 * while its label is the DrivingTotalUseON resource.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7GE.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum DrivingTotalUse
    {
        [Display(Name = nameof(Resources.DrivingTotalUseOFF), ResourceType = typeof(Resources))]
        DrivingTotalUseOFF = 0,

        [Display(Name = nameof(Resources.DrivingTotalUseON), ResourceType = typeof(Resources))]
        DrivingTotalUseOn = 1
    }
}
