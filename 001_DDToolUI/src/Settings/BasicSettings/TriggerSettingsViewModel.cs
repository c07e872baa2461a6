/*
 * Backs the trigger settings page for one K7dd device, found by id in the current project, and
 * every property reads or writes that device object directly. Each setter first asks the
 * monitoring-device service whether the change needs confirmation. If it does, the setter opens a
 * modal popup and returns without storing anything, and the popup's Ok path applies the value
 * later through ModifyTriggerSettings. Any applied change clears settingsMatchToDevice, which
 * together with the device's IsTriggerSettingsCompleted flag decides CanForward. Reads and writes
 * run through a CommunicationViewModel. Trigger-feature data is either captured from the device or
 * loaded from a file, and then a default source and comparison feature are selected.
 */
using DDTool.Application.Common.Interface;
using DDTool.Application.MachineConditionData;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.Dialog;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Common.Resources;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DDTool.UI.Settings.BasicSettings
{
    #region "TriggerSettingsViewModel"

    /// <summary>
    /// Implements ISettingsPageViewModel so the page host can reset defaults, read, write and ask
    /// whether the page may move forward.
    /// </summary>
    internal class TriggerSettingsViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        #region "private properties."

        private readonly IModalPopupService modalPopupService;

        private readonly IProjectService projectService;

        private readonly IMonitoringDeviceService monitoringDeviceService;

        private readonly IMachineConditionDataService machineConditionDataService;

        private readonly IK7ddCommunicationService k7ddCommunicationService;

        private readonly Guid machineAndDeviceId;

        private readonly K7dd k7dd;

        private readonly CommunicationViewModel communicationViewModel;

        /// <summary>
        /// Becomes true only after a successful read or write. Every applied edit, default reset,
        /// feature capture, confirmed change or failed transfer sets it back to false.
        /// </summary>
        private bool settingsMatchToDevice = false;

        /// <summary>
        /// The page may advance when the values match the device after the last read or write, or
        /// when the device flag marks trigger settings as completed. A failed transfer clears both,
        /// so advancing is blocked.
        /// </summary>
        private bool CanForward => settingsMatchToDevice || MonitoringDevice.IsTriggerSettingsCompleted;

        /// <summary>
        /// トリガ特徴量データ取得、取り込み処理が行われているか。
        /// </summary>
        private bool isOnTriggerFeaturesCapturing = false;

        bool ISettingsPageViewModel.CanForward => CanForward;

        /// <summary>
        /// MonitoringDevice and ModbusRtuSlave are two views of the same k7dd object. The first
        /// supplies the IP address and completion flag, and the second supplies the slave address.
        /// </summary>
        private IMonitoringDevice MonitoringDevice
            => k7dd;

        private IModbusRtuSlave ModbusRtuSlave
            => k7dd;

        #region "Command definition"

        private DelegateCommand readTriggerFeaturesClickedCommand;

        private DelegateCommand loadTriggerFeaturesFileClickedCommand;
        #endregion "Command definition"

        #endregion "private properties."

        #region "public properties"

        public TriggerModes SelectedTriggerMode
        {
            get => k7dd.TriggerMode;
            set
            {
                // When confirmation is required, the value is not stored here. It travels to the
                // popup and is applied only if the user confirms with Ok.
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K7dd>(k7dd, nameof(K7dd.TriggerMode), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.TriggerMode), value);
                    return;
                }
                k7dd.TriggerMode = (TriggerModes)value;
                settingsMatchToDevice = false;

                // A null name tells bindings that every property may have changed, so the whole
                // page refreshes, including CanForward.
                RaisePropertyChanged(null);
            }
        }


        public DelegateCommand ReadTriggerFeaturesClickedCommand
        {
            get
            {
                // Created once on first access. The button is enabled only while
                // machineConditionDataService.CanOperate is true.
                if (readTriggerFeaturesClickedCommand == null)
                {
                    readTriggerFeaturesClickedCommand = new DelegateCommand(
                        () => OnReadTriggerFeaturesClicked(),
                        () => machineConditionDataService.CanOperate
                        );
                }
                return readTriggerFeaturesClickedCommand;
            }
        }

        public DelegateCommand LoadTriggerFeaturesFileClickedCommand
        {
            get
            {
                if (loadTriggerFeaturesFileClickedCommand == null)
                {
                    loadTriggerFeaturesFileClickedCommand = new DelegateCommand(
                        () => OnLoadTriggerFeaturesFileClicked(),
                        () => machineConditionDataService.CanOperate
                        );
                }
                return loadTriggerFeaturesFileClickedCommand;
            }
        }

        /// <summary>
        /// Returns a new list on each call, so adding or removing items in it never changes the
        /// device's collection.
        /// </summary>
        public List<LoggingParameter> TriggerFeatures
            => new List<LoggingParameter>(k7dd.TriggerFeatures);

        /// <summary>
        /// True as soon as at least one feature holds a non-null, non-empty value list. The capture
        /// handlers instead require every feature to have data.
        /// </summary>
        public bool IsTriggerFeaturesDataExisted
            => TriggerFeatures.Any(x => x.Values != null && x.Values.Any());

        public LoggingParameter SelectedTriggerSource
        {
            get
            {
                // Matches on Features equality so the result is an entry of TriggerFeatures. When
                // TriggerSource is null, the comparison is against null, so the result is a
                // feature whose Features is null, or otherwise null.
                var feature = k7dd.TriggerFeatures
                    .FirstOrDefault(f => f.Features == k7dd.TriggerSource?.Features);
                return feature;
            }

            set
            {
                // The confirmation check is bypassed while a capture or file load is running, so
                // the default source chosen by those handlers is applied directly.
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K7dd>(k7dd, nameof(K7dd.TriggerSource), value)
                    && !isOnTriggerFeaturesCapturing)
                {
                    ShowSettingsConfirmation(nameof(K7dd.TriggerSource), value);
                    return;
                }
                // The level is reset after the source changes. The assignment goes through the
                // TriggerLevelValue setter, so the TriggerLevel confirmation check runs there as
                // well.
                k7dd.TriggerSource = value;

                // トリガレベルに既存の値を丸める。
                TriggerLevelValue = 0;

                // Level, signal, source values, counts and hysteresis are all shown relative to
                // the source, so each one is refreshed.
                RaisePropertyChanged(nameof(TriggerLevel));
                RaisePropertyChanged(nameof(TriggerLevelValue));
                RaisePropertyChanged(nameof(OuterTriggerSignal));
                RaisePropertyChanged(nameof(TriggerSourceValues));

                RaisePropertyChanged(nameof(DelayCountValue));
                RaisePropertyChanged(nameof(MeasureCountValue));
                RaisePropertyChanged(nameof(Hysteresis));
                RaisePropertyChanged(nameof(HysteresisValue));

                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// 対象トリガ特徴量リストのインデックス。
        /// </summary>
        public int SelectedTriggerSourceIndex
            => GetSelectedTriggerFeatureIndex();

        public List<int> OuterTriggerSignal
            => new List<int>(k7dd.OuterTriggerSignal);

        /// <summary>
        /// Yields an empty list when no source is selected or the source has no values.
        /// </summary>
        public List<double> TriggerSourceValues
            => new List<double>(SelectedTriggerSource?.Values ?? new List<double>());

        /// <summary>
        /// Taken directly from the device's parameter calculation cycle, in milliseconds.
        /// </summary>
        public int SamplingInterval
            => k7dd.ParameterCalculationCycleAsMilliSeconds;

        /// <summary>
        /// Follows the same confirm-or-apply pattern as the other setters. Only this property and
        /// CanForward are refreshed after it changes.
        /// </summary>
        public TriggerClassifications SelectedTriggerClassification
        {
            get => k7dd.TriggerClassification;
            set
            {
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K7dd>(k7dd, nameof(K7dd.TriggerClassification), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.TriggerClassification), value);
                    return;
                }

                k7dd.TriggerClassification = (TriggerClassifications)value;
                RaisePropertyChanged(nameof(SelectedTriggerClassification));
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// Mirrors the device's completion flag, which is the same flag that lets CanForward be
        /// true.
        /// </summary>
        public bool ProtectTriggerLevelDrag
            => MonitoringDevice.IsTriggerSettingsCompleted;

        public QuantityParameter TriggerLevel => k7dd.TriggerLevel;

        public double TriggerLevelValue
        {
            // The level is exposed as a double through ValueAsDecimal, and the setter hands the
            // double back to SetValue.
            get => k7dd.TriggerLevel.ValueAsDecimal;
            set
            {
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K7dd>(k7dd, nameof(K7dd.TriggerLevel), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.TriggerLevel), value);
                    return;
                }

                // トリガレベル(幅表示)の場合。
                k7dd.TriggerLevel.SetValue(value);

                RaisePropertyChanged(nameof(TriggerLevelValue));

                #region "設定値が変化したので対象デバイスとの状態齟齬あり"
                // The stored value now differs from the device, so forward navigation waits for a
                // new read or write.
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
                #endregion "設定値が変化したので対象デバイスとの状態齟齬あり"
            }
        }

        public QuantityParameter DelayCount => k7dd.DelayCount;

        public int DelayCountValue
        {
            // The delay count is an integer, and any range limit is applied by
            // QuantityParameter.SetValue rather than here.
            get => k7dd.DelayCount.Value;
            set
            {
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K7dd>(k7dd, nameof(K7dd.DelayCount), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.DelayCount), value);
                    return;
                }

                k7dd.DelayCount.SetValue(value);
                RaisePropertyChanged(nameof(DelayCountValue));
                #region "設定値が変化したので対象デバイスとの状態齟齬あり"
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
                #endregion "設定値が変化したので対象デバイスとの状態齟齬あり"
            }
        }

        public QuantityParameter MeasureCount => k7dd.MeasureCount;

        public int MeasureCountValue
        {
            get => k7dd.MeasureCount.Value;
            set
            {
                // This setter and the hysteresis setter follow the same confirm-or-apply sequence
                // as DelayCountValue.
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K7dd>(k7dd, nameof(K7dd.MeasureCount), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.MeasureCount), value);
                    return;
                }

                k7dd.MeasureCount.SetValue(value);
                RaisePropertyChanged(nameof(MeasureCountValue));
                #region "設定値が変化したので対象デバイスとの状態齟齬あり"
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
                #endregion "設定値が変化したので対象デバイスとの状態齟齬あり"
            }
        }

        public QuantityParameter Hysteresis => k7dd.Hysteresis;

        public double HysteresisValue
        {
            get => k7dd.Hysteresis.ValueAsDecimal;
            set
            {
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K7dd>(k7dd, nameof(K7dd.Hysteresis), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.Hysteresis), value);
                    return;
                }

                k7dd.Hysteresis.SetValue(value);
                RaisePropertyChanged(nameof(HysteresisValue));
                #region "設定値が変化したので対象デバイスとの状態齟齬あり"
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
                #endregion "設定値が変化したので対象デバイスとの状態齟齬あり"
            }
        }

        private LoggingParameter selectedOtherTriggerFeature;
        /// <summary>
        /// This is not a device setting. It only picks which feature's values are shown for
        /// comparison, so it skips the confirmation step and leaves settingsMatchToDevice
        /// untouched.
        /// </summary>
        public LoggingParameter SelectedOtherTriggerFeature
        {
            get => selectedOtherTriggerFeature;
            set
            {
                // The decimal places and values below are derived from the selection, so they are
                // refreshed along with it.
                SetProperty(ref selectedOtherTriggerFeature, value);
                RaisePropertyChanged(nameof(OtherFeaturesDecimalPlace));
                RaisePropertyChanged(nameof(OtherFeatureValues));
            }
        }
        /// <summary>
        /// When nothing is selected, null is passed to GetDecimalPlace.
        /// </summary>
        public int OtherFeaturesDecimalPlace => k7dd.GetDecimalPlace(SelectedOtherTriggerFeature?.Features);

        public List<double> OtherFeatureValues => new List<double>(SelectedOtherTriggerFeature?.Values ?? new List<double>());

        #endregion "public properties"


        #region "constructor"

        /// <summary>
        /// 設定値のみを保持するオブジェクトから初期化。
        /// </summary>
        internal TriggerSettingsViewModel(
            SharedInstanceContainer serviceContainer,
            Guid machineAndDeviceId)
        {
            // All services come from the shared container, and the constructor must run before any
            // property is used.
            modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            projectService = serviceContainer.GetItem<IProjectService>();
            monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
            machineConditionDataService = serviceContainer.GetItem<IMachineConditionDataService>();
            k7ddCommunicationService = serviceContainer.GetItem<IK7ddCommunicationService>();

            this.machineAndDeviceId = machineAndDeviceId;
            // Throws when the id is not in the project or its device is not a K7dd.
            k7dd = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice as K7dd
                ?? throw new ArgumentNullException();

            #region "初期化"

            // This one communication view model, bound to the same device, handles read, write and
            // feature capture.
            communicationViewModel = new(serviceContainer, k7dd);

            #endregion "初期化"
        }

        #endregion "constructor"


        #region "メソッド"

        #region "ISettingsPageViewModel"

        void ISettingsPageViewModel.SetDefaultValues()
        {
            // The flags are cleared only when SetDefaultValuesToTriggerSettings reports true. The
            // listed properties are refreshed in either case.
            if (k7dd.SetDefaultValuesToTriggerSettings())
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsTriggerSettingsCompleted = false;
            }

            RaisePropertyChanged(nameof(SelectedTriggerMode));
            RaisePropertyChanged(nameof(SelectedTriggerClassification));
            RaisePropertyChanged(nameof(TriggerLevelValue));
            RaisePropertyChanged(nameof(DelayCountValue));
            RaisePropertyChanged(nameof(MeasureCountValue));
            RaisePropertyChanged(nameof(HysteresisValue));
        }

        async void ISettingsPageViewModel.OnReadClicked()
        {
            // ShowCommunicatingWith supplies the cancel id passed to the service, which reads into
            // the k7dd object itself.
            var communicationResults = await communicationViewModel.ShowCommunicatingWith(
                async (Guid cancelId) => await k7ddCommunicationService.ReadTriggerSettings(
                    MonitoringDevice.IpAddress,
                    (byte)ModbusRtuSlave.SlaveAddress.Value,
                    k7dd,
                    cancelId)
                );
            // On any error both flags are cleared, so CanForward becomes false.
            if (communicationResults.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsTriggerSettingsCompleted = false;
                return;
            }

            // The values now match the device. The null refresh updates every binding because the
            // read may have replaced any value.
            settingsMatchToDevice = true;
            RaisePropertyChanged(null);
        }

        async void ISettingsPageViewModel.OnWriteClicked()
        {
            var communicationResults = await communicationViewModel.ShowCommunicatingWith(
                async (Guid cancelId) => await k7ddCommunicationService.WriteTriggerSettings(
                    MonitoringDevice.IpAddress,
                    (byte)ModbusRtuSlave.SlaveAddress.Value,
                    k7dd,
                    cancelId)
                );
            // A failed write is handled exactly like a failed read.
            if (communicationResults.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsTriggerSettingsCompleted = false;
                return;
            }

            settingsMatchToDevice = true;
            RaisePropertyChanged(null);
        }

        public void PostExecuteOnGoHome()
        {
        }

        public void PostExecuteOnBack()
        {
        }

        /// <summary>
        /// Always completes with true, so nothing here blocks progress.
        /// </summary>
        public Task<bool> PreExecuteOnProgress()
        {
            return Task.Run(() => true);
        }

        public void PostExecuteOnProgress()
        {
        }

        #endregion "ISettingsPageViewModel"

        internal void OnTriggerLevelDraggedOnProtected()
        {
            // Passes a null value. If the popup is confirmed, ModifyTriggerSettings is called with
            // an empty property name and that null value.
            if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K7dd>(k7dd, nameof(K7dd.TriggerLevel), null))
            {
                ShowSettingsConfirmation("", null);
                return;
            }
        }

        /// <summary>
        /// 選択中のトリガ特徴量のインデックスを取得。見つからない場合は0。
        /// </summary>
        private int GetSelectedTriggerFeatureIndex()
        {
            // Returns 0 when no feature matches, so the first list entry is selected. Otherwise it
            // returns the position of the matched entry.
            var feature = k7dd.TriggerFeatures
                .FirstOrDefault(f => f.Features == k7dd.TriggerSource?.Features);
            if (feature == null)
            {
                return 0;
            }
            return k7dd.TriggerFeatures.ToList().IndexOf(feature);
        }

        /// <summary>
        /// ●ボタン押下時のイベントハンドラ。
        /// </summary>
        private async void OnReadTriggerFeaturesClicked()
        {
            // The flag stays set for the whole await, so any source change made meanwhile also
            // skips confirmation.
            isOnTriggerFeaturesCapturing = true;

            // Channel indexes depend on the wiring method. A null result for either the features
            // or the time ends the capture and resets the flag.
            var (triggerFeatures, triggeredDateTime) = await communicationViewModel.GetMachineConditionData(
                    K7ddFeaturesIndex.GetTriggerFeaturesChannelIndexes(k7dd.WiringMethod), LogTypes.Analog);
            if (triggerFeatures == null || triggeredDateTime == null)
            {
                isOnTriggerFeaturesCapturing = false;
                return;
            }

            // TriggerFeatures is read again after this call, so the checks below see the updated
            // data.
            machineConditionDataService.RegisterTriggerFeatures(machineAndDeviceId, triggerFeatures);

            // Defaults are chosen only when every feature has data, and otherwise the current
            // selection is kept. Names are compared against resource strings, and null is assigned
            // when nothing matches.
            if (!TriggerFeatures.Any(f => f.Values == null || f.Values.Count == 0))
            {
                // 全特徴量にデータがある場合、
                // 既定の特徴量を選択する。
                SelectedTriggerSource = TriggerFeatures.FirstOrDefault(x => x.Features.Name == ResourceManagers.GetDomainFeaturesString("I_RMS"));
                SelectedOtherTriggerFeature = TriggerFeatures.FirstOrDefault(x => x.Features.Name == ResourceManagers.GetDomainFeaturesString("FREQ"));
            }

            // 設定値に更新があったので、従って値が対象機器と同期していない状態になり、対象機器へのダウンロード処理が必要であることを画面に通知。
            isOnTriggerFeaturesCapturing = false;
            // Even when no defaults were chosen, the captured data makes the stored settings
            // differ from the device, so both flags are cleared.
            settingsMatchToDevice = false;
            MonitoringDevice.IsTriggerSettingsCompleted = false;
            RaisePropertyChanged(null);
        }

        /// <summary>
        /// ▲ボタン押下時のイベントハンドラ。
        /// </summary>
        private void OnLoadTriggerFeaturesFileClicked()
        {
            isOnTriggerFeaturesCapturing = true;

            string path = CommonDialog.OpenFeaturesFileDialog();
            // A null or empty path means the dialog was cancelled.
            if (string.IsNullOrEmpty(path))
            {
                // 取り消しが押下された場合は処理を中止する。
                isOnTriggerFeaturesCapturing = false;
                return;
            }

            // Follows the same steps as the capture handler, except the data comes from the chosen
            // file.
            machineConditionDataService.RegisterTriggerFeaturesFromFile(machineAndDeviceId, path);

            if (!TriggerFeatures.Any(f => f.Values == null || f.Values.Count == 0))
            {
                // 全特徴量にデータがある場合、
                // 既定の特徴量を選択する。
                SelectedTriggerSource = TriggerFeatures.FirstOrDefault(x => x.Features.Name == ResourceManagers.GetDomainFeaturesString("I_RMS"));
                SelectedOtherTriggerFeature = TriggerFeatures.FirstOrDefault(x => x.Features.Name == ResourceManagers.GetDomainFeaturesString("FREQ"));
            }

            // 設定値に更新があったので、従って値が対象機器と同期していない状態になり、対象機器へのダウンロード処理が必要であることを画面に通知。
            isOnTriggerFeaturesCapturing = false;
            settingsMatchToDevice = false;
            MonitoringDevice.IsTriggerSettingsCompleted = false;
            RaisePropertyChanged(null);
        }

        /// <summary>
        /// 設定値変更の確認画面を表示。
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        private void ShowSettingsConfirmation(string propertyName, object value)
        {
            // A new popup view model is created on each call, tied to the Trigger page and the
            // K7DD model.
            var vm = new SettingsChangeConfirmationViewModel(BasicSettingsPages.Trigger);
            vm.ModelDevice = Models.K7DD;
            // The closure captures propertyName and value, so the pending change can be applied
            // when the popup closes.
            vm.CloseRequested += delegate (object? s, PopupWindowCloseEvnetArgs e)
            {
                OnConfirmationClosed(e, propertyName, value);
            };

            modalPopupService.ShowModalPopup(this, vm);
        }

        /// <summary>
        /// SettingsChangeConfirmationViewModelで表示していたモーダルが閉じたタイミングのイベントハンドラ。
        /// </summary>
        /// <param name="args"></param>
        private void OnConfirmationClosed(
            PopupWindowCloseEvnetArgs args,
            string propertyName,
            object value
            )
        {
            // Only an Ok close applies the pending value. Any other reason, or null args, discards
            // it.
            if (args?.CloseReason == CloseReasons.Ok)
            {
                // 機器に保存されている設定値に変更を行っているわけではないので、対象機器とアプリケーション上の設定値との同期ももとれていません。
                // 対象機器にそれを通知するため、対象機器へのDLを行うまでのCanForwardはfalseです。
                monitoringDeviceService.ModifyTriggerSettings<K7dd>(k7dd, propertyName, value);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }

            // Refreshes every binding so that controls showing a rejected input go back to the
            // stored values.
            RaisePropertyChanged(null);

        }

        #endregion "メソッド"
    }
    #endregion "TriggerSettingsViewModel"
}
