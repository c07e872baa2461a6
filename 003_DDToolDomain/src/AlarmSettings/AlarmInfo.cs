/*
 * Holds one alarm setting: a feature, its decimal-place count, an alarm class, and an
 * AlarmThresholds object whose min, max, warning and critical levels are doubles. Int constructor
 * arguments are treated as scaled integers and converted through GetAsDecimalExpresstion, while
 * double arguments are stored as given. The AsInteger properties turn the stored levels back into
 * integers by dropping the decimal point. Every constructor assigns DecimalPlace before building
 * the thresholds, because both helpers read it.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.Common.ExtensionMethod;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6PM;
using System.Runtime.Serialization;

namespace DDTool.Domain.AlarmSettings
{
    /// <summary>
    /// Features is typed as an interface, so DataContractSerializer handles only the concrete
    /// classes listed here, and any other IFeatures class makes serialization fail. The AsInteger
    /// getters are not data members and are recomputed from the thresholds.
    /// </summary>
    [DataContract(Namespace = "")]
    [KnownType(typeof(Features))]
    [KnownType(typeof(MonitoringDevice.K7DD.K7ddFeatures))]
    [KnownType(typeof(MonitoringDevice.K6PM.K6pmFeatures))]
    public class AlarmInfo
    {
        /// <summary>
        /// アラーム警告のしきい値を返却する。
        /// </summary>
        public int WarningAlarmLevelAsInteger
        {
            get { return GetAsIntegerValue(AlarmThresholds.WarningLevel); }
        }

        /// <summary>
        /// アラーム異常のしきい値を返却する。
        /// </summary>
        public int CriticalAlarmLevelAsInteger
        {
            get { return GetAsIntegerValue(AlarmThresholds.CriticalLevel); }
        }

        /// <summary>
        /// 特徴量を取得する。
        /// </summary>
        [DataMember]
        public IFeatures Features { get; private set; }

        /// <summary>
        /// 小数点以下の桁数を取得する。
        /// </summary>
        [DataMember]
        public int DecimalPlace { get; private set; }

        /// <summary>
        /// アラームクラスを取得または設定する。
        /// </summary>
        [DataMember]
        public AlarmClassifications AlarmClassification { get; set; }

        /// <summary>
        /// アラーム閾値を取得する。
        /// </summary>
        [DataMember]
        public AlarmThresholds AlarmThresholds { get; private set; }

        public AlarmInfo(
            IFeatures features,
            int decimalPlace,
            AlarmClassifications alarmClassification,
            double warningAlarmLevel,
            double criticalAlarmLevel,
            double minmumAlarmThrehsold,
            double maximumAlarmThreshold)
        {
            Features = features;
            DecimalPlace = decimalPlace;
            AlarmClassification = alarmClassification;
            AlarmThresholds = new AlarmThresholds(minmumAlarmThrehsold, maximumAlarmThreshold);
            AlarmThresholds.WarningLevel = warningAlarmLevel;
            AlarmThresholds.CriticalLevel = criticalAlarmLevel;
        }

        /// <summary>
        /// This overload is picked whenever all four levels are ints, literals included, so with
        /// DecimalPlace 1 the value 123 goes through Int32ToDouble instead of being stored as
        /// 123.0.
        /// </summary>
        public AlarmInfo(IFeatures features,
            int decimalPlace,
            AlarmClassifications alarmClassification,
            int warningAlarmLevel,
            int criticalAlarmLevel,
            int minmumAlarmThrehsold,
            int maximumAlarmThreshold)
        {
            Features = features;
            DecimalPlace = decimalPlace;
            AlarmClassification = alarmClassification;
            AlarmThresholds = new AlarmThresholds(GetAsDecimalExpresstion(minmumAlarmThrehsold),
                GetAsDecimalExpresstion(maximumAlarmThreshold));
            AlarmThresholds.WarningLevel = GetAsDecimalExpresstion(warningAlarmLevel);
            AlarmThresholds.CriticalLevel = GetAsDecimalExpresstion(criticalAlarmLevel);
        }

        /// <summary>
        /// WarningLevel is left as AlarmThresholds sets it, and the critical level is taken
        /// unscaled as a double.
        /// </summary>
        public AlarmInfo(
            IFeatures features,
            int decimalPlace,
            AlarmClassifications alarmClassification,
            double criticalAlarmLevel,
            int minmumAlarmThrehsold,
            int maximumAlarmThreshold)
        {
            Features = features;
            DecimalPlace = decimalPlace;
            AlarmClassification = alarmClassification;
            AlarmThresholds = new AlarmThresholds(GetAsDecimalExpresstion(minmumAlarmThrehsold),
                GetAsDecimalExpresstion(maximumAlarmThreshold));
            AlarmThresholds.CriticalLevel = criticalAlarmLevel;
        }

        /// <summary>
        /// Features stays the same reference, but a fresh AlarmThresholds is built so the new
        /// levels do not change the source object.
        /// </summary>
        public AlarmInfo(AlarmInfo alarmInfo, double warningAlarmLevel, double criticalAlarmLevel)
        {
            Features = alarmInfo.Features;
            DecimalPlace = alarmInfo.DecimalPlace;
            AlarmClassification = alarmInfo.AlarmClassification;
            AlarmThresholds = new AlarmThresholds(alarmInfo.AlarmThresholds.Min,
                alarmInfo.AlarmThresholds.Max);
            AlarmThresholds.WarningLevel = warningAlarmLevel;
            AlarmThresholds.CriticalLevel = criticalAlarmLevel;
        }

        /// <summary>
        /// 設定された小数位に変更した値を返却する。
        /// </summary>
        private double GetAsDecimalExpresstion(int value)
        {
            // With DecimalPlace 0 the call to Int32ToDouble is skipped and the int is widened
            // unchanged.
            if (DecimalPlace == 0)
            {
                return value;
            }
            return value.Int32ToDouble(DecimalPlace);
        }

        /// <summary>
        /// 設定された小数位の値から小数点を削除した整数値を返却する
        /// </summary>
        private int GetAsIntegerValue(double value)
        {
            int resultValue;

            // The N format rounds to DecimalPlace digits, then '.' and ',' are stripped. With
            // DecimalPlace 1, the value 1234.56 gives "1,234.6" and then 12346; with DecimalPlace
            // 0, 12.6 gives 13. Separators follow the current culture, so any other separator left
            // in the text, or a value beyond int range, makes parsing fail.
            var result = int.TryParse(value.ToString($"N{DecimalPlace}").Replace(".", "").Replace(",", ""), out resultValue);
            if (result)
            {
                return resultValue;
            }
            else
            {
                // A failed parse returns 0, which cannot be told apart from a real zero level.
                return 0;
            }
        }
    }
}
