/*
 * Backs a notice popup that carries the device model given at construction, defaulting to
 * K6ADDReferenceTypeII, and offers a single OK button that closes it with the Ok reason.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using System.Windows;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    internal class OpenCommunicationSettingsViewModel : PopupViewModelBase
    {
        private Models currentModel;

        public OpenCommunicationSettingsViewModel(Models currentModel = Models.K7DD) 
        {
            CurrentModel = currentModel;
        }

        /// <summary>
        /// Can be changed after construction; each change notifies bindings so the view reads the
        /// new model.
        /// </summary>
        public Models CurrentModel
        {
            get => currentModel;
            set 
            {
                SetProperty(ref currentModel, value);
                RaisePropertyChanged(nameof(CurrentModel));
            }
        }

        private DelegateCommand? okCommand;
        public DelegateCommand OkCommand
            => okCommand ??= new DelegateCommand(
                () => { OnOkClicked(); },
                () => true);

        private void OnOkClicked() {
            RaiseCloseRequest(CloseReasons.Ok);
        }
    }
}
