/*
 * Models one monitoring device: its communication, initial and alarm settings, its channel
 * parameter list, its logging feature lists, and the latest status snapshots that drive the two
 * alarm lamps. The constructor builds a fixed set of MaximumChannel channel parameters and the
 * full feature lists. Setting MaxNumOfChannels rebuilds only LoggingTargetFeaturesInfo, for the
 * channels in use. The SetDefaultValuesTo… methods reset a group of settings and report whether
 * anything differed from its default. GetAlarmInfo and GetTriggerAlarmInfo turn a feature's symbol
 * and channel into thresholds taken from that channel's parameters.
 */
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;
using DDTool.Domain.Common;
using DDTool.Domain.MonitoringDevice.K7TM.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using static DDTool.Domain.MonitoringDevice.K7TM.Settings.AlarmOutputLevelRange;
using static DDTool.Domain.MonitoringDevice.K7TM.Settings.AlarmPolarityRange;
using static DDTool.Domain.MonitoringDevice.K7TM.Settings.CommunicationParityRange;
using static DDTool.Domain.MonitoringDevice.K7TM.Settings.CommunicationSpeedRange;
using static DDTool.Domain.MonitoringDevice.K7TM.Settings.MaxNumOfChannelRange;

namespace DDTool.Domain.MonitoringDevice.K7TM
{
    /// <summary>
    /// K7TM
    /// </summary>
    [DataContract()]
    [KnownType(typeof(K7tm))]
    public class K7tm : Entity, IMonitoringDevice, IModbusRtuSlave
    {
        #region 結果ファイル出力時の解析項目関する定義

        /// <summary>結果ファイル出力時の解析項目一覧の取得</summary>        
        public IReadOnlyList<LoggingParameter> LoggingTargetFeatures { get { return LoggingTargetFeaturesSource; } }

        /// <summary>結果ファイル出力時の解析項目一覧の取得</summary>        
        public IReadOnlyList<LoggingParameter> AllLoggingFeatures { get { return AllLoggingFeaturesSource; } }

        #endregion

        #region Properties

        /// <summary>
        /// 型式を示す文字列を返すプロパティ
        /// </summary>
        [DataMember()]
        public K7tmModels Model { get; private set; }

        /// <summary>
        /// 機種を示す文字列を返すプロパティ
        /// </summary>
        public string ModelName { get { return GetModelName(); } }

        /// <summary> 種別を示す文字列を返すプロパティ </summary>
        public string Type { get; }

        /// <summary>
        /// メジャーリビジョンを取得/設定するプロパティ
        /// </summary>
        [DataMember()]
        private uint? MajorRevision { get; set; } = null;

        /// <summary>
        /// マイナーリビジョンを取得/設定するプロパティ
        /// </summary>
        [DataMember()]
        private uint? MinorRevision { get; set; } = null;

        /// <summary>
        /// バージョン番号を示す文字列を返すプロパティ
        /// </summary>
        public string Version { get { return GetVersion(); } }
        
        /// <summary>
        /// 機器のIPアドレスを表す文字列
        /// </summary>
        /// <remarks>
        /// <para>このメンバは、MonitoringDeviceManager のシリアライズ対象です。</para>
        /// </remarks>
        [DataMember()]
        public string IpAddressText
        {
            // The address is persisted only through this text form, because IpAddress itself
            // carries no DataMember; reading it formats the current IPAddress object.
            get
            {
                return IpAddress.ToString();
            }
            set
            {
                // 保存されているIPアドレス文字列を読み込んでIPアドレスに反映する
                // 正しいフォーマットでない場合は既定の値を設定する
                IPAddress ipAddress;
                // A string that fails to parse falls back to the default address instead of
                // throwing, so a bad saved value still yields a usable device.
                if (IPAddress.TryParse(value, out ipAddress) == false || ipAddress == null)
                {
                    IpAddress = new IPAddress(DefaultIpAddress);
                }
                else
                {
                    IpAddress = ipAddress;
                }
            }
        }

        /// <summary> 基本設定が完了しているかどうかを示す値を返すプロパティ </summary>
        public bool IsBasicSettingsCompleted { get { return IsCommunicationSettingsCompleted && IsInitialSettingsCompleted && IsTriggerSettingsCompleted; } }
        /// <summary> 使用CH数が2であるかどうかを示す値を返すプロパティ </summary>
        public bool IsTwoCH { get { return MaxNumOfChannels == MaxNumOfChannelRange._2CH; } }
        

        /// <summary>通信設定が完了しているかどうかを示す値を返す</summary>        
        [DataMember()]
        public bool IsCommunicationSettingsCompleted { get; set; } = false;

        /// <summary>初期設定が完了しているかどうかを示す値を返す</summary>        
        [DataMember()]
        public bool IsInitialSettingsCompleted { get; set; } = false;

        /// <summary>トリガ設定が完了しているかどうかを示す値を返す</summary>   
        /// <remarks>
        /// <para>このメンバは、MonitoringDeviceManager のシリアライズ対象です。</para>
        /// </remarks>
        [DataMember()]
        public bool IsTriggerSettingsCompleted { get; set; } = false;

        /// <summary>アラーム設定が完了しているかどうかを示す値を返す</summary>   
        /// <remarks>
        /// <para>このメンバは、MonitoringDeviceManager のシリアライズ対象です。</para>
        /// </remarks>
        [DataMember()]
        public bool IsAlarmSettingsCompleted { get; set; } = false;
        
        /// <summary> 使用CH数を示す列挙型のプロパティ値を返す</summary>        
        [DataMember()]
        public MaxNumOfChannelRange MaxNumOfChannels
        {
            // Exposed through a backing field so that every assignment, including the reset in
            // SetDefaultValuesToInitialSettings, goes through the setter below.
            get { return maxNumOfChannels; }
            set
            {
                // Changing the channel count rebuilds the logging target list for the new count;
                // any earlier choice of target features is discarded.
                maxNumOfChannels = value;

                // 計測対象項目一覧を初期状態に戻す
                InitializeLoggingTargetInfo();            
            }
        }
        /// <summary>
        /// Starts at one channel, the same value that SetDefaultValuesToInitialSettings treats as
        /// the default.
        /// </summary>
        private MaxNumOfChannelRange maxNumOfChannels = MaxNumOfChannelRange._1CH;

        /// <summary>通信速度の値を返す</summary>        
        [DataMember()]
        public CommunicationSpeedRange CommunicationSpeed { get; set; } = _115_2kbps;

        /// <summary>
        /// 通信パリティの値を返す
        /// </summary>
        [DataMember()]
        public CommunicationParityRange CommunicationParity { get; set; } = Even;

        /// <summary>初期遅延時間</summary>        
        [DataMember()]
        public QuantityParameter SendWaitTime { get; private set; } = new QuantityParameter(Properties.Resources.SendWaitTime1, DefaultSendWaitTime, MinimumSendWaitTime, MaximumSendWaitTime);

        /// <summary>RUN積算観測対象を示す列挙型のプロパティ値を返す</summary>        
        [DataMember()]
        public Settings.UseRunningTimeRange UseRunningTime { get; set; }

        /// <summary>計測間隔のプロパティ値を返す</summary>        
        [DataMember()]
        public K7tmLoggingIntervals LoggingInterval { get; set; }

        /// <summary>アラーム・RUN（LOWER）の極性を示す列挙型のプロパティ値を返す</summary>        
        [DataMember()]
        public AlarmPolarityRange AlarmPolarity { get; set; } = NormallyClose;

        /// <summary>アラーム出力レベルを示す列挙型のプロパティ値を返す</summary>        
        [DataMember()]
        public AlarmOutputLevelRange AlarmOutputLevel { get; set; } = Critical;

        /// <summary>機器ステータスのプロパティ値を返す</summary>        
        public K7tmDeviceStatus DeviceStatus { get; set; }

        /// <summary>ステータス情報一覧を返すプロパティ</summary>        
        public K7tmStatuses Statuses { get; private set; } = new K7tmStatuses(MaximumChannel);

        /// <summary>警告時にランプが表示される警報状態の説明文を返す読み取り専用プロパティ</summary>        
        public string LowerAlarmExpression { get { return $"{Properties.Resources.HeaterDeteriorationAlarmWarning} {Properties.Resources.Or} {Properties.Resources.LastResistanceValueChangeRateAlarm}"; } }

        /// <summary>重度警報時にランプが表示される警報状態の説明文を返す読み取り専用プロパティ</summary>        
        public string HigherAlarmExpression { get { return $"{Properties.Resources.HeaterDeteriorationAlarmCritical} {Properties.Resources.Or} {Properties.Resources.HeaterBurnoutAlarm}"; } }

        /// <summary>警告時にランプが表示される警報が発報中かどうかの値を返す読み取り専用プロパティ</summary>        
        public bool LowerAlarmRaised { get { return GetLowerAlarmRaised(); } }

        /// <summary>重度警報時にランプが表示される警報が発報中かどうかの値を返す読み取り専用プロパティ</summary>        
        public bool HigherAlarmRaised { get { return GetHigherAlarmRaised(); } }

        /// <summary>アラーム点滅かどうかを返す</summary>        
        public bool AlarmIndicatorBlinking { get { return false; } }

        /// <summary>設備が存在しないかどうかを表す値</summary>   
        public bool IsDisconnected { get; set; } = false;   // UIの早期検知と、アラーム点滅スレッド内での Model.Device.Statuses.DeviceStatuses.LastOrDefault() とのデータ競合を避けるため、当該機器と通信可能かどうかを表すプロパティは独立して持たせる

        /// <summary>計測対象項目情報一覧を返すプロパティ</summary>        
        [DataMember()]
        public List<K7tmFeatures> LoggingTargetFeaturesInfo { get; set; } = new List<K7tmFeatures>();

        /// <summary>結果ファイル出力時の解析項目一覧</summary>        
        [DataMember()]
        private List<LoggingParameter> LoggingTargetFeaturesSource { get; set; } = new List<LoggingParameter>();

        /// <summary>結果ファイル出力時の解析対象一覧</summary>        
        [DataMember()]
        private List<LoggingParameter> AllLoggingFeaturesSource { get; set; } = new List<LoggingParameter>();

        /// <summary>計測値が取得できた時刻の一覧を返すプロパティ</summary>        
        public List<DateTime> TimeStamps { get; set; } = new List<DateTime>();

        /// <summary>アラーム情報一覧のプロパティ</summary>        
        [DataMember()]
        public List<AlarmInfo> AlarmInfos { get; set; } = new List<AlarmInfo>();

        /// <summary>機種を取得するプロパティ</summary>        
        [DataMember()]
        public Models ModelsType { get; set; } = Models.K7TM;
        
        /// <summary>機器のIPアドレスのプロパティ</summary>        
        public IPAddress IpAddress { get; set; } = new IPAddress(DefaultIpAddress);

        /// <summary>機器のMODBUS slave addressのプロパティ</summary>        
        [DataMember()]
        public QuantityParameter SlaveAddress { get; private set; } = new QuantityParameter(Properties.Resources.SlaveAddress, 1, 1, 99);
        
        /// <summary>チャネルごとの設定パラメータ一覧を取得するプロパティ</summary>        
        [DataMember()]
        public List<K7tmChannelParameter> ChannelParameters { get; set; } = new List<K7tmChannelParameter>();

        #endregion

        #region Constructors

        /// <summary>
        /// 「K7TM」クラスの新しいインスタンスを初期化します
        /// </summary>
        /// <param name="model">型式</param>
        public K7tm(K7tmModels model = K7tmModels.TM) : base(Guid.NewGuid())
        {
            // Order matters: Model is set first, then exactly MaximumChannel channel parameters
            // are created so that later loops indexing up to MaximumChannel find an entry, then
            // the full feature lists and statuses, and finally the target list sized by
            // MaxNumOfChannels.
            Model = model;
            InitializeChannelParameters();
            InitializeAllLoggingFeaturesAndStatuses();
            InitializeLoggingTargetInfo();
        }

        #endregion

        #region Public Methods
        

        /// <summary>
        /// バージョン番号を設定する
        /// </summary>
        /// <param name="majorRevision">メジャーリビジョン</param>
        /// <param name="minorRevision">マイナーリビジョン</param>
        public void SetVersion(uint majorRevision, uint minorRevision)
        {
            // Both parts are stored together, so Version becomes non-empty only after this call.
            MajorRevision = majorRevision;
            MinorRevision = minorRevision;
        }

        /// <summary>
        /// 通信設定を、既定値で設定する
        /// </summary>
        /// <returns>既定値と異なる設定値が含まれているかどうかを表す値</returns>
        public bool SetDefaultValuesToCommunicationSettings()
        {
            // Each check runs before the values are overwritten, so the return value reports the
            // state as it was on entry.
            bool containsNotDefaultValue = false;

            // The address bytes are compared element by element with the default array, because
            // IPAddress instances are not compared here by reference.
            if (IpAddress.GetAddressBytes().SequenceEqual(DefaultIpAddress) == false ||
                SlaveAddress.Value != DefaultSlaveAddress)
            {
                containsNotDefaultValue = true;
            }

            // A new IPAddress is built from the default bytes rather than mutating the existing
            // one.
            IpAddress = new IPAddress(DefaultIpAddress);
            SlaveAddress.SetValue(DefaultSlaveAddress);

            return containsNotDefaultValue;
        }

        /// <summary>
        /// 初期設定値を、既定値で設定する
        /// </summary>
        /// <returns>既定値と異なる設定値が含まれているかどうかを表す値</returns>
        public bool SetDefaultValuesToInitialSettings()
        {
            bool containsNotDefaultValue = false;

            #region 基本構成（Basic Function Setting）

            // Any one of the six basic settings differing from its default marks the whole group
            // as changed.
            if (MaxNumOfChannels != _1CH ||
                CommunicationSpeed != _115_2kbps ||
                CommunicationParity != Even ||
                AlarmPolarity != NormallyClose ||
                AlarmOutputLevel != Critical ||
                UseRunningTime != Settings.UseRunningTimeRange.NotUsed)
            {
                containsNotDefaultValue = true;
            }

            // Assigning through the property also rebuilds LoggingTargetFeaturesInfo for one
            // channel.
            MaxNumOfChannels = _1CH;

            CommunicationSpeed = _115_2kbps;
            CommunicationParity = Even;

            AlarmPolarity = NormallyClose;
            AlarmOutputLevel = Critical;

            UseRunningTime = Settings.UseRunningTimeRange.NotUsed;

            #endregion

            #region 計測時間設定（Monitoring time setting）

            // The wait time is compared by its Value only; its limits of 0 to 99 are fixed at
            // construction and are not reset.
            if (SendWaitTime.Value != DefaultSendWaitTime)
            {
                containsNotDefaultValue = true;
            }

            SendWaitTime.SetValue(DefaultSendWaitTime);

            #endregion

            // Loops over MaximumChannel, not MaxNumOfChannels, so channel 2 is reset even while
            // only one channel is in use; the result is true if any channel reports a non-default
            // value.
            for (int i = 0; i < MaximumChannel; i++)
            {
                if (ChannelParameters[i].SetDefaultValuesToInitialSettings() == true)
                {
                    containsNotDefaultValue = true;
                }
            }

            return containsNotDefaultValue;
        }

        /// <summary>
        /// トリガ設定を、既定値で設定する
        /// </summary>
        /// <returns>既定値と異なる設定値が含まれているかどうかを表す値</returns>
        public bool SetDefaultValuesToTriggerSettings()
        {
            bool containsNotDefaultValue = false;

            return containsNotDefaultValue;
        }

        /// <summary>
        /// 基準抵抗値設定値を、既定値で設定する
        /// </summary>
        /// <returns>既定値と異なる設定値が含まれているかどうかを表す値</returns>
        public bool SetDefaultValuesToReferenceResistanceSettings()
        {
            // Every channel is asked to reset, with no early exit, so all channels are defaulted
            // even after the first one reports a change.
            bool containsNotDefaultValue = false;

            for (int i = 0; i < MaximumChannel; i++)
            {
                if (ChannelParameters[i].SetDefaultValuesToReferenceResistanceSettings() == true)
                {
                    containsNotDefaultValue = true;
                }
            }

            return containsNotDefaultValue;
        }

        /// <summary>
        /// アラーム設定を、既定値で設定する
        /// </summary>
        /// <returns>既定値と異なる設定値が含まれているかどうかを表す値</returns>
        public bool SetDefaultValuesToAlarmSettings()
        {
            bool containsNotDefaultValue = false;

            // Same pattern as the reference resistance reset: all MaximumChannel channels are
            // reset and their flags are OR-ed into one result.
            for (int i = 0; i < MaximumChannel; i++)
            {
                if (ChannelParameters[i].SetDefaultValuesToAlarmSettings() == true)
                {
                    containsNotDefaultValue = true;
                }
            }

            return containsNotDefaultValue;
        }

        /// <summary>
        /// 設備であるかどうかを判断する
        /// </summary>
        /// <param name="productCodes">型式を識別する値</param>
        /// <returns></returns>
        internal static bool IsK7tm(ushort[] productCodes)
        {
            // Both signatures share their first three words and differ only in the last one.
            ushort[] typeTM = { 0x0454, 0x9734, 0x7253, 0x8500 }; // for typeTM 
            ushort[] typeTME = { 0x0454, 0x9734, 0x7253, 0x9200 };
            // Matches only when the array has exactly four elements equal, in order, to one of the
            // two signatures; a longer or shorter array returns false.
            return productCodes.SequenceEqual(typeTM) || productCodes.SequenceEqual(typeTME);
        }

        /// <summary>
        /// 型式文字列を返す
        /// </summary>
        /// <returns></returns>
        private string GetModelName()
        {
            // Only the TM model has a name taken from its enum description; any other model value
            // yields an empty string.
            if (Model == K7tmModels.TM)
            {
                return EnumDisplayTypeConverter.GetEnumDescriptionAttributeValue(K7tmModels.TM);
            }

            return string.Empty;
        }

        /// <summary>
        /// バージョン情報を返す
        /// </summary>
        /// <returns></returns>
        private string GetVersion()
        {
            // Until SetVersion has been called, both revisions stay null and the version text is
            // empty.
            if (MajorRevision == null || MinorRevision == null)
            {
                return string.Empty;
            }

            // For example, major 1 and minor 2 give "1.2".
            return $"{MajorRevision}.{MinorRevision}";
        }

        /// <summary>
        /// 温度法かどうかを示す値を返す
        /// </summary>
        /// <param name="chIndex">チャネル番号</param>
        /// <returns></returns>
        public bool IsTemperatureMethod(byte chIndex)
        {
            // 指定したチャンネルが温度法かどうかを判定する
            if (chIndex == 0) // 全CH
            {
                // Channel 0 means all channels in use: the numeric value of MaxNumOfChannels
                // bounds the scan, and the first channel using the temperature method returns
                // true.
                for (int i = 0; i < (byte)MaxNumOfChannels; i++)
                {
                    if (ChannelParameters[i].IsTemperatureMethod())
                    {
                        return true;
                    }
                }

                return false;
            }
            else if (chIndex <= (byte)MaxNumOfChannels) // 1CH or AnotherCH
            {
                // Channel numbers start at 1 while the list is zero-based, so channel 2 reads
                // ChannelParameters[1].
                return ChannelParameters[chIndex - 1].IsTemperatureMethod();
            }
            else
            {
                // A channel number above the configured count is reported as not using the
                // temperature method, not as an error.
                return false;
            }
        }

        /// <summary>
        /// 指定するチャネルが有効かどうかを示す値を返す
        /// </summary>
        /// <param name="chIndex">チャネル番号</param>
        /// <returns></returns>
        public bool IsValidCH(byte chIndex)
        {
            // Channel 0 also passes this check, matching its meaning of all channels in
            // IsTemperatureMethod.
            return chIndex <= (byte)MaxNumOfChannels;
        }

        /// <summary>
        /// チャネルパラメータ一覧を初期化する
        /// </summary>
        private void InitializeChannelParameters()
        {
            // Replaces the list instead of clearing it, so any references held to the old list no
            // longer see changes.
            ChannelParameters = new List<K7tmChannelParameter>();

            // Channels are numbered from 1 up to MaximumChannel, and each parameter receives its
            // own number.
            for (int chIndex = 1; chIndex <= MaximumChannel; chIndex++)
            {
                ChannelParameters.Add(new K7tmChannelParameter(chIndex));
            }
        }

        /// <summary>
        /// 全ての結果ファイル出力時の解析項目一覧を初期化する
        /// </summary>
        public void InitializeAllLoggingFeaturesAndStatuses()
        {
            // 保持している測定値データを削除する
            TimeStamps = new List<DateTime>();

            // Measured data is discarded here: timestamps and statuses are replaced with empty
            // containers sized for MaximumChannel.
            Statuses = new K7tmStatuses(MaximumChannel);

            AllLoggingFeaturesSource = new List<LoggingParameter>();
            LoggingTargetFeaturesSource = new List<LoggingParameter>();

            // Built for all MaximumChannel channels regardless of MaxNumOfChannels, so
            // AllLoggingFeatures also covers channels that are not in use.
            foreach (K7tmFeatures features in K7tmFeaturesSource.GetAllLoggingFeatures(MaximumChannel))
            {
                var parameter = new LoggingParameter(features);
                parameter.DecimalPlace = K7tmFeaturesSource.GetDecimalPlace(features);

                AllLoggingFeaturesSource.Add(parameter);
                // The same parameter, with its decimal places already set, is added to both lists,
                // so the target list starts out equal to the full list.
                LoggingTargetFeaturesSource.Add(parameter);
            }
        }

        /// <summary>
        /// 新規追加されたパラメーターを初期化する
        /// </summary>
        public void SetDefaultValueToNewAddedParameters()
        {
            // Passes the call to each channel in turn; the device level holds no such parameters
            // of its own.
            foreach (K7tmChannelParameter channelParameter in ChannelParameters)
            {
                channelParameter.SetDefaultValueToNewAddedParameters();
            }
        }

        /// <summary>
        /// ステータス一覧を、結果ファイル出力用の説明文付きで取得する
        /// </summary>
        /// <returns></returns>
        public List<K7tmStatus> GetLoggingTargetStatus()
        {
            // Device-wide statuses go first; channel statuses are gathered separately so that they
            // can be copied once for each channel.
            List<K7tmStatus> deviceStatuses = new List<K7tmStatus>();
            List<K7tmStatus> channelStatuses = new List<K7tmStatus>();

            foreach (K7tmStatus status in K7tmDeviceStatus.GetStatusDetailNames())
            {
                deviceStatuses.Add(status);
            }

            foreach (K7tmStatus status in K7tmMonitoringStatus.GetStatusDetailNames())
            {
                channelStatuses.Add(status);
            }

            foreach (K7tmStatus status in K7tmMeasureStatus.GetStatusDetailNames())
            {
                channelStatuses.Add(status);
            }

            foreach (K7tmStatus status in K7tmAlarmStatus.GetStatusDetailNames())
            {
                channelStatuses.Add(status);
            }

            // Each channel status is repeated for each channel from 1 to the numeric value of
            // MaxNumOfChannels, keeping the same key but taking a channel-specific name and the
            // channel number; with two channels the result is the device statuses, then every
            // channel status for channel 1, then every one for channel 2.
            for (int i = 1; i <= (int)MaxNumOfChannels; i++)
            {
                foreach (K7tmStatus status in channelStatuses)
                {
                    string newExpression = K7tmStatuses.GetChannelExpression(status.Name, i);
                    deviceStatuses.Add(new K7tmStatus(status.Key, newExpression, i));
                }
            }

            return deviceStatuses;
        }

        /// <summary>
        /// 計測対象項目情報一覧を初期化する
        /// </summary>
        public void InitializeLoggingTargetInfo()
        {
            // The null check lets this method run even when the list has not been created, since
            // it is also called from the MaxNumOfChannels setter.
            if (LoggingTargetFeaturesInfo == null)
            {
                LoggingTargetFeaturesInfo = new List<K7tmFeatures>();
            }

            LoggingTargetFeaturesInfo.Clear();

            // Unlike InitializeAllLoggingFeaturesAndStatuses, this list is sized by the channels
            // in use, not by MaximumChannel.
            foreach (K7tmFeatures loggingTargetFeatures in K7tmFeaturesSource.GetAllLoggingFeatures((int)MaxNumOfChannels))
            {
                LoggingTargetFeaturesInfo.Add(loggingTargetFeatures);
            }
        }

        /// <summary>
        /// 指定する特性に対応するアラーム情報を返す
        /// </summary>
        /// <param name="feature">
        /// いずれかのCHの計測特性。対象外の計測特性であった場合、エラーデータであった場合はnullを返す。
        /// </param>
        /// <returns>アラーム情報</returns>
        public AlarmInfo GetAlarmInfo(IFeatures feature)
        {
            // A null feature makes the switch value null, which falls to default and returns null;
            // only the RRVCR body produces alarm information.
            switch (feature?.Symbol.Body)
            {
                // ヒータ劣化評価抵抗値度合アラーム
                case "RRVCR":
                    // ChannelIndex is 1-based, hence the minus one when indexing
                    // ChannelParameters.
                    var chIndex = feature.Symbol.ChannelIndex;
                    int lowerAlarmThreshold = ChannelParameters[chIndex - 1].HeaterDeteriorationAlarmValue_Warning.Value;
                    int higherAlarmThreshold = ChannelParameters[chIndex - 1].HeaterDeteriorationAlarmValue_Critical.Value;

                    // The warning value becomes the lower threshold and the critical value the
                    // higher one, both bounded by the class-wide alarm limits.
                    return new AlarmInfo(feature, K7tmFeaturesSource.GetDecimalPlace(feature), AlarmClassifications.Upper, 
                        lowerAlarmThreshold,
                        higherAlarmThreshold,
                        MinimumAlarmThreshold, MaximumAlarmThreshold);
                // Every other feature body has no alarm defined and gets null.
                default:
                    return null;
            }
        }

        // 注意！！「アラーム」ですが、トリガとしての動作となります
        /// <summary>
        /// 指定する特性に対応するトリガーアラーム情報を返す
        /// </summary>
        /// <param name="feature">
        /// いずれかのCHの計測特性。対象外の計測特性であった場合、エラーデータであった場合はnullを返す。
        /// </param>
        /// <returns>トリガーアラーム情報</returns>
        public AlarmInfo GetTriggerAlarmInfo(IFeatures feature)
        {
            // Checked before the channel index is read, because every branch below dereferences
            // feature.Symbol.
            if (feature == null)
            {
                return null;
            }

            // Converts the 1-based channel number of the symbol to a list index; the lookup
            // happens before the body is checked, so even a body that later returns null still
            // indexes the list.
            var chIndex = feature.Symbol.ChannelIndex - 1;
            var symbol = feature.Symbol;
            var parameter = ChannelParameters[chIndex];

            // 電圧値
            if (symbol.Body == "VOLV" || symbol.Body == "CURV")
            {
                // 測定下限値(%)未満(下回る) If Graph Value < Measurement Lower Limit
                double lowerAlarmThreshold = 0;

                // For example, an input range of 200 and a lower limit of 10 percent give a lower
                // threshold of 20.
                if (symbol.Body == "VOLV")
                {
                    // Measurement Lower Limit(Value) / 100 * Voltage Input Range Value.
                    lowerAlarmThreshold = ((double)parameter.GetVoltageInputRangeValue() * parameter.MeasurementVoltageLowerLimitValue.ValueAsDecimal) / 100;
                }
                else if (symbol.Body == "CURV")
                {
                    // Measurement Lower Limit(Value) / 100 * CT Input Range Value.
                    lowerAlarmThreshold = ((double)parameter.GetCtInputRangeValue() * parameter.MeasurementCurrentLowerLimitValue.ValueAsDecimal) / 100;
                }

                // Voltage and current get a lower threshold only; no higher threshold is passed.
                return new AlarmInfo(feature, 0, AlarmClassifications.Upper,
                    lowerAlarmThreshold, MinimumAlarmThreshold, MaximumAlarmThreshold);
            }
            // 電力値 or ヒータ劣化評価抵抗度合
            else if (symbol.Body == "POWER_CR" || symbol.Body == "RRVCR")
            {
                // 電力安定範囲範囲外 If Graph Value < -1 × Power Stabilization Range
                // 電力安定範囲範囲外 If Graph Value > Power Stabilization Range
                double lowerAlarmThreshold = 0;
                double higherAlarmThreshold = 0;

                if (symbol.Body == "POWER_CR")
                {
                    // The band is symmetric around zero: a stabilization range of 3 gives
                    // thresholds of -3 and 3.
                    lowerAlarmThreshold = -1 * parameter.PowerStabilizationRange.ValueAsDecimal;
                    higherAlarmThreshold = parameter.PowerStabilizationRange.ValueAsDecimal;
                }
                else if (symbol.Body == "RRVCR")
                {
                    // RRVCR uses the same symmetric band, built from the normal fluctuation
                    // deviation instead.
                    lowerAlarmThreshold = -1 * parameter.NormalFluctuationDeviation.ValueAsDecimal;
                    higherAlarmThreshold = parameter.NormalFluctuationDeviation.ValueAsDecimal;
                }

                // Thresholds here are doubles, so the integer limits are cast to match.
                return new AlarmInfo(feature, 0, AlarmClassifications.Upper,
                    lowerAlarmThreshold,
                    higherAlarmThreshold,
                    (double)MinimumAlarmThreshold, (double)MaximumAlarmThreshold);
            }
            // 温度値
            else if (symbol.Body == "TEMPERATURE")
            {
                // 設定温度(正値) - 安定温度範囲 If Graph Value < Temperature Set Point - Temperature Stabilization Range
                // 設定温度(正値) + 安定温度範囲 If Graph Value > Temperature Set Point + Temperature Stabilization Range
                int lowerAlarmThreshold = parameter.TemperatureSetPoint.Value - parameter.TemperatureStabilizationRange.Value;
                // The band is centred on the set point: a set point of 150 with a range of 5 gives
                // 145 and 155.
                int higherAlarmThreshold = parameter.TemperatureSetPoint.Value + parameter.TemperatureStabilizationRange.Value;

                return new AlarmInfo(feature, 0, AlarmClassifications.Upper,
                    lowerAlarmThreshold,
                    higherAlarmThreshold,
                    MinimumAlarmThreshold, MaximumAlarmThreshold);
            }
            else
            {
                // Any other feature body has no trigger defined and gets null.
                return null;
            }
        }

        /// <summary>
        /// 計測開始～計測終了までの間隔を保存する
        /// </summary>
        public void StoreIntervals()
        {
            // Each channel stores its own interval; this method only fans the call out.
            foreach (K7tmChannelParameter channel in ChannelParameters)
            {
                channel.StoreIntervals();
            }
        }

        /// <summary>
        /// 判断に使用したデータ総数を保存する
        /// </summary>
        public void StoreDataCountOnEvaluation()
        {
            // Like StoreIntervals, this fans the call out to each channel.
            foreach (K7tmChannelParameter channel in ChannelParameters)
            {
                channel.StoreDataCountOnEvaluation();
            }
        }

        /// <summary>
        /// 判断に使用する各チャネルの測定結果から計測対象として登録するかどうかの判断に必要なパラメーターを初期化する
        /// </summary>
        public void InitializeRegistrationCondition()
        {
            // Channel conditions are reset first, and then the evaluation timestamps, so the next
            // run starts with no carried-over data.
            foreach (K7tmChannelParameter channel in ChannelParameters)
            {
                channel.InitializeRegistrationCondition();
            }

            // Called here so that the timestamps are always cleared whenever the registration
            // conditions are reset.
            InitialTriggerTimestamps();
        }

        /// <summary>
        /// 判断に使用する各チャネルの測定結果数を初期化する
        /// </summary>
        public void InitialTriggerTimestamps()
        {
            // 計測手順：全体計測再開前にこのメソッドが呼ばれ、EvaluationFeaturesTimeStampsに初期値として残った前回計測値が
            // リアルタイムグラフに描画されないよう、EvaluationFeaturesTimeStamps が取り得るすべてのチャネルを」初期化しておく

            for (int i = 0; i < MaximumChannel; i++)
            {
                K7tmChannelParameter channelParameter = ChannelParameters.ElementAtOrDefault(i); // 本体チャネルが2より小さい場合 ChannelParameters には 2 CH分のパラメーターが存在しないことがある
                if (channelParameter != null)
                {
                    channelParameter.EvaluationFeaturesTimeStamps = new List<DateTime>();
                }
            }
        }

        /// <summary>
        /// 判断に使用する各チャネルのいずれかに計測対象としてに登録するかどうかを判断する状態であるかどうかを取得する
        /// </summary>
        public bool HasRegistarionTarget { get { return GetHasRegistarionTarget(); } }

        /// <summary>
        /// 判断に使用する各チャネルのいずれかに計測対象としてに登録するかどうかを判断する状態であるかどうかを返す
        /// </summary>
        /// <returns></returns>
        public bool GetHasRegistarionTarget()
        {
            // An empty channel list counts as having no registration target.
            if (ChannelParameters.Count == 0)
            {
                return false;
            }

            bool hasRegistarionTargetFeatures = false;

            // The flag is set if any channel is still being evaluated for registration, and the
            // loop visits every channel.
            foreach (K7tmChannelParameter channelParameter in ChannelParameters)
            {
                if (channelParameter.IsRegistrationTargetOnEvaluating == true)
                {
                    hasRegistarionTargetFeatures = true;
                }
            }

            return hasRegistarionTargetFeatures;
        }

        /// <summary>
        /// 対象の全てのチャネルで計測対象として登録が成功したかどうかを取得する
        /// </summary>
        /// <returns></returns>
        public bool AllValidChannelRegistrated()
        {
            // ElementAtOrDefault avoids an exception when a channel is missing; a missing channel
            // compares as not succeeded and returns false.
            if (ChannelParameters.ElementAtOrDefault(0)?.RegistrationStatus != K7tmRegistrationStatus.Succeeded)
            {
                return false;
            }

            // Channel 2 is checked only when two channels are in use, so in one-channel mode its
            // status is ignored.
            if (IsTwoCH)
            {
                if (ChannelParameters.ElementAtOrDefault(1)?.RegistrationStatus != K7tmRegistrationStatus.Succeeded)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>      
        /// 指定する特性の小数桁数を返す
        /// </summary>
        /// <param name="featuresSymbolBody">計測特性種別。FeatureSymbol.Body</param>
        /// <param name="channelNumber">チャネル番号</param>
        public int GetFeaturesDecimalPlace(string featuresSymbolBody, int channelNumber)
        {
            // Searches the full feature list, so channels not in use are also found; an unknown
            // body or channel yields 0 decimal places.
            return AllLoggingFeatures.FirstOrDefault(x => x.Features.Symbol.Body == featuresSymbolBody &&
                                                    x.Features.Symbol.ChannelIndex == channelNumber)?.DecimalPlace ?? 0;
        }

        /// <summary>
        /// 警告時にランプが表示される警報が発報中かどうかの値を返す
        /// </summary>
        /// <returns></returns>
        private bool GetLowerAlarmRaised()
        {
            // Reads only the latest device status; an empty status list makes the null-conditional
            // yield null, which is not true, so the lamp stays off.
            if (Statuses.DeviceStatuses.LastOrDefault()?.HeaterDeteriorationAlarmWarning == true)
            {
                return true;
            }

            if (Statuses.DeviceStatuses.LastOrDefault()?.LastResistanceValueChangeRateAlarm == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 重度警報時にランプが表示される警報が発報中かどうかの値を返す
        /// </summary>
        /// <returns></returns>
        private bool GetHigherAlarmRaised()
        {
            // Same rule as the warning lamp, checked against the critical and burnout flags of the
            // latest status.
            if (Statuses.DeviceStatuses.LastOrDefault()?.HeaterDeteriorationAlarmCritical == true)
            {
                return true;
            }

            if (Statuses.DeviceStatuses.LastOrDefault()?.HeaterBurnoutAlarm == true)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region 各設定値の数値範囲・既定値

        /// <summary>計測数値警報 最小値</summary>
        public static readonly int MinimumAlarmThreshold = -32_761;

        /// <summary>計測数値警報 最大値</summary>
        public static readonly int MaximumAlarmThreshold = 32_761;

        /// <summary>初期遅延時間・既定値</summary>
        public static readonly int DefaultSendWaitTime = 20;

        /// <summary>初期遅延時間・最小値</summary>
        public static readonly int MinimumSendWaitTime = 0;

        /// <summary>初期遅延時間・最大値</summary>
        public static readonly int MaximumSendWaitTime = 99;

        /// <summary>最大CH数 </summary>
        public static readonly byte MaximumChannel = 2;

        /// <summary>機器のIPアドレス・既定値</summary>
        public static readonly byte[] DefaultIpAddress = { 192, 168, 127, 254 };

        /// <summary>機器のMODBUS slave address・既定値</summary>
        public static readonly int DefaultSlaveAddress = 1;

        #endregion
    }
}
