/*
 * Talks to a K7TM-series monitoring device over Modbus. Every register read, register write and
 * command is passed to the injected IModbusCommunicationService, and the raw 16-bit registers are
 * mapped to and from the settings, statuses and logs held in a K7tm object. Per-channel registers
 * sit at a base address plus the channel index times NextCHAddress (0x1000), so most methods loop
 * over channels and compute addresses with GetStartAddressWithCH. Write operations follow a fixed
 * order: take operation authority at 0xD002, write the register blocks, then order a reset at
 * 0xD000 and wait. The settings, status and log methods raise IsInCommunicationProcess while they
 * run, and two private flags let another caller end the WaitLogBufferFull polling loop.
 */
using DDTool.Domain.Common.ExtensionMethod;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7TM;
using K7TM = DDTool.Domain.MonitoringDevice.K7TM;
using System.Net;

namespace DDTool.Domain.Communication
{
    /// <summary>
    /// K7tmのための通信を行う
    /// </summary>
    public class K7tmCommunicationService : IK7tmCommunicationService, ICommunicationService
    {
        /// <summary>
        /// データアドレス間隔
        /// </summary>
        public static readonly ushort NextCHAddress = 0x1000;

        /// <summary>
        /// リセット後に待機する時間　ms
        /// </summary>
        private static readonly int waitAfterReset = 1000;

        /// <summary>
        /// 汎用Modbus通信サービス
        /// </summary>
        private readonly IModbusCommunicationService modbusCommunicationService;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="modbusCommunicationService">汎用Modbus通信サービス</param>
        public K7tmCommunicationService(IModbusCommunicationService modbusCommunicationService)
        {
            // Every register access, command, connection and cancellation in this class goes
            // through this instance, so it must not be null.
            this.modbusCommunicationService = modbusCommunicationService;
        }

        /// <summary>
        /// K7TM機種判定
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="cancelId"></param>
        /// <returns></returns>
        async Task<CommunicationResults<(K7tmModels?, uint?, uint?)>> IK7tmCommunicationService.CommunicationTest(IPAddress iPAddress, byte unitId, Guid cancelId)
        {
            // Marks the service busy before the first read; the finally block clears the flag on
            // every return path, including exceptions.
            IsInCommunicationProcess = true;
            try
            {
                K7tmModels? deviceModel = null;
                // Identification step: four registers are read from 0xC01A, and K7tm.IsK7tm
                // decides from their contents whether the unit is a K7TM.
                ushort numOfElement = 4;
                ushort startAddress = 0xC01A;
                CommunicationResults<ushort[]> readData;
                readData = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, startAddress, numOfElement, cancelId);
                // A failed read, a short reply or an IsK7tm rejection returns the read result with
                // a null model and null IDs, so a null model means the unit was not identified.
                if (readData.IsAnyErrorOccured || readData.Option.Length != numOfElement || !K7tm.IsK7tm(readData.Option))
                {
                    return new(readData, (deviceModel, null, null));
                }
                // From here on the model stays TM even if the next read fails, so a result can
                // carry a known model with null IDs.
                deviceModel = K7tmModels.TM;

                //パーティションID取得
                numOfElement = 2;
                // Two registers starting at 0xC003 hold the partition ID words, returned as the
                // second and third tuple items widened to uint. Example: registers 0x0012 and
                // 0x0034 give (TM, 18, 52).
                startAddress = 0x00C003;
                readData = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, startAddress, numOfElement, cancelId);
                if (readData.IsAnyErrorOccured || readData.Option.Length != numOfElement)
                {
                    return new(readData, (deviceModel, null, null));
                }
                return new(readData, (deviceModel, readData.Option[0], readData.Option[1]));
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// ログ取得のための前準備　Modbase領域で使用
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="logType"></param>
        /// <param name="cancelId"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public Task<CommunicationResults> PrepareForLogCapture(IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Always throws NotSupportedException, so this must not be invoked through
        /// ICommunicationService for a K7TM.
        /// </summary>
        Task<CommunicationResults> ICommunicationService.StartDeviceLog(IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId) => throw new NotSupportedException();

        /// <summary>
        /// Likewise always throws NotSupportedException.
        /// </summary>
        Task<CommunicationResults> ICommunicationService.StopDeviceLog(IPAddress iPAddress, byte unitId, Guid cancelId) => throw new NotSupportedException();

        /// <summary>
        /// データバッファ満了を待つ
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="cancelId"></param>
        /// <returns>満タンになった時デバイスの状態が返る</returns>
        async Task<CommunicationResults<(bool, StatusBase? triggerResponse)>> ICommunicationService.WaitLogBufferFull(IPAddress iPAddress, byte unitId, Guid cancelId)
        {
            // Raises the busy flag and resets both repetition flags. A finish or cancel request
            // made before this call starts is therefore discarded, and only requests that arrive
            // during the wait count.
            IsInCommunicationProcess = true;
            isRepetitionFinishRequested = false;
            isRepetitionCancelRequested = false;

            try
            {
                // Polls the device status until one of these happens: the device stops operating,
                // it reports an error, a read fails, or a flag is set. The flags are checked only
                // at the top of each pass, so a request takes effect after up to one delay plus
                // one status read.
                while (true)
                {
                    //ここで連続処理から終わるフラグが立っているかチェックする。
                    if (isRepetitionFinishRequested)
                    {
                        // Clearing the flag before returning keeps a finished wait from carrying
                        // into the next one. The result is built with the first flag true, which
                        // sets it apart from the cancel exit below.
                        isRepetitionFinishRequested = false;
                        return new(true, false, false, false, (false, null));
                    }

                    if (isRepetitionCancelRequested)
                    {
                        // The cancel exit sets the second flag instead. CancelRepetitionProcess
                        // also cancels the Modbus call in flight, so the status read below may
                        // fail first and leave through its error path.
                        isRepetitionCancelRequested = false;
                        return new(false, true, false, false, (false, null));
                    }

                    // ReadStatus does not touch IsInCommunicationProcess, so the busy state set
                    // above holds across the whole loop. Its default channel gives an address
                    // offset of zero.
                    var readStatus = await ReadStatus(iPAddress, unitId, K7TM.K7tmStatusTypes.Device, cancelId);
                    // A failed read, or an Option that is not a device status, ends the wait with
                    // no status attached.
                    if (readStatus.IsAnyErrorOccured || readStatus.Option is not K7TM.K7tmDeviceStatus deviceStatus)
                        return new(readStatus, (false, null));
                    // This is the normal end: the device has left operation (taken here as the
                    // buffer being full) or has flagged an error. The status is returned so the
                    // caller can tell which.
                    if (!deviceStatus.IsOnOperation || deviceStatus.IsDeviceError)
                        return new(readStatus, (false, deviceStatus));
                    // Fixed one-second poll interval between status reads.
                    await Task.Delay(1000);
                }
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }

        void ICommunicationService.FinishWaitLogProcess()
        {
            // Only sets the flag. WaitLogBufferFull notices it on its next pass, returns and
            // clears it. If no wait is running, the next wait resets the flag on entry, so the
            // request is lost.
            isRepetitionFinishRequested = true;
        }

        async Task<CommunicationResults> ICommunicationService.ReadMachineConditionData(SequentialReadModel model, IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId)
        {
            await Task.Delay(1);
            return new CommunicationResults(true, false, false, false);
        }

        bool ICommunicationService.CanRepeatReadingDeviceLog(CommunicationResults results, SequentialReadModel sequentialReadModel)
        {
            return true;
        }

        /// <summary>
        /// 全般設定をデバイスから読み取る
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="device">読み取るデバイス</param>
        /// <returns></returns>
        async Task<CommunicationResults> IK7tmCommunicationService.ReadInitialSettings(IPAddress iPAddress, byte unitId, K7tm device, Guid cancelId)
        {
            // Every register block is read first and only then copied into device, so an early
            // return on a failed read leaves device unchanged.
            IsInCommunicationProcess = true;
            try
            {
                // Common block 1 is four registers at 0x0100, in this order: channel count,
                // running-time use, alarm polarity, alarm output level.
                ushort numOfElement = 4;
                ushort startAddress = 0x0100;
                var commonCHs1 = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, startAddress, numOfElement, cancelId);
                if (commonCHs1.IsAnyErrorOccured || commonCHs1.Option.Length is not 4)
                {
                    return commonCHs1;
                }

                // Common block 2 is three registers at 0x0118: communication speed, parity and
                // send wait time.
                numOfElement = 3;
                startAddress = 0x0118;
                var commonCHs2 = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, startAddress, numOfElement, cancelId);
                if (commonCHs2.IsAnyErrorOccured || commonCHs2.Option.Length is not 3)
                {
                    return commonCHs2;
                }

                // Per-channel replies are kept in a list indexed by channel. Each entry holds the
                // two block replies under the keys p1 and p2.
                var chResponses = new List<Dictionary<string, CommunicationResults<ushort[]>>>();
                var part1Key = "p1";
                var part2Key = "p2";
                for (ushort chIndex = 0; chIndex < K7tm.MaximumChannel; chIndex++)
                {
                    var chResponse = new Dictionary<string, CommunicationResults<ushort[]>>();
                    numOfElement = 5;
                    // Channel block at 0x1200 plus chIndex times 0x1000. For example, chIndex 2
                    // reads 0x3200 to 0x3204: voltage input, CT input, calculation cycle,
                    // stabilization method and log cycle.
                    startAddress = (ushort)(0x1200 + (chIndex * NextCHAddress));
                    var ch_results1 = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, startAddress, numOfElement, cancelId);
                    if (ch_results1.IsAnyErrorOccured || ch_results1.Option.Length != numOfElement)
                    {
                        return ch_results1;
                    }
                    chResponse[part1Key] = ch_results1;

                    numOfElement = 2;
                    // Temperature block at 0x1122 plus the channel offset: two registers, the
                    // temperature data write cycle and the set point. Every channel up to
                    // MaximumChannel is read, whether or not it is in use.
                    startAddress = (ushort)(0x1122 + (chIndex * NextCHAddress));
                    var ch_results2 = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, startAddress, numOfElement, cancelId);
                    if (ch_results2.IsAnyErrorOccured || ch_results2.Option.Length != numOfElement)
                    {
                        return ch_results2;
                    }
                    chResponse[part2Key] = ch_results2;

                    chResponses.Add(chResponse);
                }


                // Raw register values are cast straight to the enum range types, while the
                // value-object settings take the raw number through SetValue.
                device.MaxNumOfChannels = (K7TM.Settings.MaxNumOfChannelRange)commonCHs1.Option[0];
                device.UseRunningTime = (K7TM.Settings.UseRunningTimeRange)commonCHs1.Option[1];
                device.AlarmPolarity = (K7TM.Settings.AlarmPolarityRange)commonCHs1.Option[2];
                device.AlarmOutputLevel = (K7TM.Settings.AlarmOutputLevelRange)commonCHs1.Option[3];
                device.CommunicationSpeed = (K7TM.Settings.CommunicationSpeedRange)commonCHs2.Option[0];
                device.CommunicationParity = (K7TM.Settings.CommunicationParityRange)commonCHs2.Option[1];
                device.SendWaitTime.SetValue(commonCHs2.Option[2]);
                // Index i of chResponses matches ChannelParameters index i, because both loops run
                // from 0 to MaximumChannel - 1.
                for (ushort chIndex = 0; chIndex < K7tm.MaximumChannel; chIndex++)
                {
                    var ch_result1 = chResponses[chIndex][part1Key];
                    device.ChannelParameters[chIndex].VoltageInput = (K7TM.Settings.VoltageInputRange)ch_result1.Option[0];
                    device.ChannelParameters[chIndex].CTInput = (K7TM.Settings.CTInputRange)ch_result1.Option[1];
                    device.ChannelParameters[chIndex].MeasurementValueCalculationCycle.SetValue(ch_result1.Option[2]);
                    device.ChannelParameters[chIndex].StabilizationDiscriminationMethod = (K7TM.Settings.StabilizationDiscriminationMethodRange)ch_result1.Option[3];
                    device.ChannelParameters[chIndex].LogCycle.SetValue(ch_result1.Option[4]);

                    var ch_result2 = chResponses[chIndex][part2Key];
                    device.ChannelParameters[chIndex].TemperatureDataWriteCycle.SetValue(ch_result2.Option[0]);
                    device.ChannelParameters[chIndex].TemperatureSetPoint.SetValue(ch_result2.Option[1]);
                }

                // The last common-block read is returned as the overall success result.
                return commonCHs2;
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// 全般設定をデバイスに設定する
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="device">設定するデバイス</param>
        /// <returns></returns>
        async Task<CommunicationResults> IK7tmCommunicationService.WriteInitialSettings(IPAddress iPAddress, byte unitId, K7tm device, Guid cancelId)
        {
            // Sequence: take authority, write the common blocks, write each valid channel, then
            // reset. Any failed step returns at once, so the reset is skipped whenever an earlier
            // step fails.
            IsInCommunicationProcess = true;
            try
            {
                //操作権限を取る
                ushort dataAddress = 0xD002;
                // No setting is written unless this authority order succeeds.
                var results = await modbusCommunicationService.OrderAsync(iPAddress, unitId, dataAddress, 0x01, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                // Uses the same four-register layout that ReadInitialSettings reads at 0x0100.
                ushort[] data = new ushort[] {
                    (ushort)device.MaxNumOfChannels,
                    (ushort)device.UseRunningTime,
                    (ushort)device.AlarmPolarity,
                    (ushort)device.AlarmOutputLevel,
                };
                dataAddress = 0x0100;
                results = await modbusCommunicationService.WriteValuesAsync(iPAddress, unitId, dataAddress, (ushort)data.Length, data, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                // The communication block at 0x0118 is written only when
                // device.IsTemperatureMethod(0) returns true; otherwise it is not written.
                if (device.IsTemperatureMethod(0))
                {
                    data = new ushort[] {
                        (ushort)device.CommunicationSpeed,
                        (ushort)device.CommunicationParity,
                        (ushort)device.SendWaitTime.Value,
                    };
                    dataAddress = 0x0118;
                    results = await modbusCommunicationService.WriteValuesAsync(iPAddress, unitId, dataAddress, (ushort)data.Length, data, cancelId);
                    if (results.IsAnyErrorOccured)
                    {
                        return results;
                    }
                }

                // chIndex is zero-based for addresses and ChannelParameters, while IsValidCH and
                // IsTemperatureMethod take the one-based channel number. Channels that fail
                // IsValidCH are skipped entirely.
                for (byte chIndex = 0; chIndex < K7tm.MaximumChannel; chIndex++)
                {
                    var chNumber = (byte)(chIndex + 1);
                    if (!device.IsValidCH(chNumber))
                    {
                        continue;
                    }

                    data = new ushort[] {
                        (ushort)device.ChannelParameters[chIndex].VoltageInput,
                        (ushort)device.ChannelParameters[chIndex].CTInput,
                        (ushort)device.ChannelParameters[chIndex].MeasurementValueCalculationCycle.Value,
                        (ushort)device.ChannelParameters[chIndex].StabilizationDiscriminationMethod,
                        (ushort)device.ChannelParameters[chIndex].LogCycle.Value,
                    };
                    // Example: chIndex 1 writes the five registers at 0x2200 to 0x2204.
                    dataAddress = GetStartAddressWithCH(0x1200, chIndex);
                    results = await modbusCommunicationService.WriteValuesAsync(iPAddress, unitId, dataAddress, (ushort)data.Length, data, cancelId);
                    if (results.IsAnyErrorOccured)
                    {
                        return results;
                    }

                    // The two temperature registers are written only for channels whose
                    // IsTemperatureMethod returns true.
                    if (device.IsTemperatureMethod(chNumber))
                    {
                        data = new ushort[] {
                            (ushort)device.ChannelParameters[chIndex].TemperatureDataWriteCycle.Value,
                            (ushort)device.ChannelParameters[chIndex].TemperatureSetPoint.Value,
                        };
                        dataAddress = GetStartAddressWithCH(0x1122, chIndex);
                        results = await modbusCommunicationService.WriteValuesAsync(iPAddress, unitId, dataAddress, (ushort)data.Length, data, cancelId);
                        if (results.IsAnyErrorOccured)
                        {
                            return results;
                        }
                    }
                }

                //装置リセット
                dataAddress = 0xD000;
                // Writing 1 to 0xD000 resets the device. The fixed waitAfterReset delay of 1000 ms
                // runs before returning, so the caller's next request is not sent immediately
                // after the reset.
                results = await modbusCommunicationService.OrderAsync(iPAddress, unitId, dataAddress, 0x01, cancelId);
                if (results.IsAnyErrorOccured)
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
        /// 電熱ヒータ基準抵抗値設定をデバイスから読み取る
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="device">読み取るデバイス</param>
        /// <returns></returns>
        async Task<CommunicationResults> IK7tmCommunicationService.ReadReferenceResistanceSettings(IPAddress iPAddress, byte unitId, K7tm device, Guid cancelId)
        {
            // Follows the same read-then-apply pattern as ReadInitialSettings: device is updated
            // only after both reads succeed for every channel.
            IsInCommunicationProcess = true;
            try
            {
                var chResponses = new List<Dictionary<string, CommunicationResults<ushort[]>>>();
                // Starts as an empty-array result so there is something to return if
                // MaximumChannel is zero. By the end of the loop it holds the last channel's
                // single-register read, which becomes the method's result.
                var ch_results1 = new CommunicationResults<ushort[]>(false, false, false, false, new ushort[0]);
                var part1Key = "p1";
                var part2Key = "p2";
                for (ushort chIndex = 0; chIndex < K7tm.MaximumChannel; chIndex++)
                {
                    var chResponse = new Dictionary<string, CommunicationResults<ushort[]>>();
                    ushort numOfElement;
                    ushort startAddress;

                    numOfElement = 6;
                    // Six registers from 0x111C plus the channel offset: voltage and current lower
                    // limits, the resistance and power moving-average counts, the normal
                    // fluctuation deviation and the power stabilization range.
                    startAddress = GetStartAddressWithCH(0x111C, chIndex);
                    ch_results1 = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, startAddress, numOfElement, cancelId);
                    if (ch_results1.IsAnyErrorOccured || ch_results1.Option.Length != numOfElement)
                    {
                        return ch_results1;
                    }
                    chResponse[part1Key] = ch_results1;

                    numOfElement = 1;
                    // One register at 0x1124 plus the channel offset holds the temperature
                    // stabilization range. The registers 0x1122 and 0x1123 in between belong to
                    // the temperature block used by the initial settings.
                    startAddress = GetStartAddressWithCH(0x1124, chIndex);
                    var datas = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, startAddress, numOfElement, cancelId);
                    if (datas.IsAnyErrorOccured || datas.Option.Length != numOfElement)
                    {
                        return datas;
                    }
                    chResponse[part2Key] = datas;

                    chResponses.Add(chResponse);
                    ch_results1 = datas;
                }
                for (ushort chIndex = 0; chIndex < K7tm.MaximumChannel; chIndex++)
                {
                    var ch_result1 = chResponses[chIndex][part1Key];
                    device.ChannelParameters[chIndex].MeasurementVoltageLowerLimitValue.SetValue(ch_result1.Option[0]);
                    device.ChannelParameters[chIndex].MeasurementCurrentLowerLimitValue.SetValue(ch_result1.Option[1]);
                    device.ChannelParameters[chIndex].ResistanceValueMovingAverageCount = (K7TM.Settings.MovingAverageRange)ch_result1.Option[2];
                    device.ChannelParameters[chIndex].PowerMovingAverageCount = (K7TM.Settings.MovingAverageRange)ch_result1.Option[3];
                    device.ChannelParameters[chIndex].NormalFluctuationDeviation.SetValue(ch_result1.Option[4]);
                    device.ChannelParameters[chIndex].PowerStabilizationRange.SetValue(ch_result1.Option[5]);

                    var ch_result2 = chResponses[chIndex][part2Key];
                    device.ChannelParameters[chIndex].TemperatureStabilizationRange.SetValue(ch_result2.Option[0]);
                }

                return ch_results1;
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// 電熱ヒータ基準抵抗値設定をデバイスに設定する
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="device">設定するデバイス</param>
        /// <returns></returns>
        async Task<CommunicationResults> IK7tmCommunicationService.WriteReferenceResistanceSettings(IPAddress iPAddress, byte unitId, K7tm device, Guid cancelId)
        {
            // Uses the same authority, write and reset sequence as WriteInitialSettings, applied
            // to each valid channel's reference resistance registers.
            IsInCommunicationProcess = true;
            try
            {
                //操作権限を取る
                ushort dataAddress = 0xD002;
                var results = await modbusCommunicationService.OrderAsync(iPAddress, unitId, dataAddress, 0x01, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }
                for (byte chIndex = 0; chIndex < K7tm.MaximumChannel; chIndex++)
                {
                    var chNumber = (byte)(chIndex + 1);
                    if (!device.IsValidCH(chNumber))
                    {
                        continue;
                    }

                    // The order matches the six-register block read by
                    // ReadReferenceResistanceSettings, so reading and writing use the same layout.
                    ushort[] datas = new ushort[] {
                        (ushort)device.ChannelParameters[chIndex].MeasurementVoltageLowerLimitValue.Value ,
                        (ushort)device.ChannelParameters[chIndex].MeasurementCurrentLowerLimitValue.Value,
                        (ushort)device.ChannelParameters[chIndex].ResistanceValueMovingAverageCount,
                        (ushort)device.ChannelParameters[chIndex].PowerMovingAverageCount,
                        (ushort)device.ChannelParameters[chIndex].NormalFluctuationDeviation.Value,
                        (ushort)device.ChannelParameters[chIndex].PowerStabilizationRange.Value,
                    };

                    dataAddress = GetStartAddressWithCH(0x111C, chIndex);
                    results = await modbusCommunicationService.WriteValuesAsync(iPAddress, unitId, dataAddress, (ushort)datas.Length, datas, cancelId);
                    if (results.IsAnyErrorOccured)
                    {
                        return results;
                    }

                    // Sent as a separate one-register write because 0x1124 is not contiguous with
                    // the block above.
                    dataAddress = GetStartAddressWithCH(0x1124, chIndex);
                    datas = new ushort[] {
                        (ushort)device.ChannelParameters[chIndex].TemperatureStabilizationRange.Value,
                    };
                    results = await modbusCommunicationService.WriteValuesAsync(iPAddress, unitId, dataAddress, (ushort)datas.Length, datas, cancelId);
                    if (results.IsAnyErrorOccured)
                    {
                        return results;
                    }
                }

                dataAddress = 0xD000;
                // Reset and fixed wait, as at the end of WriteInitialSettings; an error here
                // returns before the wait.
                results = await modbusCommunicationService.OrderAsync(iPAddress, unitId, dataAddress, 0x01, cancelId);
                if (results.IsAnyErrorOccured)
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

        async Task<CommunicationResults> IK7tmCommunicationService.ReadAlarmSettings(IPAddress iPAddress, byte unitId, K7tm device, Guid cancelId)
        {
            // Five alarm registers per channel are read, and none are applied until every
            // channel's read has succeeded.
            IsInCommunicationProcess = true;
            try
            {
                var chResponses = new List<CommunicationResults<ushort[]>>();
                CommunicationResults<ushort[]> ch_results = null;
                for (ushort chIndex = 0; chIndex < K7tm.MaximumChannel; chIndex++)
                {
                    ushort numOfElement = 5;
                    // Example: chIndex 3 reads 0x4117 to 0x411B. These hold the deterioration
                    // warning and critical values, the last change-rate alarm, and the burnout
                    // voltage and current values.
                    ushort startAddress = GetStartAddressWithCH(0x1117, chIndex);
                    ch_results = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, startAddress, numOfElement, cancelId);
                    if (ch_results.IsAnyErrorOccured || ch_results.Option.Length != numOfElement)
                    {
                        return ch_results;
                    }
                    chResponses.Add(ch_results);
                }
                for (ushort chIndex = 0; chIndex < K7tm.MaximumChannel; chIndex++)
                {
                    var ch_result = chResponses[chIndex];
                    device.ChannelParameters[chIndex].HeaterDeteriorationAlarmValue_Warning.SetValue(ch_result.Option[0]);
                    device.ChannelParameters[chIndex].HeaterDeteriorationAlarmValue_Critical.SetValue(ch_result.Option[1]);
                    device.ChannelParameters[chIndex].LastResistanceValueChangeRateAlarmValue.SetValue(ch_result.Option[2]);
                    device.ChannelParameters[chIndex].HeaterBurnoutAlarmValue_Voltage.SetValue(ch_result.Option[3]);
                    device.ChannelParameters[chIndex].HeaterBurnoutAlarmValue_Current.SetValue(ch_result.Option[4]);
                }

                // Returns the last channel's read as the overall result.
                return ch_results;
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }

        async Task<CommunicationResults> IK7tmCommunicationService.WriteAlarmSettings(IPAddress iPAddress, byte unitId, K7tm device, Guid cancelId)
        {
            // Same shape as the other write methods: authority, per-channel write, reset. Only
            // channels that pass IsValidCH are written.
            IsInCommunicationProcess = true;
            try
            {
                //操作権限を取る
                ushort dataAddress = 0xD002;
                var results = await modbusCommunicationService.OrderAsync(iPAddress, unitId, dataAddress, 0x01, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }
                for (byte chIndex = 0; chIndex < K7tm.MaximumChannel; chIndex++)
                {
                    var chNumber = (byte)(chIndex + 1);
                    if (!device.IsValidCH(chNumber))
                    {
                        continue;
                    }

                    ushort[] datas = new ushort[] {
                        (ushort)device.ChannelParameters[chIndex].HeaterDeteriorationAlarmValue_Warning.Value,
                        (ushort)device.ChannelParameters[chIndex].HeaterDeteriorationAlarmValue_Critical.Value,
                        (ushort)device.ChannelParameters[chIndex].LastResistanceValueChangeRateAlarmValue.Value,
                        (ushort)device.ChannelParameters[chIndex].HeaterBurnoutAlarmValue_Voltage.Value,
                        (ushort)device.ChannelParameters[chIndex].HeaterBurnoutAlarmValue_Current.Value,
                    };

                    // Uses the same address and register order that ReadAlarmSettings reads.
                    dataAddress = GetStartAddressWithCH(0x1117, chIndex);
                    results = await modbusCommunicationService.WriteValuesAsync(iPAddress, unitId, dataAddress, (ushort)datas.Length, datas, cancelId);
                    if (results.IsAnyErrorOccured)
                    {
                        return results;
                    }
                }

                //装置リセット
                dataAddress = 0xD000;
                results = await modbusCommunicationService.OrderAsync(iPAddress, unitId, dataAddress, 0x01, cancelId);
                if (results.IsAnyErrorOccured)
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
        /// 装置に接続する
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="cancelId"></param>
        /// <returns></returns>
        async Task<bool> ICommunicationService.ConnectAsync(IPAddress iPAddress, Guid cancelId)
        {
            // Passes straight through to the Modbus service without touching the busy flag.
            return await modbusCommunicationService.ConnectAsync(iPAddress, cancelId);
        }

        /// <summary>
        /// 指定されたタイプのステータス読み込み
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="statusType"></param>
        /// <param name="cancelId"></param>
        /// <param name="channelIndex">チャンネル番号  デバイスステータスの場合0</param>
        /// <returns></returns>
        async Task<CommunicationResults<StatusBase>> IK7tmCommunicationService.ReadStatusKeepingConnection(IPAddress iPAddress, byte unitId, K7TM.K7tmStatusTypes statusType, Guid cancelId, int channelIndex)
        {
            IsInCommunicationProcess = true;
            try
            {
                ushort numOfElement = 1;
                // Status address = status type value + (channelIndex - 1) * 0x1000. So
                // channelIndex 1 gives the type's own address, and channelIndex 3 adds 0x2000.
                int address = (int)statusType + (channelIndex - 1) * NextCHAddress;
                var readData = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitId, (ushort)address, numOfElement, cancelId);
                if (readData.IsAnyErrorOccured || readData.Option.Length != numOfElement)
                {
                    return new(readData, null);
                }
                // For the measure, monitoring and alarm statuses the raw word is reinterpreted as
                // signed, so 0xFFFF becomes -1; the device status gets the unsigned value.
                short data = (short)readData.Option[0];
                if (statusType == K7TM.K7tmStatusTypes.Device)
                {
                    return new(readData, new K7tmDeviceStatus(readData.Option[0]));
                }
                else if (statusType == K7TM.K7tmStatusTypes.Measure)
                {
                    return new(readData, new K7tmMeasureStatus(data, 0));
                }
                else if (statusType == K7TM.K7tmStatusTypes.Monitoring)
                {
                    return new(readData, new K7tmMonitoringStatus(data, 0));
                }
                else if (statusType == K7TM.K7tmStatusTypes.Alarm)
                {
                    return new(readData, new K7tmAlarmStatus(data, 0));
                }
                else
                {
                    // Any other status type yields the read result with a null status.
                    return new(readData, null);
                }
            }
            finally
            {
                IsInCommunicationProcess = false;
            }

        }

        /// <summary>
        /// 指定された特徴の現在値取得
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="featureId"></param>
        /// <param name="channelIndex">チャンネル番号  デバイスステータスの場合0</param>
        /// <param name="cancelId"></param>
        /// <returns></returns>
        async Task<CommunicationResults<short>> IK7tmCommunicationService.ReadFeaturesCurrentValueKeepingConnection(IPAddress iPAddress, byte unitId, int featureId, int channelIndex, Guid cancelId)
        {
            IsInCommunicationProcess = true;
            try
            {
                // Feature address = 0x1000 + featureId + (channelIndex - 1) * 0x1000. Example:
                // featureId 0x20 on channel 2 reads 0x2020.
                ushort address = (ushort)(0x1000 + featureId + (channelIndex - 1) * NextCHAddress);
                ushort numOfElement = 1;
                var readData = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitId, address, numOfElement, cancelId);
                IsInCommunicationProcess = false;

                // The value is the first register reinterpreted as signed, or 0 when Option is
                // empty. The read's flags are passed through unchanged and decide whether the
                // number is meaningful.
                return new CommunicationResults<short>(readData, (short)readData.Option.FirstOrDefault());
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// 装置との接続を切断する
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="cancelId"></param>
        /// <returns></returns>
        bool ICommunicationService.Disconnect(IPAddress iPAddress, Guid cancelId)
        {
            // Passes through and returns the Modbus service's success flag.
            return modbusCommunicationService.Disconnect(iPAddress, cancelId);
        }

        /// <summary>
        /// 抵抗比最大値、抵抗比最小値をクリアする
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="cancelId"></param>
        /// <returns></returns>
        async Task<CommunicationResults> IK7tmCommunicationService.ClearMaxMinValues(IPAddress iPAddress, byte unitId, Guid cancelId)
        {
            await Task.Delay(10);
            return new CommunicationResults(true, false, false, false);
        }

        /// <summary>
        /// ヒータごとの抵抗比最大値、抵抗比最小値を読み込む
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="device">読み取るデバイス</param>
        /// <returns></returns>
        async Task<CommunicationResults<(List<double> maxValues, List<double> minValues)>> IK7tmCommunicationService.ReadMaxMinValues(IPAddress iPAddress, byte unitId, K7tm device, Guid cancelId)
        {
            await Task.Delay(10);
            var maxValues = new List<double>();
            var minValues = new List<double>();
            return new(true, false, false, false, (maxValues, minValues));
        }

        /// <summary>
        /// 連続処理から抜けるよう命令する
        /// </summary>
        private bool isRepetitionFinishRequested;

        /// <summary>
        /// 連続処理のキャンセルを要求する
        /// </summary>
        private bool isRepetitionCancelRequested;

        /// <summary>
        /// コマンド待ちキャンセル
        /// </summary>
        /// <param name="cancelId"></param>
        void ICommunicationService.Cancel(Guid cancelId)
        {
            // Cancels only the pending Modbus call tied to cancelId and leaves the repetition
            // flags alone. A running WaitLogBufferFull loop therefore ends only if the cancelled
            // read reports an error.
            modbusCommunicationService.Cancel(cancelId);
        }

        void ICommunicationService.CancelRepetitionProcess(Guid cancelId)
        {
            // Cancels the request in flight first, then sets the flag that makes WaitLogBufferFull
            // return its cancel result at its next check.
            modbusCommunicationService.Cancel(cancelId);
            isRepetitionCancelRequested = true;
        }

        /// <summary>
        /// Backing store for IsInCommunicationProcess. It is written only through
        /// ChangeIsInCommunicationProcess, so every change raises the event.
        /// </summary>
        private bool isInCommunicationProcess;

        /// <summary>
        /// 通信処理中状態が変化した
        /// </summary>
        public event EventHandler OnIsInCommunicationProcessChenged;

        /// <summary>
        /// 通信処理中かどうか
        /// </summary>
        public bool IsInCommunicationProcess
        {
            get
            {
                return isInCommunicationProcess;
            }
            private set
            {
                // The setter is private, so only this class changes the busy state.
                ChangeIsInCommunicationProcess(value);
            }
        }

        /// <summary>
        /// 通信処理中状態を変更し、変化を通知する
        /// </summary>
        /// <param name="value"></param>
        private void ChangeIsInCommunicationProcess(bool value)
        {
            // The event fires on every assignment, even when the value does not change. Handlers
            // run synchronously on the thread doing the assignment.
            isInCommunicationProcess = value;
            OnIsInCommunicationProcessChenged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// ステータス読み込み
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="statusType"></param>
        /// <param name="cancelId"></param>
        /// <param name="channelIndex">チャンネル番号  デバイスステータスの場合0</param>
        /// <returns></returns>
        private async Task<CommunicationResults<StatusBase>> ReadStatus(IPAddress iPAddress, byte unitId, K7TM.K7tmStatusTypes statusType, Guid cancelId, int channelIndex = 1)
        {
            // Private status read used by the polling loop; it never changes
            // IsInCommunicationProcess. It uses the same (channelIndex - 1) * 0x1000 offset as
            // ReadStatusKeepingConnection, so the default channelIndex of 1 means no offset.
            ushort numOfElement = 1;
            int address = (int)statusType + (channelIndex - 1) * NextCHAddress;
            var readData = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, (ushort)address, numOfElement, cancelId);
            if (readData.IsAnyErrorOccured || readData.Option.Length != numOfElement)
            {
                return new(readData, null);
            }
            ushort data = readData.Option[0];
            // Only the device status is decoded here. Any other type returns a null status, which
            // WaitLogBufferFull treats as a failed read.
            if (statusType == K7TM.K7tmStatusTypes.Device)
            {
                return new(readData, new K7tmDeviceStatus(data));
            }
            else
            {
                return new(readData, null);
            }
        }

        /// <summary>
        /// ステータスタイプと「何個目のチャンネルか」から基準アドレス算出
        /// </summary>
        /// <param name="address">各チャンネルの先頭アドレスを想定</param>
        /// <param name="chIndex"></param>
        /// <returns></returns>
        public ushort GetStartAddressWithCH(ushort address, ushort chIndex)
        {
            // Adds chIndex * 0x1000 to the base in int, then casts to ushort, so a sum above
            // 0xFFFF keeps only its low 16 bits. Example: 0x1117 with chIndex 2 gives 0x3117.
            int startAddress = address + (chIndex * NextCHAddress);
            return (ushort)startAddress;
        }

        /// <summary>
        /// 基準抵抗値の登録を開始する
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="cancelId"></param>
        /// <param name="channelIndex"></param>
        /// <returns></returns>
        async Task<CommunicationResults> IK7tmCommunicationService.StartRegistrationReferenceResistance(IPAddress iPAddress, byte unitId, Guid cancelId, int channelIndex)
        {
            IsInCommunicationProcess = true;

            ushort dataAddress = 0xD004;
            // The command word written to 0xD004 is built by GetDataOfStartStopRegistration, which
            // puts the start marker in the high byte and the channel in the low byte.
            ushort settingValue = GetDataOfStartStopRegistration(true, channelIndex);
            var results = await modbusCommunicationService.OrderAsync(iPAddress, unitId, dataAddress, settingValue, cancelId);
            IsInCommunicationProcess = false;

            return results;
        }

        /// <summary>
        /// 基準抵抗値の登録を停止する
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="cancelId"></param>
        /// <param name="channelIndex"></param>
        /// <returns></returns>
        async Task<CommunicationResults> IK7tmCommunicationService.StopRegistrationReferenceResistance(IPAddress iPAddress, byte unitId, Guid cancelId, int channelIndex)
        {
            IsInCommunicationProcess = true;

            ushort dataAddress = 0xD004;
            // Uses the same register as the start command; only the high byte of the value
            // differs, 0x00 instead of 0x01.
            ushort settingValue = GetDataOfStartStopRegistration(false, channelIndex);
            var results = await modbusCommunicationService.OrderAsync(iPAddress, unitId, dataAddress, settingValue, cancelId);
            IsInCommunicationProcess = false;

            return results;
        }

        /// <summary>
        /// 特定のチャンネルのワーニングフラグ等の読み出し
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="device"></param>
        /// <param name="channelIndex"></param>
        /// <returns></returns>
        async Task<CommunicationResults> IK7tmCommunicationService.ReadChannelStatuses(IPAddress iPAddress, byte unitId, K7tm device, Guid cancelId, int channelIndex)
        {
            IsInCommunicationProcess = true;

            ushort numOfElement = 3;
            // Reads three consecutive registers at 0x101B + channelIndex * 0x1000: monitoring,
            // measure and alarm status. channelIndex is not reduced by one and also indexes
            // ChannelParameters directly, so it is zero-based here; 0 reads 0x101B.
            int address = 0x101B + NextCHAddress * channelIndex;
            var readData = await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, (ushort)address, numOfElement, cancelId);
            // The busy flag is cleared as soon as the read completes, before the reply is checked
            // or applied.
            IsInCommunicationProcess = false;
            if (readData.IsAnyErrorOccured || readData.Option.Length != numOfElement)
            {
                return readData;
            }
            // Each word is reinterpreted as signed before it is wrapped in its status type, as
            // ReadStatusKeepingConnection does.
            device.ChannelParameters[channelIndex].MonitoringStatus = new K7TM.K7tmMonitoringStatus((short)readData.Option[0], 0);
            device.ChannelParameters[channelIndex].MeasureStatus = new K7TM.K7tmMeasureStatus((short)readData.Option[1], 0);
            device.ChannelParameters[channelIndex].AlarmStatus = new K7TM.K7tmAlarmStatus((short)readData.Option[2], 0);

            return readData;
        }

        /// <summary>
        /// 指定した範囲のデータを読み取る
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="dataAddress"></param>
        /// <param name="numberOfElement"></param>
        /// <param name="cancelId"></param>
        /// <returns></returns>
        async Task<CommunicationResults<ushort[]>> IK7tmCommunicationService.ReadValuesAsync(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, Guid cancelId)
        {
            // Raw register read passed straight through, without touching the busy flag.
            return await modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, dataAddress, numberOfElement, cancelId);
        }

        //ここからK7tm固有の振る舞いが続く

        /// <summary>
        /// K7tmのログを読みにいく
        /// </summary>
        /// <param name="iPAddress"></param>
        /// <param name="unitId"></param>
        /// <param name="device"></param>
        /// <param name="cancelId"></param>
        async Task<CommunicationResults> IK7tmCommunicationService.ReadLog(IPAddress iPAddress, byte unitId, K7tm device, Guid cancelId)
        {
            // Sends 0x01 to 0xD005, connects, reads four log blocks per channel, disconnects and
            // sends 0x0101 to 0xD005, then converts the data into device. The raw blocks are
            // buffered in these lists so device changes only after every read and the closing
            // order succeed.
            IsInCommunicationProcess = true;

            var logOfReferenceResistanceValueChangeRates = new List<ushort[]>();
            var logOfVoltageValues = new List<ushort[]>();
            var logOfCurrentValues = new List<ushort[]>();
            var logOfRecordTimes = new List<ushort[]>();
            try
            {

                ushort dataAddress = 0xD005;
                ushort settingValue = 0x01;
                // If this first order fails, nothing else is sent and the error is returned.
                var results = await modbusCommunicationService.OrderAsync(iPAddress, unitId, dataAddress, settingValue, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                // Connects before the per-channel reads. If the connection cannot be made, the
                // method returns an all-false result without sending the 0x0101 order.
                if (!await modbusCommunicationService.ConnectAsync(iPAddress, cancelId))
                {
                    return new CommunicationResults(false, false, false, false);
                }

                for (ushort chIndex = 0; chIndex < K7tm.MaximumChannel; chIndex++)
                {
                    //抵抗比値
                    ushort numOfElement = (ushort)K7tmChannelParameter.LogDataCount;
                    // Resistance-ratio values: LogDataCount registers from 0x1300 plus the channel
                    // offset. The voltage and current blocks follow at 0x1332 and 0x1364, each the
                    // same length and 0x32 registers apart.
                    ushort startAddress = GetStartAddressWithCH(0x1300, chIndex);
                    var readData = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitId, startAddress, numOfElement, cancelId);
                    if (readData.IsAnyErrorOccured || readData.Option.Length != numOfElement)
                    {
                        // Each failed read goes through EndLogRead, which disconnects and sends
                        // the closing order before the failed read is returned.
                        await EndLogRead(iPAddress, unitId, dataAddress, cancelId);
                        return readData;
                    }
                    logOfReferenceResistanceValueChangeRates.Add(readData.Option);

                    //電圧値
                    startAddress = GetStartAddressWithCH(0x1332, chIndex);
                    readData = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitId, startAddress, numOfElement, cancelId);
                    if (readData.IsAnyErrorOccured || readData.Option.Length != numOfElement)
                    {
                        await EndLogRead(iPAddress, unitId, dataAddress, cancelId);
                        return readData;
                    }
                    logOfVoltageValues.Add(readData.Option);

                    //電流値
                    startAddress = GetStartAddressWithCH(0x1364, chIndex);
                    readData = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitId, startAddress, numOfElement, cancelId);
                    if (readData.IsAnyErrorOccured || readData.Option.Length != numOfElement)
                    {
                        await EndLogRead(iPAddress, unitId, dataAddress, cancelId);
                        return readData;
                    }
                    logOfCurrentValues.Add(readData.Option);

                    //記録時刻
                    numOfElement = (ushort)K7tmChannelParameter.RecordTimeLogElementCount;
                    // Record times: RecordTimeLogElementCount registers at 0x1396 plus the channel
                    // offset, two registers per timestamp.
                    startAddress = GetStartAddressWithCH(0x1396, chIndex);
                    readData = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitId, startAddress, numOfElement, cancelId);
                    if (readData.IsAnyErrorOccured || readData.Option.Length != numOfElement)
                    {
                        await EndLogRead(iPAddress, unitId, dataAddress, cancelId);
                        return readData;
                    }
                    logOfRecordTimes.Add(readData.Option);
                }


                // The disconnect must succeed before the closing order is sent; if it fails, the
                // method returns an all-false result.
                if (!modbusCommunicationService.Disconnect(iPAddress, cancelId))
                {
                    return new CommunicationResults(false, false, false, false);
                }

                // 0x0101 to 0xD005 is the same closing order that EndLogRead sends on the error
                // paths.
                settingValue = 0x0101;
                results = await modbusCommunicationService.OrderAsync(iPAddress, unitId, dataAddress, settingValue, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                // Conversion covers only channels below device.MaxNumOfChannels, while the reads
                // covered every channel up to MaximumChannel; the extra buffered channels are not
                // used. Each channel's four log lists are replaced, not appended to.
                for (int chIndex = 0; chIndex < (int)device.MaxNumOfChannels; chIndex++)
                {
                    // Decimal places come from the device for each feature code and one-based
                    // channel number, and apply to every sample of that feature.
                    int rrvcrDecimalPlace = device.GetFeaturesDecimalPlace("RRVCR", chIndex + 1);
                    int volvDecimalPlace = device.GetFeaturesDecimalPlace("VOLV", chIndex + 1);
                    int curvDecimalPlace = device.GetFeaturesDecimalPlace("CURV", chIndex + 1);

                    device.ChannelParameters[chIndex].LogOfRecordTimes = new List<long>();
                    device.ChannelParameters[chIndex].LogOfReferenceResistanceValueChangeRates = new List<double>();
                    device.ChannelParameters[chIndex].LogOfVoltageValues = new List<double>();
                    device.ChannelParameters[chIndex].LogOfCurrentValues = new List<double>();

                    for (int chCount = 0; chCount < K7tmChannelParameter.RecordTimeLogElementCount; chCount += 2)
                    {
                        // Each timestamp takes two registers, high word first. Registers 0x0001
                        // and 0x0002 combine to 65536 + 2 = 65538.
                        ulong upperData = (ulong)(logOfRecordTimes[chIndex][chCount]) << 16;
                        long lowerData = logOfRecordTimes[chIndex][chCount + 1];
                        long dateTime = (long)upperData + (long)lowerData;
                        device.ChannelParameters[chIndex].LogOfRecordTimes.Add(dateTime);
                    }

                    foreach (ushort chData in logOfReferenceResistanceValueChangeRates[chIndex])
                    {
                        // Each register is reinterpreted as signed before scaling, so 0xFFFE
                        // becomes -2, and is then converted with ToDecimalValue using
                        // rrvcrDecimalPlace. The voltage and current loops below do the same with
                        // their own decimal places.
                        Double data = ((short)chData).ToDecimalValue(rrvcrDecimalPlace);
                        device.ChannelParameters[chIndex].LogOfReferenceResistanceValueChangeRates.Add(data);
                    }

                    foreach (ushort chData in logOfVoltageValues[chIndex])
                    {
                        Double data = ((short)chData).ToDecimalValue(volvDecimalPlace);
                        device.ChannelParameters[chIndex].LogOfVoltageValues.Add(data);
                    }

                    foreach (ushort chData in logOfCurrentValues[chIndex])
                    {
                        Double data = ((short)chData).ToDecimalValue(curvDecimalPlace);
                        device.ChannelParameters[chIndex].LogOfCurrentValues.Add(data);
                    }

                }

                return new CommunicationResults(true, false, false, false);
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// ログ読み出しを終了する（切断と終了命令）
        /// </summary>
        private async Task EndLogRead(IPAddress iPAddress, byte unitId, ushort dataAddress, Guid cancelId)
        {
            // Disconnects first and ignores both the disconnect outcome and the order's result, so
            // the caller sees the read error that triggered this.
            modbusCommunicationService.Disconnect(iPAddress, cancelId);
            await modbusCommunicationService.OrderAsync(iPAddress, unitId, dataAddress, 0x0101, cancelId);
        }

        /// <summary>
        /// 起動停止に合わせた数値算出
        /// </summary>
        /// <param name="isStart"></param>
        /// <param name="channelIndex"></param>
        /// <returns></returns>
        private ushort GetDataOfStartStopRegistration(bool isStart, int channelIndex)
        {
            // Result = high byte 0x01 for start or 0x00 for stop, plus the channel number in the
            // low byte; a channelIndex of 0 or less leaves the low byte at 0xFF. Start on channel
            // 3 gives 0x0103, and stop with channelIndex 0 gives 0x00FF. Values above 255 carry
            // into the high byte.
            ushort startData = 0x00;
            ushort chData = 0xff;
            if (isStart)
            {
                startData = 0x100;
            }
            if (channelIndex > 0)
            {
                chData = (ushort)channelIndex;
            }
            return (ushort)(startData + chData);
        }
    }
}
