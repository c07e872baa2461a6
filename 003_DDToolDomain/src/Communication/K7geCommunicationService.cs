/*
 * Drives a K7GE-series device over Modbus through an injected IModbusCommunicationService. It
 * reads and writes the device's settings into and out of a K7ge object, and it reads live status
 * and feature values. Most IK7geCommunicationService operations set IsInCommunicationProcess to
 * true on entry and false on exit, and every change raises OnIsInCommunicationProcessChenged, so
 * listeners see a true/false pair per call. Read methods stop at the first failed or short read
 * and return that result, leaving any fields already copied into the K7ge changed. Write methods
 * stop at the first failed write, otherwise send a save order and wait waitAfterReset
 * milliseconds, while the device-log members of ICommunicationService throw NotSupportedException.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DeviceStatus = DDTool.Domain.MonitoringDevice.K7GE.DeviceStatus;
using MeasureStatus = DDTool.Domain.MonitoringDevice.K7GE.MeasureStatus;
using Settings = DDTool.Domain.MonitoringDevice.K7GE.Settings;
using System.Net;

namespace DDTool.Domain.Communication
{
    /// <summary>
    /// Device operations are implemented explicitly, so they are reachable only through an
    /// IK7geCommunicationService or ICommunicationService reference; on the class itself only
    /// IsInCommunicationProcess, its event, the constructor and the two cancel methods are public.
    /// </summary>
    public class K7geCommunicationService : IK7geCommunicationService, ICommunicationService
    {
        /// <summary>
        /// Milliseconds awaited after a successful save order in each write method, so the returned
        /// task completes no earlier than one second after the save.
        /// </summary>
        private static readonly int waitAfterReset = 1000;

        /// <summary>
        /// Sole channel to the device; every read, write, order, connect, disconnect and cancel
        /// goes through it.
        /// </summary>
        private readonly IModbusCommunicationService modbusCommunicationService;


        /// <summary>
        /// Backing field; assign through the property instead so that the change event fires.
        /// </summary>
        private bool isInCommunicationProcess;

        public bool IsInCommunicationProcess
        {
            get { return isInCommunicationProcess; }
            // The private setter routes through ChangeIsInCommunicationProcess, which raises the
            // event even when the value does not change.
            private set { ChangeIsInCommunicationProcess(value); }
        }

        /// <summary>
        /// Raised with EventArgs.Empty after every assignment; handlers must read
        /// IsInCommunicationProcess to learn the new value.
        /// </summary>
        public event EventHandler? OnIsInCommunicationProcessChenged;


        public K7geCommunicationService(IModbusCommunicationService modbusCommunicationService)
        {
            this.modbusCommunicationService = modbusCommunicationService;
        }


        /// <summary>
        /// Identifies the device and returns (model, firmVesions, internalVersion), filling the
        /// tuple only as far as the reads succeed. A failed or short read returns that read's
        /// result with the remaining items null. A device not recognised as MG returns the
        /// successful read with all three null, so callers must check the model as well as the
        /// error flags.
        /// </summary>
        async Task<CommunicationResults<(K7geModels?, uint?, uint?)>> IK7geCommunicationService.CommunicationTest(System.Net.IPAddress iPAddress, byte unitId, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            try
            {
                ushort numOfElement = 4;
                //MG - 本体型番1～4
                var results = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, 0xC01A, numOfElement, cancelId);
                // A short reply is treated like an error, because IsK7geMg and the indexing below
                // expect exactly four words.
                if (results.IsAnyErrorOccured == true || results.Option.Length != numOfElement)
                {
                    return new CommunicationResults<(K7geModels? k7geModel, uint? firmVesions, uint? internalVersion)>(results, (null, null, null));
                }

                K7geModels? k7geModel;
                // Only the MG model is recognised; any other reply ends the test here.
                if (K7ge.IsK7geMg(results.Option) == true)
                {
                    k7geModel = K7geModels.MG;
                }
                else
                {
                    return new CommunicationResults<(K7geModels? k7geModel, uint? firmVesions, uint? internalVersion)>(results, (null, null, null));
                }

                //内部バージョン21～22（本体）
                numOfElement = 2;
                // Two consecutive registers from 0xC003: the first becomes firmVesions and the
                // second internalVersion.
                results = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, 0xC003, numOfElement, cancelId);
                if (results.IsAnyErrorOccured == true || results.Option.Length != numOfElement)
                {
                    // The model is kept, so the caller can tell that identification succeeded
                    // before the version read failed.
                    return new CommunicationResults<(K7geModels? k7geModel, uint? firmVesions, uint? internalVersion)>(results, (k7geModel, null, null));
                }

                (K7geModels? k7geModel, uint? firmVesions, uint? internalVersion) options = (k7geModel, (uint)results.Option[0], (uint)results.Option[1]);

                return new CommunicationResults<(K7geModels? k7geModel, uint? firmVesions, uint? internalVersion)>(results, options);
            }
            finally
            {
                // Runs on success, early return or exception, so this method always clears the
                // flag.
                IsInCommunicationProcess = false;
            }
        }


        /// <summary>
        /// Reads four settings one register at a time and copies each into k7ge as soon as it
        /// arrives. If, for example, the third read fails, MaximumCH and AlarmPolarity already hold
        /// the device values, while DrivingTotalUse and SettingChangeProtection keep their previous
        /// ones. The returned result is that of the last read attempted.
        /// </summary>
        async Task<CommunicationResults> IK7geCommunicationService.ReadInitialSettings(System.Net.IPAddress iPAddress, byte unitId, K7ge k7ge, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            try
            {
                ushort numOfElement = 1;

                //使用チャンネルの設定
                var results = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, 0x0027, numOfElement, cancelId);
                if (results.IsAnyErrorOccured == true || results.Option.Length != numOfElement)
                {
                    return results;
                }

                // The raw word is cast straight to the enum, so an undefined code is stored as an
                // unnamed enum value rather than rejected.
                k7ge.MaximumCH = (Settings.MaximumCH)results.Option[0]; //使用チャンネルを確定

                //接点出力の極性
                numOfElement = 1;
                results = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, 0x002A, numOfElement, cancelId);
                if (results.IsAnyErrorOccured == true || results.Option.Length != numOfElement)
                {
                    return results;
                }

                k7ge.AlarmPolarity = (Settings.AlarmPolarity)results.Option[0];

                //推定の総稼働処理
                numOfElement = 1;
                results = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, 0x002F, numOfElement, cancelId);
                if (results.IsAnyErrorOccured == true || results.Option.Length != numOfElement)
                {
                    return results;
                }

                k7ge.DrivingTotalUse = (Settings.DrivingTotalUse)results.Option[0];

                //設定変更プロテクト
                numOfElement = 1;
                results = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, 0x0026, numOfElement, cancelId);
                if (results.IsAnyErrorOccured == true || results.Option.Length != numOfElement)
                {
                    return results;
                }

                k7ge.SettingChangeProtection = (Settings.SettingChangeProtection)results.Option[0];

                return results;
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }


        /// <summary>
        /// Writes the same four registers that ReadInitialSettings reads, each as its own one-word
        /// write, then orders a save. The first failing write ends the method and the save order is
        /// not sent. Registers written before that failure are not rolled back here.
        /// </summary>
        async Task<CommunicationResults> IK7geCommunicationService.WriteInitialSettings(System.Net.IPAddress iPAddress, byte unitId, K7ge k7ge, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            try
            {
                // The enum's numeric value is sent as an unsigned word.
                ushort[] writeDatas = new ushort[] { (ushort)k7ge.MaximumCH };
                var results = await modbusCommunicationService.WriteValuesAsync(iPAddress, unitId, 0x0027, (ushort)writeDatas.Length, writeDatas, cancelId);
                if (results.IsAnyErrorOccured == true)
                {
                    return results;
                }

                writeDatas = new ushort[] { (ushort)k7ge.AlarmPolarity };
                results = await modbusCommunicationService.WriteValuesAsync(iPAddress, unitId, 0x002A, (ushort)writeDatas.Length, writeDatas, cancelId);
                if (results.IsAnyErrorOccured == true)
                {
                    return results;
                }

                writeDatas = new ushort[] { (ushort)k7ge.DrivingTotalUse };
                results = await modbusCommunicationService.WriteValuesAsync(iPAddress, unitId, 0x002F, (ushort)writeDatas.Length, writeDatas, cancelId);
                if (results.IsAnyErrorOccured == true)
                {
                    return results;
                }

                writeDatas = new ushort[] { (ushort)k7ge.SettingChangeProtection };
                results = await modbusCommunicationService.WriteValuesAsync(iPAddress, unitId, 0x0026, (ushort)writeDatas.Length, writeDatas, cancelId);
                if (results.IsAnyErrorOccured == true)
                {
                    return results;
                }

                //設定の保存指示
                results = await modbusCommunicationService.OrderAsync(iPAddress, unitId, 0x0000, 0x0600, cancelId);
                // If the save order fails, the delay is skipped and the error result is returned
                // at once.
                if (results.IsAnyErrorOccured == true)
                {
                    return results;
                }
                await Task.Delay(waitAfterReset);

                return results;
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }


        /// <summary>
        /// Reads the four trigger registers in one block starting at 0x002B. Option indexes 0 to 3
        /// map to TriggerSignalReverse, MotorStopWatingTime, TimeToWaitToStabilize and
        /// AverageProcessing, the same order that WriteTriggerSettings sends.
        /// </summary>
        async Task<CommunicationResults> IK7geCommunicationService.ReadTriggerSettings(System.Net.IPAddress iPAddress, byte unitId, K7ge k7ge, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            try
            {
                //2b～2e
                ushort numOfElement = 4;
                var results = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, 0x002B, numOfElement, cancelId);
                if (results.IsAnyErrorOccured == true || results.Option.Length != numOfElement)
                {
                    return results;
                }

                k7ge.TriggerSignalReverse = (Settings.TriggerSignalReverse)results.Option[0];
                k7ge.MotorStopWatingTime.SetValue((int)results.Option[1]);

                // Casting through short makes this word read as signed, so 0xFFFF becomes -1
                // rather than 65535; Option[1] is not narrowed this way.
                unchecked
                {
                    k7ge.TimeToWaitToStabilize.SetValue((int)(short)results.Option[2]);
                }


                k7ge.AverageProcessing = (Settings.AverageProcessing)results.Option[3];

                return results;
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }


        /// <summary>
        /// Sends all four trigger values as one signed-word block write to 0x002B, then orders a
        /// save; a failed block write returns before the save order is sent.
        /// </summary>
        async Task<CommunicationResults> IK7geCommunicationService.WriteTriggerSettings(System.Net.IPAddress iPAddress, byte unitId, K7ge k7ge, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            try
            {
                // Array order must match the register order that ReadTriggerSettings reads back.
                short[] writeDatas = new short[4];

                writeDatas[0] = (short)k7ge.TriggerSignalReverse;
                writeDatas[1] = (short)k7ge.MotorStopWatingTime.Value;
                writeDatas[2] = (short)k7ge.TimeToWaitToStabilize.Value;
                writeDatas[3] = (short)k7ge.AverageProcessing;

                var results = await modbusCommunicationService.WriteShortValuesAsync(iPAddress, unitId, 0x002B, (ushort)writeDatas.Length, writeDatas, cancelId);
                if (results.IsAnyErrorOccured == true)
                {
                    return results;
                }

                //設定の保存指示
                results = await modbusCommunicationService.OrderAsync(iPAddress, unitId, 0x0000, 0x0600, cancelId);
                if (results.IsAnyErrorOccured == true)
                {
                    return results;
                }
                await Task.Delay(waitAfterReset);

                return results;
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }


        /// <summary>
        /// Reads AlarmValue1 and AlarmValue2 from the two consecutive registers 0x0028 and 0x0029
        /// in one request; on an error, or a reply shorter than two words, neither value is
        /// changed.
        /// </summary>
        async Task<CommunicationResults> IK7geCommunicationService.ReadAlarmSettings(System.Net.IPAddress iPAddress, byte unitId, K7ge k7ge, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            try
            {
                ushort numOfElement = 2;
                var results = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, 0x0028, numOfElement, cancelId);
                if (results.IsAnyErrorOccured == true || results.Option.Length != numOfElement)
                {
                    return results;
                }

                k7ge.AlarmValue1.SetValue((int)results.Option[0]);
                k7ge.AlarmValue2.SetValue((int)results.Option[1]);


                return results;
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }


        /// <summary>
        /// Writes both alarm values as a two-word signed block to 0x0028, the same pair that
        /// ReadAlarmSettings reads, then orders a save and waits waitAfterReset.
        /// </summary>
        async Task<CommunicationResults> IK7geCommunicationService.WriteAlarmSettings(System.Net.IPAddress iPAddress, byte unitId, K7ge k7ge, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            try
            {
                int alarm1 = k7ge.AlarmValue1.Value;
                int alarm2 = k7ge.AlarmValue2.Value;

                short[] writeDatas = new short[] { (short)alarm1, (short)alarm2, };
                var results = await modbusCommunicationService.WriteShortValuesAsync(iPAddress, unitId, 0x0028, (ushort)writeDatas.Length, writeDatas, cancelId);

                if (results.IsAnyErrorOccured == true)
                {
                    return results;
                }

                //設定の保存指示
                results = await modbusCommunicationService.OrderAsync(iPAddress, unitId, 0x0000, 0x0600, cancelId);
                if (results.IsAnyErrorOccured == true)
                {
                    return results;
                }
                await Task.Delay(waitAfterReset);

                return results;
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }


        /// <summary>
        /// Public entry that sets the busy flag around the private ReadStatusKeepingConnection
        /// below, which performs the read and builds the status object.
        /// </summary>
        async Task<CommunicationResults<StatusBase>> IK7geCommunicationService.ReadStatusKeepingConnection(System.Net.IPAddress iPAddress, byte unitId, DDTool.Domain.MonitoringDevice.K7DD.StatusTypes statusType, Guid cancelId, int channelIndex)
        {
            IsInCommunicationProcess = true;
            var results = await ReadStatusKeepingConnection(iPAddress, unitId, statusType, cancelId, channelIndex);
            IsInCommunicationProcess = false;
            return results;
        }


        /// <summary>
        /// Reads one register at address 4 plus featureId and returns it as a signed short; for
        /// example, featureId 3 reads address 7.
        /// </summary>
        async Task<CommunicationResults<short>> IK7geCommunicationService.ReadFeaturesCurrentValueKeepingConnection(System.Net.IPAddress iPAddress, byte unitId, int featureId, int channelIndex, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            ushort address = (ushort)(4 + featureId);

            var results = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitId, address, 1, cancelId);

            IsInCommunicationProcess = false;
            // If the reply holds no values, FirstOrDefault gives 0, so a 0 here may mean no data;
            // check the result's error flags before using the value.
            return new CommunicationResults<short>(results, (short)results.Option.FirstOrDefault());
        }


        /// <summary>
        /// Sends a single order and passes its result back unchanged.
        /// </summary>
        async Task<CommunicationResults> IK7geCommunicationService.ClearMaxMinValues(System.Net.IPAddress iPAddress, byte unitId, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            var options = await modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD008, 0x00FF, cancelId);

            IsInCommunicationProcess = false;
            return options;
        }



        /// <summary>
        /// Raises the event unconditionally, so each flagged operation notifies listeners twice:
        /// once for true and once for false.
        /// </summary>
        private void ChangeIsInCommunicationProcess(bool value)
        {
            isInCommunicationProcess = value;

            OnIsInCommunicationProcessChenged?.Invoke(this, EventArgs.Empty);
        }



        /// <summary>
        /// Reads one status word and wraps it as a DeviceStatus or a MeasureStatus, according to
        /// statusType. Channel 1 is redirected to channel 0, so both read address 0x0003, while
        /// channel 2 reads 0x0005 (0x0003 plus the index). Any other statusType returns the read
        /// result with a null status.
        /// </summary>
        private async Task<CommunicationResults<StatusBase>> ReadStatusKeepingConnection(System.Net.IPAddress iPAddress, byte unitId, DDTool.Domain.MonitoringDevice.K7DD.StatusTypes statusType, Guid cancelId, int channelIndex = 0)
        {
            //装置状態1は同じ値をch1かch2の装置状態に値を入れているため、ch1の値しか読み込まない
            if (channelIndex == 1)
            {
                channelIndex = 0;
            }

            ushort numOfElement = 1;

            ushort address = (ushort)(0x0003 + channelIndex);

            var measureStatusResults = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitId, address, numOfElement, cancelId);
            if (measureStatusResults.IsAnyErrorOccured == true || measureStatusResults.Option.Length != numOfElement)
            {
                return new CommunicationResults<StatusBase>(measureStatusResults, null);
            }

            // The same status word feeds both status types; only the wrapper object differs.
            short statusCode = (short)measureStatusResults.Option[0];

            if (statusType == StatusTypes.Device)
            {
                var statusload = new CommunicationResults<StatusBase>(measureStatusResults, new DeviceStatus(statusCode));

                return statusload;
            }
            else if (statusType == StatusTypes.Measure)
            {
                var statusload = new CommunicationResults<StatusBase>(measureStatusResults, new MeasureStatus(statusCode, 0));

                return statusload;
            }
            else
            {
                return new CommunicationResults<StatusBase>(measureStatusResults, null);
            }
        }

        #region 動作確認用に使用
        /// <summary>
        /// Allows another pass only when the last read succeeded, was neither timed out nor
        /// canceled, and the model's TotalCount is non-zero; any other combination stops the
        /// repetition.
        /// </summary>
        bool ICommunicationService.CanRepeatReadingDeviceLog(CommunicationResults results, SequentialReadModel sequentialReadModel)
        {
            //読み込みに成功した、タイムアウトしていない、停止ボタンが押されていない　エラー出力したのをみて繰り返さない判断
            if (results.IsSucceeded == true && results.IsTimeout == false && results.IsCanceled == false && sequentialReadModel.TotalCount != 0)
            {
                return true;
            }

            return false;
        }


        public void Cancel(Guid cancelId)
        {
            modbusCommunicationService.Cancel(cancelId);
        }


        /// <summary>
        /// Both cancel methods forward the same id to the Modbus service, so they have the same
        /// effect.
        /// </summary>
        public void CancelRepetitionProcess(Guid cancelId)
        {
            modbusCommunicationService.Cancel(cancelId);
        }
        #endregion
    
        #region 機器ログ取得（この機種には機器ログ取得機能がありません）
        /// <summary>
        /// Connecting and disconnecting are delegated unchanged to the Modbus service.
        /// </summary>
        async Task<bool> ICommunicationService.ConnectAsync(IPAddress iPAddress, Guid cancelId)
        {
            return await this.modbusCommunicationService.ConnectAsync(iPAddress, cancelId);
        }

        bool ICommunicationService.Disconnect(IPAddress iPAddress, Guid cancelId)
        {
            return this.modbusCommunicationService.Disconnect(iPAddress, cancelId);
        }

        /// <summary>
        /// These members are not async, so the NotSupportedException is thrown at the call itself
        /// rather than stored in a returned task.
        /// </summary>
        Task<CommunicationResults> ICommunicationService.PrepareForLogCapture(IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId) => throw new NotSupportedException();

        Task<CommunicationResults> ICommunicationService.StartDeviceLog(IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId) => throw new NotSupportedException();

        Task<CommunicationResults> ICommunicationService.StopDeviceLog(IPAddress iPAddress, byte unitId, Guid cancelId) => throw new NotSupportedException();

        Task<CommunicationResults<(bool, StatusBase? triggerResponse)>> ICommunicationService.WaitLogBufferFull(IPAddress iPAddress, byte unitId, Guid cancelId) => throw new NotSupportedException();

        void ICommunicationService.FinishWaitLogProcess() => throw new NotSupportedException();

        Task<CommunicationResults> ICommunicationService.ReadMachineConditionData(SequentialReadModel model, IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId) => throw new NotSupportedException();

        /// <summary>
        /// 最大値・最小値を読み込む。この機種は読み出せる最大値・最小値を記憶していないため、空の一覧を返す。
        /// </summary>
        async Task<CommunicationResults<(List<double>? maxValues, List<double>? minValues)>> IK7geCommunicationService.ReadMaxMinValues(IPAddress iPAddress, byte unitId, K7ge k7ge, Guid cancelId)
        {
            // Keeps the method async without doing any I/O; the busy flag and its event are not
            // touched here.
            await Task.CompletedTask;
            // New lists are created on each call, so callers may modify them freely.
            return new(true, false, false, false, (new List<double>(), new List<double>()));
        }

        #endregion
    }
}
