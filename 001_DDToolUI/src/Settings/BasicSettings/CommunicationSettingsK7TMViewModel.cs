/*
 * Drives the communication settings page for a K7TM device: IP and slave address editing,
 * duplicate-address flags, the communication test and the forward gate. Address setters either
 * write to the device directly or open a base-class confirmation popup, and every successful edit
 * clears the test result. Getters for the IP and slave address refresh the duplicate flags, which
 * several members write. Unlike the K7GE page, the test message is kept only in this view-model,
 * so a new instance starts with an empty result.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7TM;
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
    /// A view-model for K7TM communication settings page.
    /// </summary>
    internal class CommunicationSettingsK7TMViewModel : CommunicationSettingsBaseViewModel
    {
        /// <summary>
        /// Gets whether the application can go to next page or not.
        /// </summary>
        public override bool CanForward => CanForwardPage();
        /// <summary>
        /// Communication service specific to K7.
        /// </summary>
        private readonly IK7tmCommunicationService communicationService;

        /// <summary>
        /// K7TM device.
        /// </summary>
        private readonly K7tm device;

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
        private IMonitoringDevice MonitoringDevice => this.device;

        /// <summary>
        /// Modbus RTU slave.
        /// </summary>
        private IModbusRtuSlave ModbusRtuSlave => this.device;
        /// <summary>
        /// True while the initial settings popup is open; cleared in UpdateIsIpAddressTextBox.
        /// </summary>
        public bool IsCheckShowPopup { get; set; }
        /// <summary>
        /// True after an IP edit that needed confirmation, until the popup close handler clears it.
        /// </summary>
        public bool IsCheckShowPopupIPAddress { get; set; }

        /// <summary>
        /// Gets or sets the IP address in the form of byte array.
        /// </summary>
        public byte[] IpAddressBytes
        {
            // Each binding read re-runs the duplicate check before returning the device's bytes.
            get
            {
                CheckDuplicateIP();
                return this.MonitoringDevice.IpAddress.GetAddressBytes();
            }
            // IPAddress throws ArgumentException unless given 4 or 16 bytes. The confirmation
            // branch leaves the address to an Ok close and marks the IP popup as pending, which
            // keeps the duplicate highlight off.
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
                    // With the result cleared, CanForward depends only on
                    // IsCommunicationSettingsCompleted until a new test passes.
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
        /// Written by both the SlaveAddress getter and CheckDuplicateIP, each raising the change
        /// itself; false marks a duplicate.
        /// </summary>
        public bool IsEnabledDuplicateAddress { get; set; } = true;


        /// <summary>
        /// Gets or sets the slave address.
        /// </summary>
        public int SlaveAddress
        {
            get
            {
                // First() throws if no valid slave address exists. If the list's first entry is
                // not 1, a device set to 1 is flagged: list {3, 4, ...} with address 1 gives
                // false, and any listed address gives true.
                if (this.machineAndMonitoringDevicesService.GetValidSlaveAddresses(this.ModbusRtuSlave).ToArray().AsQueryable().First() != 1)
                { 
                    if(this.ModbusRtuSlave.SlaveAddress.Value == 1)
                        IsEnabledDuplicateAddress = false;
                    else
                        IsEnabledDuplicateAddress = true;
                }
                else
                {
                    IsEnabledDuplicateAddress = true;
                }
                RaisePropertyChanged(nameof(IsEnabledDuplicateAddress));
                return this.ModbusRtuSlave.SlaveAddress.Value;
            }
            set
            {
                // Where a confirmation is needed, the device takes the value only on an Ok close.
                if (this.monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation(this.MonitoringDevice, nameof(this.SlaveAddress), value))
                {
                    ShowSettingsConfirmation(nameof(this.SlaveAddress), value);
                }
                else
                {
                    this.ModbusRtuSlave.SlaveAddress.SetValue(value);
                    this.RaisePropertyChanged(nameof(this.SlaveAddress));
                    this.CommunicationTestResult = string.Empty;
                    // CanForward is raised explicitly because it is computed from the result and
                    // has no notification of its own.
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
                // Built lazily once; CanOperate is re-read whenever the command's can-execute
                // state is queried.
                return optionalCommandClickedCommand ??
                    (optionalCommandClickedCommand = new DelegateCommand(() => this.OnOptionalCommandClicked(), () => this.monitoringDeviceService.CanOperate));
            }
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceContainer"></param>
        /// <param name="machineAndDeviceId"></param>
        internal CommunicationSettingsK7TMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) : base(serviceContainer, machineAndDeviceId)
        {
            // The service is fetched before the device lookup; a missing device still throws
            // afterwards.
            this.communicationService = serviceContainer.GetItem<IK7tmCommunicationService>();

            // Null for an unknown id or a device that is not a K7tm, and both cases throw
            // ArgumentNullException.
            var device = this.projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?.MonitoringDevice as K7tm;
            if (device is null)
            {
                throw new ArgumentNullException();
            }

            this.device = device;
            this.communicationViewModel = new CommunicationViewModel(serviceContainer, this.MonitoringDevice);
            this.openCommunicationSettingsViewModel = new OpenCommunicationSettingsViewModel(DDTool.Domain.MonitoringDevice.Models.K7TM);
            // Subscribed before the popup opens, so its close always resets the popup flags and
            // rechecks duplicates.
            openCommunicationSettingsViewModel.CloseRequested += (s, e) => UpdateIsIpAddressTextBox();
            

            // The flag is set before showing, so duplicate checks during the popup do not
            // highlight the IP field.
            if (this.MonitoringDevice.IsCommunicationSettingsCompleted == false)
            {
                IsCheckShowPopup = true;
                this.modalPopupService.ShowModalPopup(this, openCommunicationSettingsViewModel);
            }
        }
        private bool CanForwardPage()
        {
            // The length guard keeps Substring from throwing on an empty result. "OK : ..."
            // passes, while "NG" and "Timeout" fail unless the device is already marked completed.
            return (this.CommunicationTestResult.Length >= 2 && this.CommunicationTestResult.Substring(0, 2) == "OK") || this.MonitoringDevice.IsCommunicationSettingsCompleted;
        }

        /// <summary>
        /// Sets default values to the communication settings.
        /// </summary>
        public override void SetDefaultValues()
        {
            // Only a true return marks the device incomplete and clears the result;
            // RaisePropertyChanged(null) then refreshes every binding.
            if (this.device.SetDefaultValuesToCommunicationSettings())
            {
                this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                this.CommunicationTestResult = string.Empty;
            }

            this.RaisePropertyChanged(null);
        }
        /// <summary>
        /// True when CheckDuplicateIP finds another non-exempt device with the same IP; forced
        /// false while a popup is pending.
        /// </summary>
        public bool IsIpAddressTextBox { get; set; }

        /// <summary>
        /// Check duplicated IP address
        /// </summary>
        private void CheckDuplicateIP()
        {
            var list = projectService.Project.MachineAndMonitoringDevices.Items.Where(p => p.Id != machineAndDeviceId);
            // Requires model names of at least two characters. Pairs where both prefixes contain
            // "K7" are skipped, so K7 devices may share an IP without a flag.
            string ModelName = device.ModelName.ToString().Substring(0, 2);
            foreach (MachineAndMonitoringDevice machineAndMD in list)
            {
                string DeviceModelName = machineAndMD.MonitoringDevice.ModelName.ToString().Substring(0, 2);
                // Copy of this device's address; Equals compares address bytes by value.
                IPAddress newIP = new IPAddress(MonitoringDevice.IpAddress.GetAddressBytes());
                if (!(ModelName.Contains("K7") && DeviceModelName.Contains("K7"))) //K7 means K7GE or K7TM or K713EX, K712EX.
                {
                    if (machineAndMD.MonitoringDevice.IpAddress.Equals(newIP))
                    {
                        IsEnabledDuplicateAddress = false;
                        IsIpAddressTextBox = true;
                        // Stopping here keeps the duplicate flags from being reset by later
                        // non-matching entries. If nothing is compared, the flags keep their prior
                        // values.
                        break;
                    }
                    else
                    {
                        IsEnabledDuplicateAddress = true;
                        IsIpAddressTextBox = false;
                    }
                }
            }
            // A pending popup overrides any detected duplicate for the highlight.
            if (IsCheckShowPopup || IsCheckShowPopupIPAddress)
                IsIpAddressTextBox = false;
            RaisePropertyChanged(nameof(IsEnabledDuplicateAddress));
            RaisePropertyChanged(nameof(IsIpAddressTextBox));
        }

        /// <summary>
        /// Popup close handler: clears both popup flags, then rechecks so a real duplicate can be
        /// highlighted again.
        /// </summary>
        public override void UpdateIsIpAddressTextBox() 
        {
            IsCheckShowPopup = false;
            IsCheckShowPopupIPAddress = false;
            CheckDuplicateIP();
        }
        /// <summary>
        /// Performs communication test.
        /// </summary>
        public override async void OnCommunicationTestClicked()
        {
            // Clearing first blocks CanForward during the test unless the settings are already
            // completed.
            this.CommunicationTestResult = string.Empty;

            var result = await this.communicationViewModel.ShowCommunicatingWith(async (cancelId) =>
            {
                // The cancel id from ShowCommunicatingWith lets the user's cancel stop the service
                // call; the slave address is cast to byte.
                return await this.communicationService.CommunicationTest(this.MonitoringDevice.IpAddress, (byte)this.ModbusRtuSlave.SlaveAddress.Value, cancelId);
            });
            // Refreshes all bindings once the communicating dialog returns, before the outcome is
            // evaluated.
            RaisePropertyChanged(null);
            // Checked in order. Canceled and Timeout leave IsCommunicationSettingsCompleted
            // unchanged; Invalid Response and NG clear it. An outcome that matches no branch
            // leaves the result empty.
            if (result.IsCanceled)
            {
                this.CommunicationTestResult = "Canceled";
            }
            else if (result.IsTimeout)
            {
                this.CommunicationTestResult = "Timeout";
            }
            else if (result.IsInvalidResponse)
            {
                this.CommunicationTestResult = "Invalid Response";
                this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
            }
            else if (result.IsSucceeded && !(result.Option.Item1.HasValue && result.Option.Item2.HasValue && result.Option.Item3.HasValue))
            {
                // Succeeded, but one or more of the three option values is missing.
                this.CommunicationTestResult = "NG";
                this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                this.ShowCommunicationConfirmationNG(CommunicationConfirmContents.Completed);
            }
            else if (result.Option.Item2.HasValue && result.Option.Item3.HasValue)
            {
                // Both values were checked with HasValue, so ?? default only unwraps them.
                var ma = result.Option.Item2 ?? default;
                var mi = result.Option.Item3 ?? default;
                this.device.SetVersion(ma, mi);
                // The "OK" prefix is what CanForward looks for; a missing Description attribute
                // leaves the model part empty.
                this.CommunicationTestResult = "OK : " + this.device.Model.GetAttributeOfType<DescriptionAttribute>()?.Description + " Ver." + this.device.Version;
            }
        }

        private void ShowCommunicationConfirmationNG(CommunicationConfirmContents confirmContent)
        {
            var vm = new CommunicationNGViewModel(confirmContent);
            // Opened only from the NG branch of the communication test.
            this.modalPopupService.ShowModalPopup(this, vm);
        }

        private void OnOptionalCommandClicked()
        {
            var vm = new ModbusOptionalCommandViewModel(this.modbusCommunicationService, this.MonitoringDevice, DDTool.Domain.MonitoringDevice.Models.K7TM);
            // Closing the popup refreshes every binding so the page shows the device's current
            // state.
            vm.CloseRequested += (s, e) => this.RaisePropertyChanged(null);
            this.modalPopupService.ShowModalPopup(this, vm);
        }
        public override void OnConfirmationClosed(PopupWindowCloseEvnetArgs args, string propertyName, object value)
        {
            // The change is applied, the slave address checked against the addresses valid after
            // it, and the result cleared only on an Ok close. The raises happen either way so the
            // view reloads the device's values.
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
            // Reading SlaveAddress also refreshes IsEnabledDuplicateAddress. FirstOrDefault yields
            // 0 for an empty list, and the assignment runs the setter, which may open a
            // confirmation.
            if (!SlaveAddresses.Contains(SlaveAddress))
            {
                SlaveAddress = SlaveAddresses.FirstOrDefault();
            }
            RaisePropertyChanged(nameof(SlaveAddresses));
        }
    }
}
