/*
 * Protection switch with SettingChangeProtectionOFF = 0 and SettingChangeProtectionOn = 1; the
 * second member is spelled On while its resource key is SettingChangeProtectionON.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7GE.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum SettingChangeProtection
    {
        [Display(Name = nameof(Resources.SettingChangeProtectionOFF), ResourceType = typeof(Resources))]
        SettingChangeProtectionOFF = 0,

        [Display(Name = nameof(Resources.SettingChangeProtectionON), ResourceType = typeof(Resources))]
        SettingChangeProtectionOn = 1
    }
}
