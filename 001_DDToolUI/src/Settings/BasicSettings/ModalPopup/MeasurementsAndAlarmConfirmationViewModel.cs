/*
 * Shows the KM initial settings service's measurements and alarm state in a popup and refreshes
 * every binding when that state raises Updated. It also offers software reset and close commands.
 */
namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    using DDTool.Application.Settings.BasicSettings.KM;
    using DDTool.UI.Common.Binding;
    using DDTool.UI.Common.PopupWindow;
    using System;

    internal class MeasurementsAndAlarmConfirmationViewModel : PopupViewModelBase
    {
        private readonly IKmInitialSettingsService kmInitialSettingsService;

        private bool isAlarmShown;

        public bool IsAlarmShown
        {
            get => isAlarmShown;
            set => SetProperty(ref isAlarmShown, value);
        }

        /// <summary>
        /// Read through the service on every access, so a full refresh always shows the service's
        /// current object.
        /// </summary>
        public KmMeasurementsAndAlarm KmMeasurementsAndAlarm => kmInitialSettingsService.MeasurementsAndAlarm;

        public bool AlarmOccurring => kmInitialSettingsService.AlarmOccurring;

        private DelegateCommand softwareResetCommand;
        private DelegateCommand closeCommand;

        public DelegateCommand SoftwareResetCommand
        {
            get
            {
                if (softwareResetCommand == null)
                {
                    // Both the action and its availability go to the SoftwareReset of whatever
                    // MeasurementsAndAlarm the service holds at call time.
                    softwareResetCommand = new DelegateCommand(
                        () => kmInitialSettingsService.MeasurementsAndAlarm.SoftwareReset.Execute(),
                        () => kmInitialSettingsService.MeasurementsAndAlarm.SoftwareReset.CanExecute()
                    );
                }
                return softwareResetCommand;
            }
        }

        public DelegateCommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    closeCommand = new DelegateCommand(
                        () => OnCloseClicked(),
                        () => true
                    );
                }
                return closeCommand;
            }
        }

        public MeasurementsAndAlarmConfirmationViewModel(IKmInitialSettingsService kmInitialSettingsService)
        {
            this.kmInitialSettingsService = kmInitialSettingsService;
            // A null property name tells WPF that all properties changed, so
            // KmMeasurementsAndAlarm and AlarmOccurring are read again after each update.
            this.kmInitialSettingsService.MeasurementsAndAlarm.Updated += (object? s, EventArgs e) => RaisePropertyChanged(null);
        }

        private void OnCloseClicked()
        {
            RaiseCloseRequest();
        }
    }
}
