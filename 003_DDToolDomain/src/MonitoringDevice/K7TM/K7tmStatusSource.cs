/*
 * Fixed string keys for status flags, grouped by the status word they belong to: device,
 * monitoring, measure and alarm. Each constant's prefix, DS, MOS, MES or AS, matches its region,
 * and the Japanese comments give each flag's meaning.
 */
namespace DDTool.Domain.MonitoringDevice.K7TM
{
    /// <summary>
    /// A static class of const strings: each use is compiled into the caller, so changing a value
    /// means rebuilding every assembly that reads it. Every string here is distinct, so keys from
    /// all four groups can share one lookup without clashing.
    /// </summary>
    public static class K7tmStatusSource
    {
        #region DeviceStatus(DS)
        // --------------------
        // 【内容】DeviceStatus
        // --------------------
        public const string DS_HDAW = "HeaterDeteriorationAlarmWarning";         // ヒータ劣化警報 警告
        public const string DS_HDAC = "HeaterDeteriorationAlarmCritical";        // ヒータ劣化警報 危険
        public const string DS_LRVCRA = "LastResistanceValueChangeRateAlarm";    // 前回抵抗値変化率警報
        public const string DS_HBA = "HeaterBurnoutAlarm";                       // ヒータ断線警報
        public const string DS_OP = "Operation";                                 // 運転
        public const string DS_OP_S = "OperationStop";                           // 運転停止
        public const string DS_DE = "DeviceError";                               // 機器エラー
        public const string DS_RTME = "RunningTimeMeasurementError";             // 運転時間測定期間エラー
        /// <summary>
        /// DS_RT and DS_RTME both start with RunningTime but are separate keys, so a match must
        /// compare the whole string, not a prefix.
        /// </summary>
        public const string DS_RT = "RunningTime";                               // 運転時間が更新された
        #endregion

        #region MonitoringStatus(MOS)
        // -------------------------
        // 【内容】MonitoringStatus
        // -------------------------
        public const string MOS_RRV_ES = "ReferenceResistanceValueEvaluationState";    // リファレンス抵抗値 評価中
        public const string MOS_RRV_RS = "ReferenceResistanceValueRegistrationSucceeded"; // リファレンス抵抗値 登録成功
        public const string MOS_RRV_TR = "ReferenceResistanceValueTemporarilyRegistered"; // リファレンス抵抗値 仮登録
        public const string MOS_RRV_R = "ReferenceResistanceValueRegistered";        // リファレンス抵抗値 登録済み
        public const string MOS_SS = "StabilizedState";                              // 安定化状態
        public const string MOS_SC_PT = "StabilizationConditionPowerTemperature";    // 安定化条件 電力・温度
        public const string MOS_SC_RV = "StabilizationConditionResistanceValue";     // 安定化条件 抵抗値
        public const string MOS_IP = "InputPresent";                                 // 入力有無
        #endregion

        #region MeasureStatus(MES)
        // ---------------------
        // 【内容】MeasureStatus
        // ---------------------
        public const string MES_RV_ORE = "ResistanceValueOutOfRangeError";           // 抵抗値 範囲外エラー
        public const string MES_VV_ORE = "VoltageValueOutOfRangeError";              // 電圧値 範囲外エラー
        public const string MES_CV_ORE = "CurrentValueOutOfRangeError";              // 電流値値 範囲外エラー
        public const string MES_TD_NRE = "TemperatureDataNotRefreshedError";         // 温度データ 未更新エラー
        public const string MES_NSE = "NotStabilizedError";                          // 安定しないエラー
        public const string MES_ADE = "ADError";                                     // AD変換エラー
        #endregion

        #region AlarmStatus(AS)
        // ---------------------
        // 【内容】AlarmStatus
        // ---------------------
        public const string AS_HDA_W = "ASHeaterDeteriorationAlarmWarning";          // ヒータ劣化警報 警告
        /// <summary>
        /// Alarm keys repeat the device keys' wording with an AS prefix inside the string, so
        /// AS_HDA_W differs from DS_HDAW and both can sit in one dictionary.
        /// </summary>
        public const string AS_HDA_C = "ASHeaterDeteriorationAlarmCritical";         // ヒータ劣化警報 危険
        /// <summary>
        /// AS_LSV_CRA holds the DS_LRVCRA text plus the AS prefix, though the two constant names
        /// differ.
        /// </summary>
        public const string AS_LSV_CRA = "ASLastResistanceValueChangeRateAlarm";     // 前回抵抗値変化率警報
        public const string AS_HBA = "ASHeaterBurnoutAlarm";                         // ヒータ断線警報
        #endregion
    }
}
