/*
 * Backs the popup that confirms deletion of one abnormal condition, identified by machine id and
 * abnormal id. OK is enabled while IMachineService.CanOperate; it removes the condition from the
 * model, moves the condition's folder to the recycle bin if the folder exists, and then closes the
 * popup.
 */
using System;
using System.IO;
using Microsoft.VisualBasic.FileIO;

using DDTool.Application.Machine;
using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;


namespace DDTool.UI.Home.List.ModalPopup
{
    /// <summary>
    /// ビュー「異常状態の削除」のビューモデルを定義するクラス
    /// </summary>
    internal class AbnormalConditionDeleteViewModel : PopupViewModelBase
    {
        private readonly IProjectService projectService;
        private readonly IMachineService machineService;
        private readonly Guid machineId;
        private readonly Guid abnormalId;

        private DelegateCommand cancelCommand;
        public DelegateCommand CancelCommand => cancelCommand ??= new DelegateCommand(OnCancelClicked, () => true);

        private DelegateCommand okCommand;
        public DelegateCommand OkCommand => okCommand ??= new DelegateCommand(OnOkClicked, () => this.machineService.CanOperate);

        internal AbnormalConditionDeleteViewModel(SharedInstanceContainer serviceContainer, Guid machineId, Guid abnormalId)
        {
            projectService = serviceContainer.GetItem<IProjectService>();
            machineService = serviceContainer.GetItem<IMachineService>();
            this.machineId = machineId;
            this.abnormalId = abnormalId;
        }

        private void OnCancelClicked()
        {
            RaiseCloseRequest();
        }

        private void OnOkClicked()
        {
            this.machineService.DeleteAbnormalCondition(this.machineId, this.abnormalId);

            var folderPath = projectService.Project.GetAbnormalFolderPath(this.machineId, abnormalId);
            // Checked first because FileSystem.DeleteDirectory throws when the directory does not
            // exist.
            if (Directory.Exists(folderPath))
            {
                // Sends the folder to the recycle bin instead of deleting it permanently, and
                // shows only error dialogs, with no progress or confirmation.
                FileSystem.DeleteDirectory(folderPath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
            }

            RaiseCloseRequest();
        }
    }
}
