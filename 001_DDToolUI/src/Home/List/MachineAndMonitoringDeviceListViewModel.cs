/*
 * Backs the home screen's list of machines paired with monitoring devices, turning button clicks
 * into commands whose parameter is a Guid. Each command passes its work to the view by raising an
 * event whose sender carries the id, either a single Guid or a Tuple of machine id and abnormal
 * condition id, and the view decides which screen or popup to open. Can-execute checks read the
 * current project through IProjectService, mostly requiring that the entry exists and that its
 * device has completed basic settings, or that IMachineService reports CanOperate. Change
 * notifications raised after clicks and on the device service's ItemChanged make the view re-read
 * a freshly copied list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Machine;
using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;

using DDTool.Application.Logging;
using System.IO;
using DDTool.Application.Settings.SecuritySettings;
using DDTool.Application.FeaturesAnalysis;
using DDTool.UI.Common.Binding;


namespace DDTool.UI.Home.List
{
    /// <summary>
    /// 監視対象装置の一覧のビューモデルを定義するクラス
    /// </summary>
    internal class MachineAndMonitoringDeviceListViewModel : PropertyChangeNotifier
    {
        private readonly IProjectService projectService;
        private readonly IMachineAndMonitoringDevicesService machineDeviceService;
        private readonly IFeaturesAnalysisService featuresAnalysisService;
        private readonly ILoggingService loggingService;
        private readonly IMachineService machineService;

        /// <summary>
        /// Each read copies the project's current items into a new collection, so the view sees
        /// additions, removals or renames only when it reads this property again after a change
        /// notification; edits to the returned collection never reach the project.
        /// </summary>
        public ObservableCollection<MachineAndMonitoringDevice> MachineAndMonitoringDevices
        {
            get
            {
                return new ObservableCollection<MachineAndMonitoringDevice>(projectService.Project.MachineAndMonitoringDevices.Items);
            }
        }

        /// <summary>
        /// Raised with the clicked machine's Guid boxed as the sender and empty args, so handlers
        /// get the id by casting the sender back to Guid.
        /// </summary>
        internal event EventHandler SecuritySettingsClicked;
        private DelegateCommand<Guid> securitySettingsCommand;
        public DelegateCommand<Guid> SecuritySettingsCommand
        {
            get
            {
                // This lazy pattern repeats for every command below: the first read builds the
                // command, and later reads return the same cached instance, so all bindings share
                // it.
                return securitySettingsCommand ??= new DelegateCommand<Guid>(
                        (machineId) => OnSecuritySettingsClicked(machineId),
                        (machineId) => CanExecuteSecuritySettings(machineId));
            }
        }


        /// <summary>
        /// The sender is the clicked id, as with SecuritySettingsClicked.
        /// </summary>
        internal event EventHandler K7tmReadLogDataClicked;
        private DelegateCommand<Guid> readLogDataCommand;
        public DelegateCommand<Guid> ReadLogDataCommand
        {
            get
            {
                return readLogDataCommand ??= new DelegateCommand<Guid>(
                        (machineId) => OnReadLogDataClicked(machineId),
                        (machineId) => CanExecuteReadLogData(machineId));
            }
        }


        internal event EventHandler ChangeMachineNameClicked;
        private DelegateCommand<Guid> changeMachineNameClickedCommand;
        public DelegateCommand<Guid> ChangeMachineNameClickedCommand
        {
            get
            {
                // Rename, delete and add-condition commands are gated only on
                // machineService.CanOperate and ignore the clicked id, so they turn on or off
                // together for every row.
                return changeMachineNameClickedCommand ??= new DelegateCommand<Guid>(
                        (machineId) => OnChangeMachineNameClicked(machineId),
                        (machineId) => machineService.CanOperate);
            }
        }

        internal event EventHandler DeleteMachineClicked;
        private DelegateCommand<Guid> deleteMachineClickedCommand;
        public DelegateCommand<Guid> DeleteMachineClickedCommand
        {
            get
            {
                return deleteMachineClickedCommand ??= new DelegateCommand<Guid>(
                        (machineAndDeviceId) => OnDeleteMachineClicked(machineAndDeviceId),
                        (machineAndDeviceId) => machineService.CanOperate);
            }
        }

        internal event EventHandler BasicSettingsViewRequest;
        private DelegateCommand<Guid> basicSettingsButtonClickedCommand;
        public DelegateCommand<Guid> BasicSettingsButtonClickedCommand
        {
            get
            {
                // Always executable, unlike alarm settings, log reading and analysis, which all
                // require IsBasicSettingsCompleted on the device.
                return basicSettingsButtonClickedCommand ??= new DelegateCommand<Guid>(
                        (machineAndDeviceId) => OnBasicSettingsButtonItemClicked(machineAndDeviceId),
                        (machineAndDeviceId) => true);
            }
        }

        internal event EventHandler AlarmSettingsViewRequest;
        private DelegateCommand<Guid> alarmSettingsButtonClickedCommand;
        public DelegateCommand<Guid> AlarmSettingsButtonClickedCommand
        {
            get
            {
                return alarmSettingsButtonClickedCommand ??= new DelegateCommand<Guid>(
                        (machineAndDeviceId) => OnAlarmSettingsButtonItemClicked(machineAndDeviceId),
                        (machineAndDeviceId) => CanExecuteAlarmSettings(machineAndDeviceId));
            }
        }

        internal event EventHandler AddAbnormalConditionClicked;
        private DelegateCommand<Guid> addAbnromalConditionClickedCommand;
        public DelegateCommand<Guid> AddAbnromalConditionClickedCommand
        {
            get
            {
                return addAbnromalConditionClickedCommand ??= new DelegateCommand<Guid>(
                        (machineId) => OnAddAbnromalConditionClicked(machineId),
                        (machineId) => machineService.CanOperate);
            }
        }

        /// <summary>
        /// Unlike the other events, this one carries a string argument naming the target view,
        /// "FeaturesAnalysis" or "DataRegistration", while the sender is a Tuple of machine id and
        /// abnormal condition id.
        /// </summary>
        internal event EventHandler<string> AnalysisViewRequested;
        private DelegateCommand<Guid> featuresAnalysisClickedCommand;
        public DelegateCommand<Guid> FeaturesAnalysisClickedCommand
        {
            get
            {
                return featuresAnalysisClickedCommand ??= new DelegateCommand<Guid>(
                                (abnormalId) => OnFeaturesAnalysisClicked(abnormalId),
                                (abnormalId) => CanExecuteFeaturesAnalysis(abnormalId));
            }
        }

        private DelegateCommand<Guid> dataRegistrationClickedCommand;
        public DelegateCommand<Guid> DataRegistrationClickedCommand
        {
            get
            {
                // Shares CanExecuteFeaturesAnalysis with the analysis command, so data
                // registration is enabled under exactly the same condition.
                return dataRegistrationClickedCommand ??= new DelegateCommand<Guid>(
                                (abnormalId) => OnDataRegistrationClicked(abnormalId),
                                (abnormalId) => CanExecuteFeaturesAnalysis(abnormalId));
            }
        }

        internal event EventHandler RenameAbnormalConditionClicked;
        private DelegateCommand<Guid> renameAbnromalConditionClickedCommand;
        public DelegateCommand<Guid> RenameAbnromalConditionClickedCommand
        {
            get
            {
                return renameAbnromalConditionClickedCommand ??= new DelegateCommand<Guid>(
                        (abnormalId) => OnRenameAbnromalConditionClicked(abnormalId),
                        (abnormalId) => machineService.CanOperate);
            }
        }

        internal event EventHandler DeleteAbnormalConditionClicked;
        private DelegateCommand<Guid> deleteAbnromalConditionClickedCommand;
        public DelegateCommand<Guid> DeleteAbnromalConditionClickedCommand
        {
            get
            {
                return deleteAbnromalConditionClickedCommand ??= new DelegateCommand<Guid>(
                        (abnormalId) => OnDeleteAbnormalConditionClicked(abnormalId),
                        (abnormalId) => machineService.CanOperate);
            }
        }

        internal MachineAndMonitoringDeviceListViewModel(SharedInstanceContainer serviceContainer)
        {
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.featuresAnalysisService = serviceContainer.GetItem<IFeaturesAnalysisService>();
            this.loggingService = serviceContainer.GetItem<ILoggingService>();
            this.machineDeviceService = serviceContainer.GetItem<IMachineAndMonitoringDevicesService>();
            // Any change reported by the device service raises a change notification, so the view
            // re-reads MachineAndMonitoringDevices and gets a fresh copy.
            this.machineDeviceService.ItemChanged += (s, e) => RaisePropertyChanged();
            this.machineService = serviceContainer.GetItem<IMachineService>();
        }

        private void OnSecuritySettingsClicked(Guid machineId)
        {
            // Event handlers run synchronously, so anything they change in the project is done
            // before the following notification refreshes the list.
            SecuritySettingsClicked?.Invoke(machineId, EventArgs.Empty);
            RaisePropertyChanged();
        }

        private bool CanExecuteSecuritySettings(Guid machineId)
        {
            var machineAndMonitoringDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machineId);

            // False for an unknown id; otherwise SecuritySettingsService.CanExecuteSettings
            // decides for the entry's monitoring device.
            return machineAndMonitoringDevice != null && SecuritySettingsService.CanExecuteSettings(machineAndMonitoringDevice.MonitoringDevice);
        }

        private void OnReadLogDataClicked(Guid machineId)
        {
            K7tmReadLogDataClicked?.Invoke(machineId, EventArgs.Empty);
            RaisePropertyChanged();
        }

        /// <summary>
        /// Enabled only when four things hold: the id names an entry, its device has finished basic
        /// settings, the logging service returns a location, and that directory exists on disk.
        /// Example: if basic settings are done but the log directory is not on disk,
        /// Directory.Exists returns false and the read-log button stays disabled.
        /// </summary>
        private bool CanExecuteReadLogData(Guid machineId)
        {
            var machineAndMonitoringDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machineId);
            if (machineAndMonitoringDevice != null)
            {
                if (machineAndMonitoringDevice.MonitoringDevice.IsBasicSettingsCompleted)
                {
                    var dataLocation = loggingService.GetLoggingDataLocation(machineAndMonitoringDevice.MonitoringDevice);
                    if (dataLocation != null)
                    {
                        return Directory.Exists(dataLocation);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// ビューにビュー「機械名の変更」の表示を要求し、画面を更新する
        /// </summary>
        /// <param name="machineId">クリックされた「監視対象装置」が紐づく「機械」のid</param>
        private void OnChangeMachineNameClicked(Guid machineId)
        {
            ChangeMachineNameClicked?.Invoke(machineId, EventArgs.Empty);
            RaisePropertyChanged();
        }

        /// <summary>
        /// ビューに削除する機械と監視対象装置の表示を要求し、画面を更新する
        /// </summary>
        /// <param name="machineAndDeviceId">削除する機械と監視対象装置のID</param>
        private void OnDeleteMachineClicked(Guid machineAndDeviceId)
        {
            DeleteMachineClicked?.Invoke(machineAndDeviceId, EventArgs.Empty);
            RaisePropertyChanged();
        }

        /// <summary>
        /// ビューにビュー「基本設定」の表示を要求する
        /// </summary>
        /// <param name="machineAndDeviceId">クリックされた機械と監視対象装置("基本設定"を押したマシンの方)のid</param>
        private void OnBasicSettingsButtonItemClicked(Guid machineAndDeviceId)
        {
            // No change notification follows this request, unlike the rename, delete and add
            // handlers.
            BasicSettingsViewRequest?.Invoke(machineAndDeviceId, EventArgs.Empty);
        }

        /// <summary>
        /// ビューにビュー「アラーム設定」の表示を要求する
        /// </summary>
        /// <param name="machineAndDeviceId">クリックされた機械と監視対象装置("アラーム設定"を押したマシンの方)のid</param>
        private void OnAlarmSettingsButtonItemClicked(Guid machineAndDeviceId)
        {
            AlarmSettingsViewRequest?.Invoke(machineAndDeviceId, EventArgs.Empty);
        }

        private bool CanExecuteAlarmSettings(Guid machineAndDeviceId)
        {
            var machineAndMonitoringDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);

            // Alarm settings stay disabled for an unknown id, or until the device's basic settings
            // are completed.
            return machineAndMonitoringDevice != null && machineAndMonitoringDevice.MonitoringDevice.IsBasicSettingsCompleted;
        }

        /// <summary>
        /// ビューにビュー「異常条件新規登録」の表示を要求し、画面を更新する
        /// </summary>
        /// <param name="machineId">紐づく「機械」のid</param>
        private void OnAddAbnromalConditionClicked(Guid machineId)
        {
            AddAbnormalConditionClicked?.Invoke(machineId, EventArgs.Empty);
            RaisePropertyChanged();
        }

        /// <summary>
        /// ビューに特徴量解析ビューの表示を要求する
        /// </summary>
        private void OnFeaturesAnalysisClicked(Guid abnormalId)
        {
            // The command's can-execute only checks basic settings; this adds the features
            // analysis service's own start check for the owning entry, and when that check fails
            // the click does nothing and raises no event.
            var machineAndMonitoringDeviceId = machineDeviceService.GetMachineAndMonitoringDeviceId(abnormalId);
            if (featuresAnalysisService.CanStartFeaturesAnalysis(machineAndMonitoringDeviceId))
            {
                // The machine id is looked up from the abnormal id so that the view receives both
                // ids.
                var ids = Tuple.Create(machineService.GetMachineId(abnormalId), abnormalId);

                AnalysisViewRequested?.Invoke(ids, "FeaturesAnalysis");
            }
        }

        /// <summary>
        /// ビューにデータ登録ビューの表示を要求する
        /// </summary>
        private void OnDataRegistrationClicked(Guid abnormalId)
        {
            var machineAndMonitoringDeviceId = machineDeviceService.GetMachineAndMonitoringDeviceId(abnormalId);
            if(featuresAnalysisService.CanStartFeaturesAnalysis(machineAndMonitoringDeviceId))
            {
                var ids = Tuple.Create(machineService.GetMachineId(abnormalId), abnormalId);

                // Same path as OnFeaturesAnalysisClicked; only the string tells the view to open
                // data registration instead.
                AnalysisViewRequested?.Invoke(ids, "DataRegistration");
            }
        }

        /// <summary>
        /// Scans every entry for one whose machine owns the abnormal condition id and whose device
        /// has completed basic settings, and returns at the first match. Example: condition X under
        /// machine A, whose device lacks basic settings, gives false, which disables both analysis
        /// and data registration for X.
        /// </summary>
        private bool CanExecuteFeaturesAnalysis(Guid abnormalId)
        {
            foreach (var machineAndDevice in projectService.Project.MachineAndMonitoringDevices.Items)
            {
                if (machineAndDevice.Machine.AbnormalConditions.Items.Any(x => x.Id == abnormalId) && machineAndDevice.MonitoringDevice.IsBasicSettingsCompleted)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnRenameAbnromalConditionClicked(Guid abnormalId)
        {
            // The sender is a Tuple<Guid, Guid> of (machine id, abnormal id), the same pair the
            // rename popup's view model takes in its constructor.
            var ids = System.Tuple.Create(this.machineService.GetMachineId(abnormalId), abnormalId);

            RenameAbnormalConditionClicked?.Invoke(ids, EventArgs.Empty);
            RaisePropertyChanged();
        }

        private void OnDeleteAbnormalConditionClicked(Guid abnormalId)
        {
            // Same tuple as for rename, matching the delete popup's constructor arguments.
            var ids = System.Tuple.Create(this.machineService.GetMachineId(abnormalId), abnormalId);

            DeleteAbnormalConditionClicked?.Invoke(ids, EventArgs.Empty);
            RaisePropertyChanged();
        }
    }
}
