/*
 * Backs the popup that renames an existing abnormal condition, starting from the condition's
 * current parts name and abnormal name. The constructor loads those names once and keeps them to
 * tell whether the user changed anything, and that check gates the duplicate-name alert. OK
 * renames the condition through IMachineService and closes the popup; cancel only closes it.
 */
using System;
using System.Linq;

using DDTool.Application.Machine;

using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;


namespace DDTool.UI.Home.List.ModalPopup
{
    /// <summary>
    /// ビュー「異常条件の名前変更」のビューモデルを定義するクラス
    /// </summary>
    internal class AbnormalConditionRenameViewModel : PopupViewModelBase
    {
        private readonly IProjectService projectService;
        private readonly IMachineService machineService;
        private readonly Guid machineId;
        private readonly Guid abnormalId;
        /// <summary>
        /// Names captured at construction and compared with the edited names by IsModified.
        /// </summary>
        private readonly string previousPartsName;
        private readonly string previousAbnormalName;

        private string partsName = string.Empty;
        public string PartsName
        {
            get
            {
                return partsName;
            }
            set
            {
                SetProperty(ref partsName, value);
                RaisePropertyChanged();
            }
        }

        private string abnormalName = string.Empty;
        public string AbnormalName
        {
            get
            {
                return abnormalName;
            }
            set
            {
                SetProperty(ref abnormalName, value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The alert needs both a same-named condition and an edit, so opening the popup with
        /// unchanged names never shows it. Example: if the condition loaded as "Pump"/"Leak",
        /// IsModified stays false and the alert stays hidden until either field differs from those
        /// names.
        /// </summary>
        public bool ShowAbnormalConditionAlert => ExistsSameNameAbnormalCondition() && IsModified;

        private bool IsModified => previousPartsName != PartsName || previousAbnormalName != AbnormalName;

        private DelegateCommand cancelCommand;
        public DelegateCommand CancelCommand => cancelCommand ??= new DelegateCommand(OnCancelClicked, () => true);

        private DelegateCommand okCommand;
        /// <summary>
        /// Uses the same CanAddAbnormalCondition check as the add popup, applied to the edited
        /// names.
        /// </summary>
        public DelegateCommand OkCommand => okCommand ??= new DelegateCommand(OnOkClicked, () => this.machineService.CanAddAbnormalCondition(this.machineId, this.PartsName, this.AbnormalName));

        internal AbnormalConditionRenameViewModel(SharedInstanceContainer serviceContainer, Guid machineId, Guid abnormalId)
        {
            projectService = serviceContainer.GetItem<IProjectService>();
            machineService = serviceContainer.GetItem<IMachineService>();
            this.machineId = machineId;
            this.abnormalId = abnormalId;

            // When the machine entry or the condition is not found, both names fall back to empty
            // strings.
            var abnormalCondition = projectService.Project.MachineAndMonitoringDevices.GetItem(machineId)?.Machine.AbnormalConditions.GetItem(abnormalId);
            previousPartsName = abnormalCondition?.PartsName ?? "";
            // The fields are set directly rather than through the setters, so no change
            // notification fires during construction.
            partsName = previousPartsName;
            previousAbnormalName = abnormalCondition?.AbnormalName ?? "";
            abnormalName = previousAbnormalName;
        }

        private bool ExistsSameNameAbnormalCondition()
        {
            var machineAndMonitoringDevice = projectService.Project.MachineAndMonitoringDevices.Items.FirstOrDefault(item => item.Machine.Id == machineId);

            if (machineAndMonitoringDevice != null)
            {
                return machineAndMonitoringDevice.Machine.ExistsSameNameAbnormalCondition(PartsName, AbnormalName);
            }

            // As in the add popup, reading the alert property closes the popup when the machine is
            // missing.
            RaiseCloseRequest();             // 対象の機械情報がnull(ここに到達することはないが、万が一の処理)

            return false;
        }

        private void OnCancelClicked()
        {
            RaiseCloseRequest();
        }

        private void OnOkClicked()
        {
            this.machineService.RenameAbnormalCondition(this.machineId, this.abnormalId, this.PartsName, this.AbnormalName);

            RaiseCloseRequest();
        }
    }
}
