/*
 * Lists the KM models; PM is the only one.
 */
using DDTool.Domain.Common;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.KM
{
    /// <summary>
    /// 個別モデル定義クラス。
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum KmModels
    {
        /// <summary>
        /// EnumMember makes data-contract serialization write PM as the string KM-PM.
        /// </summary>
        [EnumMember(Value = "KM-PM")][Description("KM-PM")] PM,  /*KM-PM*/
    }
}
