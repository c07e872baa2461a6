/*
 * Runs repeated logging cycles against monitoring devices of several models and appends each
 * cycle's feature values and statuses to the device objects. It also saves, loads and deletes that
 * logged data when the project service raises its data-file events. PrepareBeforeLogging must run
 * before StartLogging, because it builds the connection manager and one queue per distinct IP
 * address that every loop needs. Each StartLogging call loops for one device: it waits its turn in
 * its address's queue, reads through that model's communication service, then sleeps out the rest
 * of the interval. StopLogging sets the shared isLoggingCancelRequested flag, which ends every
 * loop. When an append throws, the Correct methods trim the lists back into step with TimeStamps.
 */
using DDTool.Domain.Analysis;
using DDTool.Application.Common.Interface;
using DDTool.Application.Config;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Common.ExtensionMethod;
using DDTool.Domain.Communication;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Application.DataFile;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace DDTool.Application.Logging
{
    /// <summary>
    /// ロギング機能のサービスです。
    /// </summary>
    public class LoggingService : ILoggingService, IApplicationService
    {
        /// <summary>
        /// プロジェクトサービスです。
        /// </summary>
        private readonly IProjectService projectService;

        /// <summary>
        /// ユーザー設定サービスです。
        /// </summary>
        private readonly IUserConfigService userConfigService;

        /// <summary>
        /// モドバス通信サービスです。
        /// </summary>
        private readonly IModbusCommunicationService modbusCommunicationService;

        /// <summary>
        /// K7DD通信サービスです。
        /// </summary>
        private readonly IK7ddCommunicationService k7ddCommunicationService;

        /// <summary>
        /// K7TM通信サービスです。
        /// </summary>
        private readonly IK7tmCommunicationService k7tmCommunicationService;

        /// <summary>
        /// K7GE通信サービスです。
        /// </summary>
        private readonly IK7geCommunicationService k7geCommunicationService;

        /// <summary>
        /// K6PM通信サービスです。
        /// </summary>
        private readonly IK6pmCommunicationService k6pmCommunicationService;

        /// <summary>
        /// K6CM通信サービスです。
        /// </summary>
        private readonly IK6cmCommunicationService k6cmCommunicationService;

        /// <summary>
        /// KM通信サービスです。
        /// </summary>
        private readonly IKmCommunicationService kmCommunicationService;

        /// <summary>
        /// データファイルサービス
        /// </summary>
        private readonly IDataFileService dataFileService;

        /// <summary>
        /// 接続マネージャです。
        /// </summary>
        private ConnectionManager connectionManager;

        /// <summary>
        /// ロギング中止要求かどうかを取得または設定します。
        /// </summary>
        public bool isLoggingCancelRequested = false;

        /// <summary>
        /// 処理中かどうかを取得または設定します。
        /// </summary>
        public bool IsProcessing
        {
            get
            {
                return this.isProcessing;
            }
            set
            {
                // Setting goes through ChangeIsProcessing, so OnIsProcessingChenged is raised on
                // every assignment, even one that leaves the value unchanged.
                this.ChangeIsProcessing(value);
            }
        }

        /// <summary>
        /// 操作可能かどうかを取得または設定します。
        /// </summary>
        bool IApplicationService.CanOperate => this.CanOperate();

        /// <summary>
        /// ロギング対象のデバイスが実行できるかどうかを取得または設定します。
        /// null の場合は Popup 未表示、表示中は (device, false)、OK 押下後は (device, true) を設定します。
        /// </summary>
        public (IMonitoringDevice device, bool isCanceled)? CanContinue { get; set; } = null;

        #region Timerイベントハンドラで使用する変数群

        /// <summary>
        /// 通信キューの一覧です。
        /// </summary>
        private readonly List<SingleEntryQueue<IPAddress>> singleEntryQueues = new List<SingleEntryQueue<IPAddress>>();

        /// <summary>
        /// Ping実行タイマー
        /// </summary>
        private System.Timers.Timer pingTimer = null;

        #endregion

        /// <summary>
        /// ロギング開始後の待機処理用のキャンセルトークンソース
        /// </summary>
        private CancellationTokenSource loggingWaitCancellationTokenSource = new CancellationTokenSource();

        #region イベントハンドラ

        /// <summary>
        /// Raised by ChangeIsProcessing each time IsProcessing is assigned. PrepareBeforeLogging
        /// sets it to true and StopLogging sets it to false, so handlers see both the start and the
        /// end of a logging run.
        /// </summary>
        public event EventHandler OnIsProcessingChenged;

        /// <summary>
        /// Carries the device and a flag. The flag is false while a device is unreachable or while
        /// its K6PM mode switch or reconnect is being retried. It is true after each cycle in which
        /// a connection was opened and the reads were run, whether or not those reads succeeded.
        /// </summary>
        public event EventHandler<(IMonitoringDevice, bool)> OnLoggingDataUpdated;

        #endregion

        /// <summary>
        /// 処理中かどうかです。
        /// </summary>
        private bool isProcessing = false;

        /// <summary>
        /// ロギングサービスのコンストラクタです。
        /// </summary>
        /// <param name="projectService">プロジェクトサービスです。</param>
        /// <param name="userConfigService">ユーザー設定サービスです。</param>
        /// <param name="communicationServices">通信サービスのコンテナです。</param>
        /// <param name="dataFileService">データファイルサービスです。</param>
        public LoggingService(
            IProjectService projectService,
            IUserConfigService userConfigService,
            CommunicationServiceContainer communicationServices,
            IDataFileService dataFileService)
        {
            this.projectService = projectService;
            // These three project events drive file handling. A save writes each device's logged
            // data into its machine folder, a delete removes data for the device whose id arrives
            // as the sender, and a load refills the device objects from the machine folders.
            this.projectService.DataFileSaveRequest += this.OnDataFileSaveRequested;
            this.projectService.DataFileDeleteRequest += this.OnDataFileDeleteRequested;
            this.projectService.DataFileLoadRequest += this.LoadLoggingData;
            this.userConfigService = userConfigService;
            // Each model's communication service is fetched from the container once, here, by its
            // interface type. The logging loops later pick among these services by the runtime
            // type of the device they log.
            this.k7ddCommunicationService = communicationServices.GetItem<IK7ddCommunicationService>();
            this.k7tmCommunicationService = communicationServices.GetItem<IK7tmCommunicationService>();
            this.k7geCommunicationService = communicationServices.GetItem<IK7geCommunicationService>();
            this.k6pmCommunicationService = communicationServices.GetItem<IK6pmCommunicationService>();
            this.k6cmCommunicationService = communicationServices.GetItem<IK6cmCommunicationService>();
            this.kmCommunicationService = communicationServices.GetItem<IKmCommunicationService>();
            this.modbusCommunicationService = communicationServices.GetItem<IModbusCommunicationService>();
            this.dataFileService = dataFileService;
        }

        /// <summary>
        /// ロギングデータが保存されているかどうかを取得します。
        /// </summary>
        /// <param name="device">対象デバイスです。</param>
        /// <returns>ロギングデータが保存されているかどうかです。</returns>
        bool ILoggingService.LoggingDataLocationExisted(IMonitoringDevice device)
        {
            // True only when a project entry for this device exists and its machine folder is on
            // disk. GetLoggingDataLocation returns null in every other case.
            return this.GetLoggingDataLocation(device) != null;
        }

        /// <summary>
        /// ロギングデータの場所を取得します。
        /// </summary>
        /// <param name="device">対象デバイスです。</param>
        /// <returns>ロギングデータの場所です。</returns>
        string ILoggingService.GetLoggingDataLocation(IMonitoringDevice device) => this.GetLoggingDataLocation(device);

        /// <summary>
        /// ロギングターゲットが存在するかどうかを取得します。
        /// </summary>
        /// <returns>ロギングターゲットが存在するかどうかです。</returns>
        bool ILoggingService.HasLoggingTarget()
        {
            // Stops at the first device whose communication, initial and trigger settings are all
            // complete. An empty device list yields false.
            foreach (var machineAndDevice in this.projectService.Project.MachineAndMonitoringDevices.Items)
            {
                if (IsLoggingTarget(machineAndDevice.MonitoringDevice))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ロギングターゲットのマシーンとデバイスを取得します。
        /// </summary>
        /// <returns>ロギングターゲットのマシーンとデバイスです。</returns>
        List<MachineAndMonitoringDevice> ILoggingService.GetLoggingTargetMachineAndDevices() => this.GetLoggingTargetMachineAndDevices();

        /// <summary>
        /// ロギングターゲットの特徴量を更新します。
        /// </summary>
        /// <param name="loggingInfo">ロギング情報です。</param>
        /// <param name="k7dd">K7DDデバイスです。</param>
        /// <param name="voltageFeatures">電圧の特徴量です。</param>
        /// <param name="currentFeatures">電流の特徴量です。</param>
        /// <param name="otherFeatures">その他の特徴量です。</param>
        void ILoggingService.UpdateLoggingTargetFeatures(LoggingInfo loggingInfo, K7dd k7dd, IEnumerable<IFeatures> voltageFeatures, IEnumerable<IFeatures> currentFeatures, IEnumerable<IFeatures> otherFeatures)
        {
            // Builds one flat list ordered voltage, then current, then other. The order matters
            // because the private UpdateLoggingTargetFeatures compares the new list with the
            // stored one position by position. A null voltage collection is skipped, while the
            // current and other collections go straight to their converters.
            var features = new List<K7ddFeatures>();
            if (voltageFeatures != null)
            {
                features.AddRange(K7ddFeaturesSource.ConvertVoltageFeaturesTo(voltageFeatures));
            }
            features.AddRange(K7ddFeaturesSource.ConvertCurrentFeaturesTo(currentFeatures));
            features.AddRange(K7ddFeaturesSource.ConvertOtherFeaturesTo(otherFeatures));

            UpdateLoggingTargetFeatures(loggingInfo, k7dd, features);
        }

        /// <summary>
        /// ロギングターゲットの特徴量を更新します。
        /// </summary>
        /// <param name="loggingInfo">ロギング情報です。</param>
        /// <param name="km">KMデバイスです。</param>
        /// <param name="voltageFeatures">電圧の特徴量です。</param>
        /// <param name="currentFeatures">電流の特徴量です。</param>
        /// <param name="otherFeatures">その他の特徴量です。</param>
        void ILoggingService.UpdateLoggingTargetFeatures(LoggingInfo loggingInfo, Km km, IEnumerable<IFeatures> voltageFeatures, IEnumerable<IFeatures> currentFeatures, IEnumerable<IFeatures> otherFeatures)
        {
            // Each group is converted only when it has elements, so an empty group adds nothing.
            // Because Any is called on each argument, all three must be non-null. The voltage,
            // current, other order is kept for the same position-by-position comparison as in the
            // K7DD overload.
            var features = new List<KmMeasurements>();
            if (voltageFeatures.Any())
            {
                features.AddRange(KmFeaturesSource.ConvertToVoltageMeasurements(voltageFeatures));
            }

            if (currentFeatures.Any())
            {
                features.AddRange(KmFeaturesSource.ConvertToCurrentMeasurements(currentFeatures));
            }

            if (otherFeatures.Any())
            {
                features.AddRange(KmFeaturesSource.ConvertToOtherMeasurements(otherFeatures));
            }

            UpdateLoggingTargetFeatures(loggingInfo, km, features);
        }

        /// <summary>
        /// ロギングターゲットの特徴量を更新します。
        /// </summary>
        /// <param name="loggingInfo">ロギング情報です。</param>
        /// <param name="k7dd">K7DDデバイスです。</param>
        /// <param name="features">K7DDの特徴量です。</param>
        void ILoggingService.UpdateLoggingTargetFeatures(LoggingInfo loggingInfo, K7dd k7dd, IEnumerable<IFeatures> features)
        {
            // The one mixed collection is handed to all three converters in turn. This keeps the
            // voltage, current, other order of the other K7DD overload ahead of the positional
            // comparison in the private update.
            var k7ddFeatures = new List<K7ddFeatures>();
            k7ddFeatures.AddRange(K7ddFeaturesSource.ConvertVoltageFeaturesTo(features));
            k7ddFeatures.AddRange(K7ddFeaturesSource.ConvertCurrentFeaturesTo(features));
            k7ddFeatures.AddRange(K7ddFeaturesSource.ConvertOtherFeaturesTo(features));

            UpdateLoggingTargetFeatures(loggingInfo, k7dd, k7ddFeatures);
        }

        /// <summary>
        /// ロギングを開始する前の準備を行います。
        /// </summary>
        /// <param name="targetDevices">ロギングターゲットのデバイスです。</param>
        void ILoggingService.PrepareBeforeLogging(List<IMonitoringDevice> targetDevices)
        {
            // CancellationToken のリセット
            this.loggingWaitCancellationTokenSource = new CancellationTokenSource();

            // A fresh token source is created just above because a source cancelled by the last
            // StopLogging stays cancelled, and its token would end every interval wait at once.
            // The flag is cleared so that loops started after this call run until the next
            // StopLogging.
            this.isLoggingCancelRequested = false;

            // A configured value of 0 is replaced by 10, and the result is multiplied by 1000 for
            // the connection manager. For example, 0 becomes 10 and then 10000, while 3 becomes
            // 3000.
            var timeout = this.userConfigService.ConfigObject.LoggingPingIntervalSeconds == 0 ? 10 : this.userConfigService.ConfigObject.LoggingPingIntervalSeconds;
            // A new connection manager is made for each run. Until this method has run once the
            // field is null, and StartLogging then fails with InvalidOperationException.
            this.connectionManager = new ConnectionManager(this.modbusCommunicationService, timeout * 1000);

            // Old queues are discarded before new ones are built, so a queue from a previous run
            // cannot linger for an address that is no longer logged.
            this.singleEntryQueues.Clear();
            this.CreateCommunicationTicketHolders(targetDevices);
            // Set last, after the manager and queues exist, so the change event fires only once
            // the run is ready to start.
            this.IsProcessing = true;
        }

        /// <summary>
        /// 通信キューを作成する。
        /// </summary>
        /// <param name="targetDevices">対象デバイス一覧</param>
        private void CreateCommunicationTicketHolders(List<IMonitoringDevice> targetDevices)
        {
            // Groups devices by IP address, so three devices on two addresses produce two queues,
            // and devices sharing an address take turns in one queue inside StartLogging. Distinct
            // uses IPAddress equality, so equal addresses held in different objects still share a
            // queue.
            var ipAddreses = targetDevices.Select(x => x.IpAddress).Distinct();

            foreach (var ipAddress in ipAddreses)
            {
                // The address becomes the queue's OptionalId. StartLogging and StopLogging later
                // find a device's queue by matching that id with Equals.
                this.singleEntryQueues.Add(new SingleEntryQueue<IPAddress>(ipAddress));
            }
        }

        /// <summary>
        /// ロギングを開始します。
        /// </summary>
        /// <param name="targetDevice">対象デバイスです。</param>
        /// <param name="interval">間隔です。</param>
        /// <returns></returns>
        async Task<CommunicationResults<Exception>> ILoggingService.StartLogging(IMonitoringDevice targetDevice, TimeSpan interval)
        {
            // The device id is this loop's entry in the shared queue. cancelId becomes the queue's
            // own id and is passed to every open, read and close, which is the id StopLogging
            // hands to the Modbus service's Cancel.
            var entrytId = targetDevice.Id;
            var cancelId = Guid.Empty;
            SingleEntryQueue<IPAddress> singleEntryQueue = null;

            // Local to this call, so each StartLogging run switches its K6PM device to monitoring
            // mode only on its first connected cycle. Later cycles of the same run skip that step.
            bool initialCommunicationFinishedForK6pm = false;

            try
            {
                // A missing queue means PrepareBeforeLogging did not include this device's
                // address, and a null manager means it was never called. Both throw, and the catch
                // below turns that into a failed result and a StopLogging for every loop.
                singleEntryQueue = this.singleEntryQueues.FirstOrDefault(x => x.OptionalId.Equals(targetDevice.IpAddress));

                if (singleEntryQueue == null || this.connectionManager == null)
                {
                    throw new InvalidOperationException();
                }

                cancelId = singleEntryQueue.Id;

                // Each pass is one logging cycle. The shared flag is checked here, while waiting
                // for the queue head, after connecting and inside every read. So a StopLogging
                // from any thread, or from any failing loop, ends all cycles at their next check.
                while (this.isLoggingCancelRequested == false)
                {
                    // Taken before queueing, so time spent waiting behind other devices on the
                    // same address counts toward this cycle's interval.
                    var startTime = DateTime.Now;

                    // Joins the address's queue. A false return is treated as a broken queue state
                    // and throws into the catch below.
                    if (false == singleEntryQueue.Entry(entrytId))
                    {
                        throw new InvalidOperationException("at Entry");
                    }

                    while (this.isLoggingCancelRequested == false && false == singleEntryQueue.IsHead(entrytId)) ;

                    // The spin-wait above ends either when this device reaches the head of the
                    // queue or when cancellation is requested. Only the second case breaks out of
                    // the loop here.
                    if (this.isLoggingCancelRequested)
                    {
                        break;
                    }

                    // Opens the address's connection, passing the queue id as the cancel id.
                    var isConnected = await connectionManager.OpenConnection(targetDevice.IpAddress, cancelId);
                    // On a failed connection the device leaves the queue at once, so the next
                    // device on the address can try. The device is marked disconnected and
                    // listeners get a false update. The cycle then falls through to the interval
                    // wait without any reads.
                    if (isConnected == false && this.isLoggingCancelRequested == false)
                    {
                        if (false == singleEntryQueue.Exit(entrytId))
                        {
                            throw new InvalidOperationException("at Exit");
                        }
                        targetDevice.IsDisconnected = true;
                        this.OnLoggingDataUpdated?.Invoke(this, (targetDevice, false));
                    }

                    if (isConnected && this.isLoggingCancelRequested == false)
                    {
                        // Default result for a device that matches none of the types below. No
                        // reads are made for such a device.
                        var results = new CommunicationResults<bool>(false, false, false, false, false);

                        if (targetDevice is K7dd k7dd)
                        {
                            results = await this.ExecuteK7ddLogging(k7dd, cancelId);
                        }
                        else if (targetDevice is K7tm k7tm)
                        {
                            results = await this.ExecuteK7tmLogging(k7tm, cancelId);
                        }
                        else if (targetDevice is K7ge k7ge)
                        {
                            results = await this.ExecuteK7geLogging(k7ge, cancelId);
                        }
                        else if (targetDevice is K6pm k6pm)
                        {
                            results = await this.ExecuteK6pmLogging(k6pm, initialCommunicationFinishedForK6pm, cancelId);
                            // Set after the first call whatever its outcome, so the mode switch is
                            // not repeated in this run even if that first cycle failed.
                            initialCommunicationFinishedForK6pm = true;
                        }
                        else if (targetDevice is K6cm k6cm)
                        {
                            results = await this.ExecuteK6cmLogging(k6cm, cancelId);
                        }
                        else if (targetDevice is Km km)
                        {
                            results = await this.ExecuteKmLogging(km, cancelId);
                        }

                        // After an error, the connection is closed only when no other device waits
                        // behind this one, so a following device on the same address is not cut
                        // off. After a clean cycle, the connection keep is refreshed instead.
                        if (results.IsAnyErrorOccured)
                        {
                            if (singleEntryQueue.HasSubsequent(entrytId) == false)
                            {
                                connectionManager.CloseConnection(targetDevice.IpAddress, cancelId);
                            }
                        }
                        else
                        {
                            connectionManager.RefreshConnectionKeep(targetDevice.IpAddress);
                        }

                        // Leaving the queue here, before the state updates below, lets the next
                        // device on the address start while this loop finishes its bookkeeping.
                        if (false == singleEntryQueue.Exit(entrytId))
                        {
                            throw new InvalidOperationException("at Exit");
                        }

                        // Connection state changes only when not cancelling. A timeout or invalid
                        // response marks the device disconnected, a success with no error marks it
                        // connected, and any other outcome leaves the flag as it was.
                        if (this.isLoggingCancelRequested == false)
                        {
                            if (results.IsTimeout || results.IsInvalidResponse)
                            {
                                targetDevice.IsDisconnected = true;
                            }
                            else if (results.IsSucceeded && !results.IsAnyErrorOccured)
                            {
                                targetDevice.IsDisconnected = false;
                            }
                        }

                        // Raised after every connected cycle, including failed ones, so views
                        // refresh with whatever was appended.
                        OnLoggingDataUpdated?.Invoke(this, (targetDevice, true));

                        // When CanContinue names this device, the loop pauses here, polling every
                        // 100 ms until isCanceled becomes true or logging is cancelled. The
                        // interval clock keeps running during the pause, so if the pause outlasts
                        // the interval the next cycle starts without waiting.
                        if (targetDevice.Id == CanContinue?.device?.Id)
                        {
                            while (!this.isLoggingCancelRequested)
                            {
                                await Task.Delay(100);
                                if (CanContinue?.isCanceled == true)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // The wait targets startTime plus interval. With a 10 s interval and a cycle
                    // that took 4 s, the delay is about 6 s. If the cycle ran past the interval,
                    // no delay is made and the next cycle starts at once.
                    var elapsedTime = startTime.Add(interval);
                    if (DateTime.Now < elapsedTime)
                    {
                        try
                        {
                            // StopLogging cancels this token, which ends the delay with
                            // OperationCanceledException and leaves the loop without waiting out
                            // the interval.
                            await Task.Delay(elapsedTime - DateTime.Now, this.loggingWaitCancellationTokenSource.Token);
                        }
                        catch (OperationCanceledException)
                        {
                            break;
                        }
                    }
                }

                // Reached when the loop ends through the cancel flag or a cancelled wait. A normal
                // stop therefore reports success with no exception.
                return new CommunicationResults<Exception>(true, false, false, false, null);
            }
            catch (Exception ex)
            {
                // An exception in any one device's loop stops logging for every device:
                // StopLogging sets the shared flag, cancels the waits and clears all queues. The
                // exception is returned in the result rather than rethrown.
                this.StopLogging();

                return new CommunicationResults<Exception>(false, false, false, false, ex);
            }
            finally
            {
                // Runs on every exit path. It closes the connection under the queue id and removes
                // the device's entry from its queue, so a loop that ends early does not hold the
                // head and block other devices on its address.
                if (this.connectionManager != null)
                {
                    this.connectionManager.CloseConnection(targetDevice.IpAddress, cancelId);
                }

                if (singleEntryQueue != null)
                {
                    singleEntryQueue.Remove(entrytId);
                }
            }
        }

        /// <summary>
        /// ロギングを中止する。
        /// </summary>
        void ILoggingService.StopLogging() => this.StopLogging();

        /// <summary>
        /// 1分より短いロギング間隔には注意が必要です。
        /// </summary>
        bool ILoggingService.NeedLoggingIntervalPrecaution<T>(T interval)
        {
            // Maps each supported interval form to a TimeSpan. An unrecognised type maps to zero.
            TimeSpan timeSpan = interval switch
            {
                TimeSpan span => span,
                K7ddLoggingIntervals k7ddInterval => k7ddInterval.ToTimeSpan(),
                K6pmLoggingIntervals k6pmInterval => k6pmInterval.ToTimeSpan(),
                K7geLoggingIntervals k7geInterval => k7geInterval.ToTimeSpan(),
                K7tmLoggingIntervals k7tmInterval => k7tmInterval.ToTimeSpan(),
                K6cmLoggingIntervals k6cmInterval => k6cmInterval.ToTimeSpan(),
                KmLoggingIntervals kmInterval => kmInterval.ToTimeSpan(),
                _ => TimeSpan.Zero,
            };

            // True only for a positive span shorter than one minute. Thirty seconds gives true,
            // exactly one minute gives false, and zero, which covers every unrecognised type,
            // gives false.
            return timeSpan > TimeSpan.Zero && timeSpan < TimeSpan.FromMinutes(1);
        }

        #region IApplicationService

        /// <summary>
        /// サービスとして提供する機能に対して操作を行えるかどうかを取得する。
        /// </summary>
        /// <returns>サービスとして提供する機能に対して操作を行える場合はtrue、それ以外の場合はfalse。</returns>
        private bool CanOperate()
        {
            // Always true, so this service never reports its operations as unavailable.
            return true;
        }

        #endregion

        /// <summary>
        /// データファイル保存要求時の処理。
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void OnDataFileSaveRequested(object sender, string e)
        {
            // Folders are created one by one on the calling thread, and each device's export then
            // runs as its own task. The method blocks in WaitAll until all exports finish, and an
            // exception in any task surfaces from WaitAll as an AggregateException.
            var tasks = new List<Task>();
            foreach (var machineAndDevice in this.projectService.Project.MachineAndMonitoringDevices.Items)
            {
                // Devices under the same machine resolve to the same folder, so several export
                // tasks can work in one folder at the same time.
                var machineFolderPath = this.projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id);
                if (!Directory.Exists(machineFolderPath))
                {
                    Directory.CreateDirectory(machineFolderPath);
                }

                // Each foreach iteration has its own machineAndDevice variable, so every task
                // captures its own entry rather than the last one.
                tasks.Add(Task.Run(() =>
                {
                    string folderName = "";

                    if (machineAndDevice.MonitoringDevice is K7dd k7dd)
                    {
                        // A device with no timestamps has nothing logged. Its export is skipped
                        // and its recent file name is left as it was.
                        if (k7dd.TimeStamps == null || k7dd.TimeStamps.Count == 0)
                        {
                            return;
                        }
                        // The current recent file name is passed in, and the name the export
                        // returns replaces it below.
                        folderName = this.dataFileService.ExportK7ddLoggingFile(machineFolderPath, machineAndDevice.LoggingInfo.RecentLoggingFileName, k7dd.TimeStamps, k7dd.AllLoggingFeatures, k7dd.K7ddStatuses);
                    }
                    else if (machineAndDevice.MonitoringDevice is K7ge k7ge)
                    {
                        if (k7ge.TimeStamps == null || k7ge.TimeStamps.Count == 0)
                        {
                            return;
                        }
                        folderName = this.dataFileService.ExportK7geLoggingFile(machineFolderPath, machineAndDevice.LoggingInfo.RecentLoggingFileName, k7ge.TimeStamps, k7ge.LoggingTargetFeatures, k7ge.K7geStatuses, k7ge);
                    }
                    else if (machineAndDevice.MonitoringDevice is K6cm k6cm)
                    {
                        if (k6cm.TimeStamps == null || k6cm.TimeStamps.Count == 0)
                        {
                            return;
                        }
                        folderName = this.dataFileService.ExportK6cmLoggingFile(machineFolderPath, machineAndDevice.LoggingInfo.RecentLoggingFileName, k6cm.TimeStamps, k6cm.LoggingTargetFeatures, k6cm.K6cmStatuses, k6cm);
                    }
                    else if (machineAndDevice.MonitoringDevice is K6pm k6pm)
                    {
                        if (k6pm.TimeStamps == null || k6pm.TimeStamps.Count == 0)
                        {
                            return;
                        }
                        folderName = this.dataFileService.ExportK6pmLoggingFile(machineFolderPath, machineAndDevice.LoggingInfo.RecentLoggingFileName, k6pm.TimeStamps, k6pm.AllLoggingFeatures, k6pm.K6pmStatuses);
                    }
                    else if (machineAndDevice.MonitoringDevice is K7tm k7tm)
                    {
                        if (k7tm.TimeStamps == null || k7tm.TimeStamps.Count == 0)
                        {
                            return;
                        }
                        folderName = this.dataFileService.ExportK7tmLoggingFile(machineFolderPath, machineAndDevice.LoggingInfo.RecentLoggingFileName, k7tm.TimeStamps, k7tm.LoggingTargetFeatures, k7tm.Statuses);
                    }
                    else if (machineAndDevice.MonitoringDevice is Km km)
                    {
                        // KM also requires KmStatuses, which stays null until ExecuteKmLogging or
                        // LoadLoggingData creates it.
                        if (km.TimeStamps == null || km.TimeStamps.Count == 0 || km.KmStatuses == null)
                        {
                            return;
                        }
                        folderName = this.dataFileService.ExportKmLoggingFile(machineFolderPath, machineAndDevice.LoggingInfo.RecentLoggingFileName, km.TimeStamps, km.AllLoggingFeatures, km.KmStatuses);
                    }

                    // Only a null return is skipped. Any other returned name overwrites the
                    // recorded recent name.
                    if (folderName != null)
                    {
                        machineAndDevice.LoggingInfo.RecentLoggingFileName = folderName;
                    }
                }));
            }
            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// データファイル削除要求時の処理。
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void OnDataFileDeleteRequested(object sender, EventArgs e)
        {
            // The sender carries the device id as a Guid. With any other sender, nothing is
            // deleted.
            if (sender is Guid deviceId)
            {
                foreach (var machineAndDevice in this.projectService.Project.MachineAndMonitoringDevices.Items)
                {
                    // The id is matched against the machine-and-device entry's own Id, not the
                    // monitoring device's Id.
                    if (machineAndDevice.Id != deviceId)
                    {
                        continue;
                    }

                    // Deletion on disk is skipped when the path is null or the folder no longer
                    // exists, so a repeated request does nothing there.
                    var machineFolderPath = this.projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id);
                    if (machineFolderPath != null)
                    {
                        if (Directory.Exists(machineFolderPath))
                        {
                            this.dataFileService.DeleteLoggingFile(machineFolderPath);
                        }
                    }

                    // Only a K7DD device has its in-memory features reset here. Other models keep
                    // their logged lists in memory.
                    if (machineAndDevice.MonitoringDevice is K7dd k7dd)
                    {
                        k7dd.InitializeFeatures();
                    }
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// ロギングデータ読込み要求時の処理。
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void LoadLoggingData(object sender, EventArgs e)
        {
            // Each device loads on its own task, and the method blocks until all loads finish. An
            // exception from any load surfaces from WaitAll.
            var tasks = new List<Task>();
            foreach (var machineAndDevice in this.projectService.Project.MachineAndMonitoringDevices.Items)
            {
                tasks.Add(Task.Run(() =>
                {
                    var machineFolderPath = this.projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id);
                    // A device with no machine folder path is skipped and keeps its current
                    // in-memory data.
                    if (machineFolderPath == null)
                    {
                        return;
                    }

                    if (machineAndDevice.MonitoringDevice is K7dd k7dd)
                    {
                        // TimeStamps is replaced with a new list before loading, so loaded
                        // timestamps are not appended to an earlier run's. The feature and status
                        // collections are passed in as they are.
                        k7dd.TimeStamps = new List<DateTime>();
                        this.dataFileService.LoadK7ddLoggingFile(machineFolderPath, k7dd.TimeStamps, k7dd.AllLoggingFeatures, k7dd.K7ddStatuses);
                    }
                    else if (machineAndDevice.MonitoringDevice is K7ge k7ge)
                    {
                        k7ge.TimeStamps = new List<DateTime>();
                        this.dataFileService.LoadLoggingFile(machineFolderPath, k7ge.TimeStamps, k7ge.LoggingTargetFeatures, k7ge.K7geStatuses, k7ge);
                    }
                    else if (machineAndDevice.MonitoringDevice is K6cm k6cm)
                    {
                        k6cm.TimeStamps = new List<DateTime>();
                        this.dataFileService.K6cmLoadLoggingFile(machineFolderPath, k6cm.TimeStamps, k6cm.LoggingTargetFeatures, k6cm.K6cmStatuses, k6cm.Model);
                    }
                    else if (machineAndDevice.MonitoringDevice is K6pm k6pm)
                    {
                        k6pm.TimeStamps = new List<DateTime>();
                        this.dataFileService.LoadK6pmLoggingFile(machineFolderPath, k6pm.TimeStamps, k6pm.AllLoggingFeatures, k6pm.K6pmStatuses);
                    }
                    else if (machineAndDevice.MonitoringDevice is K7tm k7tm)
                    {
                        k7tm.TimeStamps = new List<DateTime>();
                        this.dataFileService.LoadLoggingFile(machineFolderPath, k7tm.TimeStamps, k7tm.LoggingTargetFeatures, k7tm.Statuses);
                    }
                    else if (machineAndDevice.MonitoringDevice is Km km)
                    {
                        km.TimeStamps = new List<DateTime>();
                        // KM also gets a fresh KmStatuses, which the save path requires to be
                        // non-null before it exports KM data.
                        km.KmStatuses = new KmStatuses();
                        this.dataFileService.LoadKmLoggingFile(machineFolderPath, km.TimeStamps, km.AllLoggingFeatures, km.KmStatuses);
                    }
                }));
            }
            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// ロギングターゲットのマシーンとデバイスを取得します。
        /// </summary>
        /// <returns>ロギングターゲットのマシーンとデバイスです。</returns>
        public List<MachineAndMonitoringDevice> GetLoggingTargetMachineAndDevices()
        {
            // Filters the project's entries with IsLoggingTarget and keeps their order. The result
            // is a new list, so later changes to the project list do not show up in it.
            return this.projectService.Project
                .MachineAndMonitoringDevices
                .Items
                .Where(x => IsLoggingTarget(x.MonitoringDevice))
                .ToList();
        }

        /// <summary>
        /// ロギングターゲットのデバイスを取得します。
        /// </summary>
        /// <returns>ロギングターゲットのデバイスです。</returns>
        public List<IMonitoringDevice> GetLoggingTargetDevices()
        {
            // Uses the same filter but keeps only the devices. StopLogging and IsConnectDevice
            // rebuild this list on each call, so a device whose settings become incomplete during
            // a run is left out of them.
            return this.GetLoggingTargetMachineAndDevices()
                .Select(x => x.MonitoringDevice)
                .ToList();
        }

        /// <summary>
        /// ロギングターゲットかどうかを取得します。
        /// </summary>
        /// <param name="monitoringDevice">監視デバイスです。</param>
        /// <returns>ロギングターゲットかどうかです。</returns>
        private static bool IsLoggingTarget(IMonitoringDevice monitoringDevice)
        {
            // A device is logged only when its communication, initial and trigger settings are all
            // complete.
            return monitoringDevice.IsCommunicationSettingsCompleted &&
                       monitoringDevice.IsInitialSettingsCompleted &&
                       monitoringDevice.IsTriggerSettingsCompleted;
        }

        /// <summary>
        /// ロギングターゲットの特徴量を更新します。
        /// </summary>
        /// <param name="loggingInfo">ロギング情報です。</param>
        /// <param name="k7dd">K7DDデバイスです。</param>
        /// <param name="features">K7DDの特徴量です。</param>
        private static void UpdateLoggingTargetFeatures(LoggingInfo loggingInfo, K7dd k7dd, List<K7ddFeatures> features)
        {
            // The shown-feature selection is cleared only when the new list has the same length as
            // the stored one and differs at some position. For example, stored [A, B] with new [A,
            // C] clears it, while new [A, B, C] does not, because the lengths differ.
            if (features.Count == k7dd.LoggingTargetK7ddFeaturesInfo.Count)
            {
                for (int index = 0; index < k7dd.LoggingTargetK7ddFeaturesInfo.Count; index++)
                {
                    if (features[index] != k7dd.LoggingTargetK7ddFeaturesInfo[index])
                    {
                        loggingInfo.ShownFeaturesIndexes.Clear();
                        break;
                    }
                }
            }

            // A copy is stored, so later changes to the caller's list do not alter the device's
            // targets.
            k7dd.LoggingTargetK7ddFeaturesInfo = new List<K7ddFeatures>(features);
        }

        /// <summary>
        /// ロギングターゲットの特徴量を更新します。
        /// </summary>
        /// <param name="loggingInfo">ロギング情報です。</param>
        /// <param name="km">KMデバイスです。</param>
        /// <param name="features">KMの特徴量です。</param>
        private static void UpdateLoggingTargetFeatures(LoggingInfo loggingInfo, Km km, List<KmMeasurements> features)
        {
            // Same rule as the K7DD version: the shown indexes are cleared only for an
            // equal-length list with a changed element, and then a copy is stored.
            if (features.Count == km.LoggingTargetFeaturesInfo.Count)
            {
                for (int index = 0; index < km.LoggingTargetFeaturesInfo.Count; index++)
                {
                    if (features[index] != km.LoggingTargetFeaturesInfo[index])
                    {
                        loggingInfo.ShownFeaturesIndexes.Clear();
                        break;
                    }
                }
            }

            km.LoggingTargetFeaturesInfo = new List<KmMeasurements>(features);
        }

        /// <summary>
        /// 処理中かどうかを設定します。
        /// </summary>
        /// <param name="value">処理中かどうかです。</param>
        private void ChangeIsProcessing(bool value)
        {
            // The field is set before the event is raised, so handlers that read IsProcessing see
            // the new value.
            this.isProcessing = value;

            this.OnIsProcessingChenged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// K6CM関連情報1回分のロギングを実行します。
        /// </summary>
        /// <param name="k6cm">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns>ロギング結果を含んだ通信結果</returns>
        private async Task<CommunicationResults<bool>> ExecuteK6cmLogging(K6cm k6cm, Guid cancelId)
        {
            // 特徴量情報取得
            var featuresResults = await this.ReadK6cmFeaturesCurrentValue(k6cm, cancelId);
            // An empty feature list counts as a failure, just like an error. So a K6CM device with
            // no logging targets never appends a sample.
            if (featuresResults.IsAnyErrorOccured || featuresResults.Option == null || featuresResults.Option.Count == 0)
            {
                return new CommunicationResults<bool>(featuresResults, false);
            }

            // Cancellation is checked after the feature read and before anything is appended, so a
            // cancelled cycle leaves the device's lists unchanged.
            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<bool>(false, true, false, false, false);
            }

            if (k6cm.TimeStamps == null)
            {
                k6cm.TimeStamps = new List<DateTime>();
            }

            // 共通
            var mainBodyStatusResults = await this.ReadK6cmMainBodyStatusCurrentValue(k6cm, cancelId);
            // The K6CM status readers return success with an empty list when the reply is not of
            // the expected type. These Count == 0 checks are what turn a missing status into a
            // failed cycle.
            if (mainBodyStatusResults.IsAnyErrorOccured || mainBodyStatusResults.Option == null || mainBodyStatusResults.Option.Count == 0)
            {
                return new CommunicationResults<bool>(mainBodyStatusResults, false);
            }

            // The status group read depends on the model: CI2, VB and IS each read their own. Any
            // other model reads only features and the main-body status, appends nothing and still
            // returns success.
            if (k6cm.Model == K6cmModels.CI2)
            {
                // RexCI2
                var currentStatusResults = await this.ReadK6cmCurrentInputStatusCurrentValue(k6cm, cancelId);
                if (currentStatusResults.IsAnyErrorOccured || currentStatusResults.Option == null || currentStatusResults.Option.Count == 0)
                {
                    return new CommunicationResults<bool>(currentStatusResults, false);
                }

                var degradationLevel1StatusResults = await this.ReadK6cmDegradationLevel1StatusCurrentValue(k6cm, cancelId);
                if (degradationLevel1StatusResults.IsAnyErrorOccured || degradationLevel1StatusResults.Option == null || degradationLevel1StatusResults.Option.Count == 0)
                {
                    return new CommunicationResults<bool>(degradationLevel1StatusResults, false);
                }

                var degradationLevel2StatusResults = await this.ReadK6cmDegradationLevel2StatusCurrentValue(k6cm, cancelId);
                if (degradationLevel2StatusResults.IsAnyErrorOccured || degradationLevel2StatusResults.Option == null || degradationLevel2StatusResults.Option.Count == 0)
                {
                    return new CommunicationResults<bool>(degradationLevel2StatusResults, false);
                }

                if (this.isLoggingCancelRequested)
                {
                    return new CommunicationResults<bool>(false, true, false, false, false);
                }

                if (k6cm.TimeStamps == null)
                {
                    k6cm.TimeStamps = new List<DateTime>();
                }

                try
                {
                    // The timestamp is added first so that its index, Count - 1, can tag the
                    // features; the third sample gets index 2. If any later append throws,
                    // CorrectDataAllDeviceCounts trims the lists back into step with TimeStamps
                    // before the exception moves on.
                    var captureDateTime = DateTime.Now;
                    k6cm.TimeStamps.Add(captureDateTime);

                    SetK6cmFeaturesCurrentValues(k6cm, featuresResults.Option, captureDateTime, k6cm.TimeStamps.Count - 1);
                    k6cm.K6cmStatuses.MainBodyStatuses.AddRange(mainBodyStatusResults.Option);
                    k6cm.K6cmStatuses.CurrentStatuses.AddRange(currentStatusResults.Option);
                    k6cm.K6cmStatuses.DegradationLevel1Statuses.AddRange(degradationLevel1StatusResults.Option);
                    k6cm.K6cmStatuses.DegradationLevel2Statuses.AddRange(degradationLevel2StatusResults.Option);
                }
                catch (Exception)
                {
                    // 参照値例外が発生した時の参照カウントの補正
                    CorrectDataAllDeviceCounts(k6cm);
                    // Rethrown so that StartLogging's catch stops logging once the lists are
                    // repaired.
                    throw;
                }
            }
            else if (k6cm.Model == K6cmModels.VB)
            {
                // VB
                var accelerationStatusResults = await this.ReadK6cmAccelerationStatusCurrentValue(k6cm, cancelId);
                if (accelerationStatusResults.IsAnyErrorOccured || accelerationStatusResults.Option == null || accelerationStatusResults.Option.Count == 0)
                {
                    return new CommunicationResults<bool>(accelerationStatusResults, false);
                }

                var velocityStatusResults = await this.ReadK6cmVelocityStatusCurrentValue(k6cm, cancelId);
                if (velocityStatusResults.IsAnyErrorOccured || velocityStatusResults.Option == null || velocityStatusResults.Option.Count == 0)
                {
                    return new CommunicationResults<bool>(velocityStatusResults, false);
                }

                var motorTemperatureStatusResults = await this.ReadK6cmMotorTemperatureStatusCurrentValue(k6cm, cancelId);
                if (motorTemperatureStatusResults.IsAnyErrorOccured || motorTemperatureStatusResults.Option == null || motorTemperatureStatusResults.Option.Count == 0)
                {
                    return new CommunicationResults<bool>(motorTemperatureStatusResults, false);
                }

                var temperatureGapStatusResults = await this.ReadK6cmTemperatureGapStatusCurrentValue(k6cm, cancelId);
                if (temperatureGapStatusResults.IsAnyErrorOccured || temperatureGapStatusResults.Option == null || temperatureGapStatusResults.Option.Count == 0)
                {
                    return new CommunicationResults<bool>(temperatureGapStatusResults, false);
                }

                if (this.isLoggingCancelRequested)
                {
                    return new CommunicationResults<bool>(false, true, false, false, false);
                }

                if (k6cm.TimeStamps == null)
                {
                    k6cm.TimeStamps = new List<DateTime>();
                }

                try
                {
                    var captureDateTime = DateTime.Now;
                    // Same append-then-repair sequence as the CI2 branch, using the VB status
                    // lists.
                    k6cm.TimeStamps.Add(captureDateTime);

                    SetK6cmFeaturesCurrentValues(k6cm, featuresResults.Option, captureDateTime, k6cm.TimeStamps.Count - 1);
                    k6cm.K6cmStatuses.MainBodyStatuses.AddRange(mainBodyStatusResults.Option);
                    k6cm.K6cmStatuses.AccelerationStatuses.AddRange(accelerationStatusResults.Option);
                    k6cm.K6cmStatuses.VelocityStatuses.AddRange(velocityStatusResults.Option);
                    k6cm.K6cmStatuses.MotorTemperatureStatuses.AddRange(motorTemperatureStatusResults.Option);
                    k6cm.K6cmStatuses.TemperatureGapStatuses.AddRange(temperatureGapStatusResults.Option);
                }
                catch (Exception)
                {
                    // 参照値例外が発生した時の参照カウントの補正
                    CorrectDataAllDeviceCounts(k6cm);
                    throw;
                }
            }
            else if (k6cm.Model == K6cmModels.IS)
            {
                // IS
                var insulationResistanceStatusResults = await this.ReadK6cmInsulationResistanceStatusCurrentValue(k6cm, cancelId);
                if (insulationResistanceStatusResults.IsAnyErrorOccured || insulationResistanceStatusResults.Option == null || insulationResistanceStatusResults.Option.Count == 0)
                {
                    return new CommunicationResults<bool>(insulationResistanceStatusResults, false);
                }

                var I0rStatusResults = await this.ReadK6cmI0rStatusCurrentValue(k6cm, cancelId);
                if (I0rStatusResults.IsAnyErrorOccured || I0rStatusResults.Option == null || I0rStatusResults.Option.Count == 0)
                {
                    return new CommunicationResults<bool>(I0rStatusResults, false);
                }

                var I0cStatusResults = await this.ReadK6cmI0cStatusCurrentValue(k6cm, cancelId);
                if (I0cStatusResults.IsAnyErrorOccured || I0cStatusResults.Option == null || I0cStatusResults.Option.Count == 0)
                {
                    return new CommunicationResults<bool>(I0cStatusResults, false);
                }

                if (this.isLoggingCancelRequested)
                {
                    return new CommunicationResults<bool>(false, true, false, false, false);
                }

                if (k6cm.TimeStamps == null)
                {
                    k6cm.TimeStamps = new List<DateTime>();
                }

                try
                {
                    var captureDateTime = DateTime.Now;
                    // Same append-then-repair sequence as the CI2 branch, using the IS status
                    // lists.
                    k6cm.TimeStamps.Add(captureDateTime);

                    SetK6cmFeaturesCurrentValues(k6cm, featuresResults.Option, captureDateTime, k6cm.TimeStamps.Count - 1);
                    k6cm.K6cmStatuses.MainBodyStatuses.AddRange(mainBodyStatusResults.Option);
                    k6cm.K6cmStatuses.InsulationResistanceStatuses.AddRange(insulationResistanceStatusResults.Option);
                    k6cm.K6cmStatuses.I0rStatuses.AddRange(I0rStatusResults.Option);
                    k6cm.K6cmStatuses.I0cStatuses.AddRange(I0cStatusResults.Option);
                }
                catch (Exception)
                {
                    // 参照値例外が発生した時の参照カウントの補正
                    CorrectDataAllDeviceCounts(k6cm);
                    throw;
                }
            }

            return new CommunicationResults<bool>(true, false, false, false, false);
        }

        /// <summary>
        /// K7DD関連情報1回分のロギングを実行します。
        /// </summary>
        /// <param name="k7dd">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns>ロギング結果を含んだ通信結果</returns>
        private async Task<CommunicationResults<bool>> ExecuteK7ddLogging(K7dd k7dd, Guid cancelId)
        {
            // 特徴量情報取得
            var featuresResults = await this.ReadK7ddFeaturesCurrentValue(k7dd, cancelId);
            // K7DD features only need to be error-free. An empty list still proceeds, and
            // SetK7ddFeaturesCurrentValues then simply adds no values.
            if (featuresResults.IsAnyErrorOccured)
            {
                return new CommunicationResults<bool>(featuresResults, false);
            }

            // 装置ステータス情報取得
            var deviceStatusResults = await this.ReadK7ddDeviceStatusCurrentValue(k7dd, cancelId);
            // Each status read must also return a value. A null status is treated as a failed
            // cycle and wrapped with that read's own result.
            if ((deviceStatusResults.IsAnyErrorOccured) || (deviceStatusResults.Option is null))
            {
                return new CommunicationResults<bool>(deviceStatusResults, false);
            }

            // 測定ステータス情報取得
            var measureStatusResults = await this.ReadK7ddMeasureStatusCurrentValue(k7dd, cancelId);
            if ((measureStatusResults.IsAnyErrorOccured) || (measureStatusResults.Option is null))
            {
                return new CommunicationResults<bool>(measureStatusResults, false);
            }

            // 監視ステータス情報取得
            var monitoringStatusResults = await this.ReadK7ddMonitoringStatusCurrentValue(k7dd, cancelId);
            if (monitoringStatusResults.IsAnyErrorOccured || monitoringStatusResults.Option is null)
            {
                return new CommunicationResults<bool>(monitoringStatusResults, false);
            }

            // This last cancel check comes before any append, so a cancel mid-read never leaves a
            // half-recorded sample.
            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<bool>(false, true, false, false, false);
            }

            // TimeStamps is created on first use, so a device that has never logged can still take
            // its first sample.
            if (k7dd.TimeStamps == null)
            {
                k7dd.TimeStamps = new List<DateTime>();
            }

            try
            {
                var captureDateTime = DateTime.Now;
                k7dd.TimeStamps.Add(captureDateTime);

                // TimeStamps.Count - 1, taken after the add, is this sample's index and is shared
                // by every feature value appended for it.
                SetK7ddFeaturesCurrentValues(k7dd, featuresResults.Option, captureDateTime, k7dd.TimeStamps.Count - 1);
                k7dd.K7ddStatuses.DeviceStatuses.Add(deviceStatusResults.Option);
                k7dd.K7ddStatuses.MeasureStatuses.Add(measureStatusResults.Option);
                // The monitoring reader guarantees exactly three entries, so indexes 0 to 2 map to
                // channels 1 to 3.
                k7dd.K7ddStatuses.Ch1MonitoringStatuses.Add(monitoringStatusResults.Option[0]);
                k7dd.K7ddStatuses.Ch2MonitoringStatuses.Add(monitoringStatusResults.Option[1]);
                k7dd.K7ddStatuses.Ch3MonitoringStatuses.Add(monitoringStatusResults.Option[2]);
            }
            catch (Exception)
            {
                // 参照値例外が発生した時の参照カウントの補正
                CorrectDataCounts(k7dd);
                // Rethrown after CorrectDataCounts has trimmed TimeStamps, the status lists and
                // the feature lists back to matching lengths.
                throw;
            }
            return new CommunicationResults<bool>(true, false, false, false, false);
        }

        /// <summary>
        /// K7GE関連情報1回分のロギングを実行します。
        /// </summary>
        /// <param name="k7ge">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns>ロギング結果を含んだ通信結果</returns>
        private async Task<CommunicationResults<bool>> ExecuteK7geLogging(K7ge k7ge, Guid cancelId)
        {
            // 特徴量情報取得
            var featuresResults = await this.ReadK7geFeaturesCurrentValue(k7ge, cancelId);
            // K7GE requires a non-empty feature list, unlike K7DD.
            if (featuresResults.IsAnyErrorOccured || featuresResults.Option == null || featuresResults.Option.Count == 0)
            {
                return new CommunicationResults<bool>(featuresResults, false);
            }

            // 装置ステータス情報取得
            var deviceStatusResults = await this.ReadK7geDeviceStatusCurrentValue(k7ge, cancelId);
            if ((deviceStatusResults.IsAnyErrorOccured) || (deviceStatusResults.Option is null))
            {
                return new CommunicationResults<bool>(deviceStatusResults, false);
            }

            // 測定ステータス情報取得
            var measureStatusResults = await this.ReadK7geMeasureStatusCurrentValue(k7ge, cancelId);
            // The measure reader has already checked that it received one status per channel.
            if (measureStatusResults.IsAnyErrorOccured || measureStatusResults.Option == null)
            {
                return new CommunicationResults<bool>(measureStatusResults, false);
            }

            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<bool>(false, true, false, false, false);
            }

            if (k7ge.TimeStamps == null)
            {
                k7ge.TimeStamps = new List<DateTime>();
            }

            try
            {
                var captureDateTime = DateTime.Now;
                k7ge.TimeStamps.Add(captureDateTime);

                SetK7geFeaturesCurrentValues(k7ge, featuresResults.Option, captureDateTime, k7ge.TimeStamps.Count - 1);
                k7ge.K7geStatuses.DeviceStatuses.Add(deviceStatusResults.Option);

                // Channels are appended according to how many statuses came back. With three
                // statuses, CH1 to CH3 get entries and CH4 to CH8 stay as they are. Each new entry
                // is stamped with this sample's timestamp index.
                if (measureStatusResults.Option.Count >= 1)
                {
                    k7ge.K7geStatuses.CH1MeasureStatuses.Add(measureStatusResults.Option[0]);
                    k7ge.K7geStatuses.CH1MeasureStatuses.Last().TimeStampIndex = k7ge.TimeStamps.Count - 1;
                }
                if (measureStatusResults.Option.Count >= 2)
                {
                    k7ge.K7geStatuses.CH2MeasureStatuses.Add(measureStatusResults.Option[1]);
                    k7ge.K7geStatuses.CH2MeasureStatuses.Last().TimeStampIndex = k7ge.TimeStamps.Count - 1;
                }
                if (measureStatusResults.Option.Count >= 3)
                {
                    k7ge.K7geStatuses.CH3MeasureStatuses.Add(measureStatusResults.Option[2]);
                    k7ge.K7geStatuses.CH3MeasureStatuses.Last().TimeStampIndex = k7ge.TimeStamps.Count - 1;
                }
                if (measureStatusResults.Option.Count >= 4)
                {
                    k7ge.K7geStatuses.CH4MeasureStatuses.Add(measureStatusResults.Option[3]);
                    k7ge.K7geStatuses.CH4MeasureStatuses.Last().TimeStampIndex = k7ge.TimeStamps.Count - 1;
                }
                if (measureStatusResults.Option.Count >= 5)
                {
                    k7ge.K7geStatuses.CH5MeasureStatuses.Add(measureStatusResults.Option[4]);
                    k7ge.K7geStatuses.CH5MeasureStatuses.Last().TimeStampIndex = k7ge.TimeStamps.Count - 1;
                }
                if (measureStatusResults.Option.Count >= 6)
                {
                    k7ge.K7geStatuses.CH6MeasureStatuses.Add(measureStatusResults.Option[5]);
                    k7ge.K7geStatuses.CH6MeasureStatuses.Last().TimeStampIndex = k7ge.TimeStamps.Count - 1;
                }
                if (measureStatusResults.Option.Count >= 7)
                {
                    k7ge.K7geStatuses.CH7MeasureStatuses.Add(measureStatusResults.Option[6]);
                    k7ge.K7geStatuses.CH7MeasureStatuses.Last().TimeStampIndex = k7ge.TimeStamps.Count - 1;
                }
                // Eight is the highest channel handled here, so the last check uses equality.
                if (measureStatusResults.Option.Count == 8)
                {
                    k7ge.K7geStatuses.CH8MeasureStatuses.Add(measureStatusResults.Option[7]);
                    k7ge.K7geStatuses.CH8MeasureStatuses.Last().TimeStampIndex = k7ge.TimeStamps.Count - 1;
                }
            }
            catch (Exception)
            {
                // 参照値例外が発生した時の参照カウントの補正
                CorrectDataAllDeviceCounts(k7ge);
                throw;
            }
            return new CommunicationResults<bool>(true, false, false, false, false);
        }

        /// <summary>
        /// K7TM関連情報1回分のロギングを実行します。
        /// </summary>
        /// <param name="device">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns>ロギング結果を含んだ通信結果</returns>
        private async Task<CommunicationResults<bool>> ExecuteK7tmLogging(K7tm device, Guid cancelId)
        {
            // 特徴量情報取得
            var featuresResults = await this.ReadK7tmFeaturesCurrentValue(device, cancelId);
            // All K7TM reads, including the four status categories, must return a non-empty list.
            if (featuresResults.IsAnyErrorOccured || featuresResults.Option == null || featuresResults.Option.Count == 0)
            {
                return new CommunicationResults<bool>(featuresResults, false);
            }

            // 装置ステータス情報取得
            var deviceStatusResults = await this.ReadK7tmStatusCurrentValue(device, cancelId, K7tmStatusTypes.Device);
            if (deviceStatusResults.IsAnyErrorOccured || deviceStatusResults.Option == null || deviceStatusResults.Option.Count == 0)
            {
                return new CommunicationResults<bool>(deviceStatusResults, false);
            }

            // 測定ステータス情報取得
            var measureStatusResults = await this.ReadK7tmStatusCurrentValue(device, cancelId, K7tmStatusTypes.Measure);
            if (measureStatusResults.IsAnyErrorOccured || measureStatusResults.Option == null || measureStatusResults.Option.Count == 0)
            {
                return new CommunicationResults<bool>(measureStatusResults, false);
            }

            // 監視ステータス情報取得
            var monitoringStatusResults = await this.ReadK7tmStatusCurrentValue(device, cancelId, K7tmStatusTypes.Monitoring);
            if (monitoringStatusResults.IsAnyErrorOccured || monitoringStatusResults.Option == null || monitoringStatusResults.Option.Count == 0)
            {
                return new CommunicationResults<bool>(monitoringStatusResults, false);
            }

            // Alarmステータス情報取得
            var alarmStatusResults = await this.ReadK7tmStatusCurrentValue(device, cancelId, K7tmStatusTypes.Alarm);
            if (alarmStatusResults.IsAnyErrorOccured || alarmStatusResults.Option == null || alarmStatusResults.Option.Count == 0)
            {
                return new CommunicationResults<bool>(alarmStatusResults, false);
            }

            // Final cancel check before TimeStamps and the status lists are touched.
            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<bool>(false, true, false, false, false);
            }

            if (device.TimeStamps == null)
            {
                device.TimeStamps = new List<DateTime>();
            }

            try
            {
                var captureDateTime = DateTime.Now;
                device.TimeStamps.Add(captureDateTime);

                SetK7tmFeaturesCurrentValues(device, featuresResults.Option, captureDateTime, device.TimeStamps.Count - 1);
                // The single device status was read from channel 1 and is the only element of its
                // reply list.
                device.Statuses.DeviceStatuses.Add(deviceStatusResults.Option[0] as K7tmDeviceStatus);
                // One measure, monitoring and alarm status is appended per channel. The index i,
                // from 0 to MaxNumOfChannels - 1, selects both the reply entry and the per-channel
                // status list, so a 2-channel device appends to lists 0 and 1.
                for (int i = 0; i < (int)device.MaxNumOfChannels; i++)
                {
                    device.Statuses.MeasureStatuses[i].Add(measureStatusResults.Option[i] as K7tmMeasureStatus);
                    device.Statuses.MeasureStatuses[i].Last().TimeStampIndex = device.TimeStamps.Count - 1;
                    device.Statuses.MonitoringStatuses[i].Add(monitoringStatusResults.Option[i] as K7tmMonitoringStatus);
                    device.Statuses.MonitoringStatuses[i].Last().TimeStampIndex = device.TimeStamps.Count - 1;
                    device.Statuses.AlarmStatus[i].Add(alarmStatusResults.Option[i] as K7tmAlarmStatus);
                    device.Statuses.AlarmStatus[i].Last().TimeStampIndex = device.TimeStamps.Count - 1;
                }
            }
            catch (Exception)
            {
                // 参照値例外が発生した時の参照カウントの補正
                CorrectDataAllDeviceCounts(device);
                throw;
            }
            return new CommunicationResults<bool>(true, false, false, false, false);
        }

        /// <summary>
        /// K6PM関連情報1回分のロギングを実行します。
        /// </summary>
        /// <param name="k6pm">対象デバイスです。</param>
        /// <param name="initialCommunicationFinishedForK6pm">K6の初回通信が完了しているかどうかです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns>ロギング結果を含んだ通信結果</returns>
        private async Task<CommunicationResults<bool>> ExecuteK6pmLogging(K6pm k6pm, bool initialCommunicationFinishedForK6pm, Guid cancelId)
        {
            try
            {
                // Only the first cycle of a StartLogging run switches the device to monitoring
                // mode. A failed switch is retried every second, each time marking the device
                // disconnected and raising a false update, until it succeeds or logging is
                // cancelled.
                if (!initialCommunicationFinishedForK6pm)
                {
                    // 初回の通信の前に、モニタリングモードに移行する。（ただし、失敗しても何度でも試行する。）
                    while ((await this.k6pmCommunicationService.MoveToMonitoringMode(k6pm.IpAddress, cancelId)).IsSucceeded == false)
                    {
                        k6pm.IsDisconnected = true;

                        this.OnLoggingDataUpdated?.Invoke(this, (k6pm, false));

                        await Task.Delay(1000);

                        if (this.isLoggingCancelRequested)
                        {
                            break;
                        }
                    }

                    // モニタリングモードに移行できたとみなしてよい。
                    k6pm.IsDisconnected = false;

                    // Listeners get a false update after the device is marked connected just
                    // above. This runs even when the retry loop ended through cancellation, and
                    // the check below then returns before any read.
                    this.OnLoggingDataUpdated?.Invoke(this, (k6pm, false));
                }
            }
            catch
            {
                // 通信エラーのとき
                // 接続を試行して接続する。（失敗しても何度でも試行する。）
                while ((await this.modbusCommunicationService.ConnectAsync(k6pm.IpAddress, cancelId)) == false)
                {
                    // Reached when the mode switch throws. Each failed ConnectAsync marks the
                    // device disconnected, raises a false update and waits 500 ms, until a connect
                    // succeeds or logging is cancelled. The mode switch itself is not tried again
                    // here.
                    k6pm.IsDisconnected = true;

                    this.OnLoggingDataUpdated?.Invoke(this, (k6pm, false));

                    await Task.Delay(500);
                    if (this.isLoggingCancelRequested)
                    {
                        break;
                    }
                }
            }

            // A cancel during either retry loop ends the cycle here, before any reads, with the
            // same result shape the other cancel paths use.
            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<bool>(false, true, false, false, false);
            }

            // 特徴量情報取得
            var featuresResults = await this.ReadK6pmFeaturesCurrentValue(k6pm, cancelId);
            // Features must be non-empty, while the main-unit and sensor statuses only need to be
            // non-null.
            if (featuresResults.IsAnyErrorOccured || featuresResults.Option == null || featuresResults.Option.Count == 0)
            {
                return new CommunicationResults<bool>(featuresResults, false);
            }

            // 主機器ステータス情報取得
            var mainUnitCurrentValueResults = await this.ReadK6pmMainUnitCurrentValue(k6pm, cancelId);
            if (mainUnitCurrentValueResults.IsAnyErrorOccured || mainUnitCurrentValueResults.Option == null)
            {
                return new CommunicationResults<bool>(mainUnitCurrentValueResults, false);
            }

            // センサーステータス情報取得
            var sensorStatusResults = await this.ReadK6pmSensorStatusCurrentValue(k6pm, cancelId);
            if (sensorStatusResults.IsAnyErrorOccured || sensorStatusResults.Option == null)
            {
                return new CommunicationResults<bool>(sensorStatusResults, false);
            }

            // Last cancel check before the device's lists are appended to.
            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<bool>(false, true, false, false, false);
            }

            if (k6pm.TimeStamps == null)
            {
                k6pm.TimeStamps = new List<DateTime>();
            }

            try
            {
                var captureDateTime = DateTime.Now;
                k6pm.TimeStamps.Add(captureDateTime);

                // Unlike the other models, no capture time is passed on here; only the timestamp
                // index tags the values.
                SetK6pmFeaturesCurrentValues(k6pm, featuresResults.Option, k6pm.TimeStamps.Count - 1);
                k6pm.K6pmStatuses.MainUnitStatuses.Add(mainUnitCurrentValueResults.Option);

                // Only sensors marked valid by the sensor-status read get entries, keyed by
                // SensorNo and tagged with this sample's timestamp index. Invalid sensors skip the
                // sample, so per-sensor lists can be shorter than TimeStamps.
                foreach (var sensor in sensorStatusResults.Option.StatusList)
                {
                    if (sensor.IsValid)
                    {
                        k6pm.K6pmStatuses.SensorStatuses[sensor.SensorNo].Add(new StatusPerSensor((short)sensor.Status, k6pm.TimeStamps.Count - 1));
                        k6pm.K6pmStatuses.AlarmSensorStatuses[sensor.SensorNo].Add(new AlarmStatusPerSensor((short)sensor.CautionStatus, k6pm.TimeStamps.Count - 1));
                    }
                }
            }
            catch (Exception)
            {
                // The K6PM repair also trims the per-sensor lists, using each entry's stored
                // timestamp index.
                CorrectDataAllDeviceCounts(k6pm);
                throw;
            }

            return new CommunicationResults<bool>(true, false, false, false, false);
        }

        /// <summary>
        /// K6PM関連のセンサーステータスを1回分取得する。
        /// </summary>
        /// <param name="k6pm">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns>センサー種類レジスタ値</returns>
        private async Task<CommunicationResults<SensorStatusList>> ReadK6pmSensorStatusCurrentValue(K6pm k6pm, Guid cancelId)
        {
            // センサー種類レジスタを取得
            var sRegStResults = await this.k6pmCommunicationService.ReadRegisterStatus(k6pm, cancelId, true);
            // The register status, indexed by SensorNo, says which sensors to read. An error
            // reading it fails the whole call.
            if (sRegStResults.IsAnyErrorOccured)
            {
                return new CommunicationResults<SensorStatusList>(sRegStResults, null);
            }
            var sRegSt = sRegStResults.Option;

            // 各種センサー関連の情報取得
            var sList = new SensorStatusList(k6pm.Id.ToString(), k6pm.DeviceInfoList);
            // A new status list is built from the device id and device info each cycle. Each
            // sensor whose register flag is set is read and marked valid, and the others are
            // marked invalid.
            foreach (var sensor in sList.StatusList)
            {
                if (sRegSt[sensor.SensorNo])    // 異常時に読み込みを打ち切っていたので変更($00プロトコルでcaution系は64バイト越えるので)
                {
                    // 有効チェック（caution系でエラー返ったら読み込み中断）
                    var iConnRes = await this.k6pmCommunicationService.ReadSensorData(k6pm, sensor, cancelId, true);
                    // A read error stops the scan. Sensors not yet reached keep whatever IsValid
                    // the new list gave them, and the call still returns success with the partly
                    // filled list.
                    if (iConnRes.IsAnyErrorOccured)
                    {
                        break;
                    }
                    sensor.IsValid = true;
                }
                else
                {
                    sensor.IsValid = false;
                }
            }

            return new CommunicationResults<SensorStatusList>(true, false, false, false, sList);
        }

        /// <summary>
        /// K6PM関連情報1回分の特徴量の通信を実行します。
        /// </summary>
        /// <param name="device">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns>通信結果とK6PM情報の特徴量の1回分の値のリストを含んだ通信結果</returns>
        private async Task<CommunicationResults<List<K6pmFeatureParameter>>> ReadK6pmFeaturesCurrentValue(K6pm device, Guid cancelId)
        {
            var currentValues = new List<K6pmFeatureParameter>();

            // Handles one sensor target at a time, reading its segment temperatures and then its
            // thresholds. Both reads use the sensor id formatted with "D2", so 3 becomes "03".
            for (int i = 0; i < device.LoggingTargetFeaturesInfo.Count; i++)
            {
                // An exception for one target is swallowed and that target is skipped, so the
                // returned list can be shorter than the target list. An error result from either
                // read, by contrast, ends the call.
                try
                {
                    var loggingTarget = device.LoggingTargetFeaturesInfo[i];

                    if (this.isLoggingCancelRequested)
                    {
                        return new CommunicationResults<List<K6pmFeatureParameter>>(false, true, false, false, null);
                    }

                    var results = await this.k6pmCommunicationService.ReadSegmentTempKeepingConnection(device, loggingTarget.SensorIDInt.ToString("D2"), cancelId);
                    if (results.IsAnyErrorOccured)
                    {
                        return new CommunicationResults<List<K6pmFeatureParameter>>(results, null);
                    }

                    // 負荷計算処理のため上限、警報値を読込み
                    var thresHoldResults = await this.k6pmCommunicationService.ReadThresHoldKeepingConnection(device, loggingTarget.SensorIDInt.ToString("D2"), cancelId);
                    if (thresHoldResults.IsAnyErrorOccured)
                    {
                        return new CommunicationResults<List<K6pmFeatureParameter>>(thresHoldResults, null);
                    }

                    // Each parameter pairs the formatted id with its temperature reading and
                    // thresholds. SetK6pmFeaturesCurrentValues later matches features to it by
                    // that id.
                    currentValues.Add(new K6pmFeatureParameter(loggingTarget.SensorIDInt.ToString("D2"), results.Option, thresHoldResults.Option));
                }
                catch (Exception)
                {
                }
            }

            return new CommunicationResults<List<K6pmFeatureParameter>>(true, false, false, false, currentValues);
        }

        /// <summary>
        /// K6PM関連情報1回分の主機器ステータスの通信を実行します。
        /// </summary>
        /// <param name="k6pm">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns>通信結果とK6PM情報の主機器ステータスの1回分の値のリストを含んだ通信結果</returns>
        private async Task<CommunicationResults<MainUnitStatus>> ReadK6pmMainUnitCurrentValue(K6pm k6pm, Guid cancelId)
        {
            // Returns a null status on cancel, which the caller rejects through its null check.
            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<MainUnitStatus>(false, true, false, false, null);
            }

            var result = await this.k6pmCommunicationService.ReadStatusKeepingConnection(k6pm, cancelId);
            // A reply of another type becomes a null status, which ExecuteK6pmLogging rejects.
            return new CommunicationResults<MainUnitStatus>(result, result.Option as MainUnitStatus);
        }

        /// <summary>
        /// K6PM情報の特徴量のリストを設定します。
        /// </summary>
        /// <param name="device">対象デバイスです。</param>
        /// <param name="currentValues">特徴量の値です。</param>
        /// <param name="timeStampIndex">タイムスタンプインデックスです。</param>
        private static void SetK6pmFeaturesCurrentValues(K6pm device, List<K6pmFeatureParameter> currentValues, int timeStampIndex)
        {
            // The whole update runs under the device's lock, including the AlarmInfos rebuild.
            // AlarmInfos holds only this latest sample's alarms, because it is cleared first.
            lock (device.LockObj)
            {
                if (currentValues == null)
                {
                    return;
                }

                if (device.AlarmInfos == null)
                {
                    device.AlarmInfos = new List<AlarmInfo>();
                }
                else
                {
                    device.AlarmInfos.Clear();
                }

                // Each parameter is matched to every logging feature whose symbol body equals its
                // sensor id. One sensor can therefore fill several features, one for each channel
                // index.
                for (int i = 0; i < currentValues.Count; i++)
                {
                    foreach (var l in device.LoggingTargetFeatures)
                    {
                        if (l.Features.Symbol.Body == currentValues[i].SensorID)
                        {
                            // ロギングパラメータ(特徴量情報)に TimeStampIndexs=[], Values=[] を追加する。
                            if (l.TimeStampIndexes == null || l.Values == null)
                            {
                                // If either list is null, both are replaced with new lists, which
                                // discards any entries in the list that was not null.
                                l.TimeStampIndexes = new List<int>();
                                l.Values = new List<double>();
                            }
                                
                            // The index is added before the value. If the value lookup below
                            // throws, the repair methods drop this extra index because
                            // TimeStampIndexes is then longer than Values.
                            l.TimeStampIndexes?.Add(timeStampIndex);

                            switch (l.Features.Symbol.ChannelIndex)
                            {
                                // Channel index 1 takes InternalCurTemp scaled by the feature's
                                // decimal place. It also adds an upper alarm built from the
                                // sensor's caution threshold warning and caution levels, with the
                                // K6pm alarm limits.
                                case 1: // 負荷率
                                    l.Values?.Add(currentValues[i].SegmentTemp.InternalCurTemp.ToDecimalValue(device.GetDecimalPlace(l.Features)));

                                    var cautionThreshold = currentValues[i].SensorCautionThreshold.SensorThreshold;

                                    device.AlarmInfos.Add(new AlarmInfo(
                                        l == null ? new Features(string.Empty, new FeatureSymbol(string.Empty, string.Empty, string.Empty, 11)) : l.Features,
                                        device.GetDecimalPlace(l?.Features),
                                        AlarmClassifications.Upper,
                                        cautionThreshold.Warning,
                                        cautionThreshold.Caution,
                                        K6pm.MinimumAlarmThreshold,
                                        K6pm.MaximumAlarmThreshold));

                                    break;

                                case 2: // 最大温度値

                                    l?.Values?.Add(currentValues[i].SegmentTemp.InternalMaxTemp.ToDecimalValue(device.GetDecimalPlace(l.Features)));
                                    break;

                                case 3: // 到着時間予測値

                                    l?.Values?.Add(currentValues[i].SegmentTemp.InternalArrivalPreTemp.ToDecimalValue(device.GetDecimalPlace(l.Features)));
                                    break;

                                default:
                                    // From channel index 4 on, features repeat in groups of three,
                                    // and subtracting 4 then taking the remainder picks the kind.
                                    // Index 4 gives 0 (segment current with an alarm), 5 gives 1
                                    // (segment maximum), 6 gives 2 (segment arrival prediction),
                                    // and 7 gives 0 again. The segment comes from parsing
                                    // Symbol.Index. An index below 1, such as 0, gives a negative
                                    // C# remainder (-1), so nothing is added.
                                    var adjustedIndex = (l?.Features.Symbol.ChannelIndex ?? 0) - 4;
                                    if (adjustedIndex % 3 == 0)
                                    {
                                        // CH5 + N：温度分布
                                        l?.Values?.Add(currentValues[i].SegmentTemp.SegCurTemp[int.Parse(l.Features.Symbol.Index ?? string.Empty)].ToDecimalValue(device.GetDecimalPlace(l.Features)));

                                        // 警報値を取得できるか
                                        currentValues[i].SensorCautionThreshold.GetSegThreshold(l?.Features.Symbol.Index ?? string.Empty, out Threshold downLimit, out Threshold upLimit);

                                        device.AlarmInfos.Add(new AlarmInfo(
                                        l == null ? new Features(string.Empty, new FeatureSymbol(string.Empty, string.Empty, string.Empty, 11)) : l.Features,
                                        device.GetDecimalPlace(l?.Features),
                                        AlarmClassifications.Upper,
                                        downLimit.Warning,
                                        downLimit.Caution,
                                        K6pm.MinimumAlarmThreshold,
                                        K6pm.MaximumAlarmThreshold));
                                    }
                                    else if (adjustedIndex % 3 == 1)
                                    {
                                        // CH5 + N + 33：最大温度値
                                        l?.Values?.Add(currentValues[i].SegmentTemp.SegMaxTemp[int.Parse(l.Features.Symbol.Index ?? string.Empty)].ToDecimalValue(device.GetDecimalPlace(l.Features)));
                                    }
                                    else if (adjustedIndex % 3 == 2)
                                    {
                                        // CH5 + N + 66：到達時間予測値
                                        l?.Values?.Add(currentValues[i].SegmentTemp.SegArrivalPreTemp[int.Parse(l.Features.Symbol.Index ?? string.Empty)].ToDecimalValue(l.DecimalPlace));
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// KM関連情報1回分のロギングを実行します。
        /// </summary>
        /// <param name="km">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns>ロギング結果を含んだ通信結果</returns>
        private async Task<CommunicationResults<bool>> ExecuteKmLogging(Km km, Guid cancelId)
        {
            // 特徴量情報取得
            var kmMeasurementsResults = await this.ReadKmMeasurementsCurrentValue(km, cancelId);
            // The measurement read ends early on a failed or missing value. Here both the
            // measurements and the status must be present.
            if (kmMeasurementsResults.IsAnyErrorOccured || kmMeasurementsResults.Option == null)
            {
                return new CommunicationResults<bool>(kmMeasurementsResults, false);
            }

            // 装置ステータス情報取得
            var statusResults = await this.kmCommunicationService.ReadStatusKeepingConnection(km, cancelId);
            if (statusResults.IsAnyErrorOccured || statusResults.Option == null)
            {
                return new CommunicationResults<bool>(statusResults, false);
            }

            // Final cancel check before the timestamp, measurements and status are appended.
            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<bool>(false, true, false, false, false);
            }

            if (km.TimeStamps == null)
            {
                km.TimeStamps = new List<DateTime>();
            }

            // KmStatuses can be null before the first KM cycle, so it is created here as well as
            // the TimeStamps list.
            if (km.KmStatuses == null)
            {
                km.KmStatuses = new KmStatuses();
            }

            try
            {
                var captureDateTime = DateTime.Now;
                km.TimeStamps.Add(captureDateTime);

                // SetKmMeasurementsCurrentValues records nothing when the value count differs from
                // the feature count. The timestamp and status are still appended for this cycle.
                SetKmMeasurementsCurrentValues(km, kmMeasurementsResults.Option, captureDateTime, km.TimeStamps.Count - 1);
                km.KmStatuses.Statuses.Add(statusResults.Option);
            }
            catch (Exception)
            {
                // 参照値例外が発生した時の参照カウントの補正
                CorrectDataCounts(km);
                // CorrectDataCounts for KM repairs the lists before the rethrow.
                throw;
            }
            return new CommunicationResults<bool>(true, false, false, false, false);
        }

        /// <summary>
        /// ロギングデータの要素数を補正します。
        /// K7DD専用のメソッドです。
        /// </summary>
        /// <param name="k7dd">対象デバイスです。</param>
        private static void CorrectDataCounts(K7dd k7dd)
        {
            // First step of the repair. A feature whose index was added but whose value append
            // failed has one more index than value, and that index is dropped.
            foreach (var l in k7dd.LoggingTargetFeatures)     // 今回取得した分の補正
            {
                if (l.TimeStampIndexes?.Count > l.Values?.Count)
                {
                    l.TimeStampIndexes?.RemoveAt(l.TimeStampIndexes.Count - 1);
                }
            }

            // TimeStampを除く各ステータスの取得数をTimeStampに合わせて補正
            if (k7dd.TimeStamps?.Count > k7dd.K7ddStatuses.DeviceStatuses.Count &&
                k7dd.TimeStamps?.Count > k7dd.K7ddStatuses.MeasureStatuses.Count &&
                k7dd.TimeStamps?.Count > k7dd.K7ddStatuses.Ch1MonitoringStatuses.Count &&
                k7dd.TimeStamps?.Count > k7dd.K7ddStatuses.Ch2MonitoringStatuses.Count &&
                k7dd.TimeStamps?.Count > k7dd.K7ddStatuses.Ch3MonitoringStatuses.Count)
            {
                // Reached when TimeStamps is longer than every status list, meaning the failure
                // came before any status append; for example, TimeStamps 11 and every status list
                // 10. The extra timestamp is removed, and CorrectToTimeStampCounts then drops the
                // feature entries tagged with index 10.
                k7dd.TimeStamps?.RemoveAt(k7dd.TimeStamps.Count - 1);   // 誤差最小の場合はTimeStampsをdel
                CorrectToTimeStampCounts(k7dd);
            }
            else
            {
                // 個別タイムスタンプ補正
                if (k7dd.TimeStamps.Count > 0)
                {
                    // Reached when at least one status list already got this sample's entry. The
                    // last timestamp is removed if there is one, the features are aligned, and
                    // each status list longer than TimeStamps loses its last entry. For example,
                    // DeviceStatuses 11, MeasureStatuses 10 and TimeStamps 11 end with TimeStamps
                    // 10 and DeviceStatuses 10.
                    k7dd.TimeStamps?.RemoveAt(k7dd.TimeStamps.Count - 1);
                }

                CorrectToTimeStampCounts(k7dd);

                // ロギングデータファイル作成の際に個別ステータス値にカウントが必要な場合の補正
                if (k7dd.K7ddStatuses.DeviceStatuses.Count > k7dd.TimeStamps?.Count)
                {
                    // Removing one entry per list is enough, because a cycle appends at most one
                    // entry to each list.
                    k7dd.K7ddStatuses.DeviceStatuses.RemoveAt(k7dd.K7ddStatuses.DeviceStatuses.Count - 1);
                }

                if (k7dd.K7ddStatuses.MeasureStatuses.Count > k7dd.TimeStamps?.Count)
                {
                    k7dd.K7ddStatuses.MeasureStatuses.RemoveAt(k7dd.K7ddStatuses.MeasureStatuses.Count - 1);
                }

                if (k7dd.K7ddStatuses.Ch1MonitoringStatuses.Count > k7dd.TimeStamps?.Count)
                {
                    k7dd.K7ddStatuses.Ch1MonitoringStatuses.RemoveAt(k7dd.K7ddStatuses.Ch1MonitoringStatuses.Count - 1);
                }

                if (k7dd.K7ddStatuses.Ch2MonitoringStatuses.Count > k7dd.TimeStamps?.Count)
                {
                    k7dd.K7ddStatuses.Ch2MonitoringStatuses.RemoveAt(k7dd.K7ddStatuses.Ch2MonitoringStatuses.Count - 1);
                }

                if (k7dd.K7ddStatuses.Ch3MonitoringStatuses.Count > k7dd.TimeStamps?.Count)
                {
                    k7dd.K7ddStatuses.Ch3MonitoringStatuses.RemoveAt(k7dd.K7ddStatuses.Ch3MonitoringStatuses.Count - 1);
                }
            }
        }

        /// <summary>
        /// ロギングデータの要素数を補正します。
        /// 全デバイス用のメソッドです。
        /// </summary>
        /// <param name="device">対象デバイスです。</param>
        private static void CorrectDataAllDeviceCounts(IMonitoringDevice device)
        {
            // K6CM
            if (device is K6cm k6cm)
            {
                // The K6CM repair mirrors the K7DD one, with the status lists chosen by the
                // ModelName string. A model name matching none of the three checks gets only this
                // feature trimming.
                foreach (var l in k6cm.LoggingTargetFeatures)     // 今回取得した分の補正
                {
                    if (l.TimeStampIndexes?.Count > l.Values?.Count)
                    {
                        l.TimeStampIndexes?.RemoveAt(l.TimeStampIndexes.Count - 1);
                    }
                }

                // TimeStampを除く各ステータスの取得数をTimeStampに合わせて補正
                if (k6cm.ModelName == "K6CM-CI2")
                {
                    if (k6cm.TimeStamps?.Count > k6cm.K6cmStatuses.MainBodyStatuses.Count &&
                        k6cm.TimeStamps?.Count > k6cm.K6cmStatuses.CurrentStatuses.Count &&
                        k6cm.TimeStamps?.Count > k6cm.K6cmStatuses.DegradationLevel1Statuses.Count &&
                        k6cm.TimeStamps?.Count > k6cm.K6cmStatuses.DegradationLevel2Statuses.Count)
                    {
                        // Every status list for this model is shorter than TimeStamps, so only the
                        // timestamp is extra.
                        k6cm.TimeStamps?.RemoveAt(k6cm.TimeStamps.Count - 1);   // 誤差最小の場合はTimeStampsをdel
                        CorrectToTimeStampAllDeviceCounts(k6cm);
                    }
                    else
                    {
                        // 個別タイムスタンプ補正
                        if (k6cm.TimeStamps.Count > 0)
                        {
                            // Some list already got this sample's entry. The timestamp is removed,
                            // and any list still longer than TimeStamps is trimmed by one.
                            k6cm.TimeStamps?.RemoveAt(k6cm.TimeStamps.Count - 1);
                        }

                        CorrectToTimeStampAllDeviceCounts(k6cm);

                        // ロギングデータファイル作成の際に個別ステータス値にカウントが必要な場合の補正
                        if (k6cm.K6cmStatuses.MainBodyStatuses.Count > k6cm.TimeStamps?.Count)
                        {
                            k6cm.K6cmStatuses.MainBodyStatuses.RemoveAt(k6cm.K6cmStatuses.MainBodyStatuses.Count - 1);
                        }

                        if (k6cm.K6cmStatuses.CurrentStatuses.Count > k6cm.TimeStamps?.Count)
                        {
                            k6cm.K6cmStatuses.CurrentStatuses.RemoveAt(k6cm.K6cmStatuses.CurrentStatuses.Count - 1);
                        }

                        if (k6cm.K6cmStatuses.CurrentStatuses.Count > k6cm.TimeStamps?.Count)
                        {
                            k6cm.K6cmStatuses.CurrentStatuses.RemoveAt(k6cm.K6cmStatuses.CurrentStatuses.Count - 1);
                        }

                        if (k6cm.K6cmStatuses.DegradationLevel1Statuses.Count > k6cm.TimeStamps?.Count)
                        {
                            k6cm.K6cmStatuses.DegradationLevel1Statuses.RemoveAt(k6cm.K6cmStatuses.DegradationLevel1Statuses.Count - 1);
                        }

                        if (k6cm.K6cmStatuses.DegradationLevel2Statuses.Count > k6cm.TimeStamps?.Count)
                        {
                            k6cm.K6cmStatuses.DegradationLevel2Statuses.RemoveAt(k6cm.K6cmStatuses.DegradationLevel2Statuses.Count - 1);
                        }
                    }
                }

                // Same two-way repair for the VB status lists.
                if (k6cm.ModelName == "K6CM-VB")
                {
                    if (k6cm.TimeStamps?.Count > k6cm.K6cmStatuses.MainBodyStatuses.Count &&
                        k6cm.TimeStamps?.Count > k6cm.K6cmStatuses.AccelerationStatuses.Count &&
                        k6cm.TimeStamps?.Count > k6cm.K6cmStatuses.VelocityStatuses.Count &&
                        k6cm.TimeStamps?.Count > k6cm.K6cmStatuses.MotorTemperatureStatuses.Count &&
                        k6cm.TimeStamps?.Count > k6cm.K6cmStatuses.TemperatureGapStatuses.Count)
                    {
                        k6cm.TimeStamps?.RemoveAt(k6cm.TimeStamps.Count - 1);   // 誤差最小の場合はTimeStampsをdel
                        CorrectToTimeStampAllDeviceCounts(k6cm);
                    }
                    else
                    {
                        // 個別タイムスタンプ補正
                        if (k6cm.TimeStamps.Count > 0)
                        {
                            k6cm.TimeStamps?.RemoveAt(k6cm.TimeStamps.Count - 1);
                        }

                        CorrectToTimeStampAllDeviceCounts(k6cm);

                        // ロギングデータファイル作成の際に個別ステータス値にカウントが必要な場合の補正
                        if (k6cm.K6cmStatuses.MainBodyStatuses.Count > k6cm.TimeStamps?.Count)
                        {
                            k6cm.K6cmStatuses.MainBodyStatuses.RemoveAt(k6cm.K6cmStatuses.MainBodyStatuses.Count - 1);
                        }

                        if (k6cm.K6cmStatuses.AccelerationStatuses.Count > k6cm.TimeStamps?.Count)
                        {
                            k6cm.K6cmStatuses.AccelerationStatuses.RemoveAt(k6cm.K6cmStatuses.AccelerationStatuses.Count - 1);
                        }

                        if (k6cm.K6cmStatuses.VelocityStatuses.Count > k6cm.TimeStamps?.Count)
                        {
                            k6cm.K6cmStatuses.VelocityStatuses.RemoveAt(k6cm.K6cmStatuses.VelocityStatuses.Count - 1);
                        }

                        if (k6cm.K6cmStatuses.MotorTemperatureStatuses.Count > k6cm.TimeStamps?.Count)
                        {
                            k6cm.K6cmStatuses.MotorTemperatureStatuses.RemoveAt(k6cm.K6cmStatuses.MotorTemperatureStatuses.Count - 1);
                        }

                        if (k6cm.K6cmStatuses.TemperatureGapStatuses.Count > k6cm.TimeStamps?.Count)
                        {
                            k6cm.K6cmStatuses.TemperatureGapStatuses.RemoveAt(k6cm.K6cmStatuses.TemperatureGapStatuses.Count - 1);
                        }
                    }
                }

                // Same two-way repair for the IS status lists.
                if (k6cm.ModelName == "K6CM-IS")
                {
                    if (k6cm.TimeStamps?.Count > k6cm.K6cmStatuses.MainBodyStatuses.Count &&
                        k6cm.TimeStamps?.Count > k6cm.K6cmStatuses.InsulationResistanceStatuses.Count &&
                        k6cm.TimeStamps?.Count > k6cm.K6cmStatuses.I0rStatuses.Count &&
                        k6cm.TimeStamps?.Count > k6cm.K6cmStatuses.I0cStatuses.Count)
                    {
                        k6cm.TimeStamps?.RemoveAt(k6cm.TimeStamps.Count - 1);   // 誤差最小の場合はTimeStampsをdel
                        CorrectToTimeStampAllDeviceCounts(k6cm);
                    }
                    else
                    {
                        // 個別タイムスタンプ補正
                        if (k6cm.TimeStamps.Count > 0)
                        {
                            k6cm.TimeStamps?.RemoveAt(k6cm.TimeStamps.Count - 1);
                        }

                        CorrectToTimeStampAllDeviceCounts(k6cm);

                        // ロギングデータファイル作成の際に個別ステータス値にカウントが必要な場合の補正
                        if (k6cm.K6cmStatuses.MainBodyStatuses.Count > k6cm.TimeStamps?.Count)
                        {
                            k6cm.K6cmStatuses.MainBodyStatuses.RemoveAt(k6cm.K6cmStatuses.MainBodyStatuses.Count - 1);
                        }

                        if (k6cm.K6cmStatuses.InsulationResistanceStatuses.Count > k6cm.TimeStamps?.Count)
                        {
                            k6cm.K6cmStatuses.InsulationResistanceStatuses.RemoveAt(k6cm.K6cmStatuses.InsulationResistanceStatuses.Count - 1);
                        }

                        if (k6cm.K6cmStatuses.I0rStatuses.Count > k6cm.TimeStamps?.Count)
                        {
                            k6cm.K6cmStatuses.I0rStatuses.RemoveAt(k6cm.K6cmStatuses.I0rStatuses.Count - 1);
                        }

                        if (k6cm.K6cmStatuses.I0cStatuses.Count > k6cm.TimeStamps?.Count)
                        {
                            k6cm.K6cmStatuses.I0cStatuses.RemoveAt(k6cm.K6cmStatuses.I0cStatuses.Count - 1);
                        }
                    }
                }
            }

            // K7GE
            if (device is K7ge k7ge)
            {
                // K7GE checks all eight channel lists. Channel lists a device never fills stay
                // below TimeStamps once a sample was added, so they never decide the branch; the
                // channels in use do.
                foreach (var l in k7ge.LoggingTargetFeatures)     // 今回取得した分の補正
                {
                    if (l.TimeStampIndexes?.Count > l.Values?.Count)
                    {
                        l.TimeStampIndexes?.RemoveAt(l.TimeStampIndexes.Count - 1);
                    }
                }

                if (k7ge.TimeStamps?.Count > k7ge.K7geStatuses.DeviceStatuses.Count &&
                    k7ge.TimeStamps?.Count > k7ge.K7geStatuses.CH1MeasureStatuses.Count &&
                    k7ge.TimeStamps?.Count > k7ge.K7geStatuses.CH2MeasureStatuses.Count &&
                    k7ge.TimeStamps?.Count > k7ge.K7geStatuses.CH3MeasureStatuses.Count &&
                    k7ge.TimeStamps?.Count > k7ge.K7geStatuses.CH4MeasureStatuses.Count &&
                    k7ge.TimeStamps?.Count > k7ge.K7geStatuses.CH5MeasureStatuses.Count &&
                    k7ge.TimeStamps?.Count > k7ge.K7geStatuses.CH6MeasureStatuses.Count &&
                    k7ge.TimeStamps?.Count > k7ge.K7geStatuses.CH7MeasureStatuses.Count &&
                    k7ge.TimeStamps?.Count > k7ge.K7geStatuses.CH8MeasureStatuses.Count)
                {
                    k7ge.TimeStamps?.RemoveAt(k7ge.TimeStamps.Count - 1);   // 誤差最小の場合はTimeStampsをdel
                    CorrectToTimeStampAllDeviceCounts(k7ge);
                }
                else
                {
                    // 個別タイムスタンプ補正
                    if (k7ge.TimeStamps.Count > 0)
                    {
                        k7ge.TimeStamps?.RemoveAt(k7ge.TimeStamps.Count - 1);
                    }

                    CorrectToTimeStampAllDeviceCounts(k7ge);

                    // ロギングデータファイル作成の際に個別ステータス値にカウントが必要な場合の補正
                    if (k7ge.K7geStatuses.DeviceStatuses.Count > k7ge.TimeStamps?.Count)
                    {
                        k7ge.K7geStatuses.DeviceStatuses.RemoveAt(k7ge.K7geStatuses.DeviceStatuses.Count - 1);
                    }

                    if (k7ge.K7geStatuses.CH1MeasureStatuses.Count > k7ge.TimeStamps?.Count)
                    {
                        k7ge.K7geStatuses.CH1MeasureStatuses.RemoveAt(k7ge.K7geStatuses.CH1MeasureStatuses.Count - 1);
                    }

                    if (k7ge.K7geStatuses.CH2MeasureStatuses.Count > k7ge.TimeStamps?.Count)
                    {
                        k7ge.K7geStatuses.CH2MeasureStatuses.RemoveAt(k7ge.K7geStatuses.CH2MeasureStatuses.Count - 1);
                    }

                    if (k7ge.K7geStatuses.CH3MeasureStatuses.Count > k7ge.TimeStamps?.Count)
                    {
                        k7ge.K7geStatuses.CH3MeasureStatuses.RemoveAt(k7ge.K7geStatuses.CH3MeasureStatuses.Count - 1);
                    }

                    if (k7ge.K7geStatuses.CH4MeasureStatuses.Count > k7ge.TimeStamps?.Count)
                    {
                        k7ge.K7geStatuses.CH4MeasureStatuses.RemoveAt(k7ge.K7geStatuses.CH4MeasureStatuses.Count - 1);
                    }

                    if (k7ge.K7geStatuses.CH5MeasureStatuses.Count > k7ge.TimeStamps?.Count)
                    {
                        k7ge.K7geStatuses.CH5MeasureStatuses.RemoveAt(k7ge.K7geStatuses.CH5MeasureStatuses.Count - 1);
                    }

                    if (k7ge.K7geStatuses.CH6MeasureStatuses.Count > k7ge.TimeStamps?.Count)
                    {
                        k7ge.K7geStatuses.CH6MeasureStatuses.RemoveAt(k7ge.K7geStatuses.CH6MeasureStatuses.Count - 1);
                    }

                    if (k7ge.K7geStatuses.CH7MeasureStatuses.Count > k7ge.TimeStamps?.Count)
                    {
                        k7ge.K7geStatuses.CH7MeasureStatuses.RemoveAt(k7ge.K7geStatuses.CH7MeasureStatuses.Count - 1);
                    }

                    if (k7ge.K7geStatuses.CH8MeasureStatuses.Count > k7ge.TimeStamps?.Count)
                    {
                        k7ge.K7geStatuses.CH8MeasureStatuses.RemoveAt(k7ge.K7geStatuses.CH8MeasureStatuses.Count - 1);
                    }
                }
            }

            // K7TM
            if (device is K7tm k7tm)
            {
                foreach (var l in k7tm.LoggingTargetFeatures)     // 今回取得した分の補正
                {
                    if (l.TimeStampIndexes?.Count > l.Values?.Count)
                    {
                        l.TimeStampIndexes?.RemoveAt(l.TimeStampIndexes.Count - 1);
                    }
                }

                // TimeStampを除く各ステータスの取得数をTimeStampに合わせて補正
                if (k7tm.MaxNumOfChannels == DDTool.Domain.MonitoringDevice.K7TM.Settings.MaxNumOfChannelRange._1CH)
                {
                    // Only the 1-channel and 2-channel K7TM settings are repaired below. Any other
                    // channel setting gets only the feature trimming above.
                    if (k7tm.TimeStamps?.Count > k7tm.Statuses.DeviceStatuses.Count &&
                        k7tm.TimeStamps?.Count > k7tm.Statuses.MeasureStatuses[0].Count &&
                        k7tm.TimeStamps?.Count > k7tm.Statuses.MonitoringStatuses[0].Count &&
                        k7tm.TimeStamps?.Count > k7tm.Statuses.AlarmStatus[0].Count)
                    {
                        k7tm.TimeStamps?.RemoveAt(k7tm.TimeStamps.Count - 1);   // 誤差最小の場合はTimeStampsをdel
                        CorrectToTimeStampAllDeviceCounts(k7tm);
                    }
                    else
                    {
                        // 個別タイムスタンプ補正
                        if (k7tm.TimeStamps.Count > 0)
                        {
                            k7tm.TimeStamps?.RemoveAt(k7tm.TimeStamps.Count - 1);
                        }

                        CorrectToTimeStampAllDeviceCounts(k7tm);

                        // ロギングデータファイル作成の際に個別ステータス値にカウントが必要な場合の補正
                        if (k7tm.Statuses.DeviceStatuses.Count > k7tm.TimeStamps?.Count)
                        {
                            k7tm.Statuses.DeviceStatuses.RemoveAt(k7tm.Statuses.DeviceStatuses.Count - 1);
                        }

                        if (k7tm.Statuses.MeasureStatuses[0].Count > k7tm.TimeStamps?.Count)
                        {
                            k7tm.Statuses.MeasureStatuses[0].RemoveAt(k7tm.Statuses.MeasureStatuses[0].Count - 1);
                        }

                        if (k7tm.Statuses.MonitoringStatuses[0].Count > k7tm.TimeStamps?.Count)
                        {
                            k7tm.Statuses.MonitoringStatuses[0].RemoveAt(k7tm.Statuses.MonitoringStatuses[0].Count - 1);
                        }

                        if (k7tm.Statuses.AlarmStatus[0].Count > k7tm.TimeStamps?.Count)
                        {
                            k7tm.Statuses.AlarmStatus[0].RemoveAt(k7tm.Statuses.AlarmStatus[0].Count - 1);
                        }
                    }
                }

                if (k7tm.MaxNumOfChannels == DDTool.Domain.MonitoringDevice.K7TM.Settings.MaxNumOfChannelRange._2CH)
                {
                    if (k7tm.TimeStamps?.Count > k7tm.Statuses.DeviceStatuses.Count &&
                        k7tm.TimeStamps?.Count > k7tm.Statuses.MeasureStatuses[0].Count &&
                        k7tm.TimeStamps?.Count > k7tm.Statuses.MonitoringStatuses[0].Count &&
                        k7tm.TimeStamps?.Count > k7tm.Statuses.AlarmStatus[0].Count &&
                        k7tm.TimeStamps?.Count > k7tm.Statuses.MeasureStatuses[1].Count &&
                        k7tm.TimeStamps?.Count > k7tm.Statuses.MonitoringStatuses[1].Count
                       && k7tm.TimeStamps?.Count > k7tm.Statuses.AlarmStatus[1].Count)
                    {
                        k7tm.TimeStamps?.RemoveAt(k7tm.TimeStamps.Count - 1);   // 誤差最小の場合はTimeStampsをdel
                        CorrectToTimeStampAllDeviceCounts(k7tm);
                    }
                    else
                    {
                        // 個別タイムスタンプ補正
                        if (k7tm.TimeStamps.Count > 0)
                        {
                            k7tm.TimeStamps?.RemoveAt(k7tm.TimeStamps.Count - 1);
                        }

                        CorrectToTimeStampAllDeviceCounts(k7tm);

                        // ロギングデータファイル作成の際に個別ステータス値にカウントが必要な場合の補正
                        if (k7tm.Statuses.DeviceStatuses.Count > k7tm.TimeStamps?.Count)
                        {
                            k7tm.Statuses.DeviceStatuses.RemoveAt(k7tm.Statuses.DeviceStatuses.Count - 1);
                        }

                        if (k7tm.Statuses.MeasureStatuses[0].Count > k7tm.TimeStamps?.Count)
                        {
                            k7tm.Statuses.MeasureStatuses[0].RemoveAt(k7tm.Statuses.MeasureStatuses[0].Count - 1);
                        }

                        if (k7tm.Statuses.MeasureStatuses[1].Count > k7tm.TimeStamps?.Count)
                        {
                            k7tm.Statuses.MeasureStatuses[1].RemoveAt(k7tm.Statuses.MeasureStatuses[1].Count - 1);
                        }

                        if (k7tm.Statuses.MonitoringStatuses[0].Count > k7tm.TimeStamps?.Count)
                        {
                            k7tm.Statuses.MonitoringStatuses[0].RemoveAt(k7tm.Statuses.MonitoringStatuses[0].Count - 1);
                        }

                        if (k7tm.Statuses.MonitoringStatuses[1].Count > k7tm.TimeStamps?.Count)
                        {
                            k7tm.Statuses.MonitoringStatuses[1].RemoveAt(k7tm.Statuses.MonitoringStatuses[1].Count - 1);
                        }

                        if (k7tm.Statuses.AlarmStatus[0].Count > k7tm.TimeStamps?.Count)
                        {
                            k7tm.Statuses.AlarmStatus[0].RemoveAt(k7tm.Statuses.AlarmStatus[0].Count - 1);
                        }

                        if (k7tm.Statuses.AlarmStatus[1].Count > k7tm.TimeStamps?.Count)
                        {
                            k7tm.Statuses.AlarmStatus[1].RemoveAt(k7tm.Statuses.AlarmStatus[1].Count - 1);
                        }
                    }
                }
            }

            // K6PM
            if (device is K6pm k6pm)
            {
                foreach (var l in k6pm.LoggingTargetFeatures)     // 今回取得した分の補正
                {
                    if (l.TimeStampIndexes?.Count > l.Values?.Count)
                    {
                        l.TimeStampIndexes?.RemoveAt(l.TimeStampIndexes.Count - 1);
                    }
                }

                // For K6PM only the main-unit list decides the branch, because the per-sensor
                // lists can hold fewer entries than TimeStamps.
                if (k6pm.TimeStamps?.Count > k6pm.K6pmStatuses.MainUnitStatuses.Count)
                {
                    k6pm.TimeStamps?.RemoveAt(k6pm.TimeStamps.Count - 1);   // 最低保証である主機器ステータスの数が少ない場合はTimeStampsをdel
                    CorrectToTimeStampAllDeviceCounts(k6pm);
                }
                else
                {
                    // 個別タイムスタンプ補正
                    if (k6pm.TimeStamps.Count > 0)
                    {
                        k6pm.TimeStamps?.RemoveAt(k6pm.TimeStamps.Count - 1);
                    }

                    CorrectToTimeStampAllDeviceCounts(k6pm);

                    // ロギングデータファイル作成の際に個別ステータス値にカウントが必要な場合の補正
                    if (k6pm.K6pmStatuses.MainUnitStatuses.Count > k6pm.TimeStamps?.Count)
                    {
                        k6pm.K6pmStatuses.MainUnitStatuses.RemoveAt(k6pm.K6pmStatuses.MainUnitStatuses.Count - 1);
                    }

                    // センサーステータスは数が異なることもあるので、最終取得時点が TimeStamps以上かどうかで判断して補正する。
                    foreach (var keyval in k6pm.K6pmStatuses.SensorStatuses)
                    {
                        if (keyval.Value.Count > 0)
                        {
                            // Sensor lists are trimmed by stored index rather than by count. An
                            // entry tagged with index 10 when TimeStamps now holds 10 items
                            // belongs to the removed sample and is dropped.
                            if ((keyval.Value.Last().TimeStampIndexes + 1)> k6pm.TimeStamps?.Count)
                            {
                                keyval.Value.RemoveAt(keyval.Value.Count - 1);
                            }
                        }
                    }

                    foreach (var keyval in k6pm.K6pmStatuses.AlarmSensorStatuses)
                    {
                        if (keyval.Value.Count > 0)
                        {
                            // Alarm sensor lists are trimmed by the same index rule.
                            if ((keyval.Value.Last().TimeStampIndexes + 1)> k6pm.TimeStamps?.Count)
                            {
                                keyval.Value.RemoveAt(keyval.Value.Count - 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ロギングデータの要素数を補正します。
        /// TimeStampsを除くステータスの取得数が、それまでの最大値の差異が1以下の場合を前提とし、差異が最小となる補正をを行います。
        /// </summary>
        /// <param name="k7dd">対象デバイスです。</param>
        private static void CorrectToTimeStampCounts(K7dd k7dd)
        {
            foreach (var l in k7dd.LoggingTargetFeatures)     // 今回取得した分の補正
            {
                // A feature with no indexes, or a device with no timestamps, is left alone.
                // Otherwise a last index at or beyond TimeStamps.Count marks the removed sample's
                // pair. For example, with TimeStamps at 10 and a last index of 10, 10 + 1 > 10, so
                // both the index and the value are removed.
                if (l.TimeStampIndexes?.Count == 0)
                {
                    continue;
                }

                if (k7dd.TimeStamps?.Count == 0)
                {
                    continue;
                }

                // If TimeStampIndexes is null the comparison evaluates to false, so nothing is
                // removed.
                if (l.TimeStampIndexes?.Last() + 1 > k7dd.TimeStamps?.Count)
                {
                    l.TimeStampIndexes?.RemoveAt(l.TimeStampIndexes.Count - 1);
                    l.Values?.RemoveAt(l.Values.Count - 1);
                }
            }
        }

        /// <summary>
        /// ロギングデータの要素数を補正します。
        /// TimeStampsを除くステータスの取得数が、それまでの最大値の差異が1以下の場合を前提とし、差異が最小となる補正をを行います。
        /// </summary>
        /// <param name="device">対象デバイスです。</param>
        private static void CorrectToTimeStampAllDeviceCounts(IMonitoringDevice device)
        {
            // K6CM
            if (device is K6cm k6cm)
            {
                foreach (var l in k6cm.LoggingTargetFeatures)     // 今回取得した分の補正
                {
                    // These versions skip a feature only when both lists are empty. They read
                    // Count directly, so both lists must be non-null when this runs.
                    if (l.TimeStampIndexes.Count == 0 && l.Values.Count == 0)
                    {
                        continue;
                    }

                    if (l.TimeStampIndexes?.Last() + 1 > k6cm.TimeStamps?.Count)
                    {
                        l.TimeStampIndexes?.RemoveAt(l.TimeStampIndexes.Count - 1);
                        l.Values?.RemoveAt(l.Values.Count - 1);
                    }
                }
            }

            // K7GE
            if (device is K7ge k7ge)
            {
                foreach (var l in k7ge.LoggingTargetFeatures)     // 今回取得した分の補正
                {
                    if (l.TimeStampIndexes.Count == 0 && l.Values.Count == 0)
                    {
                        continue;
                    }

                    if (l.TimeStampIndexes?.Last() + 1 > k7ge.TimeStamps?.Count)
                    {
                        l.TimeStampIndexes?.RemoveAt(l.TimeStampIndexes.Count - 1);
                        l.Values?.RemoveAt(l.Values.Count - 1);
                    }
                }
            }

            // K7TM
            if (device is K7tm k7tm)
            {
                foreach (var l in k7tm.LoggingTargetFeatures)     // 今回取得した分の補正
                {
                    if (l.TimeStampIndexes.Count == 0 && l.Values.Count == 0)
                    {
                        continue;
                    }

                    if (l.TimeStampIndexes?.Last() + 1 > k7tm.TimeStamps?.Count)
                    {
                        l.TimeStampIndexes?.RemoveAt(l.TimeStampIndexes.Count - 1);
                        l.Values?.RemoveAt(l.Values.Count - 1);
                    }
                }
            }
            
            // K6PM
            if (device is K6pm k6pm)
            {
                foreach (var l in k6pm.LoggingTargetFeatures)     // 今回取得した分の補正
                {
                    if (l.TimeStampIndexes.Count == 0 && l.Values.Count == 0)
                    {
                        continue;
                    }

                    if (l.TimeStampIndexes?.Last() + 1 > k6pm.TimeStamps?.Count)
                    {
                        l.TimeStampIndexes?.RemoveAt(l.TimeStampIndexes.Count - 1);
                        l.Values?.RemoveAt(l.Values.Count - 1);
                    }
                }
            }
        }

        /// <summary>
        /// ロギングデータの要素数を補正します。
        /// KM専用のメソッドです。
        /// </summary>
        /// <param name="km">対象デバイスです。</param>
        private static void CorrectDataCounts(Km km)
        {
            foreach (var l in km.LoggingTargetFeatures)     // 今回取得した分の補正
            {
                if (l.TimeStampIndexes?.Count > l.Values?.Count)
                {
                    l.TimeStampIndexes?.RemoveAt(l.TimeStampIndexes.Count - 1);
                }
            }

            // If KmStatuses is null, the lifted comparison is false and the else branch runs.
            if (km.TimeStamps?.Count > km.KmStatuses?.Statuses.Count)
            {
                // For example, TimeStamps 6 with Statuses 5 means the status append never
                // happened. The sixth timestamp and any feature data tagged with index 5 are
                // removed.
                km.TimeStamps?.RemoveAt(km.TimeStamps.Count - 1);   // TimeStampsが増えている場合はTimeStampsを補正する。
                CorrectToTimeStampCounts(km);
            }
            else
            {
                // TimeStampsを除くステータスの取得数が大きい場合に補正
                // 個別タイムスタンプ補正
                if (km.TimeStamps?.Count > 0)
                {
                    // Statuses already held this sample's entry, so after the timestamp is removed
                    // the status list is trimmed to match.
                    km.TimeStamps?.RemoveAt(km.TimeStamps.Count - 1);
                }

                CorrectToTimeStampCounts(km);

                // ロギングデータファイル作成の際に個別ステータス値にカウントが必要な場合の補正
                if (km.KmStatuses?.Statuses.Count > km.TimeStamps?.Count)
                {
                    km.KmStatuses.Statuses.RemoveAt(km.KmStatuses.Statuses.Count - 1);
                }
            }
        }

        /// <summary>
        /// ロギングデータの要素数を補正します。
        /// TimeStampsを除くステータスの取得数が、それまでの最大値の差異が1以下の場合を前提とし、差異が最小となる補正をを行います。
        /// </summary>
        /// <param name="km">対象デバイスです。</param>
        private static void CorrectToTimeStampCounts(Km km)
        {
            // Same alignment rule as the K7DD overload, applied to the KM features.
            foreach (var l in km.LoggingTargetFeatures)     // 今回取得した分の補正
            {
                if (l.TimeStampIndexes?.Count == 0)
                {
                    continue;
                }

                if (km.TimeStamps?.Count == 0)
                {
                    continue;
                }

                if (l.TimeStampIndexes?.Last() + 1 > km.TimeStamps?.Count)
                {
                    l.TimeStampIndexes?.RemoveAt(l.TimeStampIndexes.Count - 1);
                    l.Values?.RemoveAt(l.Values.Count - 1);
                }
            }
        }

        /// <summary>
        /// ロギングを中止する。
        /// </summary>
        private void StopLogging()
        {
            // The flag is set first, so every running loop and read sees the stop before
            // connections are closed beneath them.
            this.isLoggingCancelRequested = true;

            foreach (var device in this.GetLoggingTargetDevices())
            {
                // For each current logging target, this closes the connection, cancels Modbus
                // traffic on the address queue's id and removes the device from its queue. That
                // lets loops spinning for the head, or blocked in a read, finish.
                this.connectionManager?.CloseConnection(device.IpAddress, device.Id);

                var ticketHolder = this.singleEntryQueues.FirstOrDefault(x => x.OptionalId.Equals(device.IpAddress));

                if (ticketHolder != null)
                {
                    this.modbusCommunicationService.Cancel(ticketHolder.Id);

                    ticketHolder.Remove(device.Id);
                }
            }

            // 待機中のタスクを停止させる
            this.loggingWaitCancellationTokenSource.Cancel();

            // Once the queues are cleared, a StartLogging call made without a new
            // PrepareBeforeLogging finds no queue and fails.
            this.singleEntryQueues.Clear();

            // Raises OnIsProcessingChenged with the value false.
            this.IsProcessing = false;
        }

        #region Timerイベントハンドラ

        /// <summary>
        /// ターゲットのデバイスを特徴量情報をK7DDから読み込む
        /// </summary>
        /// <param name="k7dd">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<short>>> ReadK7ddFeaturesCurrentValue(K7dd k7dd, Guid cancelId)
        {
            var currentValues = new List<short>();

            // Reads one value per logging target in order, so value i belongs to target i. The
            // first error or a cancel returns with no values, so nothing is partly recorded.
            for (int i = 0; i < k7dd.LoggingTargetK7ddFeaturesInfo.Count; i++)
            {
                var loggingTarget = k7dd.LoggingTargetK7ddFeaturesInfo[i];

                if (this.isLoggingCancelRequested)
                {
                    return new CommunicationResults<List<short>>(false, true, false, false, null);
                }

                // SlaveAddress.Value is cast to a byte, so the slave address must be set. It is
                // sent together with the target's id and channel index.
                var results = await this.k7ddCommunicationService.ReadFeaturesCurrentValueKeepingConnection(k7dd.IpAddress, (byte)k7dd.SlaveAddress.Value, loggingTarget.Id, loggingTarget.Symbol.ChannelIndex, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return new CommunicationResults<List<short>>(results, null);
                }

                currentValues.Add(results.Option);
            }

            return new CommunicationResults<List<short>>(true, false, false, false, currentValues);
        }

        /// <summary>
        /// ターゲットのデバイスを特徴量情報をK6CMから読み込みます。
        /// </summary>
        /// <param name="device">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<short>>> ReadK6cmFeaturesCurrentValue(K6cm device, Guid cancelId)
        {
            var currentValues = new List<short>();

            try
            {
                if (currentValues.Count > 0 && currentValues.Count <= device.LoggingTargetFeaturesInfo.Count)
                {
                    return new CommunicationResults<List<short>>(true, false, false, false, currentValues);
                }

                for (int i = 0; i < device.LoggingTargetFeaturesInfo.Count; i++)
                {
                    var loggingTarget = device.LoggingTargetFeaturesInfo[i];

                    if (this.isLoggingCancelRequested)
                    {
                        return new CommunicationResults<List<short>>(false, true, false, false, null);
                    }

                    // K6CM reads take no slave address, only the device address, target id and
                    // channel index.
                    var results = await this.k6cmCommunicationService.ReadFeaturesCurrentValueKeepingConnection(device.IpAddress, loggingTarget.Id, loggingTarget.Symbol.ChannelIndex, cancelId);
                    if (results.IsAnyErrorOccured)
                    {
                        return new CommunicationResults<List<short>>(results, null);
                    }

                    currentValues.Add(results.Option);
                }
            }
            catch (Exception)
            {
                // Any exception becomes a plain failure result with no values instead of
                // propagating.
                return new CommunicationResults<List<short>>(false, false, false, false, null);
            }
            return new CommunicationResults<List<short>>(true, false, false, false, currentValues);
        }

        /// <summary>
        /// ターゲットのデバイスを特徴量情報をK7GEから読み込む
        /// </summary>
        /// <param name="device">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<short>>> ReadK7geFeaturesCurrentValue(K7ge device, Guid cancelId)
        {
            var currentValues = new List<short>();

            for (int i = 0; i < device.LoggingTargetFeaturesInfo.Count; i++)
            {
                var loggingTarget = device.LoggingTargetFeaturesInfo[i];

                if (this.isLoggingCancelRequested)
                {
                    return new CommunicationResults<List<short>>(false, true, false, false, null);
                }

                // Same per-target read as K7DD, using the K7GE service.
                var results = await this.k7geCommunicationService.ReadFeaturesCurrentValueKeepingConnection(device.IpAddress, (byte)device.SlaveAddress.Value, loggingTarget.Id, loggingTarget.Symbol.ChannelIndex, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return new CommunicationResults<List<short>>(results, null);
                }

                currentValues.Add(results.Option);
            }

            return new CommunicationResults<List<short>>(true, false, false, false, currentValues);
        }

        /// <summary>
        /// ターゲットのデバイスを特徴量情報をK7TMから読み込む
        /// </summary>
        /// <param name="device">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<short>>> ReadK7tmFeaturesCurrentValue(K7tm device, Guid cancelId)
        {
            var currentValues = new List<short>();

            for (int i = 0; i < device.LoggingTargetFeaturesInfo.Count; i++)
            {
                var loggingTarget = device.LoggingTargetFeaturesInfo[i];

                if (this.isLoggingCancelRequested)
                {
                    return new CommunicationResults<List<short>>(false, true, false, false, null);
                }

                // Same per-target read as K7DD, using the K7TM service.
                var results = await this.k7tmCommunicationService.ReadFeaturesCurrentValueKeepingConnection(device.IpAddress, (byte)device.SlaveAddress.Value, loggingTarget.Id, loggingTarget.Symbol.ChannelIndex, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return new CommunicationResults<List<short>>(results, null);
                }

                currentValues.Add(results.Option);
            }

            return new CommunicationResults<List<short>>(true, false, false, false, currentValues);
        }

        /// <summary>
        /// ターゲットのデバイスの装置ステータスをK7DDから読み込む
        /// </summary>
        /// <param name="k7dd">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<DDTool.Domain.MonitoringDevice.K7DD.DeviceStatus>> ReadK7ddDeviceStatusCurrentValue(K7dd k7dd, Guid cancelId)
        {
            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<DDTool.Domain.MonitoringDevice.K7DD.DeviceStatus>(false, true, false, false, null);
            }

            // Device status is read from channel 1. A reply of another type becomes null, which
            // the caller rejects.
            var results = await this.k7ddCommunicationService.ReadStatusKeepingConnection(k7dd.IpAddress, (byte)k7dd.SlaveAddress.Value, StatusTypes.Device, cancelId, 1);
            return new CommunicationResults<DDTool.Domain.MonitoringDevice.K7DD.DeviceStatus>(results, results.Option as DDTool.Domain.MonitoringDevice.K7DD.DeviceStatus);
        }

        /// <summary>
        /// ターゲットのデバイスのステータスをK7TMから読み込む。戻り値はステータスのリストである。
        /// </summary>
        /// <param name="device">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <param name="statusType">読み込むステータスカテゴリ</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<StatusBase>>> ReadK7tmStatusCurrentValue(K7tm device, Guid cancelId, K7tmStatusTypes statusType)
        {
            var statuses = new List<StatusBase>();
            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<StatusBase>>(false, true, false, false, statuses);
            }

            // Device status is read once, while measure, monitoring and alarm are read once per
            // channel, from 1 to MaxNumOfChannels. The loop passes the position in this list as
            // the channel number, which matches the stored value because the list holds 1, 2 and
            // so on in order.
            var channels = new List<int>();
            switch (statusType)
            {
                case K7tmStatusTypes.Device:
                    channels.Add(1);
                    break;
                case K7tmStatusTypes.Measure:
                case K7tmStatusTypes.Monitoring:
                case K7tmStatusTypes.Alarm: 
                    for (var ch = 1; ch <= (int)device.MaxNumOfChannels; ch++)
                    {
                        channels.Add(ch);
                    }
                    break;
            }

            for (var chIndex = 1; chIndex <= channels.Count; chIndex++)
            {
                var results = await this.k7tmCommunicationService.ReadStatusKeepingConnection(device.IpAddress, (byte)device.SlaveAddress.Value, statusType, cancelId, chIndex);
                // Any failed or empty channel read discards the statuses gathered so far.
                if (results.IsAnyErrorOccured || results.Option == null)
                {
                    return new CommunicationResults<List<StatusBase>>(results, null);
                }

                statuses.Add(results.Option);
            }

            return new CommunicationResults<List<StatusBase>>(true, false, false, false, statuses);
        }

        /// <summary>
        /// ターゲットのデバイスの装置ステータスをK7GEから読み込む
        /// </summary>
        /// <param name="k7ge">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<DDTool.Domain.MonitoringDevice.K7GE.DeviceStatus>> ReadK7geDeviceStatusCurrentValue(K7ge k7ge, Guid cancelId)
        {
            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<DDTool.Domain.MonitoringDevice.K7GE.DeviceStatus>(false, true, false, false, null);
            }

            var results = await this.k7geCommunicationService.ReadStatusKeepingConnection(k7ge.IpAddress, (byte)k7ge.SlaveAddress.Value, StatusTypes.Device, cancelId, 1);
            return new CommunicationResults<DDTool.Domain.MonitoringDevice.K7GE.DeviceStatus>(results, results.Option as DDTool.Domain.MonitoringDevice.K7GE.DeviceStatus);
        }

        /// <summary>
        /// ターゲットのデバイスの測定ステータスをK7GEから読み込む
        /// </summary>
        /// <param name="k7ge">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<DDTool.Domain.MonitoringDevice.K7GE.MeasureStatus>>> ReadK7geMeasureStatusCurrentValue(K7ge k7ge, Guid cancelId)
        {
            var statuses = new List<DDTool.Domain.MonitoringDevice.K7GE.MeasureStatus>();
            // Measure-status channel indexes start at 2 and step by 2, so a 3-channel device is
            // read at 2, 4 and 6.
            var channelIndex = 2;

            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<DDTool.Domain.MonitoringDevice.K7GE.MeasureStatus>>(false, true, false, false, null);
            }

            for (int chStatus = 1; chStatus <= (int)k7ge.MaximumCH; chStatus++)
            {
                var results = await this.k7geCommunicationService.ReadStatusKeepingConnection(k7ge.IpAddress, (byte)k7ge.SlaveAddress.Value, StatusTypes.Measure, cancelId, channelIndex);
                if (results.IsAnyErrorOccured)
                {
                    return new CommunicationResults<List<DDTool.Domain.MonitoringDevice.K7GE.MeasureStatus>>(results, null);
                }

                // A reply of another type is skipped rather than failing. The count check after
                // the loop then rejects the whole read, using the same result shape as the cancel
                // paths.
                if (results.Option is DDTool.Domain.MonitoringDevice.K7GE.MeasureStatus result)
                {
                    statuses.Add(result);
                }

                channelIndex += 2;
            }

            // デバイスのチャンネル数分のステータスを収集できないケースをハンドリング
            if (statuses.Count != (int)k7ge.MaximumCH)
            {
                // Returned when fewer statuses than MaximumCH were collected, so a partial set is
                // never appended.
                return new CommunicationResults<List<DDTool.Domain.MonitoringDevice.K7GE.MeasureStatus>>(false, true, false, false, null);
            }

            return new CommunicationResults<List<DDTool.Domain.MonitoringDevice.K7GE.MeasureStatus>>(true, false, false, false, statuses);
        }

        /// <summary>
        /// ターゲットのデバイスの測定ステータスをK7DDから読み込む
        /// </summary>
        /// <param name="k7dd">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<DDTool.Domain.MonitoringDevice.K7DD.MeasureStatus>> ReadK7ddMeasureStatusCurrentValue(K7dd k7dd, Guid cancelId)
        {
            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<DDTool.Domain.MonitoringDevice.K7DD.MeasureStatus>(false, true, false, false, null);
            }

            var results = await this.k7ddCommunicationService.ReadStatusKeepingConnection(k7dd.IpAddress, (byte)k7dd.SlaveAddress.Value, StatusTypes.Measure, cancelId, 1);
            return new CommunicationResults<DDTool.Domain.MonitoringDevice.K7DD.MeasureStatus>(results, results.Option as DDTool.Domain.MonitoringDevice.K7DD.MeasureStatus);
        }

        /// <summary>
        /// ターゲットのデバイスの監視ステータスをK7DDから読み込む
        /// </summary>
        /// <param name="k7dd">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<MonitoringStatus>>> ReadK7ddMonitoringStatusCurrentValue(K7dd k7dd, Guid cancelId)
        {
            // Reads channels 1, 2 and 3 in turn, checking for cancellation before each. An error
            // ends the read, and a reply of the wrong type is skipped until the count check below.
            var statuses = new List<MonitoringStatus>();
            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<MonitoringStatus>>(false, true, false, false, null);
            }

            var results = await this.k7ddCommunicationService.ReadStatusKeepingConnection(k7dd.IpAddress, (byte)k7dd.SlaveAddress.Value, StatusTypes.Monitoring, cancelId, 1);
            if (results.IsAnyErrorOccured)
            {
                return new CommunicationResults<List<MonitoringStatus>>(results, null);
            }

            if (results.Option is MonitoringStatus result)
            {
                statuses.Add(result);
            }

            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<MonitoringStatus>>(false, true, false, false, null);
            }

            results = await this.k7ddCommunicationService.ReadStatusKeepingConnection(k7dd.IpAddress, (byte)k7dd.SlaveAddress.Value, StatusTypes.Monitoring, cancelId, 2);
            if (results.IsAnyErrorOccured)
            {
                return new CommunicationResults<List<MonitoringStatus>>(results, null);
            }

            if (results.Option is MonitoringStatus result2)
            {
                statuses.Add(result2);
            }

            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<MonitoringStatus>>(false, true, false, false, null);
            }

            results = await this.k7ddCommunicationService.ReadStatusKeepingConnection(k7dd.IpAddress, (byte)k7dd.SlaveAddress.Value, StatusTypes.Monitoring, cancelId, 3);
            if (results.IsAnyErrorOccured)
            {
                return new CommunicationResults<List<MonitoringStatus>>(results, null);
            }

            if (results.Option is MonitoringStatus result3)
            {
                statuses.Add(result3);
            }

            // K7DDのチャンネル数分のステータスを収集できないケースをハンドリング
            if (statuses.Count != 3)
            {
                // Fewer than three statuses fails the read, so ExecuteK7ddLogging can safely index
                // 0 to 2.
                return new CommunicationResults<List<MonitoringStatus>>(false, true, false, false, null);
            }

            return new CommunicationResults<List<MonitoringStatus>>(true, false, false, false, statuses);
        }

        /// <summary>
        /// ターゲットのデバイスの装置ステータスをK6CMから読み込む
        /// </summary>
        /// <param name="k6cm">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<MainBodyStatus>>> ReadK6cmMainBodyStatusCurrentValue(K6cm k6cm, Guid cancelId)
        {
            try
            {
                var statuses = new List<MainBodyStatus>();

                if (this.isLoggingCancelRequested)
                {
                    return new CommunicationResults<List<MainBodyStatus>>(false, true, false, false, new List<MainBodyStatus>());
                }

                // The model is passed with the status type. A reply of another type yields an
                // empty list that is still reported as success.
                var results = await this.k6cmCommunicationService.ReadStatusKeepingConnection(k6cm.IpAddress, k6cm.Model, K6cmStatusTypes.MainBody, cancelId, 1);

                if (results.Option is MainBodyStatus result)
                {
                    statuses.Add(result);
                }

                return new CommunicationResults<List<MainBodyStatus>>(true, false, false, false, statuses);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// ターゲットのデバイスの装置ステータスをK6CMから読み込む
        /// </summary>
        /// <param name="k6cm">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<CurrentStatus>>> ReadK6cmCurrentInputStatusCurrentValue(K6cm k6cm, Guid cancelId)
        {
            var statuses = new List<CurrentStatus>();

            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<CurrentStatus>>(false, true, false, false, new List<CurrentStatus>());
            }

            // Like the other K6CM status readers, this reports success with zero or one status.
            // The read's error flags are not passed on, so a failed read reaches the caller only
            // as an empty list.
            var results = await this.k6cmCommunicationService.ReadStatusKeepingConnection(k6cm.IpAddress, k6cm.Model, K6cmStatusTypes.Current, cancelId, 1);

            if (results.Option is CurrentStatus result)
            {
                statuses.Add(result);
            }

            return new CommunicationResults<List<CurrentStatus>>(true, false, false, false, statuses);
        }

        /// <summary>
        /// ターゲットのデバイスの装置ステータスをK6CMから読み込む
        /// </summary>
        /// <param name="k6cm">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<DegradationLevel1Status>>> ReadK6cmDegradationLevel1StatusCurrentValue(K6cm k6cm, Guid cancelId)
        {
            var statuses = new List<DegradationLevel1Status>();

            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<DegradationLevel1Status>>(false, true, false, false, new List<DegradationLevel1Status>());
            }

            var results = await this.k6cmCommunicationService.ReadStatusKeepingConnection(k6cm.IpAddress, k6cm.Model, K6cmStatusTypes.DegradationLevel1, cancelId, 1);

            if (results.Option is DegradationLevel1Status result)
            {
                statuses.Add(result);
            }

            return new CommunicationResults<List<DegradationLevel1Status>>(true, false, false, false, statuses);
        }

        /// <summary>
        /// ターゲットのデバイスの装置ステータスをK6CMから読み込む
        /// </summary>
        /// <param name="k6cm">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<DegradationLevel2Status>>> ReadK6cmDegradationLevel2StatusCurrentValue(K6cm k6cm, Guid cancelId)
        {
            var statuses = new List<DegradationLevel2Status>();

            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<DegradationLevel2Status>>(false, true, false, false, new List<DegradationLevel2Status>());
            }

            var results = await this.k6cmCommunicationService.ReadStatusKeepingConnection(k6cm.IpAddress, k6cm.Model, K6cmStatusTypes.DegradationLevel2, cancelId, 1);

            if (results.Option is DegradationLevel2Status result)
            {
                statuses.Add(result);
            }

            return new CommunicationResults<List<DegradationLevel2Status>>(true, false, false, false, statuses);
        }

        /// <summary>
        /// ターゲットのデバイスの装置ステータスをK6CMから読み込む
        /// </summary>
        /// <param name="k6cm">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<AccelerationStatus>>> ReadK6cmAccelerationStatusCurrentValue(K6cm k6cm, Guid cancelId)
        {
            var statuses = new List<AccelerationStatus>();

            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<AccelerationStatus>>(false, true, false, false, new List<AccelerationStatus>());
            }

            var results = await this.k6cmCommunicationService.ReadStatusKeepingConnection(k6cm.IpAddress, k6cm.Model, K6cmStatusTypes.Acceleration, cancelId, 1);

            if (results.Option is AccelerationStatus result)
            {
                statuses.Add(result);
            }

            return new CommunicationResults<List<AccelerationStatus>>(true, false, false, false, statuses);
        }

        /// <summary>
        /// ターゲットのデバイスの装置ステータスをK6CMから読み込む
        /// </summary>
        /// <param name="k6cm">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<VelocityStatus>>> ReadK6cmVelocityStatusCurrentValue(K6cm k6cm, Guid cancelId)
        {
            var statuses = new List<VelocityStatus>();

            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<VelocityStatus>>(false, true, false, false, new List<VelocityStatus>());
            }

            var results = await this.k6cmCommunicationService.ReadStatusKeepingConnection(k6cm.IpAddress, k6cm.Model, K6cmStatusTypes.DegradationLevel1, cancelId, 1);

            if (results.Option is VelocityStatus result)
            {
                statuses.Add(result);
            }

            return new CommunicationResults<List<VelocityStatus>>(true, false, false, false, statuses);
        }

        /// <summary>
        /// ターゲットのデバイスの装置ステータスをK6CMから読み込む
        /// </summary>
        /// <param name="k6cm">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<MotorTemperatureStatus>>> ReadK6cmMotorTemperatureStatusCurrentValue(K6cm k6cm, Guid cancelId)
        {
            var statuses = new List<MotorTemperatureStatus>();

            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<MotorTemperatureStatus>>(false, true, false, false, new List<MotorTemperatureStatus>());
            }

            var results = await this.k6cmCommunicationService.ReadStatusKeepingConnection(k6cm.IpAddress, k6cm.Model, K6cmStatusTypes.DegradationLevel2, cancelId, 1);

            if (results.Option is MotorTemperatureStatus result)
            {
                statuses.Add(result);
            }

            return new CommunicationResults<List<MotorTemperatureStatus>>(true, false, false, false, statuses);
        }

        /// <summary>
        /// ターゲットのデバイスの装置ステータスをK6CMから読み込む
        /// </summary>
        /// <param name="k6cm">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<TemperatureGapStatus>>> ReadK6cmTemperatureGapStatusCurrentValue(K6cm k6cm, Guid cancelId)
        {
            var statuses = new List<TemperatureGapStatus>();

            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<TemperatureGapStatus>>(false, true, false, false, new List<TemperatureGapStatus>());
            }

            var results = await this.k6cmCommunicationService.ReadStatusKeepingConnection(k6cm.IpAddress, k6cm.Model, K6cmStatusTypes.TemperatureGap, cancelId, 1);

            if (results.Option is TemperatureGapStatus result)
            {
                statuses.Add(result);
            }

            return new CommunicationResults<List<TemperatureGapStatus>>(true, false, false, false, statuses);
        }

        /// <summary>
        /// ターゲットのデバイスの装置ステータスをK6CMから読み込む
        /// </summary>
        /// <param name="k6cm">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<InsulationResistanceStatus>>> ReadK6cmInsulationResistanceStatusCurrentValue(K6cm k6cm, Guid cancelId)
        {
            var statuses = new List<InsulationResistanceStatus>();

            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<InsulationResistanceStatus>>(false, true, false, false, new List<InsulationResistanceStatus>());
            }

            var results = await this.k6cmCommunicationService.ReadStatusKeepingConnection(k6cm.IpAddress, k6cm.Model, K6cmStatusTypes.Acceleration, cancelId, 1);

            if (results.Option is InsulationResistanceStatus result)
            {
                statuses.Add(result);
            }

            return new CommunicationResults<List<InsulationResistanceStatus>>(true, false, false, false, statuses);
        }

        /// <summary>
        /// ターゲットのデバイスの装置ステータスをK6CMから読み込む
        /// </summary>
        /// <param name="k6cm">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<I0rStatus>>> ReadK6cmI0rStatusCurrentValue(K6cm k6cm, Guid cancelId)
        {
            var statuses = new List<I0rStatus>();

            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<I0rStatus>>(false, true, false, false, new List<I0rStatus>());
            }

            var results = await this.k6cmCommunicationService.ReadStatusKeepingConnection(k6cm.IpAddress, k6cm.Model, K6cmStatusTypes.DegradationLevel1, cancelId, 1);

            if (results.Option is I0rStatus result)
            {
                statuses.Add(result);
            }

            return new CommunicationResults<List<I0rStatus>>(true, false, false, false, statuses);
        }

        /// <summary>
        /// ターゲットのデバイスの装置ステータスをK6CMから読み込む
        /// </summary>
        /// <param name="k6cm">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<I0cStatus>>> ReadK6cmI0cStatusCurrentValue(K6cm k6cm, Guid cancelId)
        {
            var statuses = new List<I0cStatus>();

            if (this.isLoggingCancelRequested)
            {
                return new CommunicationResults<List<I0cStatus>>(false, true, false, false, new List<I0cStatus>());
            }

            var results = await this.k6cmCommunicationService.ReadStatusKeepingConnection(k6cm.IpAddress, k6cm.Model, K6cmStatusTypes.DegradationLevel2, cancelId, 1);

            if (results.Option is I0cStatus result)
            {
                statuses.Add(result);
            }

            return new CommunicationResults<List<I0cStatus>>(true, false, false, false, statuses);
        }

        /// <summary>
        /// ターゲットのデバイスの特徴量情報をKMから読み込む
        /// </summary>
        /// <param name="km">対象デバイスです。</param>
        /// <param name="cancelId">通信キャンセル時に使用するID</param>
        /// <returns></returns>
        private async Task<CommunicationResults<List<double>>> ReadKmMeasurementsCurrentValue(Km km, Guid cancelId)
        {
            var currentValues = new List<double>();

            // Each target object is handed to the KM service as it is, and the reply is a nullable
            // double. A read with no value ends the call just like an error.
            for (int i = 0; i < km.LoggingTargetFeaturesInfo.Count; i++)
            {
                var loggingTarget = km.LoggingTargetFeaturesInfo[i];

                if (this.isLoggingCancelRequested)
                {
                    return new CommunicationResults<List<double>>(false, true, false, false, null);
                }

                var results = await this.kmCommunicationService.ReadMeasurementsValueKeepingConnection(km.IpAddress, loggingTarget, cancelId);
                if (results.IsAnyErrorOccured || results.Option.HasValue == false)
                {
                    return new CommunicationResults<List<double>>(results, null);
                }

                currentValues.Add(results.Option.Value);
            }

            return new CommunicationResults<List<double>>(true, false, false, false, currentValues);
        }

        /// <summary>
        /// K7DD情報の特徴量のリストを設定します。
        /// </summary>
        /// <param name="k7dd">対象デバイスです。</param>
        /// <param name="currentValues">特徴量の値です。</param>
        /// <param name="captureDateTime">取得日時です。</param>
        /// <param name="timeStampIndex">タイムスタンプインデックスです。</param>
        private static void SetK7ddFeaturesCurrentValues(K7dd k7dd, List<short> currentValues, DateTime captureDateTime, int timeStampIndex)
        {
            if (currentValues == null)
            {
                return;
            }

            for (int i = 0; i < currentValues.Count; i++)
            {
                // Values map to features by position, and ElementAtOrDefault returns null past the
                // end, so surplus values are dropped. A feature with a null list is skipped
                // entirely, keeping its indexes and values the same length.
                var lpParameter = k7dd.LoggingTargetFeatures.ElementAtOrDefault(i);
                if (lpParameter != null && lpParameter.Values != null && lpParameter.TimeStampIndexes != null)
                {
                    lpParameter.TimeStampIndexes.Add(timeStampIndex);
                    // The raw short is converted with ToDecimalValue, using the feature's
                    // DecimalPlace, before it is stored.
                    lpParameter.Values.Add(currentValues[i].ToDecimalValue(lpParameter.DecimalPlace));
                }
            }
        }

        /// <summary>
        /// K6CM情報の特徴量のリストを設定します。
        /// </summary>
        /// <param name="k6cm">対象デバイスです。</param>
        /// <param name="currentValues">特徴量の値です。</param>
        /// <param name="captureDateTime">取得日時です。</param>
        /// <param name="timeStampIndex">タイムスタンプインデックスです。</param>
        private static void SetK6cmFeaturesCurrentValues(K6cm k6cm, List<short> currentValues, DateTime captureDateTime, int timeStampIndex)
        {
            if (currentValues == null)
            {
                return;
            }

            for (int i = 0; i < currentValues.Count; i++)
            {
                // Same positional mapping as the K7DD version.
                var lpParameter = k6cm.LoggingTargetFeatures.ElementAtOrDefault(i);
                if (lpParameter != null && lpParameter.Values != null && lpParameter.TimeStampIndexes != null)
                {
                    lpParameter.TimeStampIndexes.Add(timeStampIndex);
                    lpParameter.Values.Add(currentValues[i].ToDecimalValue(lpParameter.DecimalPlace));
                }
            }
        }

        /// <summary>
        /// K7GE情報の特徴量のリストを設定します。
        /// </summary>
        /// <param name="device">対象デバイスです。</param>
        /// <param name="currentValues">特徴量の値です。</param>
        /// <param name="captureDateTime">取得日時です。</param>
        /// <param name="timeStampIndex">タイムスタンプインデックスです。</param>
        private static void SetK7geFeaturesCurrentValues(K7ge device, List<short> currentValues, DateTime captureDateTime, int timeStampIndex)
        {
            if (currentValues == null)
            {
                return;
            }

            for (int i = 0; i < currentValues.Count; i++)
            {
                // Same positional mapping as the K7DD version.
                var lpParameter = device.LoggingTargetFeatures.ElementAtOrDefault(i);
                if (lpParameter != null && lpParameter.Values != null && lpParameter.TimeStampIndexes != null)
                {
                    lpParameter.TimeStampIndexes.Add(timeStampIndex);
                    lpParameter.Values.Add(currentValues[i].ToDecimalValue(lpParameter.DecimalPlace));
                }
            }
        }

        /// <summary>
        /// K7TM情報の特徴量のリストを設定します。
        /// </summary>
        /// <param name="device">対象デバイスです。</param>
        /// <param name="currentValues">特徴量の値です。</param>
        /// <param name="captureDateTime">取得日時です。</param>
        /// <param name="timeStampIndex">タイムスタンプインデックスです。</param>
        private static void SetK7tmFeaturesCurrentValues(K7tm device, List<short> currentValues, DateTime captureDateTime, int timeStampIndex)
        {
            if (currentValues == null)
            {
                return;
            }

            for (int i = 0; i < currentValues.Count; i++)
            {
                // Same positional mapping as the K7DD version.
                var lpParameter = device.LoggingTargetFeatures.ElementAtOrDefault(i);
                if (lpParameter != null && lpParameter.Values != null && lpParameter.TimeStampIndexes != null)
                {
                    lpParameter.TimeStampIndexes.Add(timeStampIndex);
                    lpParameter.Values.Add(currentValues[i].ToDecimalValue(lpParameter.DecimalPlace));
                }
            }
        }

        /// <summary>
        /// KM情報の特徴量のリストを設定します。
        /// </summary>
        /// <param name="km">対象デバイスです。</param>
        /// <param name="currentValues">特徴量の値です。</param>
        /// <param name="captureDateTime">取得日時です。</param>
        /// <param name="timeStampIndex">タイムスタンプインデックスです。</param>
        private static void SetKmMeasurementsCurrentValues(Km km, List<double> currentValues, DateTime captureDateTime, int timeStampIndex)
        {
            // A count mismatch records nothing for this sample. The caller still appends its
            // timestamp and status.
            if (km.LoggingTargetFeatures.Count != currentValues.Count)
            {
                return;
            }

            for (int i = 0; i < km.LoggingTargetFeatures.Count; i++)
            {
                var lpParameter = km.LoggingTargetFeatures.ElementAt(i);
                if (lpParameter != null && lpParameter.Values != null && lpParameter.TimeStampIndexes != null)
                {
                    lpParameter.TimeStampIndexes.Add(timeStampIndex);
                    // KM values are already doubles and are stored without a decimal-place
                    // conversion.
                    lpParameter.Values.Add(currentValues[i]);
                }
            }
        }

        /// <summary>
        /// pingを実行する。
        /// </summary>
        /// <param name="ipAddresses">IPアドレス一覧</param>
        private void ExecutePing(IEnumerable<IPAddress> ipAddresses)
        {
            // Pings each address in turn and discards the status. Each Send blocks the calling
            // thread until a reply or a timeout.
            foreach (var ipAddress in ipAddresses)
            {
                using (Ping ping = new Ping())
                {
                    var status = ping.Send(ipAddress).Status;
                }
            }
        }

        /// <summary>
        /// 監視中デバイスへの接続状態を取得します。
        /// </summary>
        /// <returns>接続状態になっているかどうかです。</returns>
        public bool IsConnectDevice(string deviceId)
        {
            // Only devices whose id matches the given string, ignoring case, are pinged. The
            // result is false when there are no logging targets or when a matching device fails
            // the ping. Otherwise it is true, including when no device matches the id.
            var devices = this.GetLoggingTargetDevices();
            if (devices.Count == 0)
            {
                return false;
            }

            var isAllConnected = true;
            foreach (var device in devices)
            {
                if (device.Id.ToString().Equals(deviceId, StringComparison.OrdinalIgnoreCase))
                {
                    using (Ping ping = new Ping())
                    {
                        // Ping.Send blocks the calling thread until a reply arrives or its timeout
                        // passes.
                        var status = ping.Send(device.IpAddress).Status;
                        if (status != IPStatus.Success)
                        {
                            isAllConnected = false;
                            break;
                        }
                    }
                }
            }

            return isAllConnected;
        }

        /// <summary>
        /// ロギングデータの場所を取得します。
        /// </summary>
        /// <param name="device">対象デバイスです。</param>
        /// <returns>ロギングデータの場所です。</returns>
        private string GetLoggingDataLocation(IMonitoringDevice device)
        {
            // Finds the entry whose monitoring device id matches and returns its machine folder
            // only if that folder exists. Otherwise the search continues, and null is returned
            // when nothing fits.
            foreach (var machineAndDevice in this.projectService.Project.MachineAndMonitoringDevices.Items)
            {
                if (machineAndDevice.MonitoringDevice.Id == device.Id)
                {
                    var machineLoggingFilePath = this.projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id);
                    if (Directory.Exists(machineLoggingFilePath))
                    {
                        return machineLoggingFilePath;
                    }
                }
            }

            return null;
        }

        #endregion
    }
}
