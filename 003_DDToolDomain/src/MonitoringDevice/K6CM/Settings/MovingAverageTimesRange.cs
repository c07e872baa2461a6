/*
 * Six-choice setting whose stored numbers run 0 to 5 in declaration order, each labelled by the
 * CountTimes resource with the same digit.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K6CM.Settings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum MovingAverageTimesRange
    {
        [Display(Name = "CountTimes0", ResourceType = typeof(Resources))]
        OFF = 0,

        /// <summary>
        /// The stored value is not the suffix: T2 is 1, T8 is 3 and T32 is 5, so the suffix doubles
        /// as the number rises by one.
        /// </summary>
        [Display(Name = "CountTimes1", ResourceType = typeof(Resources))]
        T2,

        [Display(Name = "CountTimes2", ResourceType = typeof(Resources))]
        T4,

        [Display(Name = "CountTimes3", ResourceType = typeof(Resources))]
        T8,

        [Display(Name = "CountTimes4", ResourceType = typeof(Resources))]
        T16,

        [Display(Name = "CountTimes5", ResourceType = typeof(Resources))]
        T32,
    }
}
