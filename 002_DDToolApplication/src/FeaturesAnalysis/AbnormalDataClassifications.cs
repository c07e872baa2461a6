using DDTool.Domain.Common;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.Application.FeaturesAnalysis
{
    /// <summary>
    /// 異常データファイルの分類
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum AbnormalDataClassifications
    {
        /// <summary>
        /// 機械異常データ収集で登録したファイル
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Properties.Resources.MachineConditionData_Abnormal))]
        MachineConditionData,

        /// <summary>
        /// 計測器のメモリから読み込んだファイル
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Properties.Resources.ValuesMemorizedInMonitoringDevice))]
        ValuesMemorizedInMonitoringDevice,

        /// <summary>
        /// 特徴量分析設定を出力したファイル
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Properties.Resources.ApplicationSettingFile))]
        ApplicationSettingFile,
    }
}
