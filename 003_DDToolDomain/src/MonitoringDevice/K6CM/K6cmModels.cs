/*
 * K6CM model variants whose EnumMember and Description strings put a K6CM- prefix before the
 * member name; CI2 is 0, VB 1 and IS 2.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice.K6CM;

[TypeConverter(typeof(EnumDisplayTypeConverter))]
public enum K6cmModels
{
    [EnumMember(Value = "K6CM-CI2")]
    [Description("K6CM-CI2")]
    CI2 = 0,
    [EnumMember(Value = "K6CM-VB")]
    [Description("K6CM-VB")]
    VB,
    [EnumMember(Value = "K6CM-IS")]
    [Description("K6CM-IS")]
    IS
}
