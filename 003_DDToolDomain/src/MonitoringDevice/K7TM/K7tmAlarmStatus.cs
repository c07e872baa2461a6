/*
 * Holds one reading of four alarm flags, heater deterioration warning, heater deterioration
 * critical, last resistance change rate and heater burnout, stored as bits 0 to 3 of a status
 * word, together with a timestamp index. GetStatusDetailNames lists the same four flags with
 * channel 0, and K7tm.GetLoggingTargetStatus copies them once per channel in use.
 */
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.K7TM
{
    /// <summary>
    /// 機器の警報ステータスを管理するクラス
    /// </summary>
    [DataContract()]
    [KnownType(typeof(K7tmAlarmStatus))]
    public class K7tmAlarmStatus : StatusBase, IDeviceStatus
    {
        #region static

        /// <summary>結果ファイルへ書き出す警報ステータスの種別を取得する</summary>
        public static IEnumerable<K7tmStatus> GetStatusDetailNames()
        {
            // Keys carry an AS prefix and channel 0 here; the caller assigns real channel numbers
            // and channel-specific names.
            return new List<K7tmStatus>()
            {
                new K7tmStatus("ASHeaterDeteriorationAlarmWarning", Properties.Resources.HeaterDeteriorationAlarmWarning, 0),
                new K7tmStatus("ASHeaterDeteriorationAlarmCritical", Properties.Resources.HeaterDeteriorationAlarmCritical, 0),
                new K7tmStatus("ASLastResistanceValueChangeRateAlarm", Properties.Resources.LastResistanceValueChangeRateAlarm, 0),
                new K7tmStatus("ASHeaterBurnoutAlarm", Properties.Resources.HeaterBurnoutAlarm, 0),
            };
        }

        #endregion

        #region Properties

        /// <summary> 警告ステータスを表す値を返すプロパティ </summary>
        public bool HeaterDeteriorationAlarmWarning { get { return StatusBits.Get(0); } }
        /// <summary> 緊急ステータスを表す値を返すプロパティ </summary>
        public bool HeaterDeteriorationAlarmCritical { get { return StatusBits.Get(1); } }
        /// <summary> 直近ステータスを表す値を返すプロパティ </summary>
        public bool LastResistanceValueChangeRateAlarm { get { return StatusBits.Get(2); } }
        /// <summary> 焼き切れステータスを表す値を返すプロパティ </summary>
        public bool HeaterBurnoutAlarm { get { return StatusBits.Get(3); } }

        /// <summary>計測時間ずれのプロパティ値を返す</summary>               
        public int TimeStampIndex { get; set; }

        #endregion

        #region constructor

        /// <summary>
        /// クラス初期化
        /// </summary>
        public K7tmAlarmStatus(bool heaterDeteriorationAlarmWarning, bool heaterDeteriorationAlarmCritical, bool lastResistanceValueChangeRateAlarm, bool heaterBurnoutAlarm, int timeStampIndex) : base((short)0)
        {
            // Bit positions must match the getters above: 0 warning, 1 critical, 2 change rate, 3
            // burnout.
            StatusBits.Set(0, heaterDeteriorationAlarmWarning);
            StatusBits.Set(1, heaterDeteriorationAlarmCritical);
            StatusBits.Set(2, lastResistanceValueChangeRateAlarm);
            StatusBits.Set(3, heaterBurnoutAlarm);

            // Stored unchanged; this class does not check it against any timestamp list.
            TimeStampIndex = timeStampIndex;
        }

        /// <summary>
        /// クラス初期化
        /// </summary>
        public K7tmAlarmStatus(short status, int timeStampIndex) : base(status)
        {
            // The raw word from the device is handed to the base class as it is, and the four
            // getters read their flags from bits 0 to 3.
            TimeStampIndex = timeStampIndex;
        }

        #endregion

        /// <summary>
        /// 機器ステータスが示すエラー文字列を取得する
        /// </summary>
        /// <returns>エラー文字列</returns>
        public string GetErrorText()
        {
            // Alarm flags carry no error text, so this always returns an empty string.
            return string.Empty;
        }
    }
}
