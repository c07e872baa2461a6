/*
 * Talks to a KM device over Modbus through an injected IModbusCommunicationService, turning
 * register reads into fields on a Km object and Km fields back into register writes. Read methods
 * either open their own connection with ConnectAsync or, in the KeepingConnection variants, use
 * one the caller already holds. Methods named WithoutConnectionOpen never connect but always end
 * by disconnecting, either explicitly or in their finally block. Every method raises
 * IsInCommunicationProcess on entry and clears it in finally. Reads that end in a disconnect
 * update the Km only after every read and the disconnect succeed. Multi-word values are built
 * from, and split into, high and low 16-bit words.
 */
using DDTool.Domain.Common.ExtensionMethod;
using DDTool.Domain.MonitoringDevice.KM;
using Settings = DDTool.Domain.MonitoringDevice.KM.Settings;
using DDTool.Domain.Properties;
using System.Net;

namespace DDTool.Domain.Communication
{
    /// <summary>
    /// Implements IKmCommunicationService explicitly, so its operations are reached only through
    /// that interface; the base class receives the same Modbus service in the constructor.
    /// </summary>
    public class KmCommunicationService : PasswordProtectableDeviceCommunicationService, IKmCommunicationService
    {
        /// <summary>
        /// The Modbus transport that every register read, write, order and disconnect in this class
        /// goes through; the same instance is also handed to the base class.
        /// </summary>
        private readonly IModbusCommunicationService modbusCommunicationService;
        /// <summary>
        /// Backing value of IsInCommunicationProcess; only ChangeIsInCommunicationProcess writes
        /// it, so every change is paired with the event.
        /// </summary>
        private bool isInCommunicationProcess = false;

        /// <summary>
        /// Raised on every set of IsInCommunicationProcess, even a set to the value it already
        /// holds, so each operation here fires it twice: once at start and once in finally.
        /// </summary>
        public event EventHandler? OnIsInCommunicationProcessChanged;
        /// <summary>
        /// A single flag, not a count: when two operations overlap, the first to finish clears it
        /// while the other is still running.
        /// </summary>
        public bool IsInCommunicationProcess
        {
            get
            {
                return isInCommunicationProcess;
            }
            private set
            {
                ChangeIsInCommunicationProcess(value);
            }
        }

        /// <summary>
        /// Keeps the service for this class's own calls after the base constructor has taken the
        /// same instance.
        /// </summary>
        public KmCommunicationService(IModbusCommunicationService modbusCommunicationService) : base(modbusCommunicationService)
        {
            this.modbusCommunicationService = modbusCommunicationService;
        }

        /// <summary>
        /// Checks that the device at ipAddress answers and is a KM, and if so loads its revision,
        /// subnet mask and default gateway into km. The result's tuple tells the caller why the
        /// check failed. isConnectionCutOff is true when connecting or disconnecting fails, and
        /// isNotKm is true when the identification words are rejected. Read errors carry the read's
        /// own result with both flags false. All steps run in order on one connection: identify,
        /// read the revision, read the network area, disconnect, then update km.
        /// </summary>
        async Task<CommunicationResults<(bool isConnectionCutOff, bool isNotKm)>> IKmCommunicationService.CommunicationTest(IPAddress ipAddress, Km km, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            bool isConnected = false;
            try
            {
                // isConnected is assigned from ConnectAsync so the finally block knows whether a
                // disconnect is still owed; it starts false, so a throwing connect leaves nothing
                // to close.
                isConnected = await modbusCommunicationService.ConnectAsync(ipAddress, cancelId);
                if (!isConnected)
                {
                    // Nothing was opened, so returning here skips the disconnect in finally.
                    return new(false, false, false, false, (true, false));
                }
                const ushort readNumOfByte = 4;
                // Reads four words from unit 1; the length check catches a reply that reports no
                // error but carries fewer words, which Km.IsKm would otherwise receive.
                var result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(ipAddress, 1, 0xC01A, readNumOfByte, cancelId);
                if (result.IsAnyErrorOccured || result.Option.Length != readNumOfByte)
                {
                    return new(result, (false, false));
                }
                var modelno = km.Model;
                // The words are spread into a new collection for Km.IsKm. On rejection the
                // connection is still open and isConnected is still true, so finally closes it.
                if (!Km.IsKm([.. result.Option]))
                {
                    return new(true, false, false, true, (false, true));
                }

                const ushort readNumOfByteRevisionArea = 2;
                // The revision area is two words: word 0 goes to SetVersion as the major revision
                // and word 1 as the minor.
                result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(ipAddress, 1, 0xC003, readNumOfByteRevisionArea, cancelId);
                if (result.IsAnyErrorOccured || result.Option.Length != readNumOfByteRevisionArea)
                {
                    return new(result, (false, false));
                }
                var majorRevision = result.Option[0];
                var minorRevision = result.Option[1];

                const ushort readNumOfByteIpAddressArea = 4;
                // Four words: words 0 and 1 form the subnet mask and words 2 and 3 the default
                // gateway, each word expanded by ToBytes and the two pieces joined in word order.
                result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(ipAddress, 1, 0xC202, readNumOfByteIpAddressArea, cancelId);
                if (result.IsAnyErrorOccured || result.Option.Length != readNumOfByteIpAddressArea)
                {
                    return new(result, (false, false));
                }
                var subnetMaskBytes = Enumerable.Concat(result.Option[0].ToBytes(), result.Option[1].ToBytes()).ToArray();
                var defaultGatewayBytes = Enumerable.Concat(result.Option[2].ToBytes(), result.Option[3].ToBytes()).ToArray();

                // Disconnect's result is negated. A true return means the link closed, which
                // leaves isConnected false so finally does not disconnect again. A false return
                // keeps isConnected true, reports a cut-off connection here, and finally tries
                // once more.
                isConnected = !modbusCommunicationService.Disconnect(ipAddress, cancelId);
                if (isConnected)
                {
                    return new(false, false, false, false, (true, false));
                }

                // km is changed only past this point, after all three reads and the disconnect
                // succeeded, so any earlier return leaves its version and addresses as they were.
                // The returned result is the network-area read's.
                km.SetVersion(majorRevision, minorRevision);
                km.IpAddress = ipAddress;
                km.SubnetMaskBytes = subnetMaskBytes;
                km.DefaultGatewayBytes = defaultGatewayBytes;

                return new(result, (false, false));
            }
            finally
            {
                // Reached on every exit, including exceptions from an awaited call. It disconnects
                // only when a connection is still believed open, and clears the busy flag last.
                if (isConnected)
                {
                    modbusCommunicationService.Disconnect(ipAddress, cancelId);
                }
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Writes a new IP address, subnet mask and default gateway to the device at
        /// targetIPAddress over a connection the caller has already opened. It then sends the same
        /// 0x9900 order that OrderToSoftwareReset sends, disconnects and waits
        /// Km.EtherLinkupTimeAfterReset. km takes the new bytes only once the write, the order and
        /// the disconnect have all succeeded.
        /// </summary>
        async Task<CommunicationResults> IKmCommunicationService.WriteCommunicationAddressesWithoutConnectionOpen(IPAddress targetIPAddress, byte[] ipAddressBytes, byte[] subnetmaskBytes, byte[] defaultGatewayBytes, Km km, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            // Starts true because the connection is assumed open on entry, so any early return or
            // exception makes finally disconnect it.
            bool isConnected = true;
            try
            {
                // The three byte arrays are sent as one block starting at 0xC200, in the order
                // address, mask, gateway; their lengths are not checked here.
                var writeData = Enumerable.Concat(Enumerable.Concat(ipAddressBytes, subnetmaskBytes), defaultGatewayBytes).ToArray();
                // The count is in 16-bit words, half the byte length: three 4-byte arrays make 12
                // bytes and a count of 6. The cast to byte keeps only the low 8 bits, so the block
                // has to stay under 512 bytes.
                var results = await modbusCommunicationService.WriteValuesAsyncKeepingConnection(targetIPAddress, (byte)1, (ushort)0xC200, (byte)(writeData.Length / 2), writeData, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                // Sent to unit 1 with 0xFFFF and 0x9900, the same pair OrderToSoftwareReset uses,
                // on the connection still open from the write.
                results = await modbusCommunicationService.OrderAsyncKeepingConnection(targetIPAddress, 1, 0xFFFF, 0x9900, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                // A failed disconnect returns a result of four false flags instead of the order's
                // result, and finally retries the disconnect.
                isConnected = !modbusCommunicationService.Disconnect(targetIPAddress, cancelId);
                if (isConnected)
                {
                    return new CommunicationResults<bool>(false, false, false, false, false);
                }

                // Only the byte arrays are stored; targetIPAddress is not written into km. They
                // are recorded before the wait, so km already reflects them while the delay runs.
                km.IpAddressBytes = ipAddressBytes;
                km.SubnetMaskBytes = subnetmaskBytes;
                km.DefaultGatewayBytes = defaultGatewayBytes;

                // Holds the call for Km.EtherLinkupTimeAfterReset after the disconnect, so the
                // caller cannot reach the device again before this delay ends.
                await Task.Delay(Km.EtherLinkupTimeAfterReset);

                return results;
            }
            finally
            {
                if (isConnected)
                {
                    modbusCommunicationService.Disconnect(targetIPAddress, cancelId);
                }
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Loads the device's initial settings: phase and wire type, on/off of circuits B to D, the
        /// CT type and voltage-selected type of each circuit, and the VT ratio. It opens and closes
        /// its own connection. Every value is assigned to km only after all reads and the
        /// disconnect succeeded.
        /// </summary>
        async Task<CommunicationResults> IKmCommunicationService.ReadInitialSettings(Km km, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            bool isConnected = false;
            try
            {
                // Connects to the address already stored in km, so km.IpAddress must be set first,
                // for example by CommunicationTest.
                isConnected = await modbusCommunicationService.ConnectAsync(km.IpAddress, cancelId);
                if (!isConnected)
                {
                    return new(false, false, false, false);
                }
                //  Phase and wire 
                const ushort readPhaseAndWireNumOfData = 2;
                byte targetUnitId = 1;
                // The two-word enum reads in this method use only word 1, the low word, and ignore
                // word 0.
                var result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(km.IpAddress, targetUnitId, 0x2000, readPhaseAndWireNumOfData, cancelId);
                if (result.IsAnyErrorOccured || result.Option.Length != readPhaseAndWireNumOfData)
                {
                    return result;
                }
                // This value decides, through GetValidCircuitInfos and VoltageSelectedEnabled,
                // which circuits are queried below, so it has to be read first.
                var currentPhaseAndWireType = (Settings.PhaseAndWireTypes)result.Option[1];

                //  CircuitOnOffs
                const ushort readCircuitOnOffNumOfData = 2;
                result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(km.IpAddress, targetUnitId, 0x2300, readCircuitOnOffNumOfData, cancelId);
                if (result.IsAnyErrorOccured || result.Option.Length != readCircuitOnOffNumOfData)
                {
                    return result;
                }
                // Circuits B, C and D sit at 0x2300, 0x2302 and 0x2304, two words apart and all on
                // unit 1; circuit A has no on/off register here.
                var currentCircuitBOnOff = (Settings.CircuitOnOff)result.Option[1];
                result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(km.IpAddress, targetUnitId, 0x2302, readCircuitOnOffNumOfData, cancelId);
                if (result.IsAnyErrorOccured || result.Option.Length != readCircuitOnOffNumOfData)
                {
                    return result;
                }
                var currentCircuitCOnOff = (Settings.CircuitOnOff)result.Option[1];
                result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(km.IpAddress, targetUnitId, 0x2304, readCircuitOnOffNumOfData, cancelId);
                if (result.IsAnyErrorOccured || result.Option.Length != readCircuitOnOffNumOfData)
                {
                    return result;
                }
                var currentCircuitDOnOff = (Settings.CircuitOnOff)result.Option[1];

                //  CT types and voltage selected types 
                const ushort readCtTypeNumOfData = 2;
                const ushort readVoltageSelectedTypeNumOfData = 2;
                List<Settings.CtTypes> currentCtTypeOfAllChannel = [];
                List<Settings.VoltageSelectedTypes> currentVoltageSelectedTypesOfAllChannel = [];
                // validUnitIds is indexed by circuit, 0 for A up to 3 for D. Each entry says
                // whether the circuit is valid for this wiring and which unit id serves it.
                var validUnitIds = Km.GetValidCircuitInfos(currentPhaseAndWireType);
                var voltageSelectedEnabled = Km.VoltageSelectedEnabled(currentPhaseAndWireType);
                for (int i = 0; i < validUnitIds.Count; i++)
                {
                    // A valid entry also needs a unit number; an entry that is invalid or has no
                    // number falls to the else branch and gets the default values.
                    if (validUnitIds[i].isValid && validUnitIds[i].number is byte circuitUnitId)
                    {
                        // Circuits that are switched off are not queried. They get the default CT
                        // type _0to5A and voltage type V_R so that list positions stay aligned
                        // with circuit indexes. Circuit A, at index 0, is always queried when
                        // valid.
                        if ((i is 1 && currentCircuitBOnOff is Settings.CircuitOnOff.Off) ||
                            (i is 2 && currentCircuitCOnOff is Settings.CircuitOnOff.Off) ||
                            (i is 3 && currentCircuitDOnOff is Settings.CircuitOnOff.Off))
                        {
                            currentCtTypeOfAllChannel.Add(Settings.CtTypes._0to5A);
                            currentVoltageSelectedTypesOfAllChannel.Add(Settings.VoltageSelectedTypes.V_R);
                            continue;
                        }
                        // CT type and voltage type are read from the circuit's own unit id, not
                        // from unit 1.
                        result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(km.IpAddress, circuitUnitId, 0x2018, readCtTypeNumOfData, cancelId);
                        if (result.IsAnyErrorOccured || result.Option.Length != readCtTypeNumOfData)
                        {
                            return result;
                        }
                        currentCtTypeOfAllChannel.Add((Settings.CtTypes)result.Option[1]);

                        // When the wiring does not enable voltage selection, V_R is stored without
                        // a read.
                        if (voltageSelectedEnabled)
                        {
                            result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(km.IpAddress, circuitUnitId, 0x2012, readVoltageSelectedTypeNumOfData, cancelId);
                            if (result.IsAnyErrorOccured || result.Option.Length != readVoltageSelectedTypeNumOfData)
                            {
                                return result;
                            }
                            currentVoltageSelectedTypesOfAllChannel.Add((Settings.VoltageSelectedTypes)result.Option[1]);
                        }
                        else
                        {
                            currentVoltageSelectedTypesOfAllChannel.Add(Settings.VoltageSelectedTypes.V_R);
                        }
                    }
                    else
                    {
                        // Each pass adds exactly one entry to each list, so both lists end with
                        // validUnitIds.Count entries. The assignments below read indexes 0 to 3,
                        // so GetValidCircuitInfos must return at least four entries.
                        currentCtTypeOfAllChannel.Add(Settings.CtTypes._0to5A);
                        currentVoltageSelectedTypesOfAllChannel.Add(Settings.VoltageSelectedTypes.V_R);
                    }
                }

                //  VT ratio
                const ushort readVtRatioNumOfData = 2;
                result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(km.IpAddress, targetUnitId, 0x220E, readVtRatioNumOfData, cancelId);
                if (result.IsAnyErrorOccured || result.Option.Length != readVtRatioNumOfData)
                {
                    return result;
                }
                // The VT ratio is a 32-bit value with the high word first: words 0x0001 and 0x86A0
                // give 65536 + 34464 = 100000. A high word of 0x8000 or more makes the int
                // negative.
                int currentVtRatioValue = (result.Option[0] << 16) + result.Option[1];

                // The disconnect comes before any km assignment, so a failure to close leaves km
                // unchanged.
                isConnected = !modbusCommunicationService.Disconnect(km.IpAddress, cancelId);
                if (isConnected)
                {
                    return new(false, false, false, false);
                }

                km.PhaseAndWireType = currentPhaseAndWireType;

                km.CircuitBOnOff = currentCircuitBOnOff;
                km.CircuitCOnOff = currentCircuitCOnOff;
                km.CircuitDOnOff = currentCircuitDOnOff;

                // Index 0 is circuit A, 1 is B, 2 is C and 3 is D, matching the order in which the
                // loop filled the lists.
                km.CircuitACtType = currentCtTypeOfAllChannel[0];
                km.CircuitBCtType = currentCtTypeOfAllChannel[1];
                km.CircuitCCtType = currentCtTypeOfAllChannel[2];
                km.CircuitDCtType = currentCtTypeOfAllChannel[3];

                km.CircuitAVoltageSelectedType = currentVoltageSelectedTypesOfAllChannel[0];
                km.CircuitBVoltageSelectedType = currentVoltageSelectedTypesOfAllChannel[1];
                km.CircuitCVoltageSelectedType = currentVoltageSelectedTypesOfAllChannel[2];
                km.CircuitDVoltageSelectedType = currentVoltageSelectedTypesOfAllChannel[3];

                // VtRatio takes the raw 32-bit value through SetValue; the method returns the VT
                // ratio read's result.
                km.VtRatio.SetValue(currentVtRatioValue);

                return result;
            }
            finally
            {
                if (isConnected)
                {
                    modbusCommunicationService.Disconnect(km.IpAddress, cancelId);
                }
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Writes the phase and wire type and the on/off of circuits B to D on a connection the
        /// caller already opened, then sends the 0x9900 order, disconnects and waits
        /// Km.EtherLinkupTimeAfterReset. It first sends order 0x0700 to unit 1 with 0xFFFF, as the
        /// second initial-settings write and the optional-settings write also do. It stops at the
        /// first step that reports an error and returns that step's result.
        /// </summary>
        async Task<CommunicationResults> IKmCommunicationService.WriteFirstInitialSettingsWithoutConnectionOpen(Km km, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            bool isConnected = true;
            try
            {
                // Every later write in this method depends on this order succeeding.
                var resultClaim = await modbusCommunicationService.OrderAsyncKeepingConnection(km.IpAddress, 1, 0xFFFF, 0x0700, cancelId);
                if (resultClaim.IsAnyErrorOccured)
                {
                    return resultClaim;
                }

                // Settings are written as two words, with the high word 0 and the enum value in
                // the low word; this mirrors ReadInitialSettings, which takes only word 1.
                ushort[] writeData = [0, (ushort)km.PhaseAndWireType];

                var resultPhaseAndWire = await modbusCommunicationService.WriteValuesAsyncKeepingConnection(km.IpAddress, (byte)1, (ushort)0x2000, (ushort)writeData.Length, writeData, cancelId);
                if (resultPhaseAndWire.IsAnyErrorOccured)
                {
                    return resultPhaseAndWire;
                }

                var validUnitIds = Km.GetValidCircuitInfos(km.PhaseAndWireType);
                // Starts at 1 because circuit A has no on/off register. Only circuits valid for
                // km.PhaseAndWireType are written, and all of them go to unit 1.
                for (int i = 1; i < validUnitIds.Count; i++)
                {
                    if (validUnitIds[i].isValid)
                    {
                        Settings.CircuitOnOff circuitOnOff = Settings.CircuitOnOff.Off;
                        ushort address = 0;
                        if (i is 1)
                        {
                            circuitOnOff = km.CircuitBOnOff;
                            address = 0x2300;
                        }
                        else if (i is 2)
                        {
                            circuitOnOff = km.CircuitCOnOff;
                            address = 0x2302;
                        }
                        else if (i is 3)
                        {
                            circuitOnOff = km.CircuitDOnOff;
                            address = 0x2304;
                        }

                        // Same layout as the phase and wire write: a zero high word, then the
                        // on/off value.
                        ushort[] circuitUnitWriteData = [0, (ushort)circuitOnOff];

                        var resultCircuitUnit = await modbusCommunicationService.WriteValuesAsyncKeepingConnection(km.IpAddress, (byte)1, address, (ushort)circuitUnitWriteData.Length, circuitUnitWriteData, cancelId);
                        if (resultCircuitUnit.IsAnyErrorOccured)
                        {
                            return resultCircuitUnit;
                        }
                    }
                }

                // The same 0x9900 pair as OrderToSoftwareReset, sent only after every write
                // succeeded.
                var resultReset = await modbusCommunicationService.OrderAsyncKeepingConnection(km.IpAddress, 1, 0xFFFF, 0x9900, cancelId);
                if (resultReset.IsAnyErrorOccured)
                {
                    return resultReset;
                }

                // Same disconnect handling as the other methods: success clears isConnected, while
                // failure returns four false flags and finally retries.
                isConnected = !modbusCommunicationService.Disconnect(km.IpAddress, cancelId);
                if (isConnected)
                {
                    return new(false, false, false, false);
                }

                // The wait runs only after a successful disconnect, so the call returns no earlier
                // than Km.EtherLinkupTimeAfterReset after the order.
                await Task.Delay(Km.EtherLinkupTimeAfterReset);

                return resultReset;
            }
            finally
            {
                if (isConnected)
                {
                    modbusCommunicationService.Disconnect(km.IpAddress, cancelId);
                }
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Writes the CT type and voltage-selected type for each valid, switched-on circuit and
        /// then the VT ratio, then sends the 0x9900 order, disconnects and waits. The wiring and
        /// on/off values come from km, not from the device, and they decide which unit ids are
        /// written.
        /// </summary>
        async Task<CommunicationResults> IKmCommunicationService.WriteSecondInitialSettingsWithoutConnectionOpen(Km km, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            bool isConnected = true;
            try
            {
                var resultClaim = await modbusCommunicationService.OrderAsyncKeepingConnection(km.IpAddress, 1, 0xFFFF, 0x0700, cancelId);
                if (resultClaim.IsAnyErrorOccured)
                {
                    return resultClaim;
                }

                var validUnitIds = Km.GetValidCircuitInfos(km.PhaseAndWireType);
                // Index 0 stands for circuit A, which has no on/off value, so it is written
                // whenever it is valid. Indexes 1 to 3 are true only for circuits B to D that are
                // set to On.
                List<bool> circuitOnOffs = [true,  //  index0 is dummy
                    km.CircuitBOnOff is Settings.CircuitOnOff.On, km.CircuitCOnOff is Settings.CircuitOnOff.On, km.CircuitDOnOff is Settings.CircuitOnOff.On];
                var voltageSelectedEnabled = Km.VoltageSelectedEnabled(km.PhaseAndWireType);

                // Each value becomes a two-word write with a zero high word, one array per circuit
                // in A to D order, so the validUnitIds index selects the matching array.
                List<ushort[]> ctTypeOfAllChannels = [[0, (ushort)km.CircuitACtType], [0, (ushort)km.CircuitBCtType], [0, (ushort)km.CircuitCCtType], [0, (ushort)km.CircuitDCtType]];
                List<ushort[]> voltageSelectedTypeOfAllChannels = [[0, (ushort)km.CircuitAVoltageSelectedType], [0, (ushort)km.CircuitBVoltageSelectedType], [0, (ushort)km.CircuitCVoltageSelectedType], [0, (ushort)km.CircuitDVoltageSelectedType]];

                // Unlike ReadInitialSettings, circuits that are off or invalid are skipped
                // entirely rather than filled with defaults. CT and voltage types go to each
                // circuit's own unit id.
                for (int i = 0; i < validUnitIds.Count; i++)
                {
                    if (validUnitIds[i].isValid && validUnitIds[i].number is byte targetUnitId)
                    {
                        if (circuitOnOffs[i])   //  If circuit is off, this field is used as default value (temporarily).
                        {
                            var ctTypeOfTargetChanel = ctTypeOfAllChannels[i];
                            var resultCtType = await modbusCommunicationService.WriteValuesAsyncKeepingConnection(km.IpAddress, targetUnitId, (ushort)0x2018, (ushort)ctTypeOfTargetChanel.Length, ctTypeOfTargetChanel, cancelId);
                            if (resultCtType.IsAnyErrorOccured)
                            {
                                return resultCtType;
                            }

                            // The voltage-selected type is written only when the wiring enables
                            // it, matching the read in ReadInitialSettings.
                            if (voltageSelectedEnabled)
                            {
                                var voltageSelectedTypeOfTargetChanel = voltageSelectedTypeOfAllChannels[i];
                                var resultVoltageSelectedType = await modbusCommunicationService.WriteValuesAsyncKeepingConnection(km.IpAddress, targetUnitId, (ushort)0x2012, (ushort)voltageSelectedTypeOfTargetChanel.Length, voltageSelectedTypeOfTargetChanel, cancelId);
                                if (resultVoltageSelectedType.IsAnyErrorOccured)
                                {
                                    return resultVoltageSelectedType;
                                }
                            }
                        }
                    }
                }

                // Int32To4BytesWriteData splits the VT ratio into high and low words, which are
                // written to unit 1 at 0x220E, the address ReadInitialSettings reads it from.
                var writeVtRatioData = Int32To4BytesWriteData(km.VtRatio.Value);
                var resultVtRatio = await modbusCommunicationService.WriteValuesAsyncKeepingConnection(km.IpAddress, (byte)1, (ushort)0x220E, (ushort)writeVtRatioData.Length, writeVtRatioData, cancelId);
                if (resultVtRatio.IsAnyErrorOccured)
                {
                    return resultVtRatio;
                }

                // The order is sent only after every circuit write and the VT ratio write
                // succeeded.
                var resultReset = await modbusCommunicationService.OrderAsyncKeepingConnection(km.IpAddress, 1, 0xFFFF, 0x9900, cancelId);
                if (resultReset.IsAnyErrorOccured)
                {
                    return resultReset;
                }

                isConnected = !modbusCommunicationService.Disconnect(km.IpAddress, cancelId);
                if (isConnected)
                {
                    return new(false, false, false, false);
                }

                await Task.Delay(Km.EtherLinkupTimeAfterReset);

                return resultReset;
            }
            finally
            {
                if (isConnected)
                {
                    modbusCommunicationService.Disconnect(km.IpAddress, cancelId);
                }
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Reads the status word at 0x2408 of unit 1 through ReadValuesAsync, the variant without
        /// KeepingConnection, and opens or closes nothing itself.
        /// </summary>
        async Task<CommunicationResults<KmStatus?>> IKmCommunicationService.ReadStatus(Km km, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            try
            {
                const ushort readNumOfByte = 2;
                // On an error or a short reply, the status part is default(KmStatus) instead of
                // one built from the reply.
                var result = await modbusCommunicationService.ReadValuesAsync(km.IpAddress, 1, 0x2408, readNumOfByte, cancelId);
                if (result.IsAnyErrorOccured || result.Option.Length != readNumOfByte)
                {
                    return new(result, default(KmStatus));
                }

                // KmStatus is built from word 1 only, the low word of the two read.
                return new(result, new(result.Option[1]));
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// On a connection the caller keeps open, reads every entry in measurementsSource and then
        /// the status word, and returns the values as formatted strings plus a KmStatus. The first
        /// failed read ends the call with that read's result and no data. Each value is placed into
        /// one of the 26 slots below by matching the measurement's name.
        /// </summary>
        async Task<CommunicationResults<(KmMonitoringMeasurements measurementsSource, KmStatus status)?>> IKmCommunicationService.ReadMeasurementsAndStatusKeepingConnection(IPAddress ipAddress, IReadOnlyList<KmMeasurements> measurementsSource, Guid cancelId)
        {
            // Slots that measurementsSource does not cover stay null and are passed to
            // KmMonitoringMeasurements as null.
            string? v1 = null;
            string? v2 = null;
            string? v3 = null;
            string? v1v2 = null;
            string? v1v3 = null;
            string? v2v3 = null;
            string? i1CircuitA = null;
            string? i2CircuitA = null;
            string? i3CircuitA = null;
            string? activePowerCircuitA = null;
            string? powerFactorCircuitA = null;
            string? i1CircuitB = null;
            string? i2CircuitB = null;
            string? i3CircuitB = null;
            string? activePowerCircuitB = null;
            string? powerFactorCircuitB = null;
            string? i1CircuitC = null;
            string? i2CircuitC = null;
            string? i3CircuitC = null;
            string? activePowerCircuitC = null;
            string? powerFactorCircuitC = null;
            string? i1CircuitD = null;
            string? i2CircuitD = null;
            string? i3CircuitD = null;
            string? activePowerCircuitD = null;
            string? powerFactorCircuitD = null;

            IsInCommunicationProcess = true;
            try
            {
                const ushort readNumOfByte = 2;
                CommunicationResults<ushort[]> result;

                // Entries are read one at a time in list order; an empty list goes straight to the
                // status read.
                foreach (var measurement in measurementsSource)
                {
                    var address = (ushort)measurement.Id;
                    var index = (byte)measurement.Symbol.ChannelIndex;
                    // Each measurement's Id is its register address and its channel index is the
                    // unit id. Both are narrowed by cast, Id to 16 bits and the channel index to
                    // 8.
                    result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(ipAddress, index, address, readNumOfByte, cancelId);
                    if (result.IsAnyErrorOccured || result.Option.Length != readNumOfByte)
                    {
                        return new(result, default((KmMonitoringMeasurements measurementsSource, KmStatus status)?));
                    }
                    var decimalPlace = KmFeaturesSource.GetDecimalPlace(measurement);
                    // The two words are joined high word first into one 32-bit integer, as with
                    // the VT ratio, and passed with the measurement's decimal place to
                    // ToDecimalValue.
                    var valueAsDouble = IntegerHelper.ToDecimalValue((result.Option[0] << 16) + result.Option[1], decimalPlace);
                    // The N format uses the current culture's separators and the measurement's
                    // decimal count: 1234.5 with two places shows as "1,234.50" under an English
                    // culture.
                    var valueAsString = valueAsDouble.ToString($"N{decimalPlace}");

                    // Circuit membership is a substring test of the name against the resource
                    // strings, so names and resources must be in the same language.
                    var isCircuitA = measurement.Name.Contains(Resources.CircuitA);
                    var isCircuitB = measurement.Name.Contains(Resources.CircuitB);
                    var isCircuitC = measurement.Name.Contains(Resources.CircuitC);
                    var isCircuitD = measurement.Name.Contains(Resources.CircuitD);

                    // Voltages must match the whole name exactly, while currents, active power and
                    // power factor match by substring and are then sorted by circuit. A name that
                    // matches none of these tests is read but discarded, and a repeated name
                    // overwrites the earlier value.
                    if (measurement.Name == KmMeasurementValuesResources.Voltage1)
                    {
                        v1 = valueAsString;
                    }
                    else if (measurement.Name == KmMeasurementValuesResources.Voltage2)
                    {
                        v2 = valueAsString;
                    }
                    else if (measurement.Name == KmMeasurementValuesResources.Voltage3)
                    {
                        v3 = valueAsString;
                    }
                    else if (measurement.Name == KmMeasurementValuesResources.Voltage1to2)
                    {
                        v1v2 = valueAsString;
                    }
                    else if (measurement.Name == KmMeasurementValuesResources.Voltage1to3)
                    {
                        v1v3 = valueAsString;
                    }
                    else if (measurement.Name == KmMeasurementValuesResources.Voltage2to3)
                    {
                        v2v3 = valueAsString;
                    }
                    else if (measurement.Name.Contains(KmMeasurementValuesResources.Current1))
                    {
                        // Circuit tests run from A to D and the first match wins; a name with no
                        // circuit text is dropped.
                        if (isCircuitA)
                        {
                            i1CircuitA = valueAsString;
                        }
                        else if (isCircuitB)
                        {
                            i1CircuitB = valueAsString;
                        }
                        else if (isCircuitC)
                        {
                            i1CircuitC = valueAsString;
                        }
                        else if (isCircuitD)
                        {
                            i1CircuitD = valueAsString;
                        }
                    }
                    else if (measurement.Name.Contains(KmMeasurementValuesResources.Current2))
                    {
                        if (isCircuitA)
                        {
                            i2CircuitA = valueAsString;
                        }
                        else if (isCircuitB)
                        {
                            i2CircuitB = valueAsString;
                        }
                        else if (isCircuitC)
                        {
                            i2CircuitC = valueAsString;
                        }
                        else if (isCircuitD)
                        {
                            i2CircuitD = valueAsString;
                        }
                    }
                    else if (measurement.Name.Contains(KmMeasurementValuesResources.Current3))
                    {
                        if (isCircuitA)
                        {
                            i3CircuitA = valueAsString;
                        }
                        else if (isCircuitB)
                        {
                            i3CircuitB = valueAsString;
                        }
                        else if (isCircuitC)
                        {
                            i3CircuitC = valueAsString;
                        }
                        else if (isCircuitD)
                        {
                            i3CircuitD = valueAsString;
                        }
                    }
                    else if (measurement.Name.Contains(KmMeasurementValuesResources.ActivePower))
                    {
                        if (isCircuitA)
                        {
                            activePowerCircuitA = valueAsString;
                        }
                        else if (isCircuitB)
                        {
                            activePowerCircuitB = valueAsString;
                        }
                        else if (isCircuitC)
                        {
                            activePowerCircuitC = valueAsString;
                        }
                        else if (isCircuitD)
                        {
                            activePowerCircuitD = valueAsString;
                        }
                    }
                    else if (measurement.Name.Contains(KmMeasurementValuesResources.PowerFactor))
                    {
                        if (isCircuitA)
                        {
                            powerFactorCircuitA = valueAsString;
                        }
                        else if (isCircuitB)
                        {
                            powerFactorCircuitB = valueAsString;
                        }
                        else if (isCircuitC)
                        {
                            powerFactorCircuitC = valueAsString;
                        }
                        else if (isCircuitD)
                        {
                            powerFactorCircuitD = valueAsString;
                        }
                    }
                }

                // Status comes from unit 1 at 0x2408 on the same open connection, and is read only
                // after all measurements succeeded.
                result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(ipAddress, 1, 0x2408, readNumOfByte, cancelId);
                if (result.IsAnyErrorOccured || result.Option.Length != readNumOfByte)
                {
                    return new(result, default((KmMonitoringMeasurements measurementsSource, KmStatus status)?));
                }

                // Arguments follow the constructor's order: the six voltages, then current 1 to 3,
                // active power and power factor for circuits A to D in turn.
                KmMonitoringMeasurements kmMonitoringMeasurements = new(
                        v1, v2, v3, v1v2, v1v3, v2v3,
                        i1CircuitA, i2CircuitA, i3CircuitA, activePowerCircuitA, powerFactorCircuitA,
                        i1CircuitB, i2CircuitB, i3CircuitB, activePowerCircuitB, powerFactorCircuitB,
                        i1CircuitC, i2CircuitC, i3CircuitC, activePowerCircuitC, powerFactorCircuitC,
                        i1CircuitD, i2CircuitD, i3CircuitD, activePowerCircuitD, powerFactorCircuitD);
                // As in ReadStatus, only the low word builds the KmStatus.
                KmStatus kmStatus = new(result.Option[1]);

                // Success is reported with a fresh result rather than the status read's, and
                // carries both parts.
                return new(true, false, false, false, (kmMonitoringMeasurements, kmStatus));
            }
            catch (Exception)
            {
                // Exceptions propagate unchanged, and finally still clears the busy flag.
                throw;
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Sends the 0x9900 order to unit 1 with 0xFFFF through OrderAsync, the variant without
        /// KeepingConnection, and opens or closes nothing itself.
        /// </summary>
        async Task<CommunicationResults> IKmCommunicationService.OrderToSoftwareReset(IPAddress ipAddress, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            try
            {
                var results = await modbusCommunicationService.OrderAsync(ipAddress, 1, 0xFFFF, 0x9900, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                // On success the call returns only after Km.EtherLinkupTimeAfterReset has passed;
                // on error it returns at once without waiting.
                await Task.Delay(Km.EtherLinkupTimeAfterReset);

                return results;
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Sends the same order and waits the same time as OrderToSoftwareReset, but on a
        /// connection the caller already opened. This method then closes that connection:
        /// explicitly after a successful order, or in finally after an error, a throw or a failed
        /// disconnect.
        /// </summary>
        async Task<CommunicationResults> IKmCommunicationService.OrderToSoftwareResetWithoutConnectionOpen(IPAddress ipAddress, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            bool isConnected = true;
            try
            {
                var results = await modbusCommunicationService.OrderAsyncKeepingConnection(ipAddress, 1, 0xFFFF, 0x9900, cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }

                // The wait below runs only if this disconnect succeeded.
                isConnected = !modbusCommunicationService.Disconnect(ipAddress, cancelId);
                if (isConnected)
                {
                    return new(false, false, false, false);
                }

                await Task.Delay(Km.EtherLinkupTimeAfterReset);

                return results;
            }
            finally
            {
                if (isConnected)
                {
                    modbusCommunicationService.Disconnect(ipAddress, cancelId);
                }
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Reads the tariff settings and the CT conversion factor over its own connection and
        /// stores them in km once both reads and the disconnect succeed. It returns the conversion
        /// factor read's result.
        /// </summary>
        async Task<CommunicationResults> IKmCommunicationService.ReadOptionalSettings(Km km, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            bool isConnected = false;
            try
            {
                isConnected = await modbusCommunicationService.ConnectAsync(km.IpAddress, cancelId);
                if (!isConnected)
                {
                    return new(false, false, false, false);
                }
                const ushort readTariffNumOfData = 4;
                const byte targetUnitId = 1;
                // The tariff area is four words: word 1 is the on/off value and word 3 the current
                // tariff. Words 0 and 2 are ignored, matching the zero high words that
                // WriteOptionalSettingsWithoutConnectionOpen writes.
                var result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(km.IpAddress, targetUnitId, 0x221A, readTariffNumOfData, cancelId);
                if (result.IsAnyErrorOccured || result.Option.Length != readTariffNumOfData)
                {
                    return result;
                }
                var currentTariffOnOff = (Settings.TariffOnOff)result.Option[1];
                var currentCurrentTariff = (Settings.CurrentTariffs)result.Option[3];

                const ushort readCtNumOfData = 2;
                result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(km.IpAddress, targetUnitId, 0x2210, readCtNumOfData, cancelId);
                if (result.IsAnyErrorOccured || result.Option.Length != readCtNumOfData)
                {
                    return result;
                }
                // Joined high word first into one int, as the VT ratio is; words 0x0000 and 0x0005
                // give 5.
                var currentCtConversionFactorValue = (result.Option[0] << 16) + result.Option[1];

                isConnected = !modbusCommunicationService.Disconnect(km.IpAddress, cancelId);
                if (isConnected)
                {
                    return new(false, false, false, false);
                }

                // All three assignments come after the disconnect, so a failed call leaves the
                // tariff and conversion factor untouched.
                km.TariffOnOff = currentTariffOnOff;
                km.CurrentTariff = currentCurrentTariff;
                km.ConversionFactor.SetValue(currentCtConversionFactorValue);

                return result;
            }
            finally
            {
                if (isConnected)
                {
                    modbusCommunicationService.Disconnect(km.IpAddress, cancelId);
                }
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Writes tariff on/off, current tariff and CT conversion factor on a connection the caller
        /// already opened, then sends the 0x9900 order, disconnects and waits. Like the
        /// initial-settings writes, it begins with order 0x0700 and stops at the first step that
        /// reports an error.
        /// </summary>
        async Task<CommunicationResults> IKmCommunicationService.WriteOptionalSettingsWithoutConnectionOpen(Km km, Guid cancelId)
        {
            IsInCommunicationProcess = true;

            bool isConnected = true;
            try
            {
                var resultClaim = await modbusCommunicationService.OrderAsyncKeepingConnection(km.IpAddress, 1, 0xFFFF, 0x0700, cancelId);
                if (resultClaim.IsAnyErrorOccured)
                {
                    return resultClaim;
                }

                // Two two-word values in one write, each with a zero high word, laid out the way
                // ReadOptionalSettings reads them from 0x221A.
                ushort[] tariffWriteData = [0, (ushort)km.TariffOnOff, 0, (ushort)km.CurrentTariff];

                var resultTariff = await modbusCommunicationService.WriteValuesAsyncKeepingConnection(km.IpAddress, (byte)1, (ushort)0x221A, (ushort)tariffWriteData.Length, tariffWriteData, cancelId);
                if (resultTariff.IsAnyErrorOccured)
                {
                    return resultTariff;
                }

                // Int32To4BytesWriteData splits the factor into high then low word, the inverse of
                // how ReadOptionalSettings joins them at 0x2210.
                var writeConversionFactorData = Int32To4BytesWriteData(km.ConversionFactor.Value);
                var resultCtRatio = await modbusCommunicationService.WriteValuesAsyncKeepingConnection(km.IpAddress, (byte)1, (ushort)0x2210, (ushort)writeConversionFactorData.Length, writeConversionFactorData, cancelId);
                if (resultCtRatio.IsAnyErrorOccured)
                {
                    return resultCtRatio;
                }

                var resultReset = await modbusCommunicationService.OrderAsyncKeepingConnection(km.IpAddress, 1, 0xFFFF, 0x9900, cancelId);
                if (resultReset.IsAnyErrorOccured)
                {
                    return resultReset;
                }

                isConnected = !modbusCommunicationService.Disconnect(km.IpAddress, cancelId);
                if (isConnected)
                {
                    return new(false, false, false, false);
                }

                await Task.Delay(Km.EtherLinkupTimeAfterReset);

                return resultReset;
            }
            finally
            {
                if (isConnected)
                {
                    modbusCommunicationService.Disconnect(km.IpAddress, cancelId);
                }
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Reads one measurement on a connection the caller keeps open and returns it as a number
        /// rather than a formatted string. Address, unit id and word joining follow
        /// ReadMeasurementsAndStatusKeepingConnection.
        /// </summary>
        async Task<CommunicationResults<double?>> IKmCommunicationService.ReadMeasurementsValueKeepingConnection(IPAddress ipAddress, KmMeasurements targetMeasurements, Guid cancelId)
        {
            IsInCommunicationProcess = true;
            try
            {
                var address = (ushort)targetMeasurements.Id;
                var index = (byte)targetMeasurements.Symbol.ChannelIndex;
                const ushort readNumOfByte = 2;
                var result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(ipAddress, index, address, readNumOfByte, cancelId);
                if (result.IsAnyErrorOccured || result.Option.Length != readNumOfByte)
                {
                    // Errors and short replies give a null value alongside the read's result.
                    return new(result, default(double?));
                }
                var decimalPlace = KmFeaturesSource.GetDecimalPlace(targetMeasurements);
                var valueAsDouble = IntegerHelper.ToDecimalValue((result.Option[0] << 16) + result.Option[1], decimalPlace);
                return new(result, valueAsDouble);
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Reads the same status word at 0x2408 as ReadStatus, but through the KeepingConnection
        /// variant, for a caller that holds the connection open.
        /// </summary>
        async Task<CommunicationResults<KmStatus?>> IKmCommunicationService.ReadStatusKeepingConnection(Km km, Guid cancelId)
        {
            IsInCommunicationProcess = true;
            try
            {
                const ushort readNumOfByte = 2;
                var result = await modbusCommunicationService.ReadValuesAsyncKeepingConnection(km.IpAddress, 1, 0x2408, readNumOfByte, cancelId);
                if (result.IsAnyErrorOccured || result.Option.Length != readNumOfByte)
                {
                    return new(result, default(KmStatus));
                }

                return new(result, new(result.Option[1]));
            }
            finally
            {
                IsInCommunicationProcess = false;
            }
        }

        /// <summary>
        /// Forwards to the Modbus service. Operations here pass their cancelId to every Modbus
        /// call, so the Guid given here must be the one the operation was started with.
        /// </summary>
        void IKmCommunicationService.Cancel(Guid cancelId)
        {
            modbusCommunicationService.Cancel(cancelId);
        }

        /// <summary>
        /// Stores the value before raising the event, so handlers that read
        /// IsInCommunicationProcess see the new state. The event is raised even when the value did
        /// not change.
        /// </summary>
        private void ChangeIsInCommunicationProcess(bool value)
        {
            isInCommunicationProcess = value;
            OnIsInCommunicationProcessChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Splits a 32-bit int into two 16-bit words, high word first: 100000 becomes 0x0001 and
        /// 0x86A0. This is the reverse of the (high &lt;&lt; 16) + low join used by the read
        /// methods.
        /// </summary>
        private static ushort[] Int32To4BytesWriteData(int souceValue)
        {
            // Masking with a uint literal widens the expression to long. For -1 the high word is
            // still 0xFFFF after the shift, so -1 splits into 0xFFFF and 0xFFFF.
            ushort upperWord = (ushort)((souceValue & 0xffff_0000) >> 16);
            ushort lowerWord = (ushort)(souceValue & 0x0000_ffff); 
            return [upperWord, lowerWord];
        }
    }
}
