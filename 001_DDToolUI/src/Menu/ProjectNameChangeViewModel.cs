/*
 * Menu popups. ProjectNameChangeViewModel renames the open project, and its folder too when asked;
 * SoftwareInformationViewModel shows the application's name and version.
 */
using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Menu
{
    internal class ProjectNameChangeViewModel : PopupViewModelBase
    {
        private readonly IProjectService projectService;
        /// <summary>
        /// Starts as the current project name, so the field opens pre-filled.
        /// </summary>
        private string newName;
        private bool alsoProjectFolderName;

        public string NewName
        {
            get => newName;
            set => SetProperty(ref newName, value);
        }

        public bool AlsoProjectFolderName
        {
            get => alsoProjectFolderName;
            set => SetProperty(ref alsoProjectFolderName, value);
        }

        private DelegateCommand? okCommand;
        /// <summary>
        /// Both the enable check and the change use the same pair, the new name and the folder
        /// flag, so a name that is allowed only without the folder rename stays disabled while the
        /// flag is set.
        /// </summary>
        public DelegateCommand OkCommand => okCommand ??= new DelegateCommand(
            () =>
            {
                projectService.ChangeProjectName(NewName, AlsoProjectFolderName);
                // The popup closes only after the change has been made.
                RaiseCloseRequest(CloseReasons.Ok);
            },
            () => projectService.CanChangeProjectName(NewName, AlsoProjectFolderName));

        private DelegateCommand? cancelCommand;
        public DelegateCommand CancelCommand => cancelCommand ??= new DelegateCommand(() => RaiseCloseRequest(CloseReasons.Cancel));

        internal ProjectNameChangeViewModel(SharedInstanceContainer serviceContainer)
        {
            projectService = serviceContainer.GetItem<IProjectService>();
            newName = projectService.Project.Name;
        }
    }

    internal class SoftwareInformationViewModel : PopupViewModelBase
    {
        public string ApplicationName { get; }
        public string ApplicationVersion { get; }

        private DelegateCommand? okCommand;
        public DelegateCommand OkCommand => okCommand ??= new DelegateCommand(() => RaiseCloseRequest(CloseReasons.Ok));

        /// <summary>
        /// Takes the project service directly instead of the container, and reads both texts once,
        /// so they do not update while the popup is open.
        /// </summary>
        internal SoftwareInformationViewModel(IProjectService projectService)
        {
            ApplicationName = projectService.ApplicationName;
            ApplicationVersion = projectService.ApplicationVersionText;
        }
    }
}
