/*
 * Popup that adds a machine with a new monitoring device of the chosen model (the selectable
 * models of MonitoringDeviceService, with their texts), or, given the entry
 * to copy, adds a duplicate of that machine and device under a new name. OK is enabled while the
 * name can be added and the device count is not at its maximum.
 */
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Properties;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Home.List.ModalPopup
{
    /// <summary>
    /// One class serves both the add mode and the duplicate mode; which mode it is in is fixed at
    /// construction by sourceId.
    /// </summary>
    internal class MachineAndMonitoringDeviceAddViewModel : PopupViewModelBase
    {
        private readonly IMachineAndMonitoringDevicesService machineAndMonitoringDevicesService;
        /// <summary>
        /// Null in add mode; in duplicate mode, the id of the entry to copy.
        /// </summary>
        private readonly Guid? sourceId;
        private string machineName = string.Empty;
        /// <summary>
        /// The model preselected when the popup opens in add mode.
        /// </summary>
        private Enum selectedModel = K7ddModels.PQ;

        /// <summary>
        /// The title, like IsModelSelectable, follows the mode, because a duplicate keeps the
        /// source's device model.
        /// </summary>
        public string Title => sourceId is null ? Resources.AddMachineAndMonitoringDevice : Resources.DuplicateAndAdd;

        public bool IsModelSelectable => sourceId is null;

        /// <summary>
        /// The same static dictionary for every popup, so the choices do not depend on the project.
        /// </summary>
        public IReadOnlyDictionary<Enum, string> SelectableModels => MonitoringDeviceService.MonitoringDevicesDictionary;

        public Enum SelectedModel
        {
            get => selectedModel;
            set => SetProperty(ref selectedModel, value);
        }

        public string MachineName
        {
            get => machineName;
            set
            {
                SetProperty(ref machineName, value);
                // AlertText is computed from the name, so it needs its own notification each time
                // the name changes.
                RaisePropertyChanged(nameof(AlertText));
            }
        }

        /// <summary>Shown while the name is taken or empty.</summary>
        public string AlertText => machineAndMonitoringDevicesService.CanAddItem(MachineName) ? string.Empty : Resources.MachineNameCollisionAlert;

        private DelegateCommand? okCommand;
        public DelegateCommand OkCommand => okCommand ??= new DelegateCommand(OnOkClicked,
            () => machineAndMonitoringDevicesService.CanAddItem(MachineName) && !machineAndMonitoringDevicesService.IsMaxDevice());

        private DelegateCommand? cancelCommand;
        public DelegateCommand CancelCommand => cancelCommand ??= new DelegateCommand(() => RaiseCloseRequest(CloseReasons.Cancel));

        internal MachineAndMonitoringDeviceAddViewModel(SharedInstanceContainer serviceContainer, Guid? sourceId = null)
        {
            machineAndMonitoringDevicesService = serviceContainer.GetItem<IMachineAndMonitoringDevicesService>();
            this.sourceId = sourceId;
        }

        private void OnOkClicked()
        {
            if (sourceId is Guid id)
            {
                // The selected model plays no part here; the copy's device comes from the source
                // entry.
                machineAndMonitoringDevicesService.DuplicateAndAddNewItem(id, MachineName);
            }
            else
            {
                // A fresh device of the chosen model is built only at the moment OK is pressed.
                machineAndMonitoringDevicesService.AddNewItem(MachineName, CreateDevice(SelectedModel));
            }
            // The popup closes with Ok after either branch.
            RaiseCloseRequest(CloseReasons.Ok);
        }

        /// <summary>
        /// The enum's type picks the device class. An enum that matches none of the listed types is
        /// cast to K7ddModels, and an enum of any other type makes that cast throw
        /// InvalidCastException.
        /// </summary>
        internal static IMonitoringDevice CreateDevice(Enum model) => model switch
        {
            K6pmModels k6pmModel => new K6pm(k6pmModel),
            K6cmModels k6cmModel => new K6cm(k6cmModel),
            K7tmModels k7tmModel => new K7tm(k7tmModel),
            K7geModels k7geModel => new K7ge(k7geModel),
            KmModels kmModel => new Km(kmModel),
            _ => new K7dd((K7ddModels)model),
        };
    }
}
