/*
 * Channel count choice whose numbers equal the count, MaximumCH1 = 1 through MaximumCH8 = 8, each
 * labelled by the Resources property of the same name.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7GE.Settings
{
    /// <summary>
    /// No member is 0, yet default(MaximumCH) is 0, so an unset field or a cast of 0 has no name or
    /// label and Enum.IsDefined reports false.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum MaximumCH
    {
        [Display(Name = nameof(Resources.MaximumCH1), ResourceType = typeof(Resources))]
        MaximumCH1 = 0x01,

        [Display(Name = nameof(Resources.MaximumCH2), ResourceType = typeof(Resources))]
        MaximumCH2 = 0x02,

        [Display(Name = nameof(Resources.MaximumCH3), ResourceType = typeof(Resources))]
        MaximumCH3 = 0x03,

        [Display(Name = nameof(Resources.MaximumCH4), ResourceType = typeof(Resources))]
        MaximumCH4 = 0x04,

        [Display(Name = nameof(Resources.MaximumCH5), ResourceType = typeof(Resources))]
        MaximumCH5 = 0x05,

        [Display(Name = nameof(Resources.MaximumCH6), ResourceType = typeof(Resources))]
        MaximumCH6 = 0x06,

        [Display(Name = nameof(Resources.MaximumCH7), ResourceType = typeof(Resources))]
        MaximumCH7 = 0x07,

        [Display(Name = nameof(Resources.MaximumCH8), ResourceType = typeof(Resources))]
        MaximumCH8 = 0x08
    }
}
