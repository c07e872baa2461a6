/*
 * Runs the detail popup for one sensor of a K6pm device: it shows the sensor's saved background
 * photo and polls the device over Modbus in the background about once a second, passing cell
 * temperatures to the thermal image view model. The background loop posts every UI change through
 * the dispatcher captured in the constructor. Registration and closing both call CancelAll first,
 * which stops the loop and drops its connection. Registration then restarts everything through
 * Onloaded. Choosing a photo opens a cropping dialog and moves the result into the sensor's
 * folder.
 */
namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    using DDTool.Application.MonitoringDevices;
    using DDTool.Application.Project;
    using DDTool.Domain.Communication;
    using DDTool.Domain.Communication.K6PM;
    using DDTool.Domain.MonitoringDevice.K6PM;
    using DDTool.Infrastructure.Utilities;
    using DDTool.UI.Common.Binding;
    using DDTool.UI.Common.Dialog;
    using DDTool.UI.Common.ExtensionMethods;
    using DDTool.UI.Common.PopupWindow;
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Media;
    using System.Windows.Threading;

    internal class DetailSettingSensorViewModel : PopupViewModelBase
    {
        public readonly IProjectService projectService;

        private readonly IK6pmCommunicationService k6pmCommunicationService;

        private readonly IMonitoringDeviceService monitoringDeviceService;

        private readonly IModbusCommunicationService modbusCommunicationService;

        private readonly K6pm k6pm;

        private ThermalImageViewModel thermalImageViewModel;

        /// <summary>
        /// Created once in the constructor and kept for the popup's life; it is the ID for position
        /// registration and for CancelRepetitionProcess.
        /// </summary>
        private Guid cancelID;

        private readonly Dispatcher currentDispatch;

        private CancellationTokenSource cancelTokenForMonitoring;

        /// <summary>
        /// Renewed each time the monitoring loop starts, so CancelAll cancels and disconnects only
        /// the current polling session.
        /// </summary>
        private Guid cancelIdForCyclicReading;

        private bool isConnectedForCyclicReading;

        private ImageSource currentThImage;

        private bool isEnableRegistration;

        private DelegateCommand closeCommand;

        private DelegateCommand settingImageCommand;

        private DelegateCommand locationRegistrationClickCommand;

        internal DetailSettingSensorViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            this.ThermalImageViewModel = new ThermalImageViewModel(serviceContainer, machineAndDeviceId, false);

            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.k6pmCommunicationService = serviceContainer.GetItem<IK6pmCommunicationService>();
            this.monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
            this.modbusCommunicationService = serviceContainer.GetItem<IModbusCommunicationService>();
            // Throws if the ID is not in the project or its device is not a K6pm, so the other
            // members can use k6pm without null checks.
            this.k6pm = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice as K6pm ?? throw new ArgumentNullException();
            // Captured on the constructing (UI) thread, because the polling loop runs on the
            // thread pool and must post binding updates back here.
            this.currentDispatch = Dispatcher.CurrentDispatcher;
            this.cancelID = Guid.NewGuid();
        }

        public SensorInfo SensorInfo => k6pm.CurrentSensorInfo;

        public string PopupTitle => SensorInfo.Title;

        public ImageSource CurrentThImage
        {
            get => currentThImage;
            set { currentThImage = value; RaisePropertyChanged(nameof(CurrentThImage)); }
        }

        public bool IsEnableRegistration
        {
            get => isEnableRegistration;
            set { isEnableRegistration = value; RaisePropertyChanged(nameof(IsEnableRegistration)); }
        }

        public ThermalImageViewModel ThermalImageViewModel
        {
            get => thermalImageViewModel;
            set { thermalImageViewModel = value; RaisePropertyChanged(nameof(ThermalImageViewModel)); }
        }

        /// <summary>
        /// Starts true, but Onloaded clears it at once; it is the CanExecute of CloseCommand.
        /// </summary>
        private bool canBack = true;

        private bool isClosed;

        public DelegateCommand CloseCommand
        {
            get => closeCommand ?? (closeCommand = new DelegateCommand(() => OnCloseClicked(), () => canBack));
        }

        public DelegateCommand SettingImageCommand
        {
            get => settingImageCommand ?? (settingImageCommand = new DelegateCommand(() => OnSettingImageClicked(), () => true));
        }

        public DelegateCommand LocationRegistrationClickCommand
        {
            get => locationRegistrationClickCommand ?? (locationRegistrationClickCommand = new DelegateCommand(() => OnLocationRegistrationClicked(), () => true));
        }

        /// <summary>
        /// Disables the buttons and then re-enables Close after 2 seconds even if the device never
        /// answers, so the popup can always be closed. Registration stays off until the first good
        /// read. The token is only checked by the loop itself, which keeps the source that was
        /// current when it started, so CancelAll stops it by cancelling that source.
        /// </summary>
        public void Onloaded()
        {
            isClosed = false;
            ChangeButtonsState(false);
            Dispatcher.CurrentDispatcher.BeginInvoke(async () =>
            {
                await Task.Delay(2000);
                canBack = true;
                CloseCommand.InvalidateCommand();
            });
            Initialize();
            try
            {
                cancelTokenForMonitoring = new CancellationTokenSource();
                Task.Run(ExecuteMonitoring, cancelTokenForMonitoring.Token);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Links registration and Close into one switch; InvalidateCommand makes WPF query canBack
        /// again.
        /// </summary>
        private void ChangeButtonsState(bool isEnabled)
        {
            IsEnableRegistration = isEnabled;
            canBack = isEnabled;
            CloseCommand.InvalidateCommand();
        }

        /// <summary>
        /// Clears any earlier photo first, so a sensor with no saved file shows no image. The saved
        /// file is found by combining the sensor folder with SensorInfo's stored name.
        /// </summary>
        private void Initialize()
        {
            this.ThermalImageViewModel.Initialize();
            this.ThermalImageViewModel.CurrentOptImagePath = string.Empty;
            this.ThermalImageViewModel.CurrentOptImage = null;
            CurrentThImage = null;
            string folderPath = monitoringDeviceService.GetK6pmSensorFolderPath(k6pm, SensorInfo.NoInt);
            string sensorImagePath = SensorInfo.GetSensorImagePath(folderPath);
            if (File.Exists(sensorImagePath))
            {
                this.ThermalImageViewModel.CurrentOptImagePath = sensorImagePath;
                this.ThermalImageViewModel.CurrentOptImage = ImageHelper.GetBitmapImage(sensorImagePath);
                CurrentThImage = this.ThermalImageViewModel.CurrentOptImage;
            }
        }

        /// <summary>
        /// Each pass connects if not connected, then reads if connected. A failed read sets the
        /// flag to false, so the next pass reconnects. A failed connect leaves it false, so the
        /// next pass tries again.
        /// </summary>
        private async void ExecuteMonitoring()
        {
            CancellationTokenSource? monitoringSource = cancelTokenForMonitoring;
            isConnectedForCyclicReading = false;
            cancelIdForCyclicReading = Guid.NewGuid();
            // The loop ends when cancellation is requested. It also ends if the source taken at
            // start is null, because null == false is false.
            while (monitoringSource?.IsCancellationRequested == false)
            {
                if (!isConnectedForCyclicReading)
                {
                    isConnectedForCyclicReading = await modbusCommunicationService.ConnectAsync(k6pm.IpAddress, cancelIdForCyclicReading);
                }
                if (isConnectedForCyclicReading)
                {
                    isConnectedForCyclicReading = await GetAndStoreSensorData();
                }
            }
        }

        /// <summary>
        /// Returns true after a good read and a 1-second pause, which sets the polling rate.
        /// Returns false on a device error, cancellation or exception, which makes the loop
        /// reconnect.
        /// </summary>
        private async Task<bool> GetAndStoreSensorData()
        {
            try
            {
                var result = await k6pmCommunicationService.ReadCellTempListKeepingConnection(k6pm, cancelIdForCyclicReading);
                // On failure the image operations and registration are turned off through the
                // dispatcher, not on this pool thread.
                if (result.IsAnyErrorOccured || result.IsCanceled)
                {
                    currentDispatch?.BeginInvoke(() =>
                    {
                        this.ThermalImageViewModel.IsOperationEnabled = false;
                        IsEnableRegistration = false;
                    });
                    return false;
                }
                currentDispatch?.BeginInvoke(() =>
                {
                    CellTempList? comItem = result.Option;
                    // Temperatures are applied only when the read reports Result. The buttons are
                    // re-enabled after any read without error.
                    if (comItem is not null && comItem.Result)
                    {
                        short[] currentTemps = comItem.GetCellTempValues();
                        this.ThermalImageViewModel.SetHeatValues(currentTemps);
                    }
                    ChangeButtonsState(true);
                });

                await Task.Delay(1000);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void OnSettingImageClicked()
        {
            try
            {
                string selectedPath = CommonDialog.OpenFileDialog("Select Image File", "Image File(*.bmp,*.jpg,*.png)|*.bmp;*.jpg;*.png|Bitmap(*.bmp)|*.bmp|Jpeg(*.jpg)|*.jpg|PNG(*.png)|*.png");
                if (!string.IsNullOrEmpty(selectedPath))
                {
                    SettingThermalImageView? settingThermalImageView = null;
                    // The cropping dialog gets the current photo path only when the user picked
                    // that same file again; otherwise it gets an empty string.
                    if (string.IsNullOrEmpty(this.ThermalImageViewModel.CurrentOptImagePath))
                    {
                        settingThermalImageView = new SettingThermalImageView(selectedPath, string.Empty, this.ThermalImageViewModel.CurrentThImage);
                    }
                    else
                    {
                        string selectedOptImagePath = string.Empty;
                        if (selectedPath.Equals(this.ThermalImageViewModel.CurrentOptImagePath))
                        {
                            selectedOptImagePath = this.ThermalImageViewModel.CurrentOptImagePath;
                        }
                        settingThermalImageView = new SettingThermalImageView(selectedPath, selectedOptImagePath, this.ThermalImageViewModel.CurrentThImage);
                    }
                    settingThermalImageView.ShowDialog();
                    // A null cutout means nothing was cropped, so nothing is saved and the current
                    // photo stays.
                    if (settingThermalImageView.CutoutOpticalImage is not null)
                    {
                        string fileName = new FileInfo(settingThermalImageView.CutoutOpticalImagePath).Name;
                        string folderPath = monitoringDeviceService.GetK6pmSensorFolderPath(k6pm, SensorInfo.NoInt);
                        if (!Directory.Exists(folderPath))
                        {
                            Directory.CreateDirectory(folderPath);
                        }
                        string newPath = Path.Combine(folderPath, fileName);
                        // Moves the cutout into the sensor folder by copying, overwriting any file
                        // of the same name, and then deleting the source. This is skipped when the
                        // cutout is already there, which would otherwise delete it.
                        if (settingThermalImageView.CutoutOpticalImagePath != newPath)
                        {
                            File.Copy(settingThermalImageView.CutoutOpticalImagePath, newPath, true);
                            File.Delete(settingThermalImageView.CutoutOpticalImagePath);
                        }
                        this.ThermalImageViewModel.CurrentOptImagePath = newPath;
                        // Only the file name is stored. Initialize rebuilds the full path from the
                        // sensor folder.
                        SensorInfo.ImageFileName = Path.GetFileName(newPath);
                        CurrentThImage = settingThermalImageView.CutoutOpticalImage;
                        this.ThermalImageViewModel.CurrentOptImage = settingThermalImageView.CutoutOpticalImage;
                    }
                    // Runs after every image dialog, saved or not.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stops polling and waits 1 second before registering, so the registration call does not
        /// overlap the cyclic reads. The finally block re-enables the buttons. Unless the popup was
        /// closed meanwhile, Onloaded then disables them again, reloads the photo and starts a new
        /// loop with a new token source, since CancelAll disposed the old one.
        /// </summary>
        private async void OnLocationRegistrationClicked()
        {
            try
            {
                ChangeButtonsState(false);
                CancelAll();
                await Task.Delay(1000);
                await k6pmCommunicationService.RegisterSensorPosition(k6pm.IpAddress, k6pm.CurrentSensorNoInt, cancelID);
            }
            catch (Exception)
            {
            }
            finally
            {
                ChangeButtonsState(true);
            }
            if (!isClosed)
            {
                Onloaded();
            }
        }

        /// <summary>
        /// Cancels polling and the connection before asking the window to close, so no read is left
        /// running after the popup is gone.
        /// </summary>
        private void OnCloseClicked()
        {
            try
            {
                ChangeButtonsState(false);
                isClosed = true;
                CancelAll();
                RaiseCloseRequest();
            }
            catch (Exception)
            {
            }
            finally
            {
                ChangeButtonsState(true);
            }
        }

        /// <summary>
        /// Cancels the token first so the loop stops, then aborts the pending read and disconnects.
        /// The flag is reset so a restarted loop connects again. Any exception skips the remaining
        /// steps and is ignored.
        /// </summary>
        private void CancelAll()
        {
            try
            {
                cancelTokenForMonitoring?.Cancel();
                modbusCommunicationService.Cancel(cancelIdForCyclicReading);
                modbusCommunicationService.Disconnect(k6pm.IpAddress, cancelIdForCyclicReading);
                isConnectedForCyclicReading = false;
                k6pmCommunicationService.CancelRepetitionProcess(cancelID);
                cancelTokenForMonitoring?.Dispose();
                cancelTokenForMonitoring = null;
            }
            catch (Exception)
            {
            }
        }
    }
}
