using DDTool.Application.Common.Interface;
using DDTool.Domain.MonitoringDevice;

namespace DDTool.Application.MachineAndMonitoringDevices
{
    /// <summary>
    /// 機械計測器設定情報を扱うサービスのインタフェース
    /// </summary>
    public interface IMachineAndMonitoringDevicesService : IApplicationService
    {
        /// <summary>
        /// 機械計測器設定情報に対して要素が変更されると発生するイベント
        /// </summary>
        event EventHandler ItemChanged;

        /// <summary>
        /// 全ての機械計測器設定情報を取得する
        /// </summary>
        /// <returns>機械計測器設定情報の一覧</returns>
        List<MachineAndMonitoringDevice> GetItemsCopy();

        /// <summary>
        /// 異常IDから機械IDを取得する
        /// 対象となる機械IDが存在しなかった場合はサービスの実装は対処はしない事とする
        /// </summary>
        /// <param name="abnormalId">異常ID</param>
        /// <returns>機械ID</returns>
        Guid GetMachineAndMonitoringDeviceId(Guid abnormalId);

        /// <summary>
        /// モドバスRTU用機器のスレーブアドレスに設定可能なアドレスリストを取得する
        /// </summary>
        /// <param name="modbusRtuSlave">モドバスRTU用機器の機能に対するインタフェース</param>
        /// <returns>スレーブアドレスに設定可能なアドレスリスト</returns>
        IEnumerable<int> GetValidSlaveAddresses(IModbusRtuSlave? modbusRtuSlave);

        /// <summary>
        /// 機械計測器設定情報を追加できるかどうか
        /// </summary>
        /// <param name="machineName">機械名</param>
        /// <returns>状態監視機を追加できる場合はtrue、その他はfalse</returns>
        bool CanAddItem(string machineName);

        /// <summary>
        /// 機械計測器設定情報を追加する
        /// </summary>
        /// <param name="newMachineName">設定したい機械の名称</param>
        /// <param name="monitoringDevice">計測器</param>
        void AddNewItem(string newMachineName, IMonitoringDevice monitoringDevice);

        /// <summary>
        /// 機械計測器設定情報を複製・追加する
        /// </summary>
        /// <param name="machineAndMonitoringDeviceId">コピー対象の計測器(機械計測器設定情報)ID</param>
        /// <param name="newMachineName">設定したい機械の名称</param>
        void DuplicateAndAddNewItem(Guid machineAndMonitoringDeviceId, string newMachineName);

        /// <summary>
        /// 機械計測器設定情報を削除できるかどうか
        /// 当該アプリケーション内で初期設定で保持している計測器とそれぞれ1台以上は保持する必要がる
        /// </summary>
        /// <returns>機械計測器設定情報を削除できる場合はtrue、その他はfalse</returns>
        bool CanDeleteItem();

        /// <summary>
        /// 引数で指定した機械計測器設定情報を削除する
        /// 当該アプリケーション内で初期設定で保持している計測器とそれぞれ1台以上は保持する必要がる
        /// </summary>
        /// <param name="machineAndMonitoringDeviceId">状態監視機の設定情報から任意の状態監視機のデータを特定可能とするID</param>
        void DeleteItem(Guid machineAndMonitoringDeviceId);

        /// <summary>
        /// 1つの状態監視機で5台目以上の計測器が存在できないかどうか
        /// </summary>
        /// <returns>変数 maxSlaveNumber が状態監視機に接続できるスレーブ数以上であればtrue</returns>
        bool IsMaxDevice();
    }
}
