/*
 * Backs the popup that registers a new abnormal condition, given as a parts name and an abnormal
 * name, for the machine whose id it was created with. The OK command is enabled only while
 * IMachineService.CanAddAbnormalCondition accepts the current names; clicking it adds the
 * condition and asks the popup to close, while cancel just closes. ShowAbnormalConditionAlert
 * checks again for a same-named condition on each read.
 */
using System;

using System.Linq;

using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;

using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Home.List.ModalPopup
{
    /// <summary>
    /// ビュー「異常条件の新規登録」のビューモデルを定義するクラス
    /// </summary>
    internal class AbnormalConditionAddViewModel : PopupViewModelBase
    {
        private readonly IProjectService projectService;
        private readonly IMachineService machineService;
        private readonly Guid machineId;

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
        /// Computed on every read rather than stored, so it reflects whatever names are typed at
        /// that moment.
        /// </summary>
        public bool ShowAbnormalConditionAlert => ExistsSameNameAbnormalCondition();

        private DelegateCommand cancelCommand;
        public DelegateCommand CancelCommand => cancelCommand ??= new DelegateCommand(OnCancelClicked, () => true);

        private DelegateCommand okCommand;
        /// <summary>
        /// Evaluated against the names as they stand whenever the command is queried.
        /// </summary>
        public DelegateCommand OkCommand => okCommand ??= new DelegateCommand(OnOkClicked, () => this.machineService.CanAddAbnormalCondition(this.machineId, this.PartsName, this.AbnormalName));

        internal AbnormalConditionAddViewModel(SharedInstanceContainer serviceContainer, Guid machineId)
        {
            projectService = serviceContainer.GetItem<IProjectService>();
            machineService = serviceContainer.GetItem<IMachineService>();
            this.machineId = machineId;
        }

        private bool ExistsSameNameAbnormalCondition()
        {
            // Finds the entry by the machine's own id, not by the entry id.
            var machineAndMonitoringDevice = projectService.Project.MachineAndMonitoringDevices.Items.FirstOrDefault(item => item.Machine.Id == machineId);

            if (machineAndMonitoringDevice != null)
            {
                return machineAndMonitoringDevice.Machine.ExistsSameNameAbnormalCondition(PartsName, AbnormalName);
            }

            // Reading the alert property therefore has a side effect: if no entry has this
            // machine, the popup is asked to close and no duplicate is reported.
            RaiseCloseRequest();             // 対象の機械情報がnull(ここに到達することはないが、万が一の処理)

            return false;
        }

        private void OnCancelClicked()
        {
            RaiseCloseRequest();
        }

        private void OnOkClicked()
        {
            this.machineService.AddAbnormalCondition(this.machineId, this.PartsName, this.AbnormalName);

            RaiseCloseRequest();
        }
    }
}
