/*
 * Binds a K7GE device's IP address and slave address to the settings page, runs the communication
 * test and decides when the page may advance. Both address setters either write straight to the
 * device or, when the monitoring-device service asks for confirmation, open a confirmation popup
 * through the base class. Reading IpAddressBytes or SlaveAddress recomputes the shared duplicate
 * flags, so every binding refresh re-evaluates duplicates. The test result string gates
 * CanForward: any edit clears it, only a successful test writes the "OK" prefix, and the result is
 * saved on the device so a reopened page keeps it.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using System.ComponentModel;
using System.Net;
using IModbusRtuSlave = DDTool.Domain.MonitoringDevice.IModbusRtuSlave;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// A view-model for K7GE communication settings page.
    /// </summary>
    internal class CommunicationSettingsK7GEViewModel : CommunicationSettingsBaseViewModel
    {
        /// <summary>
        /// Communication service specific to K7.
        /// </summary>
        private readonly IK7geCommunicationService k7geCommunicationService;

        /// <summary>
        /// K7GE device.
        /// </summary>
        private readonly K7ge k7ge;

        /// <summary>
        /// View-model for communication feature.
        /// </summary>
        private readonly CommunicationViewModel communicationViewModel;

        /// <summary>
        /// View-model for opening communication setting popup.
        /// </summary>
        private readonly OpenCommunicationSettingsViewModel openCommunicationSettingsViewModel;

        /// <summary>
        /// Monitoring device.
        /// </summary>
        private IMonitoringDevice MonitoringDevice => this.k7ge;

        /// <summary>
        /// Modbus RTU slave.
        /// </summary>
        private IModbusRtuSlave ModbusRtuSlave => this.k7ge;

        /// <summary>
        /// Gets or sets the IP address in the form of byte array.
        /// </summary>
        public byte[] IpAddressBytes
        {
            // Every read by the binding re-runs CheckDuplicateIP first, so the duplicate flags
            // follow the current project state whenever the field is redrawn.
            get
            {
                CheckDuplicateIP();
                return this.MonitoringDevice.IpAddress.GetAddressBytes();
            }
            // IPAddress accepts 4 or 16 bytes and throws ArgumentException otherwise. In the
            // confirmation branch the device takes the address only on an Ok close, and
            // IsCheckShowPopupIPAddress keeps the duplicate highlight off until the popup close
            // handler clears it.
            set
            {
                var ipaddress = new IPAddress(value);
                if (this.monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation(this.MonitoringDevice, nameof(this.MonitoringDevice.IpAddress), ipaddress))
                {
                    ShowSettingsConfirmation(nameof(this.MonitoringDevice.IpAddress), ipaddress);
                    IsCheckShowPopupIPAddress = true;
                    this.RaisePropertyChanged(nameof(this.MonitoringDevice.IpAddress));
                    CheckDuplicateIP();
                }
                else
                {
                    this.MonitoringDevice.IpAddress = ipaddress;
                    ChangeIpAddress();
                    this.RaisePropertyChanged(nameof(this.IpAddressBytes));
                    // Clearing the result drops any "OK" prefix, so CanForward is then true only
                    // if IsCommunicationSettingsCompleted is already set; otherwise a new test is
                    // needed.
                    this.CommunicationTestResult = string.Empty;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Gets the slave addresses.
        /// </summary>
        public IEnumerable<int> SlaveAddresses => this.machineAndMonitoringDevicesService.GetValidSlaveAddresses(this.ModbusRtuSlave);

        /// <summary>
        /// Plain auto-property without its own notification. Both the SlaveAddress getter and
        /// CheckDuplicateIP overwrite it and raise the change themselves, so the shown value
        /// reflects whichever ran last; false marks a duplicate.
        /// </summary>
        public bool IsEnabledDuplicateAddress { get; set; } = true;

        /// <summary>
        /// Gets or sets the slave address.
        /// </summary>
        public int SlaveAddress
        {
            get
            {
                // First() throws on an empty list, so at least one valid slave address must exist.
                // When the list does not start at 1, address 1 is flagged: with list {2, 3, ...}
                // and the device on 1 the flag becomes false, and with the device on 2 it becomes
                // true.
                if(this.machineAndMonitoringDevicesService.GetValidSlaveAddresses(this.ModbusRtuSlave).ToArray().AsQueryable().First() != 1)
                {
                    if (this.ModbusRtuSlave.SlaveAddress.Value == 1)
                        IsEnabledDuplicateAddress = false;
                    else
                        IsEnabledDuplicateAddress = true;
                }
                else
                {
                    IsEnabledDuplicateAddress = true;
                }
                this.RaisePropertyChanged(nameof(IsEnabledDuplicateAddress));
                return this.ModbusRtuSlave.SlaveAddress.Value;
            }
            // Where a confirmation is needed, the device takes the value only when the popup is
            // closed with Ok.
            set
            {
                if (this.monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation(this.MonitoringDevice, nameof(this.SlaveAddress), value))
                {
                    ShowSettingsConfirmation(nameof(this.SlaveAddress), value);
                }
                else
                {
                    this.ModbusRtuSlave.SlaveAddress.SetValue(value);

                    this.RaisePropertyChanged(nameof(this.SlaveAddress));
                    // As with the IP, any slave address change invalidates an earlier test result.
                    this.CommunicationTestResult = string.Empty;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }

            }
        }

        /// <summary>
        /// Communication test result message.
        /// </summary>
        private string communicationTestResult = string.Empty;
        public string CommunicationTestResult
        {
            get => this.communicationTestResult;
            set => this.SetProperty(ref this.communicationTestResult, value);
        }

        /// <summary>
        /// Gets the command which runs when the optional command button is clicked.
        /// </summary>
        private DelegateCommand optionalCommandClickedCommand;
        public DelegateCommand OptionalCommandClickedCommand
        {
            get
            {
                // Created once on first read and cached. The can-execute check reads
                // monitoringDeviceService.CanOperate each time the command is queried.
                return optionalCommandClickedCommand ??
                    (optionalCommandClickedCommand = new DelegateCommand(() => this.OnOptionalCommandClicked(), () => this.monitoringDeviceService.CanOperate));
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceContainer"></param>
        /// <param name="machineAndDeviceId"></param>
        internal CommunicationSettingsK7GEViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) : base(serviceContainer, machineAndDeviceId)
        {
            // The as-cast yields null both for an unknown id and for a device that is not a K7ge.
            // Either case throws, so the page can only be built for a K7GE entry.
            var device = this.projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?.MonitoringDevice as K7ge;
            if (device is null)
            {
                throw new ArgumentNullException();
            }

            this.k7ge = device;

            this.communicationViewModel = new CommunicationViewModel(serviceContainer, this.MonitoringDevice);
            this.openCommunicationSettingsViewModel = new OpenCommunicationSettingsViewModel(DDTool.Domain.MonitoringDevice.Models.K7GE);
            // Subscribed before the popup can be shown, so closing it always clears the popup
            // flags and re-runs the duplicate check.
            openCommunicationSettingsViewModel.CloseRequested += (s, e) => UpdateIsIpAddressTextBox();

            this.k7geCommunicationService= serviceContainer.GetItem<IK7geCommunicationService>();
            // IsCheckShowPopup is set before showing so that duplicate checks run by bindings
            // while the popup is open keep the IP field unhighlighted.
            if (this.MonitoringDevice.IsCommunicationSettingsCompleted == false)
            {
                IsCheckShowPopup = true;
                this.modalPopupService.ShowModalPopup(this, openCommunicationSettingsViewModel);
            }

            // Restores the message the last test saved on the device, so reopening the page keeps
            // an earlier "OK" and with it CanForward.
            if (k7ge.CommunicationTestResult != string.Empty)
                this.CommunicationTestResult = k7ge.CommunicationTestResult;
        }
        /// <summary>
        /// Runs when the settings popup closes. Both popup flags are cleared first, so
        /// CheckDuplicateIP can highlight the IP field again.
        /// </summary>
        public override void UpdateIsIpAddressTextBox()
        {
            IsCheckShowPopup = false;
            IsCheckShowPopupIPAddress = false;
            CheckDuplicateIP();
        }

        /// <summary>
        /// Sets default values to the communication settings.
        /// </summary>
        public override void SetDefaultValues()
        {
            // The device is marked incomplete and the result cleared only when the method reports
            // true. RaisePropertyChanged(null) then refreshes every binding, which re-runs the
            // getters and their duplicate checks.
            if (this.k7ge.SetDefaultValuesToCommunicationSettings())
            {
                this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                this.CommunicationTestResult = string.Empty;
            }

            this.RaisePropertyChanged(null);
        }

        /// <summary>
        /// Gets whether the application can go to next page or not.
        /// </summary>
        public override bool CanForward => (this.CommunicationTestResult.Length >= 2 && this.CommunicationTestResult.Substring(0, 2) == "OK") || this.MonitoringDevice.IsCommunicationSettingsCompleted;

        /// <summary>
        /// Performs communication test.
        /// </summary>
        public override async void OnCommunicationTestClicked()
        {
            // Clearing first keeps CanForward false during the test unless the settings are
            // already marked completed.
            this.CommunicationTestResult = string.Empty;

            var result = await this.communicationViewModel.ShowCommunicatingWith(async (cancelId) =>
            {
                // The slave address is narrowed to a byte. The cancel id comes from
                // ShowCommunicatingWith, so a cancel in its dialog reaches the service call.
                return await this.k7geCommunicationService.CommunicationTest(this.MonitoringDevice.IpAddress, (byte)this.ModbusRtuSlave.SlaveAddress.Value, cancelId);
            });
            RaisePropertyChanged(null);
            // Branches are tested in order. Canceled and Timeout store the message but leave
            // IsCommunicationSettingsCompleted as it was, while Invalid Response and NG clear it;
            // if no branch matches, the result stays empty.
            if (result.IsCanceled)
            {
                this.CommunicationTestResult = "Canceled";
                this.k7ge.CommunicationTestResult = this.CommunicationTestResult;
            }
            else if (result.IsTimeout)
            {
                this.CommunicationTestResult = "Timeout";
                this.k7ge.CommunicationTestResult = this.CommunicationTestResult;
            }
            else if (result.IsInvalidResponse)
            {
                this.CommunicationTestResult = "Invalid Response";
                this.k7ge.CommunicationTestResult = this.CommunicationTestResult;
                this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
            }
            else if (result.IsSucceeded && !(result.Option.Item1.HasValue && result.Option.Item2.HasValue && result.Option.Item3.HasValue))
            {
                // Reached when the call succeeded but at least one of the three option values is
                // missing.
                this.CommunicationTestResult = "NG";
                this.k7ge.CommunicationTestResult = this.CommunicationTestResult;
                this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                this.ShowCommunicationConfirmationNG(CommunicationConfirmContents.Completed);
            }
            else if (result.Option.Item2.HasValue && result.Option.Item3.HasValue)
            {
                // HasValue was checked in the condition, so ?? default only unwraps the value.
                var ma = result.Option.Item2 ?? default;
                var mi = result.Option.Item3 ?? default;
                this.k7ge.SetVersion(ma, mi);
                // The message starts with "OK", which is what CanForward checks in its first two
                // characters; "NG", "Timeout" or an empty string fail that check. A missing
                // Description attribute leaves that part empty.
                this.CommunicationTestResult = "OK : " + this.k7ge.Model.GetAttributeOfType<DescriptionAttribute>()?.Description + " Ver." + this.k7ge.Version;
                this.k7ge.CommunicationTestResult = this.CommunicationTestResult;
            }
            this.RaisePropertyChanged(nameof(this.CanForward));
        }

        private void ShowCommunicationConfirmationNG(CommunicationConfirmContents confirmContent)
        {
            var vm = new CommunicationNGViewModel(confirmContent);
            this.modalPopupService.ShowModalPopup(this, vm);
        }

        private void OnOptionalCommandClicked()
        {
            var vm = new ModbusOptionalCommandViewModel(this.modbusCommunicationService, this.MonitoringDevice, DDTool.Domain.MonitoringDevice.Models.K7GE);
            // After the popup closes, all bindings are refreshed so the page shows whatever state
            // the device is left in.
            vm.CloseRequested += (s, e) => this.RaisePropertyChanged(null);
            this.modalPopupService.ShowModalPopup(this, vm);
        }

        /// <summary>
        /// Check duplicated IP address
        /// </summary>
        private void CheckDuplicateIP()
        {
            var list = projectService.Project.MachineAndMonitoringDevices.Items.Where(p=>p.Id != machineAndDeviceId);
            // Substring(0, 2) needs model names of at least two characters. Only these prefixes
            // are compared: when both begin with "K7", the pair is skipped, so two K7 devices
            // sharing an IP raise no flag.
            string ModelName = k7ge.ModelName.ToString().Substring(0,2);
            foreach (MachineAndMonitoringDevice machineAndMD in list)
            {
                string DeviceModelName = machineAndMD.MonitoringDevice.ModelName.ToString().Substring(0, 2);
                // A fresh IPAddress built from this device's bytes; IPAddress.Equals compares the
                // addresses by value.
                IPAddress newIP = new IPAddress(MonitoringDevice.IpAddress.GetAddressBytes());
                if (!(ModelName.Contains("K7") && DeviceModelName.Contains("K7"))) //K7 means K7GE or K7TM or K713EX, K712EX.
                {
                    if (machineAndMD.MonitoringDevice.IpAddress.Equals(newIP))
                    {
                        IsEnabledDuplicateAddress = false;
                        IsIpAddressTextBox = true;
                        // Stopping at the first match keeps the flags set, since a later
                        // non-matching entry would reset them. If no entry is compared, the flags
                        // keep their previous values.
                        break;
                    }
                    else
                    {
                        IsEnabledDuplicateAddress = true;
                        IsIpAddressTextBox = false;
                    }
                }
            }
            // While either popup is pending the highlight is forced off, even when a duplicate was
            // found.
            if (IsCheckShowPopup || IsCheckShowPopupIPAddress)
                IsIpAddressTextBox = false;
            RaisePropertyChanged(nameof(IsEnabledDuplicateAddress));
            RaisePropertyChanged(nameof(IsIpAddressTextBox));
        }
        /// <summary>
        /// Only an Ok close applies the change through ModifyCommunicationSettings, checks the
        /// slave address against the addresses valid after it, and clears the result. The
        /// property and the IP address are raised in either case so the view reloads the device's
        /// values.
        /// </summary>
        public override void OnConfirmationClosed(PopupWindowCloseEvnetArgs args, string propertyName, object value)
        {
            if (args?.CloseReason == CloseReasons.Ok)
            {
                this.monitoringDeviceService.ModifyCommunicationSettings(this.MonitoringDevice, propertyName, value);
                ChangeIpAddress();
                this.CommunicationTestResult = string.Empty;
            }

            this.RaisePropertyChanged(propertyName);
            this.RaisePropertyChanged(nameof(this.IpAddressBytes));
        }
        private void ChangeIpAddress()
        {
            // Reading SlaveAddress runs its getter, which also updates IsEnabledDuplicateAddress.
            // FirstOrDefault gives 0 for an empty list, and the assignment goes through the
            // setter, so it may open a confirmation.
            if (!SlaveAddresses.Contains(SlaveAddress))
            {
                SlaveAddress = SlaveAddresses.FirstOrDefault();
            }
            RaisePropertyChanged(nameof(SlaveAddresses));
        }
        /// <summary>
        /// Set true by CheckDuplicateIP when another device outside the both-K7 exemption has the
        /// same IP, and forced false while a popup is pending.
        /// </summary>
        public bool IsIpAddressTextBox { get; set; }
        /// <summary>
        /// True from construction while the initial settings popup is open, until
        /// UpdateIsIpAddressTextBox clears it.
        /// </summary>
        public bool IsCheckShowPopup { get; set; }
        /// <summary>
        /// True from an IP change that needed confirmation until the popup close handler clears it.
        /// </summary>
        public bool IsCheckShowPopupIPAddress { get; set; }
    }
}
