/*
 * Output method stored as NormallyClose = 0 and NormallyOpen = 1; nameof ties each label key to an
 * existing Resources property, so a renamed resource fails compilation.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K6CM.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum TransistorOutputMethod
    {
        [Display(Name = nameof(Resources.InitSettingTransistorOutputMethodNormalClose), ResourceType = typeof(Resources))]
        NormallyClose = 0,

        [Display(Name = nameof(Resources.InitSettingTransistorOutputMethodNormalOpen), ResourceType = typeof(Resources))]
        NormallyOpen
    }
}
