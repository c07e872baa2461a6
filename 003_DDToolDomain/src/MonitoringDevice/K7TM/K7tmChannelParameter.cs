/*
 * Holds one K7TM channel's settings in three groups (initial settings, reference resistance
 * registration settings and alarm settings), together with the runtime state of a reference
 * resistance registration. Only members marked DataMember are serialized. DataContractSerializer
 * runs no constructor or field initializer, so after loading a project,
 * SetDefaultValueToNewAddedParameters must rebuild the feature lists and replace null log lists.
 * Each SetDefaultValuesTo* method resets one group and reports whether anything in it differed
 * from its default. InitializeRegistrationCondition clears the evaluation counters and snapshots
 * the cycle settings through StoreIntervals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using DDTool.Domain.MonitoringDevice.K7TM.Settings;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K7TM
{
    /// <summary>
    /// K7TMのチャネルごとの設定パラメータと、リファレンス抵抗値登録の状態
    /// </summary>
    [DataContract(Namespace = "")]
    [KnownType(typeof(K7tmChannelParameter))]
    public class K7tmChannelParameter
    {
        /// <summary>機器ログ(抵抗比・電圧・電流)1チャネル分の記録数</summary>
        public const int LogDataCount = 50;

        /// <summary>機器ログの記録時刻1チャネル分のワード数(1記録2ワード)</summary>
        public const int RecordTimeLogElementCount = LogDataCount * 2;

        /// <summary>チャネル番号(1始まり)</summary>
        [DataMember]
        public int ChannelIndex { get; private set; }

        #region 初期設定

        [DataMember]
        public VoltageInputRange VoltageInput { get; set; }

        [DataMember]
        public CTInputRange CTInput { get; set; }

        /// <summary>
        /// Initialize on a QuantityParameter restores its InitialValue, and the Initialize helper
        /// below compares against that value to report changes.
        /// </summary>
        [DataMember]
        public QuantityParameter MeasurementValueCalculationCycle { get; private set; } = new(Resources.MeasurementValueCalculationCycle, 10, 1, 3600, 0);

        [DataMember]
        public StabilizationDiscriminationMethodRange StabilizationDiscriminationMethod { get; set; }

        [DataMember]
        public QuantityParameter LogCycle { get; private set; } = new(Resources.LogCycle, 60, 1, 3600, 0);

        [DataMember]
        public QuantityParameter TemperatureDataWriteCycle { get; private set; } = new(Resources.TemperatureDataWriteCycle, 10, 1, 3600, 0);

        [DataMember]
        public QuantityParameter TemperatureSetPoint { get; private set; } = new(Resources.TemperatureSetPoint, 100, -200, 1800, 0);

        #endregion

        #region リファレンス抵抗値登録設定

        [DataMember]
        public QuantityParameter MeasurementVoltageLowerLimitValue { get; private set; } = new(Resources.MeasurementVoltageLowerLimitValue, 100, 0, 1000, 1);

        [DataMember]
        public QuantityParameter MeasurementCurrentLowerLimitValue { get; private set; } = new(Resources.MeasurementCurrentLowerLimitValue, 100, 0, 1000, 1);

        [DataMember]
        public MovingAverageRange ResistanceValueMovingAverageCount { get; set; }

        [DataMember]
        public MovingAverageRange PowerMovingAverageCount { get; set; }

        [DataMember]
        public QuantityParameter NormalFluctuationDeviation { get; private set; } = new(Resources.NormalFluctuationDeviation, 50, 0, 1000, 1);

        [DataMember]
        public QuantityParameter PowerStabilizationRange { get; private set; } = new(Resources.PowerStabilizationRange, 50, 0, 1000, 1);

        [DataMember]
        public QuantityParameter TemperatureStabilizationRange { get; private set; } = new(Resources.TemperatureStabilizationRange, 5, 0, 100, 0);

        #endregion

        #region アラーム設定

        [DataMember]
        public QuantityParameter HeaterDeteriorationAlarmValue_Warning { get; private set; } = new(Resources.HeaterDeteriorationAlarmValue_Warning, 100, 0, 9999, 1);

        [DataMember]
        public QuantityParameter HeaterDeteriorationAlarmValue_Critical { get; private set; } = new(Resources.HeaterDeteriorationAlarmValue_Critical, 200, 0, 9999, 1);

        [DataMember]
        public QuantityParameter LastResistanceValueChangeRateAlarmValue { get; private set; } = new(Resources.LastResistanceValueChangeRateAlarmValue, 100, 0, 9999, 1);

        [DataMember]
        public QuantityParameter HeaterBurnoutAlarmValue_Voltage { get; private set; } = new(Resources.HeaterBurnoutAlarmValue_Voltage, 100, 0, 9999, 1);

        [DataMember]
        public QuantityParameter HeaterBurnoutAlarmValue_Current { get; private set; } = new(Resources.HeaterBurnoutAlarmValue_Current, 10, 0, 9999, 1);

        #endregion

        #region リファレンス抵抗値登録の状態

        /// <summary>
        /// Serialized with the project, unlike IsRegistrationTargetOnEvaluating, which exists only
        /// at runtime.
        /// </summary>
        [DataMember]
        public bool IsRegistrationTarget { get; set; }

        public bool IsRegistrationTargetOnEvaluating { get; set; }

        [DataMember]
        public K7tmRegistrationStatus RegistrationStatus { get; set; }

        /// <summary>
        /// These three statuses stay null until assigned; IsInEvaluating,
        /// HasProvisionalRegistration and HasRegistrationSuccess treat null as false through the ==
        /// true comparison.
        /// </summary>
        public K7tmMonitoringStatus? MonitoringStatus { get; set; }

        public K7tmMeasureStatus? MeasureStatus { get; set; }

        public K7tmAlarmStatus? AlarmStatus { get; set; }

        /// <summary>リファレンス抵抗値が評価中かどうか</summary>
        public bool IsInEvaluating => MonitoringStatus?.ReferenceResistanceValueEvaluationState == true;

        /// <summary>リファレンス抵抗値が仮登録されたかどうか</summary>
        public bool HasProvisionalRegistration => MonitoringStatus?.IsReferenceResistanceValueTemporarilyRegistered == true;

        /// <summary>リファレンス抵抗値の登録に成功したかどうか</summary>
        public bool HasRegistrationSuccess => MonitoringStatus?.IsReferenceResistanceValueRegistrationSucceeded == true;

        /// <summary>
        /// The evaluation counters, flags and wait times are runtime only;
        /// InitializeRegistrationCondition clears the phase, the count and the confirmation flag,
        /// but not the wait times.
        /// </summary>
        public bool IsInitialEvaluatingConfirmationFinished { get; set; }

        public int EvaluationPhases { get; set; }

        public int EvaluationTimes { get; set; }

        public DateTime WaitStartTimes { get; set; }

        public DateTime WaitEndTimes { get; set; }

        /// <summary>評価中に測定値を読み込む間隔(秒)</summary>
        public int MonitorInterval { get; private set; }

        /// <summary>登録開始から最初の確認までの待ち時間(秒)</summary>
        public int WaitInterval { get; private set; }

        /// <summary>評価開始時に保持していた測定値の数</summary>
        public int DataCountOnEvaluation { get; private set; }

        #endregion

        #region 評価中の測定値

        /// <summary>評価中に監視する特徴量の情報</summary>
        public List<K7tmFeatures> AllEvaluationFeaturesInfo { get; private set; } = new();

        /// <summary>評価中に監視する特徴量の測定値</summary>
        public List<LoggingParameter> AllEvaluationFeatures { get; private set; } = new();

        /// <summary>評価ファイルに出力する特徴量の測定値</summary>
        public List<LoggingParameter> EvaluationTargetFeatures => AllEvaluationFeatures;

        /// <summary>
        /// StoreDataCountOnEvaluation captures this list's count as DataCountOnEvaluation.
        /// </summary>
        public List<DateTime> EvaluationFeaturesTimeStamps { get; set; } = new();

        #endregion

        #region 機器ログ

        /// <summary>
        /// The device log lists are not serialized, so after loading they are null until
        /// SetDefaultValueToNewAddedParameters replaces them; nothing here caps them at
        /// LogDataCount or RecordTimeLogElementCount.
        /// </summary>
        public List<long> LogOfRecordTimes { get; set; } = new();

        public List<double> LogOfReferenceResistanceValueChangeRates { get; set; } = new();

        public List<double> LogOfVoltageValues { get; set; } = new();

        public List<double> LogOfCurrentValues { get; set; } = new();

        public string NameOfRecordTime => Resources.K7TM_RecordTime;

        public string NameOfReferenceResistanceValueChangeRate => Resources.ReferenceResistanceValueChangeRate;

        public string NameOfVoltageValue => FeaturesResources.VolV;

        public string NameOfCurrentValue => FeaturesResources.CurV;

        #endregion

        /// <summary>
        /// 「K7tmChannelParameter」クラスの新しいインスタンスを初期化します
        /// </summary>
        /// <param name="channelIndex">チャネル番号(1始まり)</param>
        public K7tmChannelParameter(int channelIndex)
        {
            // ChannelIndex must be set first, because InitializeEvaluationFeatures selects the
            // features by channel.
            ChannelIndex = channelIndex;
            InitializeEvaluationFeatures();
        }

        public bool IsTemperatureMethod()
        {
            return StabilizationDiscriminationMethod == StabilizationDiscriminationMethodRange.Temperature;
        }

        /// <summary>電圧入力レンジの値(V)</summary>
        public int GetVoltageInputRangeValue()
        {
            // Parses the enum member name; for example, a member named _100V becomes "100V" after
            // TrimStart, then "100" after TrimEnd, giving 100. A name with other characters makes
            // int.Parse throw FormatException.
            return int.Parse(VoltageInput.ToString().TrimStart('_').TrimEnd('V'));
        }

        /// <summary>CT入力レンジの値(A)</summary>
        public int GetCtInputRangeValue()
        {
            // Same parsing as the voltage range, trimming a trailing 'A': a member named _50A
            // gives 50.
            return int.Parse(CTInput.ToString().TrimStart('_').TrimEnd('A'));
        }

        public bool SetDefaultValuesToInitialSettings()
        {
            // The flag is computed before resetting, because afterwards all three values equal
            // default.
            bool containsNotDefaultValue = VoltageInput != default || CTInput != default || StabilizationDiscriminationMethod != default;
            VoltageInput = default;
            CTInput = default;
            StabilizationDiscriminationMethod = default;

            // Initialize sits on the left of || so it always runs; with the operands swapped, a
            // true flag would short-circuit and leave the four parameters unreset.
            return Initialize(MeasurementValueCalculationCycle, LogCycle, TemperatureDataWriteCycle, TemperatureSetPoint) || containsNotDefaultValue;
        }

        public bool SetDefaultValuesToReferenceResistanceSettings()
        {
            // The flag is read before the reset, as in SetDefaultValuesToInitialSettings.
            bool containsNotDefaultValue = ResistanceValueMovingAverageCount != default || PowerMovingAverageCount != default;
            ResistanceValueMovingAverageCount = default;
            PowerMovingAverageCount = default;

            // The Initialize call comes first so the five parameters are reset even when a moving
            // average count already differed.
            return Initialize(MeasurementVoltageLowerLimitValue, MeasurementCurrentLowerLimitValue, NormalFluctuationDeviation, PowerStabilizationRange, TemperatureStabilizationRange) || containsNotDefaultValue;
        }

        public bool SetDefaultValuesToAlarmSettings()
        {
            // Returns true only if at least one alarm threshold differed from its initial value
            // before the reset.
            return Initialize(HeaterDeteriorationAlarmValue_Warning, HeaterDeteriorationAlarmValue_Critical, LastResistanceValueChangeRateAlarmValue, HeaterBurnoutAlarmValue_Voltage, HeaterBurnoutAlarmValue_Current);
        }

        /// <summary>
        /// 保存済みのプロジェクトから読み込んだ際に、保存対象でないメンバを初期状態にする
        /// </summary>
        public void SetDefaultValueToNewAddedParameters()
        {
            // The feature lists are rebuilt from ChannelIndex, which discards any measurement
            // values they held; the ??= lines replace only null lists and keep existing ones.
            InitializeEvaluationFeatures();
            EvaluationFeaturesTimeStamps ??= new();
            LogOfRecordTimes ??= new();
            LogOfReferenceResistanceValueChangeRates ??= new();
            LogOfVoltageValues ??= new();
            LogOfCurrentValues ??= new();
        }

        public void StoreIntervals()
        {
            // Snapshots the current cycles, so that with a calculation cycle of 10 and a log cycle
            // of 60, MonitorInterval is 10 and WaitInterval is 60 until the next call, even if the
            // settings change in between.
            MonitorInterval = MeasurementValueCalculationCycle.Value;
            WaitInterval = LogCycle.Value;
        }

        public void StoreDataCountOnEvaluation()
        {
            // A null timestamp list counts as 0.
            DataCountOnEvaluation = EvaluationFeaturesTimeStamps?.Count ?? 0;
        }

        public void InitializeRegistrationCondition()
        {
            EvaluationPhases = 0;
            EvaluationTimes = 0;
            IsInitialEvaluatingConfirmationFinished = false;
            // The intervals are refreshed together with the counters, so each new registration run
            // uses the cycle settings that are current when it starts.
            StoreIntervals();
        }

        private void InitializeEvaluationFeatures()
        {
            // Builds AllEvaluationFeatures in step with AllEvaluationFeaturesInfo, one
            // LoggingParameter per feature in the same order, each with that feature's decimal
            // places. EvaluationTargetFeatures returns this same list instance.
            AllEvaluationFeaturesInfo = K7tmFeaturesSource.GetEvaluationFeatures(ChannelIndex);
            AllEvaluationFeatures = AllEvaluationFeaturesInfo
                .Select(x => new LoggingParameter(x) { DecimalPlace = K7tmFeaturesSource.GetDecimalPlace(x) })
                .ToList();
        }

        private static bool Initialize(params QuantityParameter[] parameters)
        {
            // Any is evaluated before the loop so it sees the pre-reset values; with no parameters
            // the result is false.
            bool containsNotDefaultValue = parameters.Any(x => x.Value != x.InitialValue);
            foreach (var parameter in parameters)
            {
                parameter.Initialize();
            }

            return containsNotDefaultValue;
        }
    }
}
