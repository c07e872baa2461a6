/*
 * Runs the startup screen, where the user either creates a new project or opens an existing one.
 * Creating a project goes through the project creation popup. Its Created event then shows the
 * tutorial popup, and closing the tutorial raises StartupFinished. Opening a project raises
 * StartupFinished only when the project service reports success. The main view model listens for
 * StartupFinished to switch to the home screen. Name and version are read from the project
 * service.
 */
using System;
using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.Dialog;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Startup.ModalPopup;

namespace DDTool.UI.Startup
{
    internal class StartupViewModel: PropertyChangeNotifier
    {
        #region メンバ変数

        private readonly IModalPopupService modalPopupService;

        private readonly IProjectService projectService;

        /// <summary>
        /// A single instance is used again for every create click; its file system handler is
        /// registered again before each showing.
        /// </summary>
        private readonly ProjectCreationViewModel projectCreationViewModel;

        /// <summary>
        /// A single tutorial instance; every close of it ends startup, whatever the close reason.
        /// </summary>
        private readonly TutorialViewModel tutorialViewModel = new TutorialViewModel();
        #endregion

        #region プロパティ

        #region 内部プロパティ
        #endregion

        #region 外部提供プロパティ

        public string SoftwareName
        {
            get
            {
                return projectService.ApplicationName;
            }
        }

        public string Version
        {
            get
            {
                return projectService.ApplicationVersionText;
            }
        }

        #region メニューに対応するコマンド
        /// <summary>
        /// プロジェクトの新規作成をクリックしたときのコマンド
        /// </summary>
        private DelegateCommand createProjectCommand;
        /// <summary>
        /// Always executable.
        /// </summary>
        public DelegateCommand CreateProjectCommand
        {
            get
            {
                if (createProjectCommand == null)
                {
                    createProjectCommand = new DelegateCommand(
                    () =>
                    {
                        OnCreateProjectClicked();
                    },
                    () =>
                    {
                        return true;
                    });
                }
                
                return createProjectCommand;
            }
        }

        /// <summary>
        /// プロジェクトのオープンをクリックしたときのコマンド
        /// </summary>
        private DelegateCommand openProjectCommand;
        public DelegateCommand OpenProjectCommand
        {
            get
            {
                if (openProjectCommand == null)
                {
                    openProjectCommand = new DelegateCommand(
                    () =>
                    {
                        OnOpenProjectClicked();
                    },
                    () =>
                    {
                        return true;
                    });
                }

                return openProjectCommand;
            }
        }
        #endregion

        #region モーダルポップアップのViewModel
        #endregion

        #endregion

        #endregion プロパティ

        #region 公開可能メソッド
        internal StartupViewModel(SharedInstanceContainer serviceContainer)
        {
            this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            this.projectService = serviceContainer.GetItem<IProjectService>();

            this.projectCreationViewModel = new ModalPopup.ProjectCreationViewModel(serviceContainer);

            RegisterModalPopupViewModelEvent();
        }

        private void RegisterModalPopupViewModelEvent()
        {
            // The tutorial follows a successful creation only; the creation popup raises Created.
            projectCreationViewModel.Created +=
            (s, e) => modalPopupService.ShowModalPopup(this, tutorialViewModel);

            // Ends startup whenever the tutorial closes, and the main view model then switches to
            // home.
            tutorialViewModel.CloseRequested += 
            (s, e) => StartupFinished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised after a successful open, or after the tutorial that follows project creation has
        /// been closed.
        /// </summary>
        public event EventHandler StartupFinished;
        #endregion 公開可能メソッド

        #region 内部メソッド
        #endregion 内部メソッド

        #region イベントハンドラ
        private void OnCreateProjectClicked()
        {
            // Registered before the popup is shown, on each click.
            projectCreationViewModel.RegisterFileSystemHandler();
            modalPopupService.ShowModalPopup(this, projectCreationViewModel);
        }

        private void OnOpenProjectClicked()
        {
            var fileName = CommonDialog.OpenProjecFileDialog();
            // The result of the open decides everything. If the user cancels the dialog or the
            // open fails, the screen stays on startup.
            var isOpened = projectService.OpenProject(fileName);

            if (isOpened)
            {
                StartupFinished?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
