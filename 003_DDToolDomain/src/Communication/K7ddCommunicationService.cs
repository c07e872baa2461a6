/*
 * Drives a K7DD-class device through an injected register-level service. Each operation (model
 * probe, settings read and write, log preparation and capture, status reads, max/min reads)
 * becomes a fixed sequence of register reads, register writes and order commands at hard-coded
 * addresses. Every operation method is an explicit interface implementation, so callers reach it
 * only through IK7ddCommunicationService or ICommunicationService. Most operations set
 * IsInCommunicationProcess on entry and clear it on exit, raising
 * OnIsInCommunicationProcessChenged both times. Two instance flags, set by FinishWaitLogProcess
 * and CancelRepetitionProcess, stop the polling and repeated-read loops between device round
 * trips.
 */
using DDTool.Domain.Common.ExtensionMethod;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.Measurement;
using System.Net;

namespace DDTool.Domain.Communication
{
    public class K7ddCommunicationService : IK7ddCommunicationService
    {
        /// <summary>
        /// Raised on every assignment of IsInCommunicationProcess, even when the value does not
        /// change, so subscribers get one event at the start and one at the end of each operation.
        /// </summary>
        public event EventHandler? OnIsInCommunicationProcessChenged;

        /// <summary>
        /// Reads return the backing field. Writes go through ChangeIsInCommunicationProcess so that
        /// the event always fires.
        /// </summary>
        public bool IsInCommunicationProcess
        {
            get
            {
                return this.isInCommunicationProcess;
            }
            private set
            {
                this.ChangeIsInCommunicationProcess(value);
            }
        }

        /// <summary>
        /// All device traffic goes through this injected service. This class holds no connection
        /// state of its own, only the loop flags below.
        /// </summary>
        public K7ddCommunicationService(IModbusCommunicationService modbusCommunicationService)
        {
            this.modbusCommunicationService = modbusCommunicationService;
        }

        /// <summary>
        /// Probes the device in two reads. Four registers at 0xC01A decide the model through
        /// K7dd.IsK7ddPq, then two registers at 0xC003 fill the second and third tuple slots. Slots
        /// stay null past the failing step: (null, null, null) means no model was recognised, and
        /// (PQ, null, null) means the second read failed.
        /// </summary>
        async Task<CommunicationResults<(K7ddModels?, uint?, uint?)>> IK7ddCommunicationService.CommunicationTest(IPAddress iPAddress, byte unitId, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;

            try
            {
                var numOfElement = (ushort)4;
                var results = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, 0xC01A, numOfElement, cancelId);
                // The length check keeps IsK7ddPq and the later Option indexing away from short
                // replies.
                if (results.IsAnyErrorOccured || results.Option.Length != numOfElement)
                {
                    return new(results, (null, null, null));
                }

                K7ddModels? k7ddModel;

                if (K7dd.IsK7ddPq(results.Option))
                {
                    k7ddModel = K7ddModels.PQ;
                }
                else
                {
                    // A reply that reads without error but is not a PQ model still returns the
                    // read's own result. Callers must check the tuple, not only the error flags.
                    return new(results, (null, null, null));
                }

                numOfElement = (ushort)2;
                results = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, 0xC003, numOfElement, cancelId);
                if (results.IsAnyErrorOccured || results.Option.Length != numOfElement)
                {
                    return new(results, (k7ddModel, null, null));
                }
                // Both registers are widened to uint unchanged. For example, 0x0102 becomes 258.
                return new(results, (k7ddModel, (uint)results.Option[0], (uint)results.Option[1]));
            }
            finally
            {
                // The finally block clears the flag and fires the event on early returns and
                // exceptions alike.
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Runs order 0xD002, an optional register write, then order 0xD000, and stops at the first
        /// failing step, returning that step's result.
        /// </summary>
        async Task<CommunicationResults> ICommunicationService.PrepareForLogCapture(IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;

            try
            {
                var results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD002, 1, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                // Only LowSamplingWaveform writes a single zero to 0x0400. ReadTriggerSettings
                // decodes that same register as TriggerMode.
                if (logType == LogTypes.LowSamplingWaveform)
                {
                    var preparingValues = new ushort[] { 0x0000 };
                    results = await this.modbusCommunicationService.WriteValuesAsync(iPAddress, unitId, (ushort)0x0400, (ushort)preparingValues.Length, preparingValues, cancelId);
                    if (results.IsAnyErrorOccured)
                    {
                        return results;
                    }
                }

                results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD000, 1, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                // The caller regains control only after the waitAfterReset pause that follows
                // order 0xD000. The settings writes use the same pause.
                await Task.Delay(waitAfterReset);
                return results;
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Sends order 0xD005 with 0x01FF for LowSamplingWaveform and 0x02FF for every other log
        /// type. StopDeviceLog sends the same order with 0xFF.
        /// </summary>
        async Task<CommunicationResults> ICommunicationService.StartDeviceLog(IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;
            ushort orderCode;
            if (logType == LogTypes.LowSamplingWaveform)
            {
                orderCode = 0x01FF;
            }
            else
            {
                orderCode = 0x02FF;
            }

            var results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD005, orderCode, cancelId);
            this.IsInCommunicationProcess = false;
            return results;
        }

        /// <summary>
        /// Sends the same order register StartDeviceLog uses, with the value 0xFF.
        /// </summary>
        async Task<CommunicationResults> ICommunicationService.StopDeviceLog(IPAddress iPAddress, byte unitId, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;
            var results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD005, 0xFF, cancelId);
            this.IsInCommunicationProcess = false;
            return results;
        }

        /// <summary>
        /// Polls device status and then log status about once a second until the log buffer is
        /// full, the device or log stops, or a finish or cancel request arrives. The tuple's bool
        /// is true only when the buffer was seen full. The status slot holds whichever status
        /// explains an early stop.
        /// </summary>
        async Task<CommunicationResults<(bool, StatusBase?)>> ICommunicationService.WaitLogBufferFull(IPAddress iPAddress, byte unitId, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;
            // Clearing both flags on entry keeps requests left over from earlier operations from
            // ending this wait at once.
            this.isRepetitionFinishRequested = false;
            this.isRepetitionCancelRequested = false;

            try
            {
                while (true)
                {
                    // Requests are picked up only here, before the reads. A request made during
                    // the one-second delay takes effect on the next pass.
                    if (this.isRepetitionFinishRequested)
                    {
                        this.isRepetitionFinishRequested = false;
                        // A finish request ends the wait with the first result flag set, and a
                        // cancel request with the second. Neither reports a status.
                        return new(true, false, false, false, (false, null));
                    }

                    if (this.isRepetitionCancelRequested)
                    {
                        this.isRepetitionCancelRequested = false;
                        return new(false, true, false, false, (false, null));
                    }

                    var results = await ReadStatus(iPAddress, unitId, StatusTypes.Device, cancelId);
                    // A failed read, or an Option that is not the expected status type, ends the
                    // wait with no status.
                    if (results.IsAnyErrorOccured || results.Option is not DeviceStatus deviceStatus)
                    {
                        return new(results, (false, null));
                    }

                    // Ends the wait if the device is not operating or reports a device or
                    // input-circuit error, returning the device status so the caller can tell
                    // which.
                    if (!deviceStatus.IsOnOperation || deviceStatus.IsDeviceError || deviceStatus.IsInputCircuitError)
                    {
                        return new(results, (false, deviceStatus));
                    }

                    results = await ReadStatus(iPAddress, unitId, StatusTypes.Log, cancelId);
                    if (results.IsAnyErrorOccured || results.Option is not LogStatus logStatus)
                    {
                        return new(results, (false, null));
                    }

                    // A disabled log cannot fill, so the wait ends and returns the log status.
                    if (logStatus.IsDisabled)
                    {
                        return new(results, (false, logStatus));
                    }

                    // Keeps polling while the log is collecting or full, or when a request arrived
                    // during the reads; the next pass's flag checks then handle that request. A
                    // full buffer returns true at once.
                    if (this.isRepetitionFinishRequested || this.isRepetitionCancelRequested || logStatus.IsCollecting || logStatus.IsBufferFull)
                    {
                        if (logStatus.IsBufferFull)
                        {
                            return new(results, (true, null));
                        }

                        await Task.Delay(1000);
                        continue;
                    }

                    // The log is neither collecting, full nor disabled, so the buffer will not
                    // fill. The wait ends with false and the log status.
                    return new(results, (false, logStatus));
                }
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Only raises the flag. Unlike CancelRepetitionProcess, it does not cancel a read in
        /// flight, and WaitLogBufferFull is the only method that checks it.
        /// </summary>
        void ICommunicationService.FinishWaitLogProcess()
        {
            this.isRepetitionFinishRequested = true;
        }

        /// <summary>
        /// Advances a cursor (FeatureIndex, ChannelIndex, RecordIndex) stored in the model by
        /// exactly one register read per call, plus at most one retry. The caller repeats the call
        /// while CanRepeatReadingDeviceLog returns true. Samples accumulate in model.Data.
        /// </summary>
        async Task<CommunicationResults> ICommunicationService.ReadMachineConditionData(SequentialReadModel model, IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;
            try
            {
                // A pending cancel request is consumed here, so only the first call after
                // CancelRepetitionProcess sees it.
                if (this.isRepetitionCancelRequested)
                {
                    this.isRepetitionCancelRequested = false;
                    return new(false, true, false, false);
                }

                var maxFeatureCount = model.FeaturesChannelIndexes.Count;

                // With the cursor past the last feature, returns an all-false result without
                // touching the device.
                if (model.FeatureIndex >= model.FeaturesChannelIndexes.Count)
                {
                    return new(false, false, false, false);
                }

                // The channel count for the current feature, taken by position. The enumeration
                // order of FeaturesChannelIndexes therefore fixes the read order.
                var maxChannelCount = model.FeaturesChannelIndexes.ElementAtOrDefault(model.FeatureIndex).Value;

                // On the first call the record count is unknown. Setting it to 1 lets the record
                // loop run once, and the device's reply then supplies the real count.
                if (model.DoneCount == 0)
                {
                    model.MaxRecordCount = 1;
                }

                var isCommunicated = false;
                // An empty placeholder result that is returned only if none of the loops reach a
                // read.
                var results = new CommunicationResults<ushort[]>(false, false, false, false, Enumerable.Empty<ushort>().ToArray());

                // After the single read, the next isCommunicated check returns, but only after the
                // loop exits have moved the cursor on. Take two channels and MaxRecordCount 3:
                // successive calls read (ch1, r0), (ch1, r1), (ch1, r2), (ch2, r0), and so on.
                // When a feature's channels run out, FeatureIndex rises and ChannelIndex resets to
                // 1.
                for (; model.FeatureIndex < maxFeatureCount;)
                {
                    if (model.ChannelIndex > maxChannelCount)
                    {
                        model.ChannelIndex = 1;
                    }

                    if (isCommunicated)
                    {
                        return results;
                    }

                    for (; model.ChannelIndex <= maxChannelCount;)
                    {
                        // Resets RecordIndex to 0 after the previous channel's records were
                        // exhausted.
                        if (model.RecordIndex >= model.MaxRecordCount)
                        {
                            model.RecordIndex = 0;
                        }

                        if (isCommunicated)
                        {
                            return results;
                        }

                        for (; model.RecordIndex < model.MaxRecordCount;)
                        {
                            if (isCommunicated)
                            {
                                return results;
                            }

                            var featureId = model.FeaturesChannelIndexes.ElementAtOrDefault(model.FeatureIndex).Key;

                            ushort dataAddress;
                            // For LowSamplingWaveform, feature ids 0, 6, 141, 137 and 140 map to
                            // slots 1 to 5, and any other id maps to slot 0. For example, id 141
                            // on channel 3 gives 0x2200 + 2 * 0x2000 + 3 = 0x6203.
                            if (logType == LogTypes.LowSamplingWaveform)
                            {
                                var featureIndex = 0;
                                if (featureId == 0)
                                {
                                    featureIndex = 1;
                                }
                                else if (featureId == 6)
                                {
                                    featureIndex = 2;
                                }
                                else if (featureId == 141)
                                {
                                    featureIndex = 3;
                                }
                                else if (featureId == 137)
                                {
                                    featureIndex = 4;
                                }
                                else if (featureId == 140)
                                {
                                    featureIndex = 5;
                                }
                                dataAddress = (ushort)(0x2200 + (model.ChannelIndex - 1) * 0x2000 + featureIndex);
                            }
                            else
                            {
                                // For other log types the id is added directly. For example, id 6
                                // on channel 2 gives 0x2281 + 0x2000 + 6 = 0x4287.
                                dataAddress = (ushort)(0x2281 + (model.ChannelIndex - 1) * 0x2000 + featureId);
                            }

                            // Reads 66 registers: the two header words checked by
                            // ParseMachineConditionData and up to 64 data words.
                            results = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, dataAddress, 66, cancelId);
                            // Counts attempts whether or not they succeed. The check for DoneCount
                            // == 1 below depends on this.
                            model.DoneCount++;
                            isCommunicated = true;
                            // Returns before RecordIndex++, so the next call retries the same
                            // record.
                            if (results.IsCanceled)
                            {
                                return results;
                            }

                            if (results.IsTimeout)
                            {
                                // On a timeout, sends order 0xD006 with the current record index
                                // and retries the read once, only if that order succeeds.
                                // Otherwise the timed-out result is kept.
                                if ((await this.modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD006, (ushort)model.RecordIndex, cancelId)).IsSucceeded)
                                {
                                    results = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, dataAddress, 66, cancelId);
                                }
                            }

                            // A timed-out or empty reply skips parsing, but RecordIndex still
                            // advances below, so that record contributes no samples.
                            if (!results.IsTimeout && results.Option.Length > 0)
                            {
                                (model.MaxRecordCount, var machineConditionData) = ParseMachineConditionData(results.Option, model.RecordIndex);

                                // A record count of 0 comes from the device or from an index-echo
                                // mismatch in ParseMachineConditionData. Setting TotalCount to 0
                                // makes CanRepeatReadingDeviceLog stop the caller's loop.
                                if (model.MaxRecordCount == 0)
                                {
                                    model.TotalCount = 0;
                                    return results;
                                }

                                // Only a usable reply on the very first attempt seeds the total
                                // through SetTotalCount.
                                if (model.DoneCount == 1)
                                {
                                    model.SetTotalCount(model.MaxRecordCount);
                                }

                                if (machineConditionData.Any())
                                {
                                    // Combines feature and channel into one key. For example,
                                    // feature 141 on channel 2 gives 1412. Later records for the
                                    // same key are appended in read order.
                                    var key = featureId * 10 + model.ChannelIndex;
                                    if (!model.Data.ContainsKey(key))
                                    {
                                        model.Data.Add(key, new List<short>());
                                    }

                                    model.Data[key].AddRange(machineConditionData);
                                }
                            }

                            model.RecordIndex++;
                        }

                        model.ChannelIndex++;
                    }

                    model.FeatureIndex++;
                }

                return results;
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }
        }

        bool ICommunicationService.CanRepeatReadingDeviceLog(CommunicationResults results, SequentialReadModel sequentialReadModel)
        {
            // Forwards to the static helper of the same name, which also needs the model's
            // TotalCount.
            return CanRepeatReadingDeviceLog(results, sequentialReadModel);
        }

        /// <summary>
        /// Reads four registers at 0x0301 and copies them into the model in the order
        /// WriteInitialSettings writes them. On a failed or short read the model is left untouched.
        /// </summary>
        async Task<CommunicationResults> IK7ddCommunicationService.ReadInitialSettings(IPAddress iPAddress, byte unitId, K7dd k7dd, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;
            try
            {
                var numOfElement = (ushort)4;
                var results = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, 0x0301, numOfElement, cancelId);
                if (results.IsAnyErrorOccured || results.Option.Length != numOfElement)
                {
                    return results;
                }

                k7dd.WiringMethod = (WiringMethods)results.Option[0];
                k7dd.CurrentInputRange = (MonitoringDevice.K7DD.Settings.CurrentInputRanges)results.Option[1];
                k7dd.VoltageInputRange = (MonitoringDevice.K7DD.Settings.VoltageInputRanges)results.Option[2];
                k7dd.ParameterCalculationCycle.SetValue(results.Option[3]);

                return results;
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Runs order 0xD002, the four-register write at 0x0301, order 0xD000 and the
        /// waitAfterReset pause, stopping at the first failure.
        /// </summary>
        async Task<CommunicationResults> IK7ddCommunicationService.WriteInitialSettings(IPAddress iPAddress, byte unitId, K7dd k7dd, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;
            try
            {
                var results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD002, 1, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                var preparingValues = new ushort[]
                {
                    (ushort)k7dd.WiringMethod,
                    (ushort)k7dd.CurrentInputRange,
                    (ushort)k7dd.VoltageInputRange,
                    (ushort)k7dd.ParameterCalculationCycle.Value
                };

                results = await this.modbusCommunicationService.WriteValuesAsync(iPAddress, unitId, (ushort)0x0301, (ushort)preparingValues.Length, preparingValues, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD000, 1, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                await Task.Delay(waitAfterReset);

                // Ends with order 0xD008 and 0xFF, the same order ClearMaxMinValues sends. Its
                // result is the method's result.
                results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD008, 0xFF, cancelId);
                return results;
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Reads both register groups before changing the model, so a failure in either read leaves
        /// k7dd unchanged.
        /// </summary>
        async Task<CommunicationResults> IK7ddCommunicationService.ReadTriggerSettings(IPAddress iPAddress, byte unitId, K7dd k7dd, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;
            try
            {
                var numOfElement = (ushort)4;
                var results = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, 0x0100, numOfElement, cancelId);
                if (results.IsAnyErrorOccured || results.Option.Length != numOfElement)
                {
                    return results;
                }

                numOfElement = (ushort)3;
                var r = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, 0x0400, numOfElement, cancelId);
                if (r.IsAnyErrorOccured || r.Option.Length != numOfElement)
                {
                    return r;
                }

                k7dd.DelayCount.SetValue(results.Option[0]);
                k7dd.MeasureCount.SetValue(results.Option[1]);
                // The raw register is reinterpreted as signed, so 0xFFF6 becomes a trigger level
                // of -10.
                k7dd.TriggerLevel.SetValue(unchecked((short)results.Option[2]));
                k7dd.Hysteresis.SetValue(results.Option[3]);
                k7dd.TriggerMode = (TriggerModes)r.Option[0];
                k7dd.TriggerClassification = (TriggerClassifications)r.Option[1];
                k7dd.TriggerSourceIndex = r.Option[2];

                // Returns the second read's result, since both succeeded by this point.
                return r;
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Writes the same two blocks ReadTriggerSettings reads, 0x0100 (four words) and 0x0400
        /// (three words), as signed values between orders 0xD002 and 0xD000. It then pauses and
        /// sends order 0xD008.
        /// </summary>
        async Task<CommunicationResults> IK7ddCommunicationService.WriteTriggerSettings(IPAddress iPAddress, byte unitId, K7dd k7dd, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;
            try
            {
                var results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD002, 1, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                var preparingShortValues = new short[]
                {
                    (short)k7dd.DelayCount.Value,
                    (short)k7dd.MeasureCount.Value,
                    (short)k7dd.TriggerLevel.Value,
                    (short)k7dd.Hysteresis.Value
                };
                results = await this.modbusCommunicationService.WriteShortValuesAsync(iPAddress, unitId, 0x0100, (ushort)preparingShortValues.Length, preparingShortValues, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                preparingShortValues = new short[]
                {
                    (short)k7dd.TriggerMode,
                    (short)k7dd.TriggerClassification,
                    (short)k7dd.TriggerSourceIndex
                };
                results = await this.modbusCommunicationService.WriteShortValuesAsync(iPAddress, unitId, 0x0400, (ushort)preparingShortValues.Length, preparingShortValues, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD000, 1, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                await Task.Delay(waitAfterReset);

                results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD008, 0xFF, cancelId);
                return results;
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Rebuilds k7dd.AlarmInfos from the device. The feature slots at 0x0700 list the active
        /// features. For each one the method reads a shared classification, then a critical/warning
        /// pair for each channel where the feature exists.
        /// </summary>
        async Task<CommunicationResults> IK7ddCommunicationService.ReadAlarmSettings(IPAddress iPAddress, byte unitId, K7dd k7dd, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;
            try
            {
                var numOfElement = (ushort)K7dd.MaxAlarmFeatureTypes;
                var results = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, 0x0700, numOfElement, cancelId);
                if (results.IsAnyErrorOccured || results.Option.Length != numOfElement)
                {
                    return results;
                }

                // The list is cleared before the per-feature reads. A failure partway through
                // leaves only the entries read so far.
                k7dd.AlarmInfos.Clear();
                // A slot holding 0xFFFF reads as -1 and means empty. For example, [3, 5, 0xFFFF,
                // 0xFFFF] yields feature indexes 3 and 5.
                var featuresIndexes = results.Option.Select(x => (short)x).Where(x => x is not -1);

                var voltageFeatures = K7ddFeaturesSource.GetVoltageFeatures(k7dd.WiringMethod);
                var currentFeatures = K7ddFeaturesSource.GetCurrentFeatures(k7dd.WiringMethod);
                var otherFeatures = K7ddFeaturesSource.GetOtherFeatures(k7dd.WiringMethod);
                foreach (var featuresIndex in featuresIndexes)
                {
                    // There is one classification register per feature index, shared by all of its
                    // channels.
                    var alarmClassificationRegister = (ushort)(0x0600 + featuresIndex);
                    numOfElement = 1;
                    results = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, alarmClassificationRegister, numOfElement, cancelId);
                    if (results.IsAnyErrorOccured || results.Option.Length != numOfElement)
                    {
                        return results;
                    }

                    var alarmClassification = (AlarmClassifications)results.Option.First();

                    for (var i = 0; i < 3; i++)
                    {
                        // Channels 1 to 3 are tried in turn. The lookup checks other, then
                        // voltage, then current features, and the first match wins. Channels with
                        // no match are skipped without a read.
                        var features = otherFeatures.FirstOrDefault(x => x.Id == featuresIndex && x.Symbol.ChannelIndex == (i + 1)) ??
                                        voltageFeatures.FirstOrDefault(x => x.Id == featuresIndex && x.Symbol.ChannelIndex == (i + 1)) ??
                                        currentFeatures.FirstOrDefault(x => x.Id == featuresIndex && x.Symbol.ChannelIndex == (i + 1));
                        if (features != null)
                        {
                            // For example, feature index 5 on channel 2 gives 0x1300 + 0x2000 + 10
                            // = 0x330A.
                            var criticalAndWarningLevelBase = (ushort)(0x1300 + (0x2000 * i) + (featuresIndex * 2));
                            numOfElement = 2;
                            results = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, criticalAndWarningLevelBase, numOfElement, cancelId);
                            if (results.IsAnyErrorOccured || results.Option.Length != numOfElement)
                            {
                                return results;
                            }

                            // WriteAlarmSettings writes the critical level to the first register
                            // and the warning level to the second. Here the second register is
                            // passed to AlarmInfo before the first.
                            k7dd.AlarmInfos.Add(
                                new AlarmInfo(
                                    features,
                                    k7dd.GetDecimalPlace(features),
                                    alarmClassification,
                                    (short)results.Option[1],
                                    (short)results.Option[0],
                                    K7dd.MinimumAlarmThreshold,
                                    K7dd.MaximumAlarmThreshold));
                        }
                    }
                }

                // Returns the last read's result. If no slot was active, that is the slot-list
                // read itself.
                return results;
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Writes each AlarmInfo's level pair and classification, fills unset channels for Lower
        /// alarms, then writes the active feature list to 0x0700. It finishes with order 0xD000 and
        /// the pause, and stops at the first failing write.
        /// </summary>
        async Task<CommunicationResults> IK7ddCommunicationService.WriteAlarmSettings(IPAddress iPAddress, byte unitId, K7dd k7dd, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;

            try
            {
                var results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD002, 1, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                List<int> featuresIndexes = new List<int>();
                foreach (var alarmInfo in k7dd.AlarmInfos)
                {
                    var featuresIndex = K7ddFeaturesIndex.GetFeaturesIndex(alarmInfo.Features);
                    // Feature indexes are kept once each, in first-seen order, for the slot list
                    // written at the end.
                    if (!featuresIndexes.Contains(featuresIndex))
                    {
                        featuresIndexes.Add(featuresIndex);
                    }

                    // Uses the same address layout as ReadAlarmSettings. For example, feature
                    // index 5 on channel 1 gives 0x1300 + 10 = 0x130A.
                    var criticalAndWarningLevelBase = (ushort)(0x1300 + (0x2000 * (alarmInfo.Features.Symbol.ChannelIndex - 1)) + (featuresIndex * 2));
                    var preparingShortValues = new short[]
                    {
                        (short)alarmInfo.CriticalAlarmLevelAsInteger,
                        (short)alarmInfo.WarningAlarmLevelAsInteger
                    };
                    results = await this.modbusCommunicationService.WriteShortValuesAsync(iPAddress, unitId, criticalAndWarningLevelBase, (ushort)preparingShortValues.Length, preparingShortValues, cancelId);
                    if (results.IsAnyErrorOccured)
                    {
                        return results;
                    }

                    // Several AlarmInfos of one feature each write this shared register, so the
                    // last one for that feature wins.
                    var alarmClassificationRegister = (ushort)(0x0600 + featuresIndex);
                    var preparingValues = new ushort[]
                    {
                       (ushort)alarmInfo.AlarmClassification
                    };
                    results = await this.modbusCommunicationService.WriteValuesAsync(iPAddress, unitId, alarmClassificationRegister, (ushort)preparingValues.Length, preparingValues, cancelId);
                    if (results.IsAnyErrorOccured)
                    {
                        return results;
                    }

                    // For a Lower alarm, channels of the same symbol with no AlarmInfo of their
                    // own get MinimumAlarmThreshold for both levels. For example, with only
                    // channel 2 set, channels 1 and 3 are filled. When both other channels are
                    // set, nothing is filled.
                    if (alarmInfo.AlarmClassification == AlarmClassifications.Lower)
                    {
                        var otherChannelAlarmInfos = k7dd.AlarmInfos.Where(x => x.Features.Symbol.Body == alarmInfo.Features.Symbol.Body && x.Features.Symbol.Subscript == alarmInfo.Features.Symbol.Subscript && x.Features.Symbol.ChannelIndex != alarmInfo.Features.Symbol.ChannelIndex);
                        var otherChannelAlarmInfoCount = otherChannelAlarmInfos.Count();
                        if (otherChannelAlarmInfoCount != 2)
                        {
                            var channels = Enumerable.Range(1, 3);
                            var notSettingChannels = new List<int>();
                            if (otherChannelAlarmInfoCount == 0)
                            {
                                notSettingChannels = channels.Where(x => x != alarmInfo.Features.Symbol.ChannelIndex).ToList();
                            }
                            else if (otherChannelAlarmInfoCount == 1)
                            {
                                notSettingChannels = channels.Where(x => x != alarmInfo.Features.Symbol.ChannelIndex && x != otherChannelAlarmInfos.First().Features.Symbol.ChannelIndex).ToList();
                            }

                            foreach (var id in notSettingChannels)
                            {
                                criticalAndWarningLevelBase = (ushort)(0x1300 + (0x2000 * (id - 1)) + (featuresIndex * 2));
                                preparingShortValues = new short[]
                                {
                                    (short)K7dd.MinimumAlarmThreshold,
                                    (short)K7dd.MinimumAlarmThreshold
                                };
                                results = await this.modbusCommunicationService.WriteShortValuesAsync(iPAddress, unitId, criticalAndWarningLevelBase, (ushort)preparingShortValues.Length, preparingShortValues, cancelId);
                                if (results.IsAnyErrorOccured)
                                {
                                    return results;
                                }
                            }
                        }
                    }
                }

                // The slot list always has MaxAlarmFeatureTypes entries: extra indexes are
                // dropped, and short lists are padded with -1. With a limit of 4, the list [3, 5]
                // is written as [3, 5, -1, -1].
                var address = (ushort)0x0700;
                short[] data;
                if (featuresIndexes.Count > K7dd.MaxAlarmFeatureTypes)
                {
                    data = featuresIndexes.Take(K7dd.MaxAlarmFeatureTypes).Select(x => (short)x).ToArray();
                }
                else
                {
                    data = featuresIndexes.Select(x => (short)x).Concat(Enumerable.Repeat((short)-1, K7dd.MaxAlarmFeatureTypes - featuresIndexes.Count)).ToArray();
                }

                results = await this.modbusCommunicationService.WriteShortValuesAsync(iPAddress, unitId, address, (ushort)data.Length, data, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                // Unlike WriteInitialSettings and WriteTriggerSettings, no 0xD008 order follows
                // the pause.
                results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD000, 1, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                await Task.Delay(waitAfterReset);

                return results;
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }

        }

        /// <summary>
        /// A direct pass-through that does not touch IsInCommunicationProcess.
        /// </summary>
        async Task<bool> ICommunicationService.ConnectAsync(IPAddress iPAddress, Guid cancelId)
        {
            return await this.modbusCommunicationService.ConnectAsync(iPAddress, cancelId);
        }

        async Task<CommunicationResults<StatusBase?>> IK7ddCommunicationService.ReadStatusKeepingConnection(IPAddress iPAddress, byte unitId, StatusTypes statusType, Guid cancelId, int channelIndex)
        {
            this.IsInCommunicationProcess = true;
            // Explicit interface members cannot be called through this, so this call goes to the
            // private overload below and does not recurse.
            var results = await this.ReadStatusKeepingConnection(iPAddress, unitId, statusType, cancelId, channelIndex);
            this.IsInCommunicationProcess = false;
            return results;
        }

        async Task<CommunicationResults<short>> IK7ddCommunicationService.ReadFeaturesCurrentValueKeepingConnection(IPAddress iPAddress, byte unitId, int featureId, int channelIndex, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;
            // For example, feature 4 on channel 3 gives 0x1010 + 4 + 0x4000 = 0x5014.
            var address = (ushort)(0x1010 + featureId + (0x2000 * (channelIndex - 1)));
            var results = await this.modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitId, address, 1, cancelId);
            this.IsInCommunicationProcess = false;
            // An empty reply yields 0 through FirstOrDefault. A value of 0 is therefore meaningful
            // only when the result flags report success.
            return new(results, (short)(results.Option.FirstOrDefault()));
        }

        bool ICommunicationService.Disconnect(IPAddress iPAddress, Guid cancelId)
        {
            return this.modbusCommunicationService.Disconnect(iPAddress, cancelId);
        }

        /// <summary>
        /// Sends order 0xD008 with 0xFF and returns its result unchanged.
        /// </summary>
        async Task<CommunicationResults> IK7ddCommunicationService.ClearMaxMinValues(IPAddress iPAddress, byte unitId, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;

            var result = await this.modbusCommunicationService.OrderAsync(iPAddress, unitId, 0xD008, 0xFF, cancelId);
            this.IsInCommunicationProcess = false;
            return result;
        }

        /// <summary>
        /// Reads a max/min register pair for every feature and channel of the wiring method, then
        /// converts the raw values to decimals. Any read failure or cancel request returns empty
        /// lists.
        /// </summary>
        async Task<CommunicationResults<(List<double> maxValues, List<double> minValues)>> IK7ddCommunicationService.ReadMaxMinValues(IPAddress iPAddress, byte unitId, K7dd k7dd, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;
            // Clears any earlier cancel request so that only one made during this call stops the
            // loop.
            this.isRepetitionCancelRequested = false;

            try
            {
                var readMaxValues = new List<short>();
                var readMinValues = new List<short>();
                var channelIndexInfo = K7ddFeaturesIndex.GetFeaturesChannelIndexes(k7dd.WiringMethod);
                var featuresIndexes = K7ddFeaturesIndex.GetFeaturesIndexes(k7dd.WiringMethod);
                foreach (var featuresIndex in featuresIndexes)
                {
                    var channelIndex = channelIndexInfo.GetValueOrDefault(featuresIndex);
                    for (var i = 0; i < channelIndex; i++)
                    {
                        if (this.isRepetitionCancelRequested)
                        {
                            return new(false, true, false, false, (new(), new()));
                        }

                        // For example, feature index 4 on the second channel (i = 1) gives 0x1900
                        // + 8 + 0x2000 = 0x3908.
                        var address = (ushort)(0x1900 + (featuresIndex * 2) + (0x2000 * i));
                        var numOfElement = (ushort)2;
                        var results = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, address, numOfElement, cancelId);
                        if (results.IsAnyErrorOccured || results.Option.Length != numOfElement)
                        {
                            return new(results, (new(), new()));
                        }

                        readMaxValues.Add((short)results.Option[0]);
                        readMinValues.Add((short)results.Option[1]);
                    }
                }

                var maxValues = new List<double>();
                var minValues = new List<double>();
                // The raw values are matched to k7dd.AllLoggingFeatures purely by position. That
                // list must follow the same feature-then-channel order as the reads. Positions
                // with no feature or null Values are dropped, which shortens both lists.
                for (var i = 0; i < readMaxValues.Count; i++)
                {
                    var feature = k7dd.AllLoggingFeatures.ElementAtOrDefault(i);
                    if (feature is not null && feature.Values is not null)
                    {
                        maxValues.Add(readMaxValues[i].ToDecimalValue(feature.DecimalPlace));
                        minValues.Add(readMinValues[i].ToDecimalValue(feature.DecimalPlace));
                    }
                }

                // The success result is built directly here rather than from the last read's
                // result.
                return new(true, false, false, false, (maxValues, minValues));
            }
            finally
            {
                this.IsInCommunicationProcess = false;
                // Clearing the flag again on exit keeps a late cancel request from leaking into a
                // later operation.
                this.isRepetitionCancelRequested = false;
            }
        }

        void ICommunicationService.Cancel(Guid cancelId)
        {
            // Cancels only the service-level operation tied to cancelId. The loop flags are left
            // alone.
            this.modbusCommunicationService.Cancel(cancelId);
        }

        /// <summary>
        /// Also cancels the service-level operation for cancelId. The flag stops WaitLogBufferFull
        /// and ReadMaxMinValues at their next check. ReadMachineConditionData checks it only at the
        /// start of its next call.
        /// </summary>
        void ICommunicationService.CancelRepetitionProcess(Guid cancelId)
        {
            this.modbusCommunicationService.Cancel(cancelId);
            this.isRepetitionCancelRequested = true;
        }

        /// <summary>
        /// There is no equality check, so every assignment raises the event.
        /// </summary>
        private void ChangeIsInCommunicationProcess(bool value)
        {
            this.isInCommunicationProcess = value;
            this.OnIsInCommunicationProcessChenged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The header's first word is the record count and the second echoes the requested record
        /// index. A mismatch returns (0, empty). Words equal to 0xFFFF are dropped. For example,
        /// [3, 1, 10, 0xFFFF, 0xFFFE] with recordIndex 1 returns (3, [10, -2]).
        /// </summary>
        private static (int, short[]) ParseMachineConditionData(
            ushort[] readValues, int recordIndex)
        {
            var currentRecordLength = readValues[0];
            if (readValues[1] != recordIndex)
            {
                return (0, Array.Empty<short>());
            }

            var machineConditionData = readValues
                .Skip(2)
                .Where(v => v.ToString("X4") != "FFFF")
                .Select(v => (short)v)
                .ToArray();
            return (currentRecordLength, machineConditionData);
        }

        /// <summary>
        /// The status type's numeric value is the register address for channel 1, and each further
        /// channel adds 0x2000. The single word is wrapped in the matching status class. Any other
        /// status type returns null, even on a successful read.
        /// </summary>
        private async Task<CommunicationResults<StatusBase?>> ReadStatus(IPAddress iPAddress, byte unitId, StatusTypes statusType, Guid cancelId, int channelIndex = 1)
        {
            var numOfElement = (ushort)1;
            var address = (ushort)((ushort)statusType + (0x2000 * (channelIndex - 1)));
            var results = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitId, address, numOfElement, cancelId);
            if (results.IsAnyErrorOccured || results.Option.Length != numOfElement)
            {
                return new(results, null);
            }

            var value = (short)results.Option[0];
            if (statusType == StatusTypes.Device)
            {
                return new(results, new DeviceStatus(value));
            }
            else if (statusType == StatusTypes.Measure)
            {
                return new(results, new MeasureStatus(value));
            }
            else if (statusType == StatusTypes.Monitoring)
            {
                return new(results, new MonitoringStatus(value));
            }
            else if (statusType == StatusTypes.Log)
            {
                return new(results, new LogStatus(value));
            }

            return new(results, null);
        }

        /// <summary>
        /// Same decoding as ReadStatus, but it reads through the service's connection-keeping
        /// variant.
        /// </summary>
        private async Task<CommunicationResults<StatusBase?>> ReadStatusKeepingConnection(IPAddress iPAddress, byte unitId, StatusTypes statusType, Guid cancelId, int channelIndex = 1)
        {
            var numOfElement = (ushort)1;
            var address = unchecked((ushort)((ushort)statusType + (0x2000 * (channelIndex - 1))));
            var results = await this.modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitId, address, numOfElement, cancelId);
            if (results.IsAnyErrorOccured || results.Option.Length != numOfElement)
            {
                return new(results, null);
            }

            var value = (short)results.Option[0];
            if (statusType == StatusTypes.Device)
            {
                return new(results, new DeviceStatus(value));
            }
            else if (statusType == StatusTypes.Measure)
            {
                return new(results, new MeasureStatus(value));
            }
            else if (statusType == StatusTypes.Monitoring)
            {
                return new(results, new MonitoringStatus(value));
            }
            else if (statusType == StatusTypes.Log)
            {
                return new(results, new LogStatus(value));
            }

            return new(results, null);
        }

        private static bool CanRepeatReadingDeviceLog(CommunicationResults results, SequentialReadModel sequentialReadModel)
        {
            // Repetition continues only after a successful, untimed, uncancelled read while the
            // model's TotalCount is non-zero.
            return results.IsSucceeded && !results.IsTimeout && !results.IsCanceled && sequentialReadModel.TotalCount != 0;
        }

        /// <summary>
        /// The shared service that every device operation goes through.
        /// </summary>
        private readonly IModbusCommunicationService modbusCommunicationService;
        /// <summary>
        /// The pause in milliseconds, passed to Task.Delay after each 0xD000 order.
        /// </summary>
        private static readonly int waitAfterReset = 1000;
        /// <summary>
        /// Set by FinishWaitLogProcess and consumed by WaitLogBufferFull.
        /// </summary>
        private bool isRepetitionFinishRequested = false;
        /// <summary>
        /// Set by CancelRepetitionProcess and checked by WaitLogBufferFull,
        /// ReadMachineConditionData and ReadMaxMinValues.
        /// </summary>
        private bool isRepetitionCancelRequested = false;
        private bool isInCommunicationProcess = false;
    }
}
