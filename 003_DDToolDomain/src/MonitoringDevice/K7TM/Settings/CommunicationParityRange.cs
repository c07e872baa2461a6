/*
 * Defines the parity choices for communication as values 0 to 2, each with a Display attribute
 * whose label is read from Resources.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7TM.Settings
{
    /// <summary>
    /// 通信時のパリティ設定範囲を表すクラス。
    /// </summary>    
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum CommunicationParityRange
    {
        /// <summary>
        /// None is 0, so default(CommunicationParityRange) means no parity.
        /// </summary>
        [Display(Name = nameof(Resources.None), ResourceType = typeof(Resources))]
        None = 0,           // 0=NONE 
        [Display(Name = nameof(Resources.Even), ResourceType = typeof(Resources))]
        Even = 1,           // 1=EVN 
        [Display(Name = nameof(Resources.Odd), ResourceType = typeof(Resources))]
        Odd = 2,            // 2=ODD 
    };
}
