using DDTool.Application.Common.Interface;

namespace DDTool.Application.Machine
{
    /// <summary>
    /// 機械サービスのインタフェース
    /// </summary>
    public interface IMachineService : IApplicationService
    {
        /// <summary>
        /// 異常条件が削除された後に発生する
        /// </summary>
        event EventHandler? AbnormalConditionDeleted;

        /// <summary>
        /// 異常のIDから機械IDを取得する
        /// </summary>
        /// <param name="abnormalId">異常条件ID</param>
        /// <returns>機械ID</returns>
        /// <exception cref="ArgumentException">対象が存在しない場合はthrowされる</exception>
        Guid GetMachineId(Guid abnormalId);

        /// <summary>
        /// 機械名を変更できるかどうか
        /// </summary>
        /// <param name="machineId">機械ID</param>
        /// <param name="newName">新しい機械名</param>
        /// <returns>機械名を変更できる場合はtrue、その他はfalse</returns>
        bool CanChangeMachineName(Guid machineId, string newName);

        /// <summary>
        /// 機械名を変更する
        /// </summary>
        /// <param name="machineId">機械ID</param>
        /// <param name="newName">新しい機械名</param>
        void ChangeMachineName(Guid machineId, string newName);

        /// <summary>
        /// 指定の機械に対して、指定の異常条件を追加できるかどうか
        /// </summary>
        /// <param name="machineId">機械ID</param>
        /// <param name="partsName">部位名</param>
        /// <param name="abnormalName">異常名</param>
        /// <returns>異常条件を追加できる場合はtrue、その他はfalse</returns>
        bool CanAddAbnormalCondition(Guid machineId, string partsName, string abnormalName);

        /// <summary>
        /// 指定の機械にデフォルトの異常条件を追加する
        /// </summary>
        /// <param name="machineId">機械ID</param>
        void AddDefaultAbnormalCondition(Guid machineId);

        /// <summary>
        /// 指定の機械に指定の異常条件を追加する
        /// </summary>
        /// <param name="machineId">機械ID</param>
        /// <param name="partsName">部位名</param>
        /// <param name="abnormalName">異常名</param>
        void AddAbnormalCondition(Guid machineId, string partsName, string abnormalName);

        /// <summary>
        /// 指定の異常条件を指定の名称に変更する
        /// </summary>
        /// <param name="machineId">機械ID</param>
        /// <param name="abnormalConditionId">異常条件ID</param>
        /// <param name="newPartsName">新たな部位名</param>
        /// <param name="newAbnormalName">新たな異常名</param>
        void RenameAbnormalCondition(Guid machineId, Guid abnormalConditionId, string newPartsName, string newAbnormalName);

        /// <summary>
        /// 指定の機械に対して、指定の異常条件を削除できるかどうか
        /// デフォルトの異常条件は削除不可
        /// </summary>
        /// <param name="machineId">機械ID</param>
        /// <param name="abnormalConditionId">異常条件ID</param>
        /// <returns>異常条件を削除できる場合はtrue、その他はfalse</returns>
        bool CanDeleteAbnormalCondition(Guid machineId, Guid abnormalConditionId);

        /// <summary>
        /// 指定の機械から指定の異常条件を削除する
        /// </summary>
        /// <param name="machineId">機械ID</param>
        /// <param name="abnormalConditionId">異常条件ID</param>
        void DeleteAbnormalCondition(Guid machineId, Guid abnormalConditionId);
    }
}
