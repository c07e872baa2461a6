/*
 * Models one K7DD monitoring device as a persisted entity that holds its communication, initial,
 * trigger, logging and alarm settings, and derives from the wiring method and current input range
 * the feature lists that the other settings choose from. Assigning WiringMethod, or a different
 * CurrentInputRange, runs InitializeFeatures. That call rebuilds the full feature list, then the
 * trigger candidates filtered from it, then the logging candidates, and discards recorded statuses
 * and time stamps; a wiring change or a range change also resets the logging target selection.
 * Decimal places for every derived parameter come from GetDecimalPlace, so they follow the current
 * range. The trigger source is kept both as an object and as a list index from 0 to 10 that maps
 * to it. Each SetDefaultValuesTo method first checks whether its group differs from the defaults,
 * then resets the group and returns that result.
 */
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;
using DDTool.Domain.Common;
using DDTool.Domain.Measurement;
using DDTool.Domain.MonitoringDevice.K7DD.Settings;
using DDTool.Domain.Properties;
using System.Net;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// K7DDに関する情報
    /// </summary>
    [DataContract(Namespace = "")]
    public class K7dd : Entity, IMonitoringDevice, IModbusRtuSlave
    {
        /// <summary>
        /// IPアドレスの規定値
        /// </summary>
        public static readonly byte[] DefaultIpAddress = { 192, 168, 127, 254 };

        /// <summary>
        /// Modbus RTUのスレーブアドレスの規定値
        /// </summary>
        public static readonly int DefaultSlaveAddress = 1;

        /// <summary>
        /// トリガ測定値の最大数
        /// </summary>
        public static readonly int triggerFeaturesMaxLength = 6000;

        /// <summary>
        /// アラーム閾値設定で選択可能な測定量の種類の最大数
        /// </summary>
        public static readonly int MaxAlarmFeatureTypes = 13;

        /// <summary>
        /// アラーム閾値の最小値
        /// </summary>
        public static readonly int MinimumAlarmThreshold = -32761;

        /// <summary>
        /// アラーム閾値の最大値
        /// </summary>
        public static readonly int MaximumAlarmThreshold = 32761;

        /// <summary>
        /// デフォルト設定値
        /// </summary>
        public static readonly int DefaultAlarmThreshold = MaximumAlarmThreshold;

        /// <summary>
        /// デフォルト最大値
        /// </summary>
        public static readonly int DefaultMaxValue = -32761;

        /// <summary>
        /// デフォルト最小値
        /// </summary>
        public static readonly int DefaultMinValue = 32761;

        /// <summary>
        /// トリガモードの規定値
        /// </summary>
        public static readonly TriggerModes defaultTriggerMode = TriggerModes.Continuous;

        /// <summary>
        /// トリガ種別の規定値
        /// </summary>
        public static readonly TriggerClassifications defaultTriggerClassification = TriggerClassifications.Rise;

        /// <summary>
        /// 測定量リスト
        /// </summary>
        private List<Features> allFeatures = new();

        /// <summary>
        /// 配線方式
        /// </summary>
        private Measurement.WiringMethods wiringMethod;

        /// <summary>
        /// 電流入力レンジ
        /// </summary>
        private CurrentInputRanges currentInputRange;

        /// <summary>
        /// トリガソース
        /// </summary>
        private LoggingParameter? triggerSource;

        /// <summary>
        /// 測定量リストの取得
        /// </summary>
        /// <returns>測定量リスト</returns>
        public IReadOnlyList<Features> AllFeatures => allFeatures;

        #region 設定表示用文字列
        /// <summary>
        /// K7DD機種の取得
        /// </summary>
        [DataMember]
        public K7ddModels Model { get; private set; }

        /// <summary>
        /// K7DDの機種名の取得
        /// </summary>
        /// <returns>機種名</returns>
        public string ModelName => GetModelName();

        /// <summary>
        /// K7DDのタイプの取得
        /// </summary>
        /// <returns>タイプ</returns>
        public string Type { get; }

        /// <summary>
        /// 機能リビジョン (メジャー)
        /// </summary>
        [DataMember]
        private uint? MajorRevision { get; set; }

        /// <summary>
        /// 機能リビジョン (マイナー)
        /// </summary>
        [DataMember]
        private uint? MinorRevision { get; set; }

        /// <summary>
        /// K7DDのファンクションリビジョンの取得
        /// </summary>
        /// <returns>ファンクションリビジョン</returns>
        public string Version => GetVersion();

        /// <summary>
        /// 通信設定用IPアドレスの文字列型get/set
        /// </summary>
        [DataMember]
        public string IpAddressText
        {
            // Text form of the address used for persistence; the IpAddress property holds the
            // value itself.
            get => IpAddress.ToString();
            // A string that IPAddress.TryParse rejects, such as null or "abc", falls back to a
            // fresh copy of the default address instead of throwing.
            set => IpAddress = IPAddress.TryParse(value, out var ipAddress) && ipAddress is not null ? ipAddress : new IPAddress(DefaultIpAddress);
        }
        #endregion

        #region 設定状態プロパティ
        /// <summary>
        /// 全設定完了済み判定
        /// </summary>
        public bool IsBasicSettingsCompleted => IsCommunicationSettingsCompleted && IsInitialSettingsCompleted && IsTriggerSettingsCompleted;

        /// <summary>
        /// デバイスの基本設定のうち、通信設定済みか否かの取得/設定
        /// </summary>
        [DataMember]
        public bool IsCommunicationSettingsCompleted { get; set; }

        /// <summary>
        /// デバイスの基本設定のうち、初期設定が済んでいるか否かの取得/設定
        /// </summary>
        [DataMember]
        public bool IsInitialSettingsCompleted { get; set; }

        /// <summary>
        /// デバイスの基本設定のうち、トリガ設定が済んでいるか否かの取得/設定
        /// </summary>
        [DataMember]
        public bool IsTriggerSettingsCompleted { get; set; }

        /// <summary>
        /// デバイスの基本設定のうち、アラーム設定が済んでいるか否かの取得/設定
        /// </summary>
        [DataMember]
        public bool IsAlarmSettingsCompleted { get; set; }
        #endregion

        #region 初期設定用プロパティ
        /// <summary>
        /// 配線方式の取得/設定
        /// </summary>
        [DataMember]
        public WiringMethods WiringMethod
        {
            get => wiringMethod;
            // Unlike CurrentInputRange, every assignment rebuilds the feature lists and resets
            // statuses, even when the value is unchanged; only the logging target selection is
            // kept when the value is the same.
            set
            {
                // 同一の値であるかを判定
                var isFixed = wiringMethod == value;
                // The field is updated before the rebuild calls because they all read WiringMethod
                // to pick the voltage, current and other feature sets.
                wiringMethod = value;

                // 記号文字列を更新
                InitializeFeatures();
                // ロギング対象のFeaturesを更新
                InitializeLoggingTargetInfo(!isFixed);
            }
        }

        /// <summary>
        /// 電流入力レンジの取得/設定
        /// </summary>
        [DataMember]
        public CurrentInputRanges CurrentInputRange
        {
            get => currentInputRange;
            // Assigning the same range does nothing, so decimal places and recorded statuses
            // survive. A different range triggers a rebuild because, under the 0 to 5 A range,
            // GetDecimalPlace returns 3 instead of 1 for the current and power features.
            set
            {
                // 同一の値であった場合は処理しない。
                var isFixed = CurrentInputRange == value;
                // Stored before rebuilding so that GetDecimalPlace inside the rebuild sees the new
                // range.
                currentInputRange = value;

                // 変更された場合、Featuresを更新
                if (!isFixed)
                {
                    // 記号文字列の更新
                    InitializeFeatures();
                    // ロギング対象のFeaturesを更新
                    InitializeLoggingTargetInfo(!isFixed);
                }
            }
        }

        /// <summary>
        /// 電圧入力レンジの取得/設定
        /// </summary>
        [DataMember]
        public VoltageInputRanges VoltageInputRange { get; set; } = VoltageInputRanges._0to150V;

        /// <summary>
        /// パラメータ算出周期の単位ミリ秒
        /// </summary>
        public int ParameterCalculationCycleAsMilliSeconds => ParameterCalculationCycle.Value * 50;
        #endregion

        #region トリガ設定用プロパティ
        /// <summary>
        /// トリガ測定値取得日時の取得/設定
        /// </summary>
        [DataMember]
        public DateTime? TriggerFeaturesCaptureDateTime { get; private set; }

        /// <summary>
        /// 外部トリガ信号値リストの取得
        /// </summary>
        public IReadOnlyList<int> OuterTriggerSignal => OuterTriggerSignalSource;

        /// <summary>
        /// トリガ測定値リストの取得
        /// </summary>
        public IReadOnlyList<LoggingParameter> TriggerFeatures => TriggerFeaturesSource;

        /// <summary>
        /// トリガソースの取得/設定
        /// </summary>
        [DataMember]
        public LoggingParameter TriggerSource
        {
            get => triggerSource;
            // Setting the source also re-derives the decimal places of TriggerLevel and
            // Hysteresis, so the level uses the precision of the chosen source.
            set
            {
                triggerSource = value;
                // A null source gives decimal place 0 through GetDecimalPlace.
                ResetDecimalPlace(value);
            }
        }

        /// <summary>
        /// トリガソースの一覧番号の取得/設定
        /// </summary>
        [DataMember]
        internal int TriggerSourceIndex
        {
            // Index form of TriggerSource, used for persistence and for the default comparison in
            // SetDefaultValuesToTriggerSettings; GetTriggerSourceIndex holds the mapping.
            get => GetTriggerSourceIndex();
            // Looks the source up in the current TriggerFeaturesSource, so the trigger list must
            // already be built for the index to resolve; an index outside 0 to 10 leaves the
            // source as it was.
            set => SetTriggerSource(value);
        }
        #endregion

        #region ロギング設定用プロパティ
        /// <summary>
        /// ロギング対象の測定量取得
        /// </summary>
        /// <returns>K7DDロギング測定量リスト</returns>
        public IReadOnlyList<LoggingParameter> LoggingTargetFeatures => GetLoggingTargetFeatures();

        /// <summary>
        /// 記録対象項目選択に用いる測定量リストの取得
        /// </summary>
        /// <returns>測定量リスト</returns>
        public IReadOnlyList<LoggingParameter> AllLoggingFeatures => AllLoggingFeaturesSource;
        #endregion

        #region アラーム閾値プロパティ
        /// <summary>
        /// 統合劣化警報(Warning)の表記
        /// </summary>
        public string LowerAlarmExpression => Domain.Properties.Resources.IntegratedDeteriorationAlarm_Warning;

        /// <summary>
        /// 統合劣化警報(Critical)の表記
        /// </summary>
        public string HigherAlarmExpression => Domain.Properties.Resources.IntegratedDeteriorationAlarm_Critical;

        /// <summary>
        /// 統合劣化警報(WARNING)の発生状態
        /// </summary>
        public bool LowerAlarmRaised => (K7ddStatuses.DeviceStatuses.LastOrDefault())?.IntegratedDeteriorationWarningAlarmOccured ?? false;

        /// <summary>
        /// 統合劣化警報(CRITICAL)の発生状態
        /// </summary>
        public bool HigherAlarmRaised => (K7ddStatuses.DeviceStatuses.LastOrDefault())?.IntegratedDeteriorationCriticalAlarmOccured ?? false;

        /// <summary>
        /// アラーム表示インジケータの点滅状態
        /// </summary>
        public bool AlarmIndicatorBlinking => false;
        #endregion

        /// <summary>
        /// デバイス側から切断されている状態か否かの取得/設定
        /// </summary>
        public bool IsDisconnected { get; set; }

        /// <summary>
        /// K7DDモデルの取得/設定 (DataContract用)
        /// </summary>
        [DataMember]
        public Models ModelsType { get; set; } = Models.K7DD;

        #region 通信設定用プロパティ
        /// <summary>
        /// 通信設定用IPアドレスの投影プロパティ
        /// </summary>
        /// <remarks>
        /// 設定がリセットされた際のデフォルト値
        /// </remarks>
        public IPAddress IpAddress { get; set; } = new(DefaultIpAddress);

        /// <summary>
        /// スレーブアドレスの設定値保持用クラス
        /// </summary>
        [DataMember]
        public QuantityParameter SlaveAddress { get; private set; } = new(Domain.Properties.Resources.SlaveAddress, DefaultSlaveAddress, 1, 99);
        #endregion

        #region ロギング設定用プロパティ
        /// <summary>
        /// ロギング時間間隔の取得/設定
        /// </summary>
        [DataMember]
        public K7ddLoggingIntervals LoggingInterval { get; set; } = K7ddLoggingIntervals._5Seconds;

        /// <summary>
        /// パラメータ算出周期
        /// </summary>
        /// <remarks>
        /// 周期[ms]は設定値 * 50で算出します。
        /// </remarks>
        [DataMember]
        public QuantityParameter ParameterCalculationCycle { get; private set; } = new QuantityParameter(Domain.Properties.Resources.ParameterCalculationCycle, 1, 1, 2000);
        #endregion

        #region アラーム閾値設定用プロパティ
        /// <summary>
        /// 記録中データを取得/設定
        /// </summary>
        public K7ddStatuses K7ddStatuses { get; private set; } = new();

        /// <summary>
        /// 記録中データの測定時刻リストを取得/設定
        /// </summary>
        /// <returns>記録中データの測定時刻リスト</returns>
        public List<DateTime> TimeStamps { get; set; } = new();

        /// <summary>
        /// アラームの閾値
        /// </summary>
        [DataMember]
        public List<AlarmInfo> AlarmInfos { get; set; } = new();
        #endregion

        /// <summary>
        /// 外部トリガ信号値リストの取得/設定 (DataContract用)
        /// </summary>
        [DataMember]
        private List<int> OuterTriggerSignalSource { get; set; } = new();

        /// <summary>
        /// トリガ測定値リストの取得/設定 (DataContract用)
        /// </summary>
        [DataMember]
        private List<LoggingParameter> TriggerFeaturesSource { get; set; } = new();

        /// <summary>
        /// トリガモードの取得/設定
        /// </summary>
        /// <returns>トリガモード</returns>
        [DataMember]
        public TriggerModes TriggerMode { get; set; } = defaultTriggerMode;

        /// <summary>
        /// トリガ種別の取得/設定
        /// </summary>
        /// <returns>トリガ種別</returns>
        [DataMember]
        public TriggerClassifications TriggerClassification { get; set; } = defaultTriggerClassification;

        /// <summary>
        /// トリガレベルの取得/設定
        /// </summary>
        /// <returns>トリガレベル</returns>
        [DataMember]
        public QuantityParameter TriggerLevel { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.TriggerLevel, 0, -32761, 32761, 1);

        /// <summary>
        /// トリガディレイ回数の取得/設定
        /// </summary>
        /// <returns>トリガディレイ回数</returns>
        [DataMember]
        public QuantityParameter DelayCount { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.DelayCount, 0, 0, triggerFeaturesMaxLength);

        /// <summary>
        /// トリガ測定区間の取得/設定
        /// </summary>
        /// <returns>トリガ測定区間</returns>
        [DataMember]
        public QuantityParameter MeasureCount { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.MeasureCount, 1, 1, triggerFeaturesMaxLength);

        /// <summary>
        /// トリガヒステリシスの取得/設定
        /// </summary>
        /// <returns>トリガヒステリシス</returns>
        [DataMember]
        public QuantityParameter Hysteresis { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.Hysteresis, 1, 1, 10000, 1);

        /// <summary>
        /// K7DDの電圧測定可能測定量リストの取得
        /// </summary>
        /// <returns>K7DDの電圧測定可能測定量リスト</returns>
        public IReadOnlyCollection<K7ddFeatures> K7ddVoltageFeaturesInfo { get; private set; } = new List<K7ddFeatures>();

        /// <summary>
        /// K7DDの電流測定可能測定量リストの取得
        /// </summary>
        /// <returns>K7DDの電流測定可能測定量リスト</returns>
        public IReadOnlyCollection<K7ddFeatures> K7ddCurrentFeaturesInfo { get; private set; } = new List<K7ddFeatures>();

        /// <summary>
        /// K7DDのその他測定可能測定量リストの取得
        /// </summary>
        /// <returns>K7DDのその他測定可能測定量リスト</returns>
        public IReadOnlyCollection<K7ddFeatures> K7ddOtherFeaturesInfo { get; private set; } = new List<K7ddFeatures>();

        /// <summary>
        /// ロギング対象の測定量のリストの取得
        /// </summary>
        /// <returns>ロギング対象の測定量</returns>
        // 記録対象項目として設定されて保存可能かつ、DataContractにてDeSerializeされるものなのでDataMember属性で修飾されている
        [DataMember]
        public List<K7ddFeatures> LoggingTargetK7ddFeaturesInfo { get; set; } = new List<K7ddFeatures>();

        /// <summary>
        /// ロギング対象項目選択用のall_qualityに準じた測定量リスト(詳細ファイル記載順)の取得
        /// </summary>
        /// <returns>all_qualityに準じた測定量リスト</returns>
        [DataMember]
        public List<LoggingParameter> AllLoggingFeaturesSource { get; set; } = new List<LoggingParameter>();

        /// <summary>
        /// 新規K7DD機器のインスタンス作成用のコンストラクタ
        /// </summary>
        /// <param name="model">K7DD機種</param>
        /// <remarks>
        /// 規定値が設定されます。
        /// </remarks>
        public K7dd(K7ddModels model = K7ddModels.PQ) : base(Guid.NewGuid())
        {
            // K7DD機種の設定
            Model = model;

            // 配線方式での記号や内容の構築に関わる項目の初期化
            InitializeFeatures();
            // Passing true forces the logging target selection to be built for the default wiring
            // method on a new device.
            InitializeLoggingTargetInfo(true);
            // Runs after InitializeFeatures, so alarm decimal places use the same current range as
            // the other lists.
            InitializeAlarmInfos();
        }

        /// <summary>
        /// 機能バージョンの設定
        /// </summary>
        /// <param name="majorRevision">メジャーリビジョン</param>
        /// <param name="minorRevision">マイナーリビジョン</param>
        public void SetVersion(uint majorRevision, uint minorRevision)
        {
            // Both parts are persisted; Version stays empty until both have a value.
            MajorRevision = majorRevision;
            MinorRevision = minorRevision;
        }

        #region 設定初期化系メソッド
        /// <summary>
        /// 基本設定(通信設定)のデフォルト値をセットする。
        /// </summary>
        public bool SetDefaultValuesToCommunicationSettings()
        {
            // The difference is checked before the reset, so the return value tells whether the
            // reset changed anything, not whether it ran.
            var isChanged = false;
            if (!IpAddress.GetAddressBytes().SequenceEqual(DefaultIpAddress) || SlaveAddress.Value != DefaultSlaveAddress)
            {
                isChanged = true;
            }

            // A new IPAddress is built from the default bytes rather than reusing one shared
            // instance.
            IpAddress = new IPAddress(DefaultIpAddress);
            SlaveAddress.SetValue(DefaultSlaveAddress);

            // False means the settings already matched the defaults.
            return isChanged;
        }

        /// <summary>
        /// 基本設定(初期設定)のデフォルト値をセットする。
        /// </summary>
        public bool SetDefaultValuesToInitialSettings()
        {
            var isChanged = false;
            // Checks the same defaults that are assigned below; the calculation cycle is compared
            // against its own InitialValue.
            if (WiringMethod != Measurement.WiringMethods._3P3W2M || CurrentInputRange != CurrentInputRanges._0to5A || VoltageInputRange != VoltageInputRanges._0to150V ||
                ParameterCalculationCycle.Value != ParameterCalculationCycle.InitialValue)
            {
                isChanged = true;
            }

            // Assigning WiringMethod always rebuilds all feature lists and discards K7ddStatuses
            // and TimeStamps, even when isChanged is false.
            WiringMethod = Measurement.WiringMethods._3P3W2M;
            // Assigned after the wiring method; if the range is already 0 to 5 A, the setter does
            // nothing.
            CurrentInputRange = CurrentInputRanges._0to5A;
            VoltageInputRange = VoltageInputRanges._0to150V;
            // ParameterCalculationCycleAsMilliSeconds multiplies this value by 50, so a value of 1
            // gives 50 ms and 2000 gives 100000 ms.
            ParameterCalculationCycle.Initialize();

            return isChanged;
        }

        /// <summary>
        /// 基本設定(トリガ設定)のデフォルト値をセットする。
        /// </summary>
        public bool SetDefaultValuesToTriggerSettings()
        {
            var isChanged = false;

            // トリガ設定の差分存在判定
            if (TriggerMode != TriggerModes.Continuous ||
                TriggerSourceIndex != 0 ||
                TriggerClassification != TriggerClassifications.Rise ||
                TriggerLevel.Value != TriggerLevel.InitialValue ||
                DelayCount.Value != DelayCount.InitialValue ||
                MeasureCount.Value != MeasureCount.InitialValue ||
                Hysteresis.Value != Hysteresis.InitialValue)
            {
                isChanged = true;
            }

            TriggerMode = TriggerModes.Continuous;
            // Takes the first entry of the current trigger list, which follows the allFeatures
            // order (voltage first when the wiring has voltage features); the list must not be
            // empty, or the indexing throws.
            TriggerSource = TriggerFeatures[0];
            TriggerClassification = TriggerClassifications.Rise;
            // Each QuantityParameter resets itself; the comparison above reads the same
            // InitialValue properties.
            TriggerLevel.Initialize();
            DelayCount.Initialize();
            MeasureCount.Initialize();
            Hysteresis.Initialize();

            return isChanged;
        }

        /// <summary>
        /// 基本設定(アラーム設定)のデフォルト値をセットする。
        /// </summary>
        public bool SetDefaultValuesToAlarmSettings()
        {
            var isChanged = false;
            // アラーム設定の差分存在判定(配線方式で上書き)
            var source = K7ddFeaturesSource.GetDefaultAlarmFeatures(WiringMethod);
            // A different count alone marks a change, for example when the default alarm list for
            // the current wiring has a different length.
            if (source.Count != AlarmInfos.Count)
            {
                isChanged = true;
            }
            else
            {
                // Compares position by position, so the same features in another order also count
                // as a change.
                for (var i = 0; i < AlarmInfos.Count; i++)
                {
                    // alarmInfo[i].Features と source[i] の Symbol列の文字列が一致しているかを判断
                    if (AlarmInfos[i].Features.Symbol != source[i].Symbol)
                    {
                        isChanged = true;
                        // The first mismatch is enough to decide the result.
                        break;
                    }
                }
            }

            // Thresholds are not part of the comparison above, yet this call rebuilds every
            // AlarmInfo with default thresholds. Edited thresholds on the default features are
            // therefore reset while the method returns false.
            InitializeAlarmInfos();

            return isChanged;
        }
        #endregion

        /// <summary>
        /// Rebuilds, in this order, the full feature list, the trigger candidates taken from it,
        /// and the logging candidates with fresh statuses. The order matters because
        /// InitializeTriggerFeatures reads allFeatures. Trigger values held by the old trigger
        /// parameters are no longer reachable afterwards.
        /// </summary>
        public void InitializeFeatures()
        {
            // 配線方式に応じた記号と説明の再設定
            InitializeAllFeatures();

            // 配線方式に応じたトリガ項目のリスト内容の再設定
            InitializeTriggerFeatures();

            // 配線方式に応じたロギング対象項目のリスト内容の再設定
            InitializeAllLoggingFeaturesAndStatuses();
        }

        /// <summary>
        /// トリガ測定値と外部トリガ信号値の登録と、測定値と外部トリガ信号値の取得日時の更新を行う。
        /// </summary>
        /// <remarks>
        /// 取得日時が指定されない場合は日時を更新しない。
        /// </remarks>
        public void RegisterTriggerFeaturesValues(List<int> outerTriggerSignal, List<List<double>> featuresValues, DateTime? captureDateTime = null)
        {
            // The caller's list is stored by reference, not copied.
            OuterTriggerSignalSource = outerTriggerSignal;
            // Value lists are matched to TriggerFeatures by position, so featuresValues must be in
            // trigger list order and no longer than that list, or the indexing throws. Entries
            // beyond featuresValues.Count keep their previous values.
            for (var i = 0; i < featuresValues.Count; i++)
            {
                TriggerFeatures[i].Values = featuresValues[i];
            }

            // Passing no date keeps the previous capture time while the values are replaced.
            if (captureDateTime is not null)
            {
                TriggerFeaturesCaptureDateTime = captureDateTime;
            }
        }

        /// <summary>
        /// 測定値と外部トリガ信号値のデータの削除を行う
        /// </summary>
        /// <remarks>
        /// TriggerFeaturesに触れるため、過不足対応のInitializeFeatures直前に使うと問題が起きる。
        /// </remarks>
        public void DeleteTriggerFeatureValues()
        {
            // Clears the values in place through the existing parameters instead of rebuilding the
            // trigger list, so TriggerSource still refers to an entry of the list.
            foreach (var feature in TriggerFeatures)
            {
                // The null-conditional skips parameters that never received a value list.
                feature.Values?.Clear();
            }
            // A new empty list replaces the reference; the list object previously passed to
            // RegisterTriggerFeaturesValues is not cleared.
            OuterTriggerSignalSource = new();
            // Null marks that no trigger capture is held.
            TriggerFeaturesCaptureDateTime = null;
        }

        #region インターフェースの実装
        /// <summary>
        /// K7DD小数点位置の取得
        /// </summary>
        /// <param name="features">測定量</param>
        /// <returns>小数点位置</returns>
        public int GetDecimalPlace(IFeatures? features) => features is null
                                                           ? 0
                                                           : (CurrentInputRange == CurrentInputRanges._0to5A &&
                                                              (features.Name == FeaturesResources.I_RMS ||
                                                               features.Name == FeaturesResources.I_PeakPlus ||
                                                               features.Name == FeaturesResources.I_PeakMinus ||
                                                               features.Name == FeaturesResources.I_Fnd ||
                                                               features.Name == FeaturesResources.P_Act ||
                                                               features.Name == FeaturesResources.P_React ||
                                                               features.Name == FeaturesResources.P_Aprnt)
                                                              ? 3
                                                              : features.Name == FeaturesResources.PF
                                                                ? 2
                                                                : 1);


        /// <summary>
        /// 記録対象の状態記号名のリストを取得する
        /// </summary>
        /// <returns>状態記号名のリスト</returns>
        /// <remarks>
        /// DeviceStatus、MeasureStatusは共通
        /// 3P3W2Mと3P4Wの場合、MonitoringStatusをチャンネル1～3の分だけ返す。
        /// </remarks>
        public List<string> GetLoggingTargetStatusNames()
        {
            // The result lists device status names, then measure status names, then all monitoring
            // names for channel 1, then all for channel 2, then all for channel 3.
            var loggingTargetStatusNames = new List<string>();
            foreach (var statusName in DeviceStatus.GetStatusDetailNames())
            {
                loggingTargetStatusNames.Add(new string(statusName));
            }
            foreach (var statusName in MeasureStatus.GetStatusDetailNames())
            {
                loggingTargetStatusNames.Add(new string(statusName));
            }
            // For any other wiring method, only the device and measure names are returned.
            if (WiringMethod == Measurement.WiringMethods._3P3W2M || WiringMethod == Measurement.WiringMethods._3P4W)
            {
                foreach (var statusName in MonitoringStatus.GetStatusDetailNames())
                {
                    // GetChannelExpression tags each monitoring name with its channel number,
                    // which keeps the three channel sets distinct.
                    loggingTargetStatusNames.Add(new string(K7ddStatuses.GetChannelExpression(statusName, 1)));
                }
                foreach (var statusName in MonitoringStatus.GetStatusDetailNames())
                {
                    loggingTargetStatusNames.Add(new string(K7ddStatuses.GetChannelExpression(statusName, 2)));
                }
                foreach (var statusName in MonitoringStatus.GetStatusDetailNames())
                {
                    loggingTargetStatusNames.Add(new string(K7ddStatuses.GetChannelExpression(statusName, 3)));
                }
            }
            return loggingTargetStatusNames;
        }
        #endregion インターフェースの実装
        #region メソッド
        #region メソッド(static)
        /// <summary>
        /// アラーム閾値設定の過選択判定
        /// </summary>
        /// <param name="pickedFeatures">現在選択されている測定量のIEnumerable</param>
        /// <returns>過選択状態のときTrue</returns>
        public static bool IsOverPicking(IEnumerable<IFeatures> pickedFeatures)
        {
            // Over-picking means strictly more than MaxAlarmFeatureTypes (13) distinct names;
            // exactly 13 is still allowed.
            var (count, limit) = CountForAlarmTypesLimit(pickedFeatures);
            return count > limit;
        }

        /// <summary>
        /// アラーム閾値設定で追加選択が可能かの判定
        /// </summary>
        /// <param name="pickedFeatures">現在選択されている測定量のIEnumerable</param>
        /// <returns>追加選択が可能なときTrue</returns>
        public static bool CanPickMore(IEnumerable<IFeatures> pickedFeatures)
        {
            var (count, limit) = CountForAlarmTypesLimit(pickedFeatures);
            // For example, 12 distinct names give true and 13 give false, because the limit is
            // already reached; features sharing a Name count once.
            return count < limit;
        }

        /// <summary>
        /// アラーム閾値設定時の選択数と選択可能数を取得し、ValueTupleで返す。
        /// </summary>
        /// <param name="pickedFeatures">現在選択されている測定量のIEnumerable</param>
        /// <returns>アラーム閾値設定時の選択数と選択可能数を格納したValueTuple値</returns>
        public static (int count, int limit) CountForAlarmTypesLimit(IEnumerable<IFeatures> pickedFeatures) =>
            (pickedFeatures.Select(x => x.Name).Distinct().Count(), MaxAlarmFeatureTypes);

        /// <summary>
        /// Turns null into an empty array and drops exact zeros; for example, {0, 1.5, 0, 2} yields
        /// {1.5, 2}. A non-null input is filtered lazily, so the result reflects the source as it
        /// is when enumerated.
        /// </summary>
        public static IEnumerable<double> GetValidMeasurementData(IEnumerable<double> values)
        {
            return values is null
                ? Array.Empty<double>()
                : values.Where(x => x != 0);
        }
        #endregion メソッド(static)

        #region メソッド(internal)
        /// <summary>
        /// Compares the product code words against two accepted sequences. The whole sequence must
        /// match, length included, so a shorter or longer array gives false, and a null array makes
        /// SequenceEqual throw.
        /// </summary>
        internal static bool IsK7ddPq(ushort[] productCodes)
        {
            // The two accepted sequences differ only in their last element.
            var product_code_K7DD = new ushort[] { 0x0454, 0x9734, 0x7766, 0x4600 };
            var product_code_K7DD_optional = new ushort[] { 0x0454, 0x9734, 0x7766, 0x5300 };

            return productCodes.SequenceEqual(product_code_K7DD)
                || productCodes.SequenceEqual(product_code_K7DD_optional);
        }
        #endregion メソッド(internal)

        #region メソッド(private)
        /// <summary>
        /// 機種名の取得
        /// </summary>
        /// <returns>機種名</returns>
        private string GetModelName()
        {
            // Only PQ has a name; any other model yields an empty string.
            return Model switch
            {
                K7ddModels.PQ => "K7DD-PQ",
                _ => string.Empty
            };
        }

        /// <summary>
        /// 機能バージョンの取得
        /// </summary>
        /// <returns>機能バージョン</returns>
        private string GetVersion()
        {
            // If either part is missing, for example before SetVersion has been called, the
            // version text is empty.
            if (MajorRevision == null || MinorRevision == null)
            {
                return string.Empty;
            }

            // For example, major 1 and minor 10 give "1.10".
            return $"{MajorRevision}.{MinorRevision}";
        }

        // Device情報の初期設定用の処理。
        // 起動時は呼び出しが必要になるとともに、配線方式の変更で再度行わなければならないため、メソッドにまとめている。
        /// <summary>
        /// ロギング対象の測定量情報LoggingTargetK7ddFeaturesInfoを、配線方式に応じた基本のロギング測定量で構築しなおします。
        /// </summary>
        /// <param name="needConstruction">構築が必要か否かのフラグ</param>
        private void InitializeLoggingTargetInfo(bool needConstruction)
        {
            // False keeps the current logging target selection. Callers pass true on construction,
            // on a wiring method change and on a current range change.
            if (needConstruction)
            {
                // Copies the basic set for the current wiring into a new list, so edits to the
                // selection do not reach the sequence returned by GetBasicLoggingFeatures.
                LoggingTargetK7ddFeaturesInfo = new(K7ddFeaturesSource.GetBasicLoggingFeatures(WiringMethod));
            }
        }

        /// <summary>
        /// 配線方式に応じて測定量リストを再設定する。
        /// </summary>
        private void InitializeAllFeatures()
        {
            // Replaced with a new list, so a reference obtained earlier from AllFeatures keeps the
            // old content.
            allFeatures = new();

            // 3P3W2M、3P4Wの場合のみ電圧系列を設定する
            // 電圧系列
            if (WiringMethod == Measurement.WiringMethods._3P3W2M || WiringMethod == Measurement.WiringMethods._3P4W)
            {
                // Voltage features come first, then current, then other. This order carries into
                // the trigger list and decides which entry TriggerFeatures[0] is.
                foreach (var feature in K7ddFeaturesSource.GetVoltageFeatures(WiringMethod))
                {
                    allFeatures.Add(feature);
                }
            }

            // 電流系列
            foreach (var feature in K7ddFeaturesSource.GetCurrentFeatures(WiringMethod))
            {
                allFeatures.Add(feature);
            }

            // その他系列
            foreach (var feature in K7ddFeaturesSource.GetOtherFeatures(WiringMethod))
            {
                allFeatures.Add(feature);
            }
        }

        /// <summary>
        /// トリガ測定量リストの再構築
        /// </summary>
        private void InitializeTriggerFeatures()
        {
            var triggerFeatures = new List<LoggingParameter>();
            // With a null list, the trigger list simply becomes empty.
            if (allFeatures != null)
            {
                // Only features that pass IsTriggerFeatures are wrapped, each in a new
                // LoggingParameter whose decimal place follows the current range; under 0 to 5 A,
                // an I_RMS entry gets 3 and a PF entry gets 2.
                triggerFeatures.AddRange(allFeatures.Where(IsTriggerFeatures).Select(x => new LoggingParameter(x) {DecimalPlace = GetDecimalPlace(x)}));
            }
            // Replacing the source drops any trigger values registered on the previous parameters.
            TriggerFeaturesSource = triggerFeatures;
        }

        /// <summary>
        /// ロギング対象項目選択用のall_qualityに準じた測定量リストを、記録状態データ(記録中データ)の初期化と合わせて再構築する。
        /// </summary>
        private void InitializeAllLoggingFeaturesAndStatuses()
        {
            // Recorded time stamps are discarded together with K7ddStatuses at the end of this
            // method.
            TimeStamps = new();
            AllLoggingFeaturesSource = new();


            // 3P3W2M、3P4Wの場合のみ電圧系列を設定する
            // 電圧系列
            if (WiringMethod == Measurement.WiringMethods._3P3W2M || WiringMethod == Measurement.WiringMethods._3P4W)
            {
                var voltageFeatures = K7ddFeaturesSource.GetVoltageFeatures(WiringMethod);
                // Assigned only for the two wirings that have voltage features; for other wirings,
                // K7ddVoltageFeaturesInfo is not reassigned here.
                K7ddVoltageFeaturesInfo = voltageFeatures;
                foreach (var feature in voltageFeatures)
                {
                    // Each source feature gets its own LoggingParameter, with the decimal place
                    // for the current range.
                    LoggingParameter parameter = new(feature) { DecimalPlace = GetDecimalPlace(feature) };
                    AllLoggingFeaturesSource.Add(parameter);
                }
            }

            // 電流系列
            var currentFeatures = K7ddFeaturesSource.GetCurrentFeatures(WiringMethod);
            // Current and other features are taken for every wiring method, in the same voltage,
            // current, other order used by allFeatures.
            K7ddCurrentFeaturesInfo = currentFeatures;
            foreach (var feature in currentFeatures)
            {
                LoggingParameter parameter = new(feature) { DecimalPlace = GetDecimalPlace(feature) };
                AllLoggingFeaturesSource.Add(parameter);
            }

            // その他系列
            var otherFeatures = K7ddFeaturesSource.GetOtherFeatures(WiringMethod);
            K7ddOtherFeaturesInfo = otherFeatures;
            foreach (var feature in otherFeatures)
            {
                LoggingParameter parameter = new(feature) { DecimalPlace = GetDecimalPlace(feature) };
                AllLoggingFeaturesSource.Add(parameter);
            }

            // A new K7ddStatuses empties the device status history, so LowerAlarmRaised and
            // HigherAlarmRaised read false until new statuses are added.
            K7ddStatuses = new();
        }

        /// <summary>
        /// Matches by Name, so every channel of V_RMS, I_RMS and FREQ qualifies, as do P_Act and
        /// PF. These five groups are the ones GetTriggerSourceIndex and SetTriggerSource map to
        /// indices.
        /// </summary>
        private static bool IsTriggerFeatures(Features features) =>
            features.Name == FeaturesResources.V_RMS ||
            features.Name == FeaturesResources.I_RMS ||
            features.Name == FeaturesResources.P_Act ||
            features.Name == FeaturesResources.PF ||
            features.Name == FeaturesResources.FREQ;

        /// <summary>
        /// Applies the source's decimal place to both TriggerLevel and Hysteresis; a null parameter
        /// or null Features gives 0.
        /// </summary>
        private void ResetDecimalPlace(LoggingParameter? parameter)
        {
            // Returns without change while either parameter is unassigned, as on an instance whose
            // property initializers have not run, which is how DataContract deserialization
            // creates objects.
            if (TriggerLevel == null || Hysteresis == null)
            {
                return;
            }

            var decimalPlace = GetDecimalPlace(parameter?.Features);
            TriggerLevel.DecimalPlace = decimalPlace;
            Hysteresis.DecimalPlace = decimalPlace;
        }

        /// <summary>
        /// トリガソースの取得
        /// </summary>
        /// <returns>トリガソースの一覧番号</returns>
        private int GetTriggerSourceIndex()
        {
            if (TriggerSource == null)
            {
                // A null source reads as 0, the same index as voltage RMS channel 1.
                return 0;
            }

            // 電圧RMS
            if (TriggerSource.Features.Symbol.Body == K7ddFeaturesSource.Voltage && TriggerSource.Features.Symbol.Subscript == K7ddFeaturesSource.RMS)
            {
                // Voltage RMS channels 1 to 3 map to indices 0 to 2.
                return TriggerSource.Features.Symbol.ChannelIndex - 1;
            }

            // 電流RMS
            if (TriggerSource.Features.Symbol.Body == K7ddFeaturesSource.Current && TriggerSource.Features.Symbol.Subscript == K7ddFeaturesSource.RMS)
            {
                // Current RMS channels 1 to 3 map to indices 3 to 5; for example, channel 2 gives
                // 4.
                return TriggerSource.Features.Symbol.ChannelIndex + 2;
            }

            // 周波数
            if (TriggerSource.Features.Symbol.Body == K7ddFeaturesSource.Frequency)
            {
                // Frequency channels 1 to 3 map to indices 6 to 8.
                return TriggerSource.Features.Symbol.ChannelIndex + 5;
            }


            // 有効電力
            if (TriggerSource.Features.Symbol.Body == K7ddFeaturesSource.Power && TriggerSource.Features.Symbol.Subscript == K7ddFeaturesSource.Active)
            {
                // Active power has a single index, whatever its channel.
                return 9;
            }

            // 力率
            if (TriggerSource.Features.Symbol.Body == K7ddFeaturesSource.PowerFactor)
            {
                return 10;
            }

            // Any other source also falls back to 0.
            return 0;
        }

        /// <summary>
        /// トリガソースの設定
        /// </summary>
        /// <param name="index">トリガソースの一覧番号</param>
        private void SetTriggerSource(int index)
        {
            // 電圧RMS
            if (index is >= 0 and <= 2)
            {
                // Reverses GetTriggerSourceIndex: for example, index 1 looks up voltage RMS
                // channel 2. If the current trigger list lacks that entry, FirstOrDefault yields
                // null, and the source becomes null with decimal places 0.
                TriggerSource = TriggerFeaturesSource.FirstOrDefault(s => s.Features.Symbol.Body == K7ddFeaturesSource.Voltage
                                                                          && s.Features.Symbol.Subscript == K7ddFeaturesSource.RMS
                                                                          && s.Features.Symbol.ChannelIndex == index + 1);
            }
            // 電流RMS
            else if (index is >= 3 and <= 5)
            {
                // For example, index 4 looks up current RMS channel 2.
                TriggerSource = TriggerFeaturesSource.FirstOrDefault(s => s.Features.Symbol.Body == K7ddFeaturesSource.Current
                                                                             && s.Features.Symbol.Subscript == K7ddFeaturesSource.RMS
                                                                             && s.Features.Symbol.ChannelIndex == index - 2);
            }
            // 周波数
            else if (index is >= 6 and <= 8)
            {
                // For example, index 8 looks up frequency channel 3.
                TriggerSource = TriggerFeaturesSource.FirstOrDefault(s => s.Features.Symbol.Body == K7ddFeaturesSource.Frequency
                                                                             && s.Features.Symbol.ChannelIndex == index - 5);
            }
            // 有効電力
            else if (index == 9)
            {
                // Takes the first active power entry in trigger list order.
                TriggerSource = TriggerFeaturesSource.FirstOrDefault(s => s.Features.Symbol.Body == K7ddFeaturesSource.Power
                                                                             && s.Features.Symbol.Subscript == K7ddFeaturesSource.Active);
            }
            // 力率
            else if (index == 10)
            {
                TriggerSource = TriggerFeaturesSource.FirstOrDefault(s => s.Features.Symbol.Body == K7ddFeaturesSource.PowerFactor);
            }
        }

        /// <summary>
        /// ロギング対象の測定量の取得
        /// </summary>
        /// <returns>ロギング対象の測定量リスト</returns>
        private IReadOnlyList<LoggingParameter> GetLoggingTargetFeatures()
        {
            var loggingParameters = new List<LoggingParameter>();

            // Iterates the candidate list, so the result keeps the candidate order rather than the
            // order of the selection.
            foreach (var feature in AllLoggingFeatures)
            {
                // Membership is decided by Symbol equality; selected symbols that are missing from
                // the candidates are left out.
                if (LoggingTargetK7ddFeaturesInfo.Any(f => f.Symbol == feature.Features.Symbol))
                {
                    loggingParameters.Add(feature);
                }
            }

            // A new list is built on every read of LoggingTargetFeatures.
            return loggingParameters;
        }

        /// <summary>
        /// アラームの閾値の初期化
        /// </summary>
        private void InitializeAlarmInfos()
        {
            // 配線方式に応じたアラーム対象の測定量の取得
            var source = K7ddFeaturesSource.GetDefaultAlarmFeatures(WiringMethod);
            // Replaced rather than cleared, so earlier references to AlarmInfos keep the old
            // entries.
            AlarmInfos = new();
            // Each default alarm feature gets the Upper classification, DefaultAlarmThreshold
            // (32761) for both threshold arguments, the range -32761 to 32761, and the decimal
            // place for the current input range.
            foreach (var feature in source)
            {
                // デフォルトの小数点位置と上限アラームを基本設定として保持
                AlarmInfos.Add(new AlarmInfo(feature, GetDecimalPlace(feature), AlarmClassifications.Upper, DefaultAlarmThreshold, DefaultAlarmThreshold, MinimumAlarmThreshold, MaximumAlarmThreshold));
            }
        }
        #endregion メソッド(private)
        #endregion メソッド
    }
}
