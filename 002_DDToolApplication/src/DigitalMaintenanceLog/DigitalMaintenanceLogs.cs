using System.Runtime.Serialization;

namespace DDTool.Application.DigitalMaintenanceLog;

/// <summary>
/// 機械閾値ログリスト
/// </summary>
[DataContract(Namespace = "")]
public class DigitalMaintenanceLogs
{
    #region プロパティ

    /// <summary>
    /// アイテム
    /// </summary>
    public IReadOnlyList<DigitalMaintenanceLog> Items
    {
        get => ItemsSource;
    }

    /// <summary>
    /// アイテムのソース
    /// </summary>
    [DataMember]
    internal List<DigitalMaintenanceLog> ItemsSource { get; private set; } = new();

    #endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>
    internal DigitalMaintenanceLogs()
    {
    }
}
