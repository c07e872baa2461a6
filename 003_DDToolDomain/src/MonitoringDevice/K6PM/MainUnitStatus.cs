/*
 * Represents one main-unit status sample as named boolean flags, each read from a fixed position
 * of the StatusBits inherited from StatusBase. A sample is built either from a raw 16-bit status
 * word passed straight to the base, or from thirteen separate flags written one by one onto a base
 * built from 0. GetStatusDetailNames lists the names that K6pmStatuses.GetValues recognises for
 * these flags, in the same order as the properties.
 */
using System.Collections.Generic;
using static DDTool.Domain.Properties.Resources;

namespace DDTool.Domain.MonitoringDevice.K6PM
{
    /// <summary>
    /// 計測器本体のステータス情報(STSパケット)を表します。
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "")]
    public class MainUnitStatus : StatusBase, IDeviceStatus
    {
        /// <summary>
        /// 内部のエラー
        /// </summary>
        public bool InternalError
        {
            get
            {
                // Every getter reads its position on each call and nothing is cached, so a change
                // to StatusBits shows at once.
                return this.StatusBits.Get(0);
            }
        }

        /// <summary>
        /// センサエラー
        /// </summary>
        public bool SensorError
        {
            get
            {
                return this.StatusBits.Get(1);
            }
        }

        /// <summary>
        /// 測定時間エラー
        /// </summary>
        public bool RunningTimeError
        {
            get
            {
                return this.StatusBits.Get(2);
            }
        }

        /// <summary>
        /// 設定した測定時間に達したか
        /// </summary>
        public bool RunningTimeReaches
        {
            get
            {
                return this.StatusBits.Get(3);
            }
        }

        /// <summary>
        /// モニタリング状態
        /// </summary>
        public bool MonitoringMode
        {
            get
            {
                return this.StatusBits.Get(4);
            }
        }

        /// <summary>
        /// センサ検索状態
        /// </summary>
        public bool SensorSearchMode
        {
            get
            {
                return this.StatusBits.Get(5);
            }
        }

        /// <summary>
        /// 位置調整中
        /// </summary>
        public bool PositionAdjustmentMode
        {
            get
            {
                return this.StatusBits.Get(6);
            }
        }

        /// <summary>
        /// 測定中断中か
        /// </summary>
        public bool InterruptionTemperature
        {
            get
            {
                return this.StatusBits.Get(7);
            }
        }

        /// <summary>
        /// 閾値1を超えたか
        /// </summary>
        public bool Threshold1Exceeded
        {
            get
            {
                return this.StatusBits.Get(8);
            }
        }

        /// <summary>
        /// 閾値2を超えたか
        /// </summary>
        public bool Threshold2Exceeded
        {
            get
            {
                return this.StatusBits.Get(9);
            }
        }

        /// <summary>
        /// TR1の出力状態
        /// </summary>
        public bool Tr1OutputState
        {
            get
            {
                // The transistor outputs sit at positions 13 to 15; positions 10 to 12 have no
                // property here and are neither read nor written by this class.
                return this.StatusBits.Get(13);
            }
        }

        /// <summary>
        /// TR2の出力状態
        /// </summary>
        public bool Tr2OutputState
        {
            get
            {
                return this.StatusBits.Get(14);
            }
        }

        /// <summary>
        /// TR3の出力状態
        /// </summary>
        public bool Tr3OutputState
        {
            get
            {
                return this.StatusBits.Get(15);
            }
        }

        #region MainUnitStatus
        /// <summary>
        /// MainUnitStatusクラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="internalError">内部のエラー</param>
        /// <param name="sensorError">センサエラー</param>
        /// <param name="runningTimeError">測定時間エラー</param>
        /// <param name="runningTimeReaches">設定した測定時間に達したか</param>
        /// <param name="monitoringMode">モニタリング状態</param>
        /// <param name="sensorSearchMode">センサ検索状態</param>
        /// <param name="positionAdjustmentMode">位置調整中</param>
        /// <param name="interruptionTemperature">測定中断中か</param>
        /// <param name="threshold1Exceeded">閾値1を超えたか</param>
        /// <param name="threshold2Exceeded">閾値2を超えたか</param>
        /// <param name="tr1OutputState">TR1の出力状態</param>
        /// <param name="tr2OutputState">TR2の出力状態</param>
        /// <param name="tr3OutputState">TR3の出力状態</param>
        public MainUnitStatus(bool internalError, bool sensorError, bool runningTimeError, bool runningTimeReaches, bool monitoringMode, bool sensorSearchMode, bool positionAdjustmentMode, bool interruptionTemperature, bool threshold1Exceeded, bool threshold2Exceeded, bool tr1OutputState, bool tr2OutputState, bool tr3OutputState)
            : base(0)
        {
            // Each argument is written to the position its getter reads. Passing monitoringMode
            // true and the rest false writes true only at position 4, and MonitoringMode then
            // returns true. The order of these calls does not matter, since each touches a
            // different position.
            this.StatusBits.Set(0, internalError);
            this.StatusBits.Set(1, sensorError);
            this.StatusBits.Set(2, runningTimeError);
            this.StatusBits.Set(3, runningTimeReaches);
            this.StatusBits.Set(4, monitoringMode);
            this.StatusBits.Set(5, sensorSearchMode);
            this.StatusBits.Set(6, positionAdjustmentMode);
            this.StatusBits.Set(7, interruptionTemperature);
            this.StatusBits.Set(8, threshold1Exceeded);
            this.StatusBits.Set(9, threshold2Exceeded);
            // Positions 10 to 12 are skipped, so they keep whatever the base derived from the
            // status value 0.
            this.StatusBits.Set(13, tr1OutputState);
            this.StatusBits.Set(14, tr2OutputState);
            this.StatusBits.Set(15, tr3OutputState);
        }


        /// <summary>
        /// MainUnitStatusクラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="status">転送されたステータス情報</param>
        internal MainUnitStatus(ushort status)
            : base(status)
        {
        }



        #endregion

        /// <summary>
        /// ステータスのエラーを日本語表記で取得する
        /// </summary>
        /// <returns></returns>
        public string GetErrorText()
        {
            // Returns an empty string whatever bits are set, so a caller going through
            // IDeviceStatus gets no error text from a main-unit sample.
            return string.Empty;
        }

        /// <summary>
        /// ステータスの詳細名の一覧を取得します。
        /// </summary>
        /// <returns>ステータスの詳細名の一覧</returns>
        public static IEnumerable<string> GetStatusDetailNames()
        {
            // Names that match properties of this class are written fully qualified, because
            // inside the class a simple name such as SensorError binds to the property, not to the
            // resource string from the using static import. The order follows bit positions 0 to 9
            // and then 13 to 15.
            return new List<string>() { MainUnitInternalError, DDTool.Domain.Properties.Resources.SensorError, DDTool.Domain.Properties.Resources.RunningTimeError, DDTool.Domain.Properties.Resources.RunningTimeReaches, DDTool.Domain.Properties.Resources.MonitoringMode,
                DDTool.Domain.Properties.Resources.SensorSearchMode, DDTool.Domain.Properties.Resources.PositionAdjustmentMode, InterruptionTemperatureMeasurement, TemperatureAlarmThreshold1,
                TemperatureAlarmThreshold2, TransistorOutputState1, TransistorOutputState2, TransistorOutputState3 };
        }
    }
}
