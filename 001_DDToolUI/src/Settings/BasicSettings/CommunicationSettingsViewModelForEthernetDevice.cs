/*
 * Backs the communication settings page for Ethernet devices by forwarding almost every property
 * and action to a CommunicationSettingsService built for one project device. The address
 * properties read and write byte arrays held by that service, and its Updated event refreshes all
 * bindings. The ISettingsPageViewModel hooks map to service commands: defaults, write, and
 * completion after progress. Read, back and home do nothing. The optional-command button opens a
 * Modbus popup only for Km devices.
 */
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.Application.Settings.BasicSettings;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Communication;
using DDTool.Domain.Ethernet;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Common.Resources;
using System.Net;

namespace DDTool.UI.Settings.BasicSettings
{
    internal class CommunicationSettingsViewModelForEthernetDevice : PropertyChangeNotifier, ISettingsPageViewModel
    {
        private readonly ICommunicationSettingsService communicationSettingsService;
        private readonly IModbusCommunicationService modbusCommunicationService;
        private readonly IModalPopupService modalPopupService;
        private readonly IMonitoringDevice monitoringDevice;


        /// <summary>
        /// Reports the service's write command state rather than a value kept by this class.
        /// </summary>
        internal bool CanWrite => communicationSettingsService.SettingsWrite.CanExecute();
        public bool CanEditSettings => communicationSettingsService.CanEditSettings;

        public bool CanForward => communicationSettingsService.SettingsCompletion.CanExecute();
        /// <summary>
        /// Both alert flags are computed by the service and reach the view through the Updated
        /// refresh.
        /// </summary>
        public bool ShowAlartForIpAddressDuplicatedOnCommunicationTest => communicationSettingsService.IpAddressDuplicatedOnCommunicationTest;
        public bool ShowAlartForIpAddressDuplicatedOnSettings => communicationSettingsService.IpAddressDuplicatedOnSettings;


        public byte[] IpAddressBytesForCommunicationTest
        {
            get => communicationSettingsService.IpAddressBytesOnCommunicationTest;
            set => communicationSettingsService.IpAddressBytesOnCommunicationTest = value;
        }
        public byte[] IpAddressBytesForSettings
        {
            get => communicationSettingsService.IpAddressBytesOnSettings ?? IPAddress.None.GetAddressBytes();
            set => communicationSettingsService.IpAddressBytesOnSettings = value;
        }
        public byte[] SubnetmaskBytesOnSettings
        {
            get => communicationSettingsService.SubnetmaskBytesOnSettings ?? IPAddress.None.GetAddressBytes();
            set => communicationSettingsService.SubnetmaskBytesOnSettings = value;
        }
        public byte[] DefaultGatewayBytesOnSettings
        {
            get => communicationSettingsService.DefaultGatewayBytesOnSettings ?? IPAddress.None.GetAddressBytes();
            set => communicationSettingsService.DefaultGatewayBytesOnSettings = value;
        }

        DelegateCommand? communicationTestClickedCommand;
        public DelegateCommand CommunicationTestClickedCommand
        {
            // Both Execute and CanExecute come straight from the service's CommunicationTest
            // command, created once on first read.
            get { return communicationTestClickedCommand ??= new DelegateCommand(communicationSettingsService.CommunicationTest.Execute, communicationSettingsService.CommunicationTest.CanExecute); }
        }


        DelegateCommand? optionalCommandClickedCommand;
        public DelegateCommand OptionalCommandClickedCommand
        {
            get
            {
                // Always enabled; OnOptionalCommandClicked itself throws for devices that are not
                // Km.
                return optionalCommandClickedCommand ??= new DelegateCommand(() => { OnOptionalCommandClicked(); }, () => { return true; });
            }
        }

        public string HintIpAddress
        {
            get
            {
                // Throws when the device is not an IEthernetDevice; otherwise it inserts the
                // device's default IP into the Info_IpAddress resource text.
                var device = this.monitoringDevice as IEthernetDevice ?? throw new InvalidOperationException();
                return string.Format(ResourceManagers.GetDomainString("Info_IpAddress"), new IPAddress(device.DefaultBytesOfIpAddress).ToString());
            }
        }

        internal CommunicationSettingsViewModelForEthernetDevice(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            var projectService = serviceContainer.GetItem<IProjectService>();
            var machineAndMonitoringDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);
            // Throws when the id does not exist in the project.
            if (machineAndMonitoringDevice == null) throw new ArgumentNullException();

            this.monitoringDevice = machineAndMonitoringDevice.MonitoringDevice;

            var communicationServiceContainer = serviceContainer.GetItem<CommunicationServiceContainer>();
            var userInteractionService = serviceContainer.GetItem<IUserInteractionService>();

            this.communicationSettingsService = new CommunicationSettingsService(communicationServiceContainer, projectService, userInteractionService, this.monitoringDevice);
            // These properties raise no notifications of their own, so one refresh of all bindings
            // on each service update keeps the view current.
            this.communicationSettingsService.Updated += (s, e) => { this.RaisePropertyChanged(null); };

            this.modbusCommunicationService = serviceContainer.GetItem<IModbusCommunicationService>();
            this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
        }

        void ISettingsPageViewModel.SetDefaultValues()
        {
            this.communicationSettingsService.DefaultValuesSet.Execute();
            // Refreshes all bindings right away after the defaults are set.
            RaisePropertyChanged(null);
        }

        void ISettingsPageViewModel.OnWriteClicked()
        {
            this.communicationSettingsService.SettingsWrite.Execute();
        }
        void ISettingsPageViewModel.OnReadClicked()
        {

        }
        void ISettingsPageViewModel.PostExecuteOnGoHome()
        {

        }
        void ISettingsPageViewModel.PostExecuteOnBack()
        {

        }
        Task<bool> ISettingsPageViewModel.PreExecuteOnProgress()
        {
            // Nothing is checked before progress, so the page always allows it.
            return Task.Run(() => { return true; });
        }
        void ISettingsPageViewModel.PostExecuteOnProgress()
        {
            // Runs after the page advances and marks the settings as completed through the
            // service.
            this.communicationSettingsService.SettingsCompletion.Execute();
        }

        private void OnOptionalCommandClicked()
        {
            Domain.MonitoringDevice.Models model = default;

            // Km is the only supported model; any other device throws before a popup is created.
            if (this.monitoringDevice is Km)
            {
                model = Domain.MonitoringDevice.Models.KM;
            }
            else
            {
                throw new InvalidOperationException();
            }

            var viewModel = new ModalPopup.ModbusOptionalCommandViewModel(this.modbusCommunicationService, this.monitoringDevice, model);
            viewModel.CloseRequested += (s, e) => { this.RaisePropertyChanged(null); };
            this.modalPopupService.ShowModalPopup(this, viewModel);
        }
    }
}
