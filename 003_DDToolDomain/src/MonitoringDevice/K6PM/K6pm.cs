using System.Net;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;
using DDTool.Domain.Common;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM.Settings;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K6PM
{

    #region 型
    /// <summary>
    /// <para>K6pmのエンティティクラス。</para>
    /// <para>K6PMを一意に識別するためのIDを保有します。</para>
    /// The entity class of K6pm
    /// </summary>
    [DataContract(Namespace = "")]
    public class K6pm : Entity, IMonitoringDevice, IDeviceAddress
    {
        #region フィールド
        /// <summary>
        /// <para>温度単位です。</para>
        /// Readable/Writableであるため、値を保持しておく必要があります。
        /// Because of Readble/Writable, must store its value
        /// </summary>
        private TemperatureUnitRange currentTemperatureUnit;

        /// <summary>
        /// <para>予測温度の状態です。</para>
        /// Readable/Writableであるため、値を保持しておく必要があります。
        /// Because of Readble/Writable, must store its value
        /// </summary>
        private PredictedArrivalTimeRange currentArrivalPrediction;

        /// <summary>
        /// <para>アラームのラッチ状態を表す列挙型の値です。</para>
        /// Readable/Writableであるため、値を保持しておく必要があります。
        /// Because of Readble/Writable, must store its value
        /// </summary>
        private AlarmLatchRange currentAlarmLatch = AlarmLatchRange.On;

        /// <summary>
        /// <para>トランジスタ出力の状態です。</para>
        /// Readable/Writableであるため、値を保持しておく必要があります。
        /// Because of Readble/Writable, must store its value
        /// </summary>
        private TransistorOutputTypeRange currentTransistorOutput;

        /// <summary>
        /// <para>動作時間の状態です。</para>
        /// Readable/Writableであるため、値を保持しておく必要があります。
        /// Because of Readble/Writable, must store its value
        /// </summary>
        private UseRunningTimeRange currentUseRunningTime;

        /// <summary>
        /// DevIPAddress のフィールド
        /// </summary>
        private DevIpAddress devIPAddress = new DevIpAddress(string.Empty, new IPAddress(DefaultIpAddress), [], [], IpSettingMethod.STATIC_IP);

        /// <summary>
        /// Tr3出力モード
        /// </summary>
        private Tr3OutputModes tr3OutputMode;
        #endregion

        #region プロパティ
        public static readonly byte[] DefaultIpAddress = [192, 168, 250, 30];

        /// <summary>
        /// <para>警報閾値の下限値です。</para>
        /// Minimum value of Error Setting.
        /// </summary>
        public static readonly int MinimumAlarmThreshold = -32761;

        /// <summary>
        /// <para>警報閾値の上限値です。</para>
        /// Maximum value of Error Setting.
        /// </summary>
        public static readonly int MaximumAlarmThreshold = 32761;

        /// <summary>
        /// <para>警報閾値の初期値です。</para>
        /// Default value of alarm threshold range.
        /// </summary>
        public static readonly int DefaultAlarmThreshold = MaximumAlarmThreshold;

        /// <summary>
        /// <para>警報閾値の最小値の初期値です。</para>
        /// Default value of minimum value that device reports.
        /// </summary>
        public static readonly int DefaultMaxValue = -32761;

        /// <summary>
        /// <para>警報閾値の最大値の初期値です。</para>
        /// Default value of maximum value that device reports.
        /// </summary>
        public static readonly int DefaultMinValue = 32761;

        [DataMember]
        private string MajorRevision { get; set; }

        [DataMember]
        private string MinorRevision { get; set; }

        /// <summary>
        /// <para>機種の型です。</para>
        /// Model of device.
        /// </summary>
        [DataMember]
        public K6pmModels Model { get; private set; }

        /// <summary>
        /// <para>モデル名です。空文字列の場合はあり得ます。</para>
        /// This can be empty string.
        /// </summary>
        public string ModelName => GetModelName();

        /// <summary>
        /// <para>機器の型です。</para>
        /// Type of device.
        /// </summary>
        public string Type { get; }

        /// <summary>
        /// <para>バージョンです。空文字列の場合はあり得ます。</para>
        /// This can be empty string.
        /// </summary>
        public string Version => GetVersion();

        /// <summary>
        /// <para>IPアドレスです。アドレスのオクテットを"."で区切った4桁の数値です。</para>
        /// IP Address of device.
        /// Formed by 4 octets numbers combined with "."
        /// </summary>
#pragma warning disable CA1507 // デシリアライズ用のPropertyとして使用するので不要な警告を無視
        [DataMember]
        public string IpAddressText
        {
            get => IpAddress.ToString();
            set
            {
                if (!IPAddress.TryParse(value, out var parsed) || parsed is null)
                {
                    IpAddress = new IPAddress(DefaultIpAddress);
                }
                else
                {
                    IpAddress = parsed;
                }
            }
        }
#pragma warning restore CA1507

        /// <summary>
        /// <para>基本設定が完了しているかどうかを判定します。</para>
        /// Judge that the basic settings of the device have been complete.
        /// </summary>
        public bool IsBasicSettingsCompleted => IsCommunicationSettingsCompleted && IsInitialSettingsCompleted && IsTriggerSettingsCompleted;

        /// <summary>
        /// <para>通信設定の基本設定が完了していれば、trueを返します。</para>
        /// 通信設定がなされていない場合は、self.IsDeviceのプロパティの値を元に初期値情報を取得する仕様です。
        /// Return true when the communication settings are complete.
        /// When the communication setting data is not set, acquires setting data based the value of IsDevice in self.
        /// </summary>
        [DataMember]
        public bool IsCommunicationSettingsCompleted { get; set; }

        /// <summary>
        /// <para>初期設定のタブで設定が完了していれば、trueを返します。</para>
        /// 初期設定がなされていない場合は、True/Falseどちらを入れても問題ありません。
        /// Return true when the Tooltipsettingdata in Initialsetting is complete.
        /// When the initial setting data is not set, it is OK to enter true/false.
        /// </summary>
        [DataMember]
        public bool IsInitialSettingsCompleted { get; set; }

        /// <summary>
        /// <para>トリガー設定のタブで設定が完了していれば、trueを返します。</para>
        /// 基本設定がなされていない場合は、True/Falseどちらを入れても問題ありません。
        /// Return true when the Triggersettingdata in Initialsetting is complete.
        /// When the trigger setting data is not set, it is K to enter true/false.
        /// </summary>
        [DataMember]
        public bool IsTriggerSettingsCompleted { get; set; }

        /// <summary>
        /// <para>警報設定のタブで設定が完了していれば、trueを返します。</para>
        /// 警報の設定がなされていない場合は、True/Falseどちらを入れても問題ありません。
        /// Return true when the alarm setting data is complete.
        /// When the triggersetting data is not set, it is OK to enter true/false.
        /// </summary>
        [DataMember]
        public bool IsAlarmSettingsCompleted { get; set; }

        /// <summary>
        /// <para>ロギングの設定対象のフィーチャー</para>
        /// Features of logging settings.
        /// </summary>
        public IReadOnlyList<LoggingParameter> LoggingTargetFeatures => this.GetLoggingTargetFeatures();

        /// <summary>
        /// <para>ロギングのすべてのフィーチャー</para>
        /// All featrues of logging.
        /// </summary>
        public IReadOnlyList<LoggingParameter> AllLoggingFeatures => AllLoggingFeaturesSource;

        /// <summary>
        /// <para>温度単位の状態です。</para>
        /// State of temperature unit
        /// </summary>
        [DataMember]
        public TemperatureUnitRange CurrentTemperatureUnit
        {
            get => this.currentTemperatureUnit;
            set => this.currentTemperatureUnit = value;
        }

        /// <summary>
        /// <para>予測温度の状態です。</para>
        /// State of predicted temerature
        /// </summary>
        [DataMember]
        public PredictedArrivalTimeRange CurrentArrivalPrediction
        {
            get => this.currentArrivalPrediction;
            set => this.currentArrivalPrediction = value;
        }

        /// <summary>
        /// <para>アラームのラッチ状態を表す列挙型の値です。</para>
        /// State of AlarmLatch.
        /// </summary>
        [DataMember]
        public AlarmLatchRange CurrentAlarmLatch
        {
            get => this.currentAlarmLatch;
            set => this.currentAlarmLatch = value;
        }

        /// <summary>
        /// <para>トランジスタ出力の状態です。</para>
        /// State of transistor output.
        /// </summary>
        [DataMember]
        public TransistorOutputTypeRange CurrentTransistorOutput
        {
            get => this.currentTransistorOutput;
            set => this.currentTransistorOutput = value;
        }

        /// <summary>
        /// <para>動作時間の状態です。</para>
        /// State of operating hours.
        /// </summary>
        [DataMember]
        public UseRunningTimeRange CurrentUseRunningTime
        {
            get => this.currentUseRunningTime;
            set => this.currentUseRunningTime = value;
        }

        [DataMember]
        public K6pmLoggingIntervals LoggingInterval { get; set; }

        [DataMember]
        public Tr3OutputModes Tr3OutputMode
        {
            get => this.tr3OutputMode;
            set => this.tr3OutputMode = value;
        }

        [DataMember]
        public DevIpAddress DevIpAddress
        {
            get => this.devIPAddress;
            set => this.devIPAddress = value;
        }

        /// <summary>
        /// 現在のセンサ番号をIntで表現する
        /// 1 ~ 31 or 0(device info)
        /// </summary>
        public int CurrentSensorNoInt => int.Parse(CurrentSensorNo);

        /// <summary>
        /// 现在是01~31
        /// </summary>
        [DataMember]
        public string CurrentSensorNo { get; set; } = "00";

        private int CurrentSensorIndex => (int.Parse(CurrentSensorNo) - 1);

        /// <summary>
        /// <para>出力項目の設定対象に設定可能なセンサの配列</para>
        /// Sensors that can be set for logging.
        /// </summary>
        public IReadOnlyList<int> ListSensorSettingBasicCompleted => this.ListSensorSettingBasicCompletedSource;

        [DataMember]
        private List<int> ListSensorSettingBasicCompletedSource { get; set; } = [];

        [DataMember]
        public List<string> ListSensorSettingAlarmCompleted = [];

        [DataMember]
        public List<SensorInfo> DeviceInfoList { get; set; } = [];

        public SensorInfo CurrentSensorInfo
        {
            get
            {
                if (this.CurrentSensorIndex < 0 || this.CurrentSensorIndex >= this.DeviceInfoList.Count)
                {
                    return new SensorInfo(this.Id.ToString(), this.CurrentSensorNo);
                }

                return this.DeviceInfoList[this.CurrentSensorIndex];
            }
        }

        /// <summary>
        /// <para>Singal of Lower alarm on Indicator(red)</para>
        /// </summary>
        public string LowerAlarmExpression
        {
            get
            {
                if (!this.LowerAlarmIndicatorBlinking())
                {
                    return Resources.TemperatureAlarmThreshold1;
                }
                else
                {
                    return Resources.Info_K6pmLowerAlarmBlinking;
                }
            }

        }

        /// <summary>
        /// <para>Singal of Higher alarm on Indicator(red)</para>
        /// </summary>
        public string HigherAlarmExpression
        {
            get
            {
                if (!this.HigherAlarmIndicatorBlinking())
                {
                    return Resources.TemperatureAlarmThreshold2;
                }
                else
                {
                    return Resources.Info_K6pmHigherAlarmBlinking;
                }
            }
        }

        // UI仕様書 A11章
        public bool LowerAlarmRaised
        {
            get
            {
                var maiUnitStatus = this.K6pmStatuses.MainUnitStatuses.LastOrDefault();
                if (maiUnitStatus == null)
                {
                    return false;
                }

                return maiUnitStatus.Threshold1Exceeded;
            }
        }

        // UI仕様書 A11章
        public bool HigherAlarmRaised
        {
            get
            {
                var maiUnitStatus = this.K6pmStatuses.MainUnitStatuses.LastOrDefault();
                if (maiUnitStatus == null)
                {
                    return false;
                }

                return maiUnitStatus.Threshold2Exceeded;
            }
        }

        public bool AlarmIndicatorBlinking => this.HigherAlarmIndicatorBlinking() || this.LowerAlarmIndicatorBlinking();

        public bool IsDisconnected { get; set; }

        public object LockObj { get; set; } = new object();
        #endregion

        #region pointer
        [DataMember]
        public Models ModelsType { get; set; } = Models.K6PM;
        public IPAddress IpAddress { get; set; } = new IPAddress(DefaultIpAddress);

        /// <summary>
        /// <para>ロギング設定実行時にロギング対象のフィーチャーを格納するリストです。</para>
        /// A list for storing features for logging when execute logging setting.
        /// </summary>
        [DataMember]
        public List<K6pmSensorSource> LoggingTargetFeaturesInfo { get; set; } = [];

        /// <summary>
        /// <para>ロギングで設定できるフィーチャーを格納するリストです。</para>
        /// この値をビューで利用してください。
        /// A list for stroing features that can be set for logging.
        /// Use this data in the view.
        /// </summary>
        [DataMember]
        private List<LoggingParameter> AllLoggingFeaturesSource { get; set; } = [];

        /// <summary>
        /// <para>アラーム設定情報を格納するリストです。</para>
        /// A list for storing information about alarm settings.
        /// </summary>
        [DataMember]
        public List<AlarmInfo> AlarmInfos { get; set; } = [];

        /// <summary>
        /// K6PMステータス
        /// </summary>
        public K6pmStatuses K6pmStatuses { get; private set; } = new K6pmStatuses();

        public List<DateTime> TimeStamps { get; set; } = [];
        #endregion

        #region コンストラクタ
        /// <summary>
        /// K6PM初期化関数
        /// </summary>
        /// <param name="model">デバイスのモデル</param>
        public K6pm(K6pmModels model = K6pmModels.TH) : base(Guid.NewGuid())
        {
            this.Model = model;
            this.DevIpAddress = new DevIpAddress(this.Id.ToString(), IPAddress.Any, IPAddress.Any.GetAddressBytes(), IPAddress.Any.GetAddressBytes(), IpSettingMethod.STATIC_IP);

            this.InitSensorInfoList(31);
        }
        #endregion

        #region メソッド
        #region Abstract method
        /// <summary>
        /// <para>Tr-3出力モードを使用可能かどうかを返します。バージョンドキュメントを参照すること。</para>
        /// Is the Tr-3 output mode available?
        /// </summary>
        /// <returns></returns>
        public bool Tr3OutputModeEnabled()
        {
            if (int.TryParse(this.MajorRevision, out int majorRev)
                && int.TryParse(this.MinorRevision, out int minorRev)
                && (majorRev > 1 || (majorRev == 1 && minorRev >= 1)))
            {
                return true;
            }

            return false;
        }

        public void RefleshSensorBasicSettingsStatus(IEnumerable<SensorStatus> statuses)
        {
            var ListSensorStatusValid = new List<int>();
            foreach (var sensorStatus in statuses)
            {
                if (sensorStatus.IsValid)
                {
                    ListSensorStatusValid.Add(int.Parse(sensorStatus.SensorNo));
                }
            }
            this.ListSensorSettingBasicCompletedSource = ListSensorStatusValid;

            this.InitializeAllLoggingFeaturesAndStatuses();
        }
        #endregion

        #region K6PM specified Method
        /// <summary>
        /// <para>基本設定完了かどうかに関わらず引数で与えたセンサの番号を持つデバイス情報を生成して格納する</para>
        /// Create a device information of The number of sensors given to argument regardless of the basic setting.
        /// </summary>
        /// <param name="sensorCnt">Cunt of sensor</param>
        private void InitSensorInfoList(int sensorCnt)
        {
            for (var i = 1; i <= sensorCnt; i++)
            {
                var ip = i.ToString("D2");
                var info = new SensorInfo(this.Id.ToString(), ip);
                this.DeviceInfoList.Add(info);
            }
        }

        /// <summary>
        /// initial the IpAddress if it's null
        /// </summary>
        public void InitializeAllDataNeeded()
        {
            if (this.DevIpAddress is null || this.DevIpAddress.Address is null)
            {
                this.DevIpAddress = new DevIpAddress(this.Id.ToString(), IPAddress.Any, IPAddress.Any.GetAddressBytes(), IPAddress.Any.GetAddressBytes(), IpSettingMethod.STATIC_IP);
            }
        }

        public void SetVersion(uint majorRevision, uint minorRevision)
        {
            this.MajorRevision = majorRevision.ToString();
            this.MinorRevision = minorRevision.ToString();
        }

        /// <summary>
        /// Return true when values are initialized
        /// </summary>
        /// <returns></returns>
        public bool SetDefaultValuesToCommunicationSettings()
        {
            var isChanged = false;

            if (!this.IpAddress.GetAddressBytes().SequenceEqual(K6pm.DefaultIpAddress) ||
                !this.DevIpAddress.Address.GetAddressBytes().SequenceEqual(IPAddress.Any.GetAddressBytes()) ||
                !this.DevIpAddress.SubnetMask.SequenceEqual(IPAddress.Any.GetAddressBytes()) ||
                !this.DevIpAddress.DefaultGateway.SequenceEqual(IPAddress.Any.GetAddressBytes()))
            {
                isChanged = true;
            }

            this.IpAddress = new IPAddress(K6pm.DefaultIpAddress);
            this.DevIpAddress.SetValue(IPAddress.Any, IPAddress.Any.GetAddressBytes(), IPAddress.Any.GetAddressBytes(), IpSettingMethod.STATIC_IP);

            return isChanged;
        }

        /// <summary>
        /// K6PMにはトリガ設定がないため、既定値に戻す値はない。
        /// </summary>
        public bool SetDefaultValuesToTriggerSettings()
        {
            return false;
        }

        public bool SetDefaultValuesToInitialSettings()
        {
            var isChanged = false;

            if (this.CurrentTemperatureUnit != TemperatureUnitRange.Celcius ||
                this.CurrentArrivalPrediction != PredictedArrivalTimeRange.Off ||
                this.CurrentAlarmLatch != AlarmLatchRange.On ||
                this.CurrentTransistorOutput != TransistorOutputTypeRange.Off ||
                this.CurrentUseRunningTime != UseRunningTimeRange.Off ||
                this.Tr3OutputMode != Tr3OutputModes.ErrorExistence)
            {
                isChanged = true;
            }

            this.CurrentTemperatureUnit = TemperatureUnitRange.Celcius;
            this.CurrentArrivalPrediction = PredictedArrivalTimeRange.Off;
            this.CurrentAlarmLatch = AlarmLatchRange.On;
            this.CurrentTransistorOutput = TransistorOutputTypeRange.Off;
            this.CurrentUseRunningTime = UseRunningTimeRange.Off;
            this.Tr3OutputMode = Tr3OutputModes.ErrorExistence;

            return isChanged;
        }

        #region private method
        private string GetVersion()
        {
            if (string.IsNullOrEmpty(this.MajorRevision) || string.IsNullOrEmpty(this.MinorRevision))
            {
                return string.Empty;
            }

            return this.MajorRevision + "." + this.MinorRevision;
        }

        private string GetModelName()
        {
            switch (this.Model)
            {
                case K6pmModels.TH:
                    return "K6PM-TH";
                default:
                    return string.Empty;
            }
        }
        #endregion
        #endregion

        internal static bool IsK6pmTh(ushort[] productCodes)
        {
            var deviceIdentity = new ushort[] { 512 };
            return productCodes.SequenceEqual(deviceIdentity);
        }

        /// <summary>
        /// <para>ロギング設定実行時にロギング対象のフィーチャーの情報を格納するプロパティです。</para>
        /// この値をビューで利用してください。
        /// A property for stroing information about logging features executing logging setting .
        /// Use this data in the view.
        /// </summary>
        /// <returns>featuresList featuresList</returns>
        private IReadOnlyList<LoggingParameter> GetLoggingTargetFeatures()
        {
            Monitor.Enter(this.LockObj);
            var featuresList = new List<LoggingParameter>();
            try
            {
                if (this.LoggingTargetFeaturesInfo is null)
                {
                    this.LoggingTargetFeaturesInfo = [];
                }
                foreach (var feature in this.AllLoggingFeatures)
                {
                    foreach (var sensor in this.LoggingTargetFeaturesInfo)
                    {
                        if (sensor.ListFeature.Any(f => f.Symbol == feature.Features.Symbol))
                        {
                            featuresList.Add(feature);
                        }
                    }
                }

                return featuresList;
            }
            catch (Exception)
            {
                return featuresList;
            }
            finally
            {
                Monitor.Exit(this.LockObj);
            }
        }

        public void InitializeAllLoggingFeaturesAndStatuses()
        {
            // ロック出来ない場合、 return
            if (this.LockObj is null)
            {
                this.LockObj = new();
            }
            if (!Monitor.TryEnter(this.LockObj))
            {
                return;
            }
            try
            {
                var previousSensorIds = new List<int>();
                if (this.AllLoggingFeaturesSource is null || this.AllLoggingFeaturesSource.Count == 0)
                {
                    this.AllLoggingFeaturesSource = [];
                }
                else
                {
                    var featuresPerSensor = 51;
                    for (var i = 0; i < (this.AllLoggingFeaturesSource.Count / featuresPerSensor); ++i)
                    {
                        previousSensorIds.Add(Convert.ToInt32(this.AllLoggingFeaturesSource[(i * featuresPerSensor) + 1].Features.Symbol.Body));
                    }
                }

                foreach (var sensor in this.ListSensorSettingBasicCompleted)
                {
                    if (!previousSensorIds.Contains(sensor))
                    {
                        var sensorSource = new K6pmSensorSource(sensor);
                        foreach (var sensorFeature in sensorSource.ListFeature)
                        {
                            this.AllLoggingFeaturesSource.Add(new LoggingParameter(sensorFeature));
                        }
                    }
                }

                if (this.K6pmStatuses is null || this.K6pmStatuses.MainUnitStatuses is null)
                {
                    this.K6pmStatuses = new();
                }
            }
            finally
            {
                Monitor.Exit(this.LockObj);
            }
        }

        /// <summary>
        /// <para>ロギング設定実行時にロギング対象のフィーチャーの情報を格納するプロパティを初期化します。ビューからアクセスしないでください。</para>
        /// This method initialize a property for storing information about logging features executing logging setting.
        /// Do not access from the View.
        /// </summary>
        public void InitializeLoggingTargetInfo()
        {
            try
            {
                System.Threading.Monitor.Enter(this.LockObj);
                if (this.LoggingTargetFeaturesInfo is null)
                {
                    this.LoggingTargetFeaturesInfo = [];
                }

                this.LoggingTargetFeaturesInfo.Clear();

                foreach (var sensor in this.ListSensorSettingBasicCompleted)
                {
                    var sensorInfo = new K6pmSensorSource(sensor);
                    this.LoggingTargetFeaturesInfo.Add(sensorInfo);
                }

                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                System.Threading.Monitor.Exit(this.LockObj);
            }
        }

        public List<string> GetLoggingTargetStatusNames()
        {
            var statuses = new List<string>();

            foreach (var status in MainUnitStatus.GetStatusDetailNames())
            {
                statuses.Add(new string(status));
            }

            foreach (var sensor in this.ListSensorSettingBasicCompleted)
            {
                foreach (var status in StatusPerSensor.GetStatusDetailNames(sensor))
                {
                    statuses.Add(new string(status));
                }

                foreach (var status in AlarmStatusPerSensor.GetStatusDetailNames(sensor))
                {
                    statuses.Add(new string(status));
                }
            }

            return statuses;
        }

        public int GetDecimalPlace(IFeatures features)
        {
            if (features is null)
            {
                return 0;
            }

            return 1;
        }

        private bool HigherAlarmIndicatorBlinking()
        {
            var blink = false;
            foreach (var alarms in this.K6pmStatuses.AlarmSensorStatuses.Values)
            {
                var lastAlarm = alarms.LastOrDefault();
                if (lastAlarm is not null)
                {
                    if (lastAlarm.CurrentTemperatureThreshold2 ||
                        lastAlarm.DifferentialTemperatureThresHold2 ||
                        lastAlarm.InternalTemperatureThreshold2)
                    {
                        return false;
                    }

                    if (lastAlarm.PredictedArrivalThreshold2 ||
                        lastAlarm.InternalPredictedThreshold2)
                    {
                        blink = true;
                    }
                }
            }

            return blink;
        }

        private bool LowerAlarmIndicatorBlinking()
        {
            var blink = false;
            foreach (var alarms in this.K6pmStatuses.AlarmSensorStatuses.Values)
            {
                var lastAlarm = alarms.LastOrDefault();
                if (lastAlarm is not null)
                {
                    if (lastAlarm.CurrentTemperatureThreshold1 ||
                        lastAlarm.DifferentialTemperatureThresHold1 ||
                        lastAlarm.InternalTemperatureThreshold1)
                    {
                        return false;
                    }

                    if (lastAlarm.PredictedArrivalThreshold1 ||
                        lastAlarm.InternalPredictedThreshold1)
                    {
                        blink = true;
                    }
                }
            }

            return blink;
        }
        #endregion
    }
    #endregion
}
