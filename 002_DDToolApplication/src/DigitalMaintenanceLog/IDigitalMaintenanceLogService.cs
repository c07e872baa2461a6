using DDTool.Application.Common.Interface;
using DDTool.Application.Machine;

namespace DDTool.Application.DigitalMaintenanceLog
{
    /// <summary>
    /// 保全履歴デジタルログサービスのインタフェース
    /// </summary>
    public interface IDigitalMaintenanceLogService : IApplicationService
    {
        /// <summary>
        /// 機械一覧を取得
        /// </summary>
        /// <returns>機械一覧</returns>
        List<Machine.Machine> GetTargets();

        /// <summary>
        /// 異常条件の一覧を取得
        /// </summary>
        /// <param name="machineId">機械</param>
        /// <returns>異常条件の一覧</returns>
        List<AbnormalCondition> GetTargets(Guid machineId);

        /// <summary>
        ///保全履歴デジタルログに履歴を作成する
        /// </summary>
        /// <param name="machineId">機械のID</param>
        /// <param name="data">ロギングデータ</param>
        /// <param name="captureDateTime">キャプチャしてからの日時</param>
        void CreateLog(Guid machineId, List<List<short>> data, DateTime captureDateTime);

        /// <summary>
        /// ファイルから保全履歴デジタルログに履歴を作成する
        /// </summary>
        /// <param name="machineId">機械のID</param>
        /// <param name="filePath">ファイルパス</param>
        void CreateLogFromFile(Guid machineId, string filePath);

        /// <summary>
        /// 保全履歴デジタルログから履歴を削除する
        /// </summary>
        /// <param name="machineId">機械ID</param>
        /// <param name="abnormalId">異常ID</param>
        /// <param name="captureDateTime">キャプチャしてからの日時</param>
        void DeleteLog(Guid machineId, Guid? abnormalId, DateTime captureDateTime);
    }
}
