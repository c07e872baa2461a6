/*
 * Enumerations for K6PM communication: ComType and MonitorKind number their members from 0 in
 * declaration order, while K6pmCommandKind is backed by ushort with explicit codes.
 */
namespace DDTool.Domain.Communication.K6PM;

public enum ComType
{
    Sync,               // 無線接続の開始で発行する
    Sampling,           // 無線接続された機器のデータ取得で発行する
    Monitor,            // センサモニタ起動で発行する
}

/// <summary>
/// Because it is ushort-backed, each code converts without loss to the ushort address or data
/// parameters of IModbusCommunicationService; ChangeAutoIP sits apart at 0xF003.
/// </summary>
public enum K6pmCommandKind : ushort
{
    SoftwareReset = 0xD000,             // 制御機ソフトウェアリセットで発行する
    RegSensor = 0xD001,                 // センサの登録
    ChangeSensorMode = 0xD002,          // センサの動作モード変更（センサ交換、チャンネル入れ替え、自動探索）
    RefSensorSearchRes = 0xD003,        // 呼気強度モード - センサ探索開始時に発行する
    RegSensorPos = 0xD004,              // 呼気強度モード - センサ探索終了時に発行する
    ResetMaxTemp = 0xD005,              // 接続されたセンサのセグメント最大温度情報をリセットする
    ChangeAutoIP = 0xF003,              // MACアドレスをキーに、IPアドレスのみを返却するよう要求
}

public enum MonitorKind
{
    ComStatus,                  // 機器通信状態確認
    SensorStatus,               // 温度センサ状態確認
    CellTemp,                   // 全セル平均温度監視
    SegCellTemp,                // セグメント最大/最小セル温度監視（MIN/MAX監視）
    SensorSegData,              // センサの単峰性全セグメント温度監視
}
