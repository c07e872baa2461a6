/*
 * Configures and monitors a K6CM device over Modbus by passing every register read, write, connect
 * and command to the injected IModbusCommunicationService, and every request uses unit 0xff. Each
 * operation builds a model-specific list of registers, because the CI2, VB and IS models use
 * different registers and different K6cm properties. It moves them one register at a time or as
 * one block, and copies read values into the K6cm object only after all reads for that step
 * succeed. Write operations end with a software-reset command, then wait
 * K6cm.EtherLinkupTimeAfterReset. Every device operation sets IsInCommunicationProcess on entry
 * and clears it on completion, most of them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DDTool.Domain.Common.ExtensionMethod;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K6CM.Settings;

namespace DDTool.Domain.Communication
{
    /// <summary>
    /// Both interfaces are implemented explicitly except for Cancel. Callers therefore reach most
    /// operations only through an IK6cmCommunicationService or ICommunicationService reference, not
    /// through the class type.
    /// </summary>
    public class K6cmCommunicationService : IK6cmCommunicationService, ICommunicationService
    {
        /// <summary>
        /// The only transport. Every request, connect, disconnect and cancel goes through it, and
        /// this class keeps no connection state of its own.
        /// </summary>
        private readonly IModbusCommunicationService modbusCommunicationService;

        /// <summary>
        /// Raised synchronously from the IsInCommunicationProcess setter on every assignment, even
        /// when the value is unchanged. Each operation therefore raises it twice: once when it
        /// starts and once when it ends.
        /// </summary>
        public event EventHandler OnIsInCommunicationProcessChanged;

        private bool isInCommunicationProcess;

        /// <summary>
        /// Busy flag that callers can read but only this class can set. Every assignment goes
        /// through ChangeIsInCommunicationProcess, so subscribers are notified of each change.
        /// </summary>
        public bool IsInCommunicationProcess
        {
            get { return this.isInCommunicationProcess; }

            private set
            {
                this.ChangeIsInCommunicationProcess(value);
            }
        }

        /// <summary>
        /// Modbus unit identifier sent with every request in this class; ClearMaxMinValues passes
        /// the same value as a literal instead of this field.
        /// </summary>
        private readonly Byte unitID = 0xff;

        /// <summary>
        /// Only stores the injected service. No connection is opened here, so the first connect
        /// happens inside a later operation.
        /// </summary>
        public K6cmCommunicationService(IModbusCommunicationService modbusCommunicationService)
        {
            this.modbusCommunicationService = modbusCommunicationService;
        }

        /// <summary>
        /// The field is updated before the event fires, so handlers that read
        /// IsInCommunicationProcess already see the new value. The null-conditional invoke skips
        /// the call when there are no subscribers.
        /// </summary>
        private void ChangeIsInCommunicationProcess(bool value) 
        {
            this.isInCommunicationProcess = value;
            OnIsInCommunicationProcessChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Forwards the token to the Modbus layer. The two explicit ICommunicationService cancel
        /// members below forward it the same way.
        /// </summary>
        public void Cancel(Guid cancelId)
        {
            this.modbusCommunicationService.Cancel(cancelId);
        }

       /// <summary>
       /// Confirms that the device answers as the selected model, then gathers its firmware version
       /// and network settings. The steps run in a fixed order: product code, software version,
       /// then IP address, subnet mask and default gateway. A failure in either of the first two
       /// reads ends the test early with null parts in the tuple. The three address reads only fill
       /// deviceAddress when they succeed.
       /// </summary>
       async Task<CommunicationResults<(K6cmModels? model, uint? firmMajorVersion, uint? firmMinorVersion)>> IK6cmCommunicationService.CommunicationTest(IPAddress iPAddress, IDeviceAddress deviceAddress, K6cm k6cm, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;

            // Captured before the first await, so the comparison below uses the model selected
            // when the test started.
            K6cmModels selectedModel = k6cm.Model;

            try
            {
                CommunicationResults<ushort[]> results = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitID, K6cmDataRange.ProductCode.Address, K6cmDataRange.ProductCode.Range, cancelId);
                // An error and a reply of the wrong length both count as failure, so Option is
                // only indexed once its length equals the requested range.
                if (results.IsAnyErrorOccured || (results.Option.Length != K6cmDataRange.ProductCode.Range))
                {
                    // Returns the read result so its error flags reach the caller, with the model
                    // and both version parts null.
                    return new CommunicationResults<(K6cmModels? model, uint? firmMajorVersion, uint? firmMinorVersion)>(results, (null, null, null));
                }

                K6cmModels? k6cmModel = null;

                // A product code that K6cm.IsK6cm rejects, or one that names a model other than
                // the selected one, ends the test. The returned result still carries the flags of
                // the successful read, so callers detect a mismatch from the null model, not from
                // an error flag.
                if (K6cm.IsK6cm(results.Option, out k6cmModel) == false || k6cmModel != selectedModel)
                {
                    return new CommunicationResults<(K6cmModels? model, uint? firmMajorVersion, uint? firmMinorVersion)>(results, (null, null, null));
                }


                // results is reused here, so the final return reports the status of this version
                // read and not of the address reads that follow it.
                results = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitID, K6cmDataRange.SoftwareVersion.Address, K6cmDataRange.SoftwareVersion.Range, cancelId);
                if (results.IsAnyErrorOccured || (results.Option.Length != K6cmDataRange.SoftwareVersion.Range))
                {
                    // The model has already been confirmed at this point, so it is returned even
                    // though both version parts stay null.
                    return new CommunicationResults<(K6cmModels? model, uint? firmMajorVersion, uint? firmMinorVersion)>(results, (k6cmModel, null, null));                   
                }

                // Only the first register is used. On a little-endian host BitConverter puts the
                // low byte first, and reversing puts the high byte first, so ver[0] becomes the
                // major and ver[1] the minor version. Example: register 0x0102 gives bytes {0x02,
                // 0x01}, reversed to {0x01, 0x02}, which is major 1 and minor 2.
                var ver = BitConverter.GetBytes(results.Option[0]);
                Array.Reverse(ver);

                // Each address read writes into deviceAddress only when it succeeded. A failed
                // read leaves the existing value in place and does not change the returned status.
                // Registers 0 and 1 are joined in that order through the ToBytes extension. The
                // IPAddress constructor accepts only a 4-byte or 16-byte array.
                CommunicationResults<ushort[]> b = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitID, K6cmDataRange.IpAddressLittleEndian.Address, K6cmDataRange.IpAddressLittleEndian.Range, cancelId);
                if (b.IsSucceeded)
                {
                    Byte[] data = b.Option[0].ToBytes().Concat(b.Option[1].ToBytes()).ToArray();
                    deviceAddress.DevIpAddress.Address = new IPAddress(data);
                }

                // Built the same way as the IP address from two registers, but the bytes are
                // stored as a raw array and not wrapped in an IPAddress.
                CommunicationResults<ushort[]> f = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitID, K6cmDataRange.SubnetMaskAddressLittleEndian.Address, K6cmDataRange.SubnetMaskAddressLittleEndian.Range, cancelId);
                if (f.IsSucceeded)
                {
                    Byte[] data = f.Option[0].ToBytes().Concat(f.Option[1].ToBytes()).ToArray();
                    deviceAddress.DevIpAddress.SubnetMask = data;
                }

                // The default gateway read follows the same pattern and also stores raw bytes.
                // Like the two reads above it, its outcome does not change the returned status.
                CommunicationResults<ushort[]> i = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitID, K6cmDataRange.DefaultGatewayAddressLittleEndian.Address, K6cmDataRange.DefaultGatewayAddressLittleEndian.Range, cancelId);
                if (i.IsSucceeded)
                {
                    Byte[] data = i.Option[0].ToBytes().Concat(i.Option[1].ToBytes()).ToArray();
                    deviceAddress.DevIpAddress.DefaultGateway = data;
                }

                // The success tuple joins the matched model with the two version bytes widened to
                // uint. Its status flags come from the version read.
                return new CommunicationResults<(K6cmModels? model, uint? firmMajorVersion, uint? firmMinorVersion)>(results, (k6cmModel, (uint)ver[0], (uint)ver[1]));
            }
            finally
            {
                // Runs on every exit path, including the early returns and any exception thrown by
                // the Modbus calls.
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Sends the device's new address settings, commands a software reset, waits the link-up
        /// time, and then disconnects from iPAddress, the address used to reach the device. Each
        /// step runs only when the one before it reported no error.
        /// </summary>
        async Task<CommunicationResults> IK6cmCommunicationService.WriteDeviceAddress(IPAddress iPAddress, K6cm k6cm, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;

            try
            {
                // The serialized settings are written as one block starting at the IP address
                // register. The register count is the byte count halved, so a 12-byte payload is
                // sent as 6 registers.
                Byte[] sendData = k6cm.DevIpAddress.CnvObjectToSndData();

                CommunicationResults results = await this.modbusCommunicationService.WriteValuesAsync(iPAddress, this.unitID, K6cmDataRange.IpAddressLittleEndian.Address, (byte)(sendData.Length / 2), sendData, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                // Reached only when the write succeeded, so a rejected write leaves the device
                // running without a reset.
                results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitID, K6cmDataRange.SoftwareReset.Address, K6cmDataRange.SoftwareReset.Range, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                // The wait runs only after the reset reported no error, so the following
                // Disconnect and any later call start after the link-up time has passed.
                await Task.Delay(K6cm.EtherLinkupTimeAfterReset);

                // Only the success path disconnects here. The boolean that Disconnect returns is
                // ignored, and the reset's result is what the caller receives.
                this.modbusCommunicationService.Disconnect(iPAddress, cancelId);

                return results;
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// The two ICommunicationService cancel members map to the same Modbus cancel. Cancelling a
        /// repetition process therefore has the same effect as any other cancel with the same id.
        /// </summary>
        void ICommunicationService.Cancel(Guid cancelId)
        {
            this.modbusCommunicationService.Cancel(cancelId);
        }

        void ICommunicationService.CancelRepetitionProcess(Guid cancelId)
        {
            this.modbusCommunicationService.Cancel(cancelId);
        }

        /// <summary>
        /// Writes the trigger settings as single-register writes in a model-specific order and
        /// stops at the first failure, then resets the device and waits. A model not matched by any
        /// case writes nothing and goes straight to the reset.
        /// </summary>
        async Task<CommunicationResults> IK6cmCommunicationService.WriteTriggerSettings(IPAddress iPAddress, K6cm k6cm, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;

            // Replaced with a one-element array for each register, so every write below sends
            // exactly one register.
            ushort[] value = [];

            var writingList = new Dictionary<ushort, ushort>();

            try
            {
                // CI2 writes three moving-average registers, while VB and IS write one. The
                // conditional entries added after the base entries follow the same rules for all
                // three models.
                switch (k6cm.Model)
                {
                    case K6cmModels.CI2:
                        writingList.Clear();
                        writingList.Add(K6cmDataRange.Setting.Trigger.TriggerMode, (ushort)k6cm.CurrentTriggerModeRange);
                        // The register address is given as a number here, not as a K6cmDataRange
                        // constant. Dictionary.Add throws if this number equals any other key in
                        // the list.
                        writingList.Add(40981, (ushort)k6cm.CurrentMovingAverageTimesRange);
                        writingList.Add(K6cmDataRange.Setting.Trigger.MovingAverageTimesFailureWarning, (ushort)k6cm.CurrentDegradationLevel1MovingAverageTimes);
                        writingList.Add(K6cmDataRange.Setting.Trigger.MovingAverageTimesFailureCritical, (ushort)k6cm.CurrentDegradationLevel2MovingAverageTimes);
                        writingList.Add(K6cmDataRange. Setting.Trigger.DelayMeasureCount, (ushort)k6cm.DelayCount.Value);

                        // FreeRun writes only the base entries above. Any other mode also writes
                        // the trigger type, InternalTrigger adds the trigger level, and any type
                        // other than Level adds the data refresh count. Example: CI2 in
                        // InternalTrigger with a Level type sends five base entries, then type and
                        // level, seven writes in all.
                        if (k6cm.CurrentTriggerModeRange != TriggerModeRange.FreeRun)
                        {
                            writingList.Add(K6cmDataRange.Setting.Trigger.TriggerType, (ushort)k6cm.CurrentTriggerTypeRange);

                            if (k6cm.CurrentTriggerModeRange == TriggerModeRange.InternalTrigger)
                            {
                                writingList.Add(K6cmDataRange.Setting.Trigger.TriggerLevel, (ushort)k6cm.TriggerLevel.Value);
                            }

                            if (k6cm.CurrentTriggerTypeRange != TriggerTypeRange.Level)
                            {
                                writingList.Add(K6cmDataRange.Setting.Trigger.DataRefreshTimes, (ushort)k6cm.MeasureCount.Value);
                            }
                        }


                        // Writes follow the order of the Add calls above. If a later write fails,
                        // the registers already written keep their new values and the reset below
                        // is skipped.
                        foreach (var item in writingList)
                        {
                            ushort registerAddress = item.Key;
                            value = [item.Value];

                            CommunicationResults currentResults = await this.modbusCommunicationService.WriteValuesAsync(iPAddress, unitID, registerAddress, (ushort)value.Length, value, cancelId);
                            if (currentResults.IsAnyErrorOccured)
                            {
                                return currentResults;
                            }
                        }
                        break;
                    case K6cmModels.VB:
                    case K6cmModels.IS:
                        writingList.Clear();
                        writingList.Add(K6cmDataRange.Setting.Trigger.TriggerMode, (ushort)k6cm.CurrentTriggerModeRange);
                        writingList.Add(K6cmDataRange.Setting.Trigger.DelayMeasureCount, (ushort)k6cm.DelayCount.Value);
                        // VB and IS use a different numeric address for the moving-average value
                        // than CI2, and they have no degradation-level averages to write.
                        writingList.Add(40967, (ushort)k6cm.CurrentMovingAverageTimesRange);
                        if (k6cm.CurrentTriggerModeRange != TriggerModeRange.FreeRun)
                        {
                            writingList.Add(K6cmDataRange.Setting.Trigger.TriggerType, (ushort)k6cm.CurrentTriggerTypeRange);

                            if (k6cm.CurrentTriggerModeRange == TriggerModeRange.InternalTrigger)
                            {
                                writingList.Add(K6cmDataRange.Setting.Trigger.TriggerLevel, (ushort)k6cm.TriggerLevel.Value);
                            }

                            if (k6cm.CurrentTriggerTypeRange != TriggerTypeRange.Level)
                            {
                                writingList.Add(K6cmDataRange.Setting.Trigger.DataRefreshTimes, (ushort)k6cm.MeasureCount.Value);
                            }
                        }

                        // Same write loop as the CI2 branch: one register per request, with the
                        // first error returned at once.
                        foreach (var item in writingList)
                        {
                            ushort registerAddress = item.Key;
                            value = [item.Value];

                            CommunicationResults currentResults = await this.modbusCommunicationService.WriteValuesAsync(iPAddress, unitID, registerAddress, (ushort)value.Length, value, cancelId);
                            if (currentResults.IsAnyErrorOccured)
                            {
                                return currentResults;
                            }
                        }
                        break;
                }

                // Reached only when every write succeeded or no case matched. After a successful
                // reset the method waits the link-up time and returns the reset's result.
                CommunicationResults results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitID, K6cmDataRange.SoftwareReset.Address, 1, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                await Task.Delay(K6cm.EtherLinkupTimeAfterReset);

                return results;
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Reads each trigger register separately and copies the values into k6cm only after all
        /// reads succeed, so a failure partway through leaves k6cm unchanged. On success it returns
        /// a newly built result, not any of the read results.
        /// </summary>
        async Task<CommunicationResults> IK6cmCommunicationService.ReadTriggerSettings(IPAddress iPAddress, K6cm k6cm, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;

            // Each read requests one register, and any reply with a different length is rejected.
            const ushort numOfElement = 1;

            try
            {
                // Keys are register addresses and values start at 0 as placeholders. The loop
                // overwrites each value in place with the register it read.
                var settingvalues = new Dictionary<ushort, ushort>();
                switch (k6cm.Model)
                {
                    case K6cmModels.CI2:
                        settingvalues.Clear();
                        settingvalues.Add(K6cmDataRange.Setting.Trigger.TriggerMode, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Trigger.TriggerType, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Trigger.TriggerLevel, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Trigger.DelayMeasureCount, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Trigger.DataRefreshTimes, 0);
                        settingvalues.Add(40981, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Trigger.MovingAverageTimesFailureWarning, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Trigger.MovingAverageTimesFailureCritical, 0);

                        foreach (var item in settingvalues)
                        {
                            ushort registerAddress = item.Key;
                            CommunicationResults<ushort[]> currentResults = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitID, registerAddress, numOfElement, cancelId);
                            if (currentResults.IsAnyErrorOccured || (currentResults.Option.Length != numOfElement))
                            {
                                // The failing read result is returned as it is, so the caller sees
                                // its error flags.
                                return currentResults;
                            }

                            settingvalues[item.Key] = currentResults.Option[0];
                        }

                        // Values are picked by position. This relies on the dictionary listing
                        // entries in the order they were added, so reordering the Add calls above
                        // changes which property gets which register. The short casts reinterpret
                        // the 16-bit value, so 65535 becomes -1.
                        k6cm.CurrentTriggerModeRange = (TriggerModeRange)settingvalues.ElementAt(0).Value;
                        k6cm.CurrentTriggerTypeRange = (TriggerTypeRange)settingvalues.ElementAt(1).Value;
                        k6cm.TriggerLevel.SetValue((System.Int16)settingvalues.ElementAt(2).Value);
                        k6cm.DelayCount.SetValue((System.Int16)settingvalues.ElementAt(3).Value);
                        k6cm.MeasureCount.SetValue((System.Int16)settingvalues.ElementAt(4).Value);
                        k6cm.CurrentMovingAverageTimesRange = (MovingAverageTimesRange)settingvalues.ElementAt(5).Value;
                        k6cm.CurrentDegradationLevel1MovingAverageTimes = (DegradationLevel1MovingAverageTimes)settingvalues.ElementAt(6).Value;
                        k6cm.CurrentDegradationLevel2MovingAverageTimes = (DegradationLevel2MovingAverageTimes)settingvalues.ElementAt(7).Value;
                        break;
                    case K6cmModels.VB:
                    case K6cmModels.IS:
                        settingvalues.Clear();
                        settingvalues.Add(K6cmDataRange.Setting.Trigger.TriggerMode, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Trigger.TriggerType, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Trigger.TriggerLevel, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Trigger.DelayMeasureCount, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Trigger.DataRefreshTimes, 0);
                        // VB and IS share one list of six registers that ends with the numeric
                        // moving-average address. The two degradation-level averages read for CI2
                        // are not read for these models.
                        settingvalues.Add(40967, 0);

                        foreach (var item in settingvalues)
                        {
                            ushort registerAddress = item.Key;
                            CommunicationResults<ushort[]> currentResults = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitID, registerAddress, numOfElement, cancelId);
                            if (currentResults.IsAnyErrorOccured || (currentResults.Option.Length != numOfElement))
                            {
                                return currentResults;
                            }

                            settingvalues[item.Key] = currentResults.Option[0];
                        }

                        // Positions 0 to 5 match the six Add calls above. The degradation-level
                        // properties of k6cm keep whatever values they had before.
                        k6cm.CurrentTriggerModeRange = (TriggerModeRange)settingvalues.ElementAt(0).Value;
                        k6cm.CurrentTriggerTypeRange = (TriggerTypeRange)settingvalues.ElementAt(1).Value;
                        k6cm.TriggerLevel.SetValue((System.Int16)settingvalues.ElementAt(2).Value);
                        k6cm.DelayCount.SetValue((System.Int16)settingvalues.ElementAt(3).Value);
                        k6cm.MeasureCount.SetValue((System.Int16)settingvalues.ElementAt(4).Value);
                        k6cm.CurrentMovingAverageTimesRange = (MovingAverageTimesRange)settingvalues.ElementAt(5).Value;
                        break;

                }

                // Built with the same four flags that the other read methods in this class use for
                // success.
                return new CommunicationResults(true, false, false, false);
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Opens one connection first, reads each register with the keeping-connection call, and
        /// always disconnects in finally, including when connecting failed or a read returned
        /// early. Values reach k6cm only after all reads for the model succeed.
        /// </summary>
        async Task<CommunicationResults> IK6cmCommunicationService.ReadInitialSettings(IPAddress iPAddress, K6cm k6cm, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;

            const ushort numOfElement = 1;

            try
            {
                // Connection
                if(await this.modbusCommunicationService.ConnectAsync(iPAddress, cancelId) == false) 
                { return new CommunicationResults(false, false, false, true); }

                // Each model reads its own set of registers, and all three read alarm latch,
                // running-time usage, display type and output method. CI2 takes the display type
                // from the Display group, while VB and IS take it from AssignFirstChannel.
                var settingvalues = new Dictionary<ushort, ushort>();
                switch (k6cm.Model)
                {
                    case K6cmModels.CI2:
                        settingvalues.Clear();
                        settingvalues.Add(K6cmDataRange.Setting.AssignFirstChannel.InputRange, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Alarm.AlarmLatch, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Output.OutputMethod, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Display.PowerOnHoursUsageSelection, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Display.MeasuredValueDisplay, 0);

                        foreach (var item in settingvalues)
                        {
                            ushort registerAddress = item.Key;
                            CommunicationResults<ushort[]> currentResults = await this.modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitID, registerAddress, numOfElement, cancelId);
                            if (currentResults.IsAnyErrorOccured || (currentResults.Option.Length != numOfElement))
                            {
                                return currentResults;
                            }

                            settingvalues[item.Key] = currentResults.Option[0];
                        }

                        // Positions follow the CI2 Add order: 0 input range, 1 alarm latch, 2
                        // output method, 3 running-time usage, 4 display type.
                        k6cm.CurrentInputRange = (CurrentInputRanges)settingvalues.ElementAt(0).Value;
                        k6cm.CurrentAlarmLatch = (AlarmLatchRange)settingvalues.ElementAt(1).Value;
                        k6cm.CurrentOutputMethod = (TransistorOutputMethod)settingvalues.ElementAt(2).Value;
                        k6cm.CurrentUseRunningTime = (UseRunningTimeRange)settingvalues.ElementAt(3).Value;
                        k6cm.CurrentDisplayValueType = (DisplayValueType)settingvalues.ElementAt(4).Value;
                        break;
                    case K6cmModels.VB:
                        settingvalues.Clear();
                        settingvalues.Add(K6cmDataRange.Setting.AssignFirstChannel.MeasuredValueDisplay, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Alarm.AlarmLatch, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Display.PowerOnHoursUsageSelection, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Display.TemperatureUnit, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Output.OutputMethod, 0);

                        foreach (var item in settingvalues)
                        {
                            ushort registerAddress = item.Key;
                            CommunicationResults<ushort[]> currentResults = await this.modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitID, registerAddress, numOfElement, cancelId);
                            if (currentResults.IsAnyErrorOccured || (currentResults.Option.Length != numOfElement))
                            {
                                return currentResults;
                            }

                            settingvalues[item.Key] = currentResults.Option[0];
                        }

                        // VB lists display type first and output method last, so its positions
                        // differ from CI2 even for the properties both models share.
                        k6cm.CurrentDisplayValueType = (DisplayValueType)settingvalues.ElementAt(0).Value;
                        k6cm.CurrentAlarmLatch = (AlarmLatchRange)settingvalues.ElementAt(1).Value;
                        k6cm.CurrentUseRunningTime = (UseRunningTimeRange)settingvalues.ElementAt(2).Value;
                        k6cm.CurrentTemperatureUnitRange = (TemperatureUnitRange)settingvalues.ElementAt(3).Value;
                        k6cm.CurrentOutputMethod = (TransistorOutputMethod)settingvalues.ElementAt(4).Value;
                        break;
                    case K6cmModels.IS:
                        settingvalues.Clear();
                        settingvalues.Add(K6cmDataRange.Setting.AssignFirstChannel.MeasuredValueDisplay, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Alarm.AlarmLatch, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Display.PowerOnHoursUsageSelection, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Assign.MachineCircuitTopology, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Assign.InverterCircuit, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Assign.IrSpecialMeasurementInverterCircuit, 0);
                        settingvalues.Add(K6cmDataRange.Setting.Output.OutputMethod, 0);

                        foreach (var item in settingvalues)
                        {
                            ushort registerAddress = item.Key;
                            CommunicationResults<ushort[]> currentResults = await this.modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitID, registerAddress, numOfElement, cancelId);
                            if (currentResults.IsAnyErrorOccured || (currentResults.Option.Length != numOfElement))
                            {
                                return currentResults;
                            }

                            settingvalues[item.Key] = currentResults.Option[0];
                        }

                        // IS positions: 0 display type, 1 alarm latch, 2 running-time usage, 3 to
                        // 5 the three circuit settings, 6 output method.
                        k6cm.CurrentDisplayValueType = (DisplayValueType)settingvalues.ElementAt(0).Value;
                        k6cm.CurrentAlarmLatch = (AlarmLatchRange)settingvalues.ElementAt(1).Value;
                        k6cm.CurrentUseRunningTime = (UseRunningTimeRange)settingvalues.ElementAt(2).Value;
                        k6cm.CurrentCircuitTopologyRange = (CircuitTopologyRange)settingvalues.ElementAt(3).Value;
                        k6cm.CurrentUsingInverterRange = (UsingInverterRange)settingvalues.ElementAt(4).Value;
                        k6cm.CurrentInverterSpecialMeasurementRange = (InverterSpecialMeasurementRange)settingvalues.ElementAt(5).Value;
                        k6cm.CurrentOutputMethod = (TransistorOutputMethod)settingvalues.ElementAt(6).Value;
                        break;
                }
                return new CommunicationResults(true, false, false, false);
            }
            finally
            {
                // Disconnect runs before the busy flag is cleared, so the connection is closed
                // before subscribers learn that the operation has ended.
                modbusCommunicationService.Disconnect (iPAddress, cancelId);
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Writes the model's initial settings over one held connection and releases it. It then
        /// sends the reset through the order call that does not keep a connection, and waits.
        /// </summary>
        async Task<CommunicationResults> IK6cmCommunicationService.WriteInitialSettings(IPAddress iPAddress, K6cm k6cm, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;

            try
            {
                // Connection
                if (await this.modbusCommunicationService.ConnectAsync(iPAddress, cancelId) == false)
                { return new CommunicationResults(false, false, false, true); }

                ushort[] value = [];

                var writingList = new Dictionary<ushort, ushort>();

                switch (k6cm.Model)
                {
                    case K6cmModels.CI2:
                        writingList.Clear();
                        writingList.Add(K6cmDataRange.Setting.AssignFirstChannel.InputRange, (ushort)k6cm.CurrentInputRange);
                        writingList.Add(K6cmDataRange.Setting.Alarm.AlarmLatch, (ushort)k6cm.CurrentAlarmLatch);
                        writingList.Add(K6cmDataRange.Setting.Output.OutputMethod, (ushort)k6cm.CurrentOutputMethod);
                        writingList.Add(K6cmDataRange.Setting.Display.PowerOnHoursUsageSelection, (ushort)k6cm.CurrentUseRunningTime);
                        writingList.Add(K6cmDataRange.Setting.Display.MeasuredValueDisplay, (ushort)k6cm.CurrentDisplayValueType);

                        foreach (var item in writingList)
                        {
                            ushort registerAddress = item.Key;
                            value = [item.Value];

                            // A failed write closes the held connection before returning, because
                            // this method's finally block only clears the busy flag.
                            CommunicationResults currentResults = await this.modbusCommunicationService.WriteValuesAsyncKeepingConnection(iPAddress, unitID, registerAddress, (ushort)value.Length, value, cancelId);
                            if (currentResults.IsAnyErrorOccured)
                            {
                                modbusCommunicationService.Disconnect(iPAddress, cancelId);
                                return currentResults;
                            }
                        }
                        break;
                    case K6cmModels.VB:
                        writingList.Clear();
                        // VB writes the temperature unit first, while ReadInitialSettings lists it
                        // fourth. The write order decides which registers have already changed if
                        // a later write fails.
                        writingList.Add(K6cmDataRange.Setting.Display.TemperatureUnit, (ushort)k6cm.CurrentTemperatureUnitRange);
                        writingList.Add(K6cmDataRange.Setting.Alarm.AlarmLatch, (ushort)k6cm.CurrentAlarmLatch);
                        writingList.Add(K6cmDataRange.Setting.Output.OutputMethod, (ushort)k6cm.CurrentOutputMethod);
                        writingList.Add(K6cmDataRange.Setting.Display.PowerOnHoursUsageSelection, (ushort)k6cm.CurrentUseRunningTime);
                        writingList.Add(K6cmDataRange.Setting.AssignFirstChannel.MeasuredValueDisplay, (ushort)k6cm.CurrentDisplayValueType);

                        foreach (var item in writingList)
                        {
                            ushort registerAddress = item.Key;
                            value = [item.Value];

                            CommunicationResults currentResults = await this.modbusCommunicationService.WriteValuesAsyncKeepingConnection(iPAddress, unitID, registerAddress, (ushort)value.Length, value, cancelId);
                            if (currentResults.IsAnyErrorOccured)
                            {
                                modbusCommunicationService.Disconnect(iPAddress, cancelId);
                                return currentResults;
                            }
                        }
                        break;
                    case K6cmModels.IS:
                        writingList.Clear();
                        // IS writes seven registers, including the three circuit settings that
                        // only this model has.
                        writingList.Add(K6cmDataRange.Setting.AssignFirstChannel.MeasuredValueDisplay, (ushort)k6cm.CurrentDisplayValueType);
                        writingList.Add(K6cmDataRange.Setting.Alarm.AlarmLatch, (ushort)k6cm.CurrentAlarmLatch);
                        writingList.Add(K6cmDataRange.Setting.Display.PowerOnHoursUsageSelection, (ushort)k6cm.CurrentUseRunningTime);
                        writingList.Add(K6cmDataRange.Setting.Assign.MachineCircuitTopology, (ushort)k6cm.CurrentCircuitTopologyRange);
                        writingList.Add(K6cmDataRange.Setting.Assign.InverterCircuit, (ushort)k6cm.CurrentUsingInverterRange);
                        writingList.Add(K6cmDataRange.Setting.Assign.IrSpecialMeasurementInverterCircuit, (ushort)k6cm.CurrentInverterSpecialMeasurementRange);
                        writingList.Add(K6cmDataRange.Setting.Output.OutputMethod, (ushort)k6cm.CurrentOutputMethod);

                        foreach (var item in writingList)
                        {
                            ushort registerAddress = item.Key;
                            value = [item.Value];

                            CommunicationResults currentResults = await this.modbusCommunicationService.WriteValuesAsyncKeepingConnection(iPAddress, unitID, registerAddress, (ushort)value.Length, value, cancelId);
                            if (currentResults.IsAnyErrorOccured)
                            {
                                modbusCommunicationService.Disconnect(iPAddress, cancelId);
                                return currentResults;
                            }
                        }
                        break;
                }

                // The connection opened above is released before the reset, and OrderAsync is the
                // form that does not keep a connection.
                modbusCommunicationService.Disconnect(iPAddress, cancelId);


                // Sent only when every write succeeded. A model with no matching case writes
                // nothing but is still reset.
                CommunicationResults results = await this.modbusCommunicationService.OrderAsync(iPAddress, unitID, K6cmDataRange.SoftwareReset.Address, K6cmDataRange.SoftwareReset.Range, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                await Task.Delay(K6cm.EtherLinkupTimeAfterReset);

                return results;
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Reads each model's alarm thresholds as one contiguous block that starts at the
        /// failure-warning register, with a model-specific register count, and assigns them by
        /// position. A model with no matching case reads nothing and still reports success.
        /// </summary>
        async Task<CommunicationResults> IK6cmCommunicationService.ReadAlarmSettings(IPAddress iPAddress, K6cm k6cm, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;

            try
            {
                switch (k6cm.Model)
                {
                    case K6cmModels.CI2:
                        // The read is rejected unless exactly NumberOfElementCI2 registers come
                        // back. Positions 0 to 5 then hold the current, level 1 and level 2
                        // warning and critical pairs.
                        CommunicationResults<ushort[]> currentResults = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitID, K6cmDataRange.Setting.Alarm.FailureWarningSetting.Address, K6cmDataRange.Setting.Alarm.NumberOfElementCI2, cancelId);
                        if (currentResults.IsAnyErrorOccured || (currentResults.Option.Length != K6cmDataRange.Setting.Alarm.NumberOfElementCI2))
                        {
                            return currentResults;
                        }

                        k6cm.CurrentFailureWarning.SetValue(currentResults.Option[0]);
                        k6cm.CurrentFailureCritical.SetValue(currentResults.Option[1]);
                        k6cm.DegradationLevel1FailureWarning.SetValue(currentResults.Option[2]);
                        k6cm.DegradationLevel1FailureCritical.SetValue(currentResults.Option[3]);
                        k6cm.DegradationLevel2FailureWarning.SetValue(currentResults.Option[4]);
                        k6cm.DegradationLevel2FailureCritical.SetValue(currentResults.Option[5]);
                        break;
                    case K6cmModels.VB:
                        // VB starts at the same register. Its eight positions hold acceleration,
                        // velocity, motor temperature and temperature-gap warning and critical
                        // pairs.
                        CommunicationResults<ushort[]> responseValues = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitID, K6cmDataRange.Setting.Alarm.FailureWarningSetting.Address, K6cmDataRange.Setting.Alarm.NumberOfElementVB, cancelId);
                        if (responseValues.IsAnyErrorOccured || (responseValues.Option.Length != K6cmDataRange.Setting.Alarm.NumberOfElementVB))
                        {
                            return responseValues;
                        }

                        k6cm.AccelerationFailureWarning.SetValue(responseValues.Option[0]);
                        k6cm.AccelerationAlarmCritical.SetValue(responseValues.Option[1]);
                        k6cm.VelocityFailureWarning.SetValue(responseValues.Option[2]);
                        k6cm.VelocityFailureCritical.SetValue(responseValues.Option[3]);
                        k6cm.MotorTemperatureFailureWarning.SetValue(responseValues.Option[4]);
                        k6cm.MotorTemperatureFailureCritical.SetValue(responseValues.Option[5]);
                        k6cm.TemperatureGapFailureWarning.SetValue(responseValues.Option[6]);
                        k6cm.TemperatureGapFailureCritical.SetValue(responseValues.Option[7]);
                        break;
                    case K6cmModels.IS:
                        // IS reads only the first pair, which holds its insulation resistance
                        // warning and critical thresholds.
                        CommunicationResults<ushort[]> responseValue = await this.modbusCommunicationService.ReadValuesAsync(iPAddress, unitID, K6cmDataRange.Setting.Alarm.FailureWarningSetting.Address, K6cmDataRange.Setting.Alarm.NumberOfElementIS, cancelId);
                        if (responseValue.IsAnyErrorOccured || (responseValue.Option.Length != K6cmDataRange.Setting.Alarm.NumberOfElementIS))
                        {
                            return responseValue;
                        }

                        k6cm.InsulationResistanceFailureWarning.SetValue(responseValue.Option[0]);
                        k6cm.InsulationResistanceFailureCritical.SetValue(responseValue.Option[1]);
                        break;
                }

                return new CommunicationResults(true, false, false, false);
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Writes each threshold one register at a time to its setting's AddressOffset register,
        /// then resets and waits. VB puts its velocity and motor temperature thresholds in the
        /// slots CI2 uses for degradation levels 1 and 2. IS uses only the first two slots.
        /// </summary>
        async Task<CommunicationResults> IK6cmCommunicationService.WriteAlarmSettings(IPAddress iPAddress, K6cm k6cm, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;

            try
            {
                ushort[] value = [];

                var writingList = new Dictionary<ushort, ushort>();

                switch (k6cm.Model)
                {
                    case K6cmModels.CI2:
                        writingList.Clear();
                        writingList.Add(K6cmDataRange.Setting.Alarm.FailureWarningSetting.AddressOffset, (ushort)k6cm.CurrentFailureWarning.Value);
                        writingList.Add(K6cmDataRange.Setting.Alarm.FailureCriticalSetting.AddressOffset, (ushort)k6cm.CurrentFailureCritical.Value);
                        writingList.Add(K6cmDataRange.Setting.Alarm.DegradationLevel1FailureWarningSetting.AddressOffset, (ushort)k6cm.DegradationLevel1FailureWarning.Value);
                        writingList.Add(K6cmDataRange.Setting.Alarm.DegradationLevel1FailureCriticalSetting.AddressOffset, (ushort)k6cm.DegradationLevel1FailureCritical.Value);
                        writingList.Add(K6cmDataRange.Setting.Alarm.DegradationLevel2FailureWarningSetting.AddressOffset, (ushort)k6cm.DegradationLevel2FailureWarning.Value);
                        writingList.Add(K6cmDataRange.Setting.Alarm.DegradationLevel2FailureCriticalSetting.AddressOffset, (ushort)k6cm.DegradationLevel2FailureCritical.Value);
                        break;
                    case K6cmModels.VB:
                        writingList.Clear();
                        writingList.Add(K6cmDataRange.Setting.Alarm.FailureWarningSetting.AddressOffset, (ushort)k6cm.AccelerationFailureWarning.Value);
                        writingList.Add(K6cmDataRange.Setting.Alarm.FailureCriticalSetting.AddressOffset, (ushort)k6cm.AccelerationAlarmCritical.Value);
                        writingList.Add(K6cmDataRange.Setting.Alarm.DegradationLevel1FailureWarningSetting.AddressOffset, (ushort)k6cm.VelocityFailureWarning.Value);
                        writingList.Add(K6cmDataRange.Setting.Alarm.DegradationLevel1FailureCriticalSetting.AddressOffset, (ushort)k6cm.VelocityFailureCritical.Value);
                        writingList.Add(K6cmDataRange.Setting.Alarm.DegradationLevel2FailureWarningSetting.AddressOffset, (ushort)k6cm.MotorTemperatureFailureWarning.Value);
                        writingList.Add(K6cmDataRange.Setting.Alarm.DegradationLevel2FailureCriticalSetting.AddressOffset, (ushort)k6cm.MotorTemperatureFailureCritical.Value);
                        writingList.Add(K6cmDataRange.Setting.Alarm.TemperatureGapFailureWarningSetting.AddressOffset, (ushort)k6cm.TemperatureGapFailureWarning.Value);
                        writingList.Add(K6cmDataRange.Setting.Alarm.TemperatureGapFailureCriticalSetting.AddressOffset, (ushort)k6cm.TemperatureGapFailureCritical.Value);
                        break;
                    case K6cmModels.IS:
                        writingList.Clear();
                        writingList.Add(K6cmDataRange.Setting.Alarm.FailureWarningSetting.AddressOffset, (ushort)k6cm.InsulationResistanceFailureWarning.Value);
                        writingList.Add(K6cmDataRange.Setting.Alarm.FailureCriticalSetting.AddressOffset, (ushort)k6cm.InsulationResistanceFailureCritical.Value);
                        break;
                }

                // Writes whichever list the switch built. An unmatched model leaves the list
                // empty, so only the reset is sent. A failed write returns before the reset and
                // leaves the earlier writes in place.
                foreach (var item in writingList)
                {
                    ushort registerAddress = item.Key;
                    value = [item.Value];

                    CommunicationResults currentResults = await this.modbusCommunicationService.WriteValuesAsync(iPAddress, unitID, registerAddress, (ushort)value.Length, value, cancelId);
                    if (currentResults.IsAnyErrorOccured)
                    {
                        return currentResults;
                    }
                }

                // Reached only after every threshold write succeeded. The wait follows only a
                // reset that reported no error.
                CommunicationResults orderResults = await this.modbusCommunicationService.OrderAsync(iPAddress, unitID, K6cmDataRange.SoftwareReset.Address, K6cmDataRange.SoftwareReset.Range, cancelId);
                if (orderResults.IsAnyErrorOccured)
                {
                    return orderResults;
                }

                await Task.Delay(K6cm.EtherLinkupTimeAfterReset);

                return orderResults;
            }
            finally
            {
                this.IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Wraps the private ReadStatusKeepingConnection in the busy flag and passes channelIndex
        /// through unchanged.
        /// </summary>
        async Task<CommunicationResults<StatusBase>> IK6cmCommunicationService.ReadStatusKeepingConnection(IPAddress iPAddress, K6cmModels k6CmModels, K6cmStatusTypes statusType, Guid cancelId, int channelIndex)
        {
            this.IsInCommunicationProcess = true;
            CommunicationResults<StatusBase> results = await ReadStatusKeepingConnection(iPAddress, k6CmModels, statusType, cancelId, channelIndex);
            this.IsInCommunicationProcess = false;
            return results;
        }

        /// <summary>
        /// Uses featureId directly as the register address and reads one register over the held
        /// connection. The value is reinterpreted as signed, and an empty reply yields 0 through
        /// FirstOrDefault, so callers must check the result flags rather than the value.
        /// </summary>
        async Task<CommunicationResults<short>> IK6cmCommunicationService.ReadFeaturesCurrentValueKeepingConnection(IPAddress iPAddress, int featureId, int channelIndex, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;

            const ushort numOfElement = 1;

            // featureId must lie between 0 and 65535, because the cast keeps only its low 16 bits.
            ushort registerAddress = (ushort)featureId;

            var results = await this.modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitID, registerAddress, numOfElement, cancelId);

            this.IsInCommunicationProcess = false;

            return new CommunicationResults<short>(results, (short)results.Option.FirstOrDefault());
        }

        /// <summary>
        /// Sends one command to the clear register with its configured range. No reset or wait
        /// follows, and the connection is not closed here.
        /// </summary>
        async Task<CommunicationResults> IK6cmCommunicationService.ClearMaxMinValues(IPAddress iPAddress, Guid cancelId)
        {
            this.IsInCommunicationProcess = true;

            var results = await this.modbusCommunicationService.OrderAsync(iPAddress, 0xFF, K6cmDataRange.Setting.Display.ClearMaxMinValues, K6cmDataRange.Setting.Display.RangeClearMaxMinValues, cancelId);

            this.IsInCommunicationProcess = false;

            return results;
        }

        /// <summary>
        /// Reads the register at (int)statusType + channelIndex, with index 1 folded to 0, so
        /// indices 0 and 1 both read the base register and index 2 reads the one two past it. The
        /// status object is chosen by model and by the original statusType. A combination without a
        /// case, such as TemperatureGap on CI2 or IS, returns null with the successful read result.
        /// </summary>
        private async Task<CommunicationResults<StatusBase>> ReadStatusKeepingConnection(IPAddress iPAddress, K6cmModels k6CmModels, K6cmStatusTypes statusType, Guid cancelId, int channelIndex = 0)
        {
            if(channelIndex == 1)
            {
                channelIndex = 0;
            }

            const ushort numOfElement = 1;
            K6cmStatusTypes statusTypeFirstChannel = (K6cmStatusTypes)((int)statusType + channelIndex);

            CommunicationResults<ushort[]> results = await this.modbusCommunicationService.ReadValuesAsyncKeepingConnection(iPAddress, unitID, (ushort)statusTypeFirstChannel, numOfElement, cancelId);
            if (results.IsAnyErrorOccured || (results.Option.Length != numOfElement))
            {
                // A failed or wrong-length read returns a null status together with the read's
                // flags.
                return new CommunicationResults<StatusBase>(results, null);
            }

            // MainBody receives the raw unsigned register, while every other status type receives
            // this signed form, in which 0xFFFF becomes -1.
            short realStatus = (short)results.Option[0];
            switch (k6CmModels)
            {
                case K6cmModels.CI2:
                    switch (statusType)
                    {
                        case K6cmStatusTypes.MainBody:
                            return new CommunicationResults<StatusBase>(results, new MainBodyStatus(results.Option[0]));

                        case K6cmStatusTypes.Current:
                            return new CommunicationResults<StatusBase>(results, new CurrentStatus(realStatus));

                        case K6cmStatusTypes.DegradationLevel1:
                            return new CommunicationResults<StatusBase>(results, new DegradationLevel1Status(realStatus));

                        case K6cmStatusTypes.DegradationLevel2:
                            return new CommunicationResults<StatusBase>(results, new DegradationLevel2Status(realStatus));
                    }
                    break;
                // For IS, the Current and the two degradation-level slots produce
                // InsulationResistanceStatus, I0rStatus and I0cStatus.
                case K6cmModels.IS:
                    switch (statusType)
                    {
                        case K6cmStatusTypes.MainBody:
                            return new CommunicationResults<StatusBase>(results, new MainBodyStatus(results.Option[0]));

                        case K6cmStatusTypes.Current:
                            return new CommunicationResults<StatusBase>(results, new InsulationResistanceStatus(realStatus));

                        case K6cmStatusTypes.DegradationLevel1:
                            return new CommunicationResults<StatusBase>(results, new I0rStatus(realStatus));

                        case K6cmStatusTypes.DegradationLevel2:
                            return new CommunicationResults<StatusBase>(results, new I0cStatus(realStatus));
                    }
                    break;
                // VB is the only model here with a TemperatureGap case. Its Current and
                // degradation slots produce acceleration, velocity and motor temperature statuses.
                case K6cmModels.VB:
                    switch (statusType)
                    {
                        case K6cmStatusTypes.MainBody:
                            return new CommunicationResults<StatusBase>(results, new MainBodyStatus(results.Option[0]));

                        case K6cmStatusTypes.Current:
                            return new CommunicationResults<StatusBase>(results, new AccelerationStatus(realStatus));

                        case K6cmStatusTypes.DegradationLevel1:
                            return new CommunicationResults<StatusBase>(results, new VelocityStatus(realStatus));

                        case K6cmStatusTypes.DegradationLevel2:
                            return new CommunicationResults<StatusBase>(results, new MotorTemperatureStatus(realStatus));

                        case K6cmStatusTypes.TemperatureGap:
                            return new CommunicationResults<StatusBase>(results, new TemperatureGapStatus(realStatus));
                    }
                    break;
            }

            return new CommunicationResults<StatusBase>(results, null);
        }
    
        #region 機器ログ取得（この機種には機器ログ取得機能がありません）
        /// <summary>
        /// Connect and disconnect are forwarded unchanged to the Modbus layer, unlike the
        /// device-log members below.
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
        /// These device-log members are not async, so NotSupportedException is thrown as soon as
        /// they are called, not stored in a returned task.
        /// </summary>
        Task<CommunicationResults> ICommunicationService.PrepareForLogCapture(IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId) => throw new NotSupportedException();

        Task<CommunicationResults> ICommunicationService.StartDeviceLog(IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId) => throw new NotSupportedException();

        Task<CommunicationResults> ICommunicationService.StopDeviceLog(IPAddress iPAddress, byte unitId, Guid cancelId) => throw new NotSupportedException();

        Task<CommunicationResults<(bool, StatusBase? triggerResponse)>> ICommunicationService.WaitLogBufferFull(IPAddress iPAddress, byte unitId, Guid cancelId) => throw new NotSupportedException();

        void ICommunicationService.FinishWaitLogProcess() => throw new NotSupportedException();

        Task<CommunicationResults> ICommunicationService.ReadMachineConditionData(SequentialReadModel model, IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId) => throw new NotSupportedException();

        /// <summary>
        /// Always reports that reading cannot be repeated, without looking at its arguments.
        /// </summary>
        bool ICommunicationService.CanRepeatReadingDeviceLog(CommunicationResults results, SequentialReadModel sequentialReadModel) => false;

        /// <summary>
        /// 最大値・最小値を読み込む。この機種は読み出せる最大値・最小値を記憶していないため、空の一覧を返す。
        /// </summary>
        async Task<CommunicationResults<(List<double>? maxValues, List<double>? minValues)>> IK6cmCommunicationService.ReadMaxMinValues(IPAddress iPAddress, K6cm k6cm, Guid cancelId)
        {
            // Completes at once without contacting the device. The await only satisfies the async
            // signature.
            await Task.CompletedTask;
            return new(true, false, false, false, (new List<double>(), new List<double>()));
        }

        #endregion
    }
}
