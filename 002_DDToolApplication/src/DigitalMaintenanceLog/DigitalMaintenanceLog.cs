using System.Runtime.Serialization;
using DDTool.Domain.DigitalMaintenanceLog;

namespace DDTool.Application.DigitalMaintenanceLog;

/// <summary>
/// 機械閾値ログ
/// </summary>
[DataContract(Namespace = "")]
public class DigitalMaintenanceLog
{
    #region プロパティ

    /// <summary>
    /// 異常箇所ID
    /// </summary>
    [DataMember]
    public Guid AbnormalConditionId { get; private set; }

    /// <summary>
    /// 統計情報
    /// </summary>
    [DataMember]
    public MaintenanceStatistics MaintenanceStatistics { get; private set; }

    /// <summary>
    /// 収集日時
    /// </summary>
    [DataMember]
    public List<DateTime> CaptureDateTimes { get; private set; } = new();

    /// <summary>
    /// 進行度
    /// </summary>
    [DataMember]
    public List<double> Progresses { get; private set; } = new();

    /// <summary>
    /// メモ
    /// </summary>
    [DataMember]
    public List<string> Memos { get; private set; } = new();

    #endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="abnormalConditionId">異常箇所ID</param>
    /// <param name="maintenanceStatistics">統計情報</param>
    internal DigitalMaintenanceLog(
        Guid abnormalConditionId,
        MaintenanceStatistics maintenanceStatistics)
    {
        AbnormalConditionId = abnormalConditionId;
        MaintenanceStatistics = maintenanceStatistics;
    }
}
