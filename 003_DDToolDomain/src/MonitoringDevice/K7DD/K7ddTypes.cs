/*
 * Device type with explicit numbers VoltageAndCurrent = 0, labelled by K7DD_PQ_Type, and Current =
 * 1, labelled by K7DD_TH_Type.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum K7ddTypes
    {
        [Display(Name =nameof(Resources.K7DD_PQ_Type), ResourceType =typeof(Resources))]
        VoltageAndCurrent = 0,

        [Display(Name = nameof(Resources.K7DD_TH_Type), ResourceType = typeof(Resources))]
        Current = 1
    }
}
