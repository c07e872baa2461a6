/*
 * Backs the settings page for a K7dd device: it edits the device's IP address and Modbus RTU slave
 * address, flags an IP address already held by another device in the project, and runs a
 * connection test. Each setter asks monitoringDeviceService whether the change needs confirmation;
 * if so a popup is shown, and OnConfirmationClosed applies the value through
 * ModifyCommunicationSettings when the user picks Ok. Any direct edit clears
 * CommunicationTestResult. CanForward stays false until that text starts with "OK" or the device
 * is already marked completed. The IpAddressBytes and SlaveAddress getters also recompute
 * IsEnabledDuplicateAddress, so reading them changes state.
 */
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Communication;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Common.Resources;
using System.ComponentModel;
using System.Net;

namespace DDTool.UI.Settings.BasicSettings
{
	internal class CommunicationSettingsK7ViewModel : CommunicationSettingsBaseViewModel
	{
		private readonly IK7ddCommunicationService k7ddCommunicationService;
		private readonly Domain.MonitoringDevice.K7DD.K7dd k7dd;
		private readonly CommunicationViewModel communicationViewModel;

        /// <summary>
        /// Written by the SlaveAddress getter and CheckDuplicateIP; the setter raises no
        /// notification, so each writer raises PropertyChanged itself.
        /// </summary>
        public bool IsEnabledDuplicateAddress { get; set; } = true;

        /// <summary>
        /// Evaluated on every read, so code that changes the test result must raise PropertyChanged
        /// for CanForward.
        /// </summary>
        public override bool CanForward { get { return CanForwardPage(); } }
		private Domain.MonitoringDevice.IMonitoringDevice MonitoringDevice { get { return k7dd; } }
		private Domain.MonitoringDevice.IModbusRtuSlave ModbusRtuSlave { get { return k7dd; } }
		/// <summary>
		/// Reading runs CheckDuplicateIP first, so every binding refresh re-evaluates the duplicate
		/// flags before the address bytes are returned.
		/// </summary>
		public byte[]? IpAddressBytes
		{
			get
			{
				CheckDuplicateIP();
				return this.MonitoringDevice.IpAddress.GetAddressBytes();
			}
			set
			{
				// The IPAddress constructor throws for null or for an array whose length is
				// neither 4 nor 16.
				var ip = new IPAddress(value!);

				if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation<Domain.MonitoringDevice.K7DD.K7dd>(MonitoringDevice, nameof(Domain.MonitoringDevice.K7DD.K7dd.IpAddress), ip))
				{
					this.ShowSettingsConfirmation(nameof(Domain.MonitoringDevice.K7DD.K7dd.IpAddress), ip);
					// Confirmation path: the address is left to an Ok close, and
					// IsCheckShowPopupIPAddress makes CheckDuplicateIP keep IsIpAddressTextBox
					// false while the popup is pending.
					IsCheckShowPopupIPAddress = true;
					RaisePropertyChanged(nameof(Domain.MonitoringDevice.K7DD.K7dd.IpAddress));
					CheckDuplicateIP();
                }
				else
				{
					MonitoringDevice.IpAddress = ip;
                    ChangeIpAddress();
                    RaisePropertyChanged(nameof(IpAddressBytes));
					// Clearing the result makes CanForward false unless
					// IsCommunicationSettingsCompleted is already set.
					this.CommunicationTestResult = string.Empty;
					RaisePropertyChanged(nameof(CanForward));
				}
			}
		}

		public IEnumerable<int> SlaveAddresses
		{
			get
			{
				// Fetched from the service on every read and never cached.
				return machineAndMonitoringDevicesService.GetValidSlaveAddresses(ModbusRtuSlave);
			}
		}
		public int SlaveAddress
		{
			get 
			{ 

                // Trace: if the valid list starts at 2 and the device holds 1, the flag becomes
                // false; if the device holds 3, or the list starts at 1, it becomes true.
                if (this.SlaveAddresses.ToArray().AsQueryable().First() != 1)
                {
                    if(this.ModbusRtuSlave.SlaveAddress.Value == 1)
                    {
                        IsEnabledDuplicateAddress = false;
                    }
                    else
                    {
                        IsEnabledDuplicateAddress = true;
                    }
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
				if(monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation<Domain.MonitoringDevice.K7DD.K7dd>(MonitoringDevice,nameof(Domain.MonitoringDevice.IModbusRtuSlave.SlaveAddress), value))
				{
                    // The device takes the value only when OnConfirmationClosed sees an Ok close.
                    this.ShowSettingsConfirmation(nameof(Domain.MonitoringDevice.IModbusRtuSlave.SlaveAddress), value);
                }
				else
				{
                    this.ModbusRtuSlave.SlaveAddress.SetValue(value);
                    this.RaisePropertyChanged(nameof(SlaveAddress));
                    this.CommunicationTestResult = string.Empty;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
			}
		}

		private string communicationTestResult = string.Empty;
		public string CommunicationTestResult
		{
			get { return communicationTestResult; }
			set { SetProperty(ref communicationTestResult, value); }
		}

		internal CommunicationSettingsK7ViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) : base(serviceContainer, machineAndDeviceId)
		{
			this.k7ddCommunicationService = serviceContainer.GetItem<IK7ddCommunicationService>();

			var k7dd = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?.MonitoringDevice as Domain.MonitoringDevice.K7DD.K7dd;
			// Throws when the id is not in the project or its device is not a K7dd.
			if (k7dd == null) throw new ArgumentNullException();

			this.k7dd = k7dd;

            // Wraps the test call in a communicating popup that supplies the cancel id.
            communicationViewModel = new CommunicationViewModel(serviceContainer, this.MonitoringDevice);
        }


		public override void SetDefaultValues()
		{
			// Only a true return clears the completed flag and the test result;
			// RaisePropertyChanged(null) refreshes every binding either way.
			if(this.k7dd.SetDefaultValuesToCommunicationSettings())
			{
				this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
				this.CommunicationTestResult = string.Empty;
			}
			RaisePropertyChanged(null);
		}

		private bool CanForwardPage()
		{
			// Example: "OK : <model> Ver.<version>" passes, while "NG", "Timeout" or an empty
			// string fail unless the device is already completed.
			return (this.CommunicationTestResult.Length >= 2 && this.CommunicationTestResult.Substring(0, 2) == "OK") || this.MonitoringDevice.IsCommunicationSettingsCompleted;
		}
		public bool IsIpAddressTextBox { get; set; }
		public bool IsCheckShowPopupIPAddress { get; set; }
        /// <summary>
        /// Compares this device's IP with every other device in the project. The first match sets
        /// IsEnabledDuplicateAddress false and IsIpAddressTextBox true and ends the loop; each
        /// compared device that does not match resets both. With no comparable devices, both flags
        /// keep their previous values.
        /// </summary>
        private void CheckDuplicateIP()
		{
			/// 重複するIPアドレス機器がMachineAndMonitoringDevicesリストに入っているか

            var machineAndMonitoringDevicesStatus = projectService.Project.MachineAndMonitoringDevices.Items
                .Where(p => p.Id != this.machineAndDeviceId)
                .ToList();

            string k7ddModel = k7dd.ModelName.ToString().Substring(0, 2);
            foreach (var machineAndMonitoringDeviceStatus in machineAndMonitoringDevicesStatus)
            {
                string modelPrefix = machineAndMonitoringDeviceStatus.MonitoringDevice.ModelName.ToString().Substring(0, 2);
                // The copy is compared with Equals, so only the address value counts, not the
                // object identity.
                var targetIpAddress = new IPAddress(MonitoringDevice.IpAddress.GetAddressBytes());

                // Two-character prefixes contain "K7" only when they equal it, so a pair is
                // compared unless both devices are K7 models.
                if (!k7ddModel.Contains("K7") || !modelPrefix.Contains("K7"))
                {
                    if (machineAndMonitoringDeviceStatus.MonitoringDevice.IpAddress.Equals(targetIpAddress))
                    {
                        IsEnabledDuplicateAddress = false;
                        IsIpAddressTextBox = true;
                        break;
                    }
                    IsEnabledDuplicateAddress = true;
                    IsIpAddressTextBox = false;
                }
            }

            if (IsCheckShowPopupIPAddress)
                IsIpAddressTextBox = false;

            RaisePropertyChanged(nameof(IsEnabledDuplicateAddress));
            RaisePropertyChanged(nameof(IsIpAddressTextBox));
        }
		/// <summary>
		/// Clears the pending-popup flag so that a duplicate can again set IsIpAddressTextBox.
		/// </summary>
		public override void UpdateIsIpAddressTextBox()
		{
			IsCheckShowPopupIPAddress = false;
			CheckDuplicateIP();
        }

        /// <summary>
        /// Canceled and Timeout leave IsCommunicationSettingsCompleted untouched; Invalid Response
        /// and NG clear it.
        /// </summary>
        public override async void OnCommunicationTestClicked()
		{
			this.CommunicationTestResult = string.Empty;
			var result = await this.communicationViewModel.ShowCommunicatingWith(async (cancelId) =>
			{
				return await this.k7ddCommunicationService.CommunicationTest(this.MonitoringDevice.IpAddress, (byte)this.ModbusRtuSlave.SlaveAddress.Value, cancelId);
			});
			RaisePropertyChanged(null);
			if (result.IsCanceled)
			{
				this.CommunicationTestResult = "Canceled";
				return;
			}
			else if (result.IsTimeout)
			{
				this.CommunicationTestResult = "Timeout";
				return;
			}
			else if (result.IsInvalidResponse)
			{
				this.CommunicationTestResult = "Invalid Response";
				this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
				return;
			}
			else if (result.IsSucceeded)
			{
				// A success that lacks any of the three option values counts as NG and shows the
				// NG popup.
				if (result.Option.Item1 == null || result.Option.Item2 == null || result.Option.Item3 == null)
				{
					this.CommunicationTestResult = "NG";
					this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
					this.ShowCommunicationConfirmationNG(CommunicationConfirmContents.Completed);
					return;
				}
			}

			// Only when both version parts are uint is the version stored and an "OK" text
			// written, which CanForwardPage accepts. Otherwise the result stays empty.
			if (result.Option.Item2 is uint ma)
			{
				if (result.Option.Item3 is uint mi)
				{ 
					this.k7dd.SetVersion(ma, mi);
					this.CommunicationTestResult = "OK : " + EnumHelper.GetAttributeOfType<DescriptionAttribute>(this.k7dd.Model)?.Description + " Ver." + this.k7dd.Version;
					RaisePropertyChanged(nameof(CanForward));
				}
			}
		}

		private void OnOptionalCommandClicked()
		{
			// The model is always K7 for this page.
			var viewModel = new ModalPopup.ModbusOptionalCommandViewModel(modbusCommunicationService, MonitoringDevice, Domain.MonitoringDevice.Models.K7DD);
			viewModel.CloseRequested += (s, e) =>
			{
				// Refreshes every binding after the popup closes, since the popup may have changed
				// the device.
				RaisePropertyChanged(null);
			};
			modalPopupService.ShowModalPopup(this, viewModel);
		}

		private void ShowCommunicationConfirmationNG(CommunicationConfirmContents confirmContent)
		{
			var viewModel = new CommunicationNGViewModel(confirmContent);
			modalPopupService.ShowModalPopup(this, viewModel);
		}

		public override void OnConfirmationClosed(PopupWindowCloseEvnetArgs? args, string propertyName, object? value)
		{
			// Only Ok applies the value and checks the slave address against the addresses valid
			// after it; any other reason, or null args, leaves the device as it is. The property
			// and the IP address are still re-raised so the view reloads them.
			if (args?.CloseReason == CloseReasons.Ok)
			{
				this.monitoringDeviceService.ModifyCommunicationSettings<Domain.MonitoringDevice.K7DD.K7dd>(MonitoringDevice, propertyName, value);
				ChangeIpAddress();
				this.CommunicationTestResult = string.Empty;
			}
			RaisePropertyChanged(propertyName);
			RaisePropertyChanged(nameof(IpAddressBytes));
		}
        private void ChangeIpAddress()
		{
            // Assigning through the SlaveAddress setter can raise its own confirmation.
            // FirstOrDefault gives 0 when the list is empty.
            if (SlaveAddresses.Contains(this.SlaveAddress) == false) SlaveAddress = SlaveAddresses.FirstOrDefault();
            RaisePropertyChanged(nameof(SlaveAddresses));
        }

        DelegateCommand? optionalCommandClickedCommand;
        public DelegateCommand OptionalCommandClickedCommand
        {
            get
            {
                // Created once on first read; whether it can run follows
                // monitoringDeviceService.CanOperate.
                return optionalCommandClickedCommand ??= new DelegateCommand(() => { OnOptionalCommandClicked(); }, () => { return monitoringDeviceService.CanOperate; });
            }
        }

    }
}
