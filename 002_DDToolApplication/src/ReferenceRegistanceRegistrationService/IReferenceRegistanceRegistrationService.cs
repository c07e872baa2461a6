using DDTool.Application.Common.Interface;
using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Application.ReferenceRegistanceRegistrationService;

/// <summary>
/// リファレンスレジスタなどのレジスタ登録の機能を表します。
/// </summary>
public interface IReferenceRegistanceRegistrationService : IApplicationService
{
    /// <summary>
    /// 評価機能の設定値とデータファイルを削除します。
    /// </summary>
    /// <param name="k7tm">処理対象のK7TM。</param>
    /// <param name="channelIndex">処理対象のチャンネルインデックス。</param>
    void ClearEvaluationFeaturesAndDataFile(K7tm k7tm, int channelIndex);
}
