/*
 * Exposes ten alarm flags for one temperature sensor, each read from one of bit positions 0 to 9
 * of the status held by StatusBase, along with an index into the timestamps of a three-point time
 * series. An instance is built either from a raw short status passed straight to the base, or from
 * ten booleans written into the same bit positions, so both paths depend on one shared bit layout.
 * GetStatusDetailNames returns display names, tagged with a two-digit sensor number, in the same
 * order as the properties read bits 0 to 9. GetErrorText adds no text for this status.
 */
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.K6PM
{
    /// <summary>
    /// 各センサ毎の警報情報
    /// </summary>
    [DataContract(Namespace = "")]
    public class AlarmStatusPerSensor : StatusBase, IDeviceStatus
    {
        /// <summary>
        /// 内部温度警報１
        /// </summary>
        public bool InternalTemperatureThreshold1 => StatusBits.Get(0);

        /// <summary>
        /// 内部温度警報２
        /// </summary>
        public bool InternalTemperatureThreshold2 => StatusBits.Get(1);

        /// <summary>
        /// 現在温度警報１
        /// </summary>
        public bool CurrentTemperatureThreshold1 => StatusBits.Get(2);

        /// <summary>
        /// 現在温度警報２
        /// </summary>
        public bool CurrentTemperatureThreshold2 => StatusBits.Get(3);

        /// <summary>
        /// 差温温度警報１
        /// </summary>
        public bool DifferentialTemperatureThresHold1 => StatusBits.Get(4);

        /// <summary>
        /// 差温温度警報２
        /// </summary>
        public bool DifferentialTemperatureThresHold2 => StatusBits.Get(5);

        /// <summary>
        /// 予測温度（内部）警報１
        /// </summary>
        public bool InternalPredictedThreshold1 => StatusBits.Get(6);

        /// <summary>
        /// 予測温度（内部）警報２
        /// </summary>
        public bool InternalPredictedThreshold2 => StatusBits.Get(7);

        /// <summary>
        /// 予測到達温度警報1
        /// </summary>
        public bool PredictedArrivalThreshold1 => StatusBits.Get(8);

        /// <summary>
        /// 予測到達温度警報2
        /// </summary>
        public bool PredictedArrivalThreshold2 => StatusBits.Get(9);

        /// <summary>
        /// 時系列3点ぶんのTimestampの格納インデックス
        /// </summary>
        public int TimeStampIndexes { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <remarks>
        /// テストデータ作成時に使用
        /// </remarks>
        /// <param name="internalTemperatureThreshold1">内部温度警報１</param>
        /// <param name="internalTemperatureThreshold2">内部温度警報２</param>
        /// <param name="currentTemperatureThreshold1">現在温度警報１</param>
        /// <param name="currentTemperatureThreshold2">現在温度警報２</param>
        /// <param name="differentialTemperatureThresHold1">差温温度警報１</param>
        /// <param name="differentialTemperatureThresHold2">差温温度警報２</param>
        /// <param name="internalPredictedThreshold1">予測温度（内部）警報１</param>
        /// <param name="internalPredictedThreshold2">予測温度（内部）警報２</param>
        /// <param name="predictedArrivalThreshold1">予測到達温度警報1</param>
        /// <param name="predictedArrivalThreshold2">予測到達温度警報2</param>
        /// <param name="timeStampIndexes"> 時系列3点ぶんのTimestampの格納インデックス</param>
        public AlarmStatusPerSensor(bool internalTemperatureThreshold1, bool internalTemperatureThreshold2, bool currentTemperatureThreshold1,
            bool currentTemperatureThreshold2, bool differentialTemperatureThresHold1, bool differentialTemperatureThresHold2, bool internalPredictedThreshold1,
            bool internalPredictedThreshold2, bool predictedArrivalThreshold1, bool predictedArrivalThreshold2, int timeStampIndexes) : base(0)
        {
            // Starting from 0 passed to the base, each argument is written to the bit its property
            // reads. If these positions drift from the getters above, a flag set as one alarm
            // would read back as another.
            StatusBits.Set(0, internalTemperatureThreshold1);
            StatusBits.Set(1, internalTemperatureThreshold2);
            StatusBits.Set(2, currentTemperatureThreshold1);
            StatusBits.Set(3, currentTemperatureThreshold2);
            StatusBits.Set(4, differentialTemperatureThresHold1);
            StatusBits.Set(5, differentialTemperatureThresHold2);
            StatusBits.Set(6, internalPredictedThreshold1);
            StatusBits.Set(7, internalPredictedThreshold2);
            StatusBits.Set(8, predictedArrivalThreshold1);
            StatusBits.Set(9, predictedArrivalThreshold2);
            // Stored exactly as given, with no range check.
            TimeStampIndexes = timeStampIndexes;
        }

        /// <summary>
        /// The raw status goes to the base unchanged, and the properties read bits 0 to 9 from it;
        /// no property exposes any higher bit.
        /// </summary>
        public AlarmStatusPerSensor(short status, int timeStampIndexes) : base(status)
        {
            TimeStampIndexes = timeStampIndexes;
        }

        /// <summary>
        /// 温度センサ毎のステータス名一覧取得
        /// </summary>
        /// <param name="index">センサ番号</param>
        /// <returns>ステータス名一覧</returns>
        public static IEnumerable<string> GetStatusDetailNames(int index)
        {
            // "D2" pads to at least two digits: 3 gives "03", 12 gives "12", 123 stays "123", and
            // -3 gives "-03".
            string sensorIndex = index.ToString("D2");

            // string.Format inserts sensorIndex as argument 0 of each resource; a resource with no
            // placeholder comes back unchanged. The entries follow bit order 0 to 9, so a caller
            // can pair the nth name with the nth flag.
            List<string> statusNames = new()
            {
                string.Format(Properties.Resources.SensorInternalTemperatureThreshold1, sensorIndex),
                string.Format(Properties.Resources.SensorInternalTemperatureThreshold2, sensorIndex),
                string.Format(Properties.Resources.SensorCurrentTemperatureThreshold1, sensorIndex),
                string.Format(Properties.Resources.SensorCurrentTemperatureThreshold2, sensorIndex),
                string.Format(Properties.Resources.SensorDifferentialTemperatureThreshold1, sensorIndex),
                string.Format(Properties.Resources.SensorDifferentialTemperatureThreshold2, sensorIndex),
                string.Format(Properties.Resources.SensorInternalPredictedArrivalTemperatureThreshold1, sensorIndex),
                string.Format(Properties.Resources.SensorInternalPredictedArrivalTemperatureThreshold2, sensorIndex),
                string.Format(Properties.Resources.SensorPredictedArrivalTemperatureThreshold1, sensorIndex),
                string.Format(Properties.Resources.SensorPredictedArrivalTemperatureThreshold2, sensorIndex)
            };
            // A new list is built on every call, so callers may change it without touching other
            // results.
            return statusNames;
        }

        /// <summary>
        /// エラー名の一覧を取得
        /// </summary>
        /// <returns>エラー名の一覧</returns>
        public string GetErrorText()
        {
            // Always empty, so these alarm flags never add to error text.
            return string.Empty;
        }
    }
}
