/*
 * Offers channel counts 1 and 2, whose values equal the count and whose literal Display names need
 * no resource lookup.
 */
using DDTool.Domain.Common;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Domain.MonitoringDevice.K7TM.Settings
{
    /// <summary>
    /// 最大チャンネル数設定範囲を表すクラス。
    /// </summary>    
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum MaxNumOfChannelRange
    {
        [Display(Name = "1")]
        _1CH = 1,
        [Display(Name = "2")]
        _2CH = 2,
    };
}
