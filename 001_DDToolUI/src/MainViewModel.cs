/*
 * Drives the main window. It holds the view model shown in the content area and two modal popup
 * slots, and it switches between the startup, home, settings, analysis, logging and maintenance
 * log screens. Each request from the home screen builds a new screen view model, and most of those
 * screens send the user back to home when they raise Finished. Project service events write a
 * short state text into the title bar, and a three-second timer clears the saved notice. While
 * logging runs, the menu and home commands are disabled. That state is read from the logging view
 * model once it exists.
 */
using System;
using System.IO;
using System.Security;
using System.Windows.Threading;
using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.Dialog;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Common.Resources;
using DDTool.UI.DigitalMaintenanceLog;
using DDTool.UI.FeaturesAnalysis;
using DDTool.UI.Home;
using DDTool.UI.Logging;
using DDTool.UI.Menu;
using DDTool.UI.Properties;
using DDTool.UI.Settings;
using DDTool.UI.Startup;


namespace DDTool.UI
{
    public class MainViewModel : PropertyChangeNotifier
    {
        #region メンバ変数

        /// <summary>
        /// Passed on to every screen and popup view model created here, and used to fetch the
        /// project and popup services.
        /// </summary>
        private readonly SharedInstanceContainer serviceContainer;

        private readonly IProjectService projectService;

        private readonly IModalPopupService modalPopupService;

        private ProjectNameChangeViewModel projectNameChangeViewModel;

        private SoftwareInformationViewModel softwareInformationViewModel;

        private readonly StartupViewModel startupViewModel;

        private readonly HomeViewModel homeViewModel;

        /// <summary>
        /// Holds the last settings view model created, even after the user has gone back home;
        /// OnHomeClicked reads it.
        /// </summary>
        private SettingsViewModel settingsViewModel;

        private FeaturesAnalysisViewModel analysisViewModel;

        /// <summary>
        /// Stays null until the logging screen is first opened. The checks compare IsLogging with
        /// true through ?., so a null value counts as not logging.
        /// </summary>
        private LoggingViewModel loggingViewModel;

        private DigitalMaintenanceLogViewModel digitalMaintenanceLogViewModel;

        /// <summary>
        /// Set by the owner of this view model. The close command invokes it and does nothing while
        /// it is unset.
        /// </summary>
        internal Action CloseWindow;

        #endregion メンバ変数

        #region プロパティ

        #region 内部プロパティ

        /// <summary>
        /// Screens the content area can show; GetShownView maps the current ContentViewModel to one
        /// of these values.
        /// </summary>
        public enum ViewTypes
        {
            Startup,
            Home,
            Settings,
            Analysis,
            Logging,
            DigitalMaintenanceLog
        }

        /// <summary>
        /// Worked out from ContentViewModel on every read, so it raises no change notice of its
        /// own.
        /// </summary>
        public ViewTypes ShownView
        {
            get { return GetShownView(); }
        }

        /// <summary>
        /// Built on every read from the project name and projectStateText. Code that changes either
        /// of them raises the change for this name by hand.
        /// </summary>
        public string WindowTitleBarText
        {
            get { return GetWindowTitleBarText(); }
        }

        #endregion 内部プロパティ

        #region 外部提供プロパティ

        #region メニューに対応するコマンド

        private DelegateCommand saveProjectClickedCommand;

        public DelegateCommand SaveProjectClickedCommand
        {
            get
            {
                if (saveProjectClickedCommand == null)
                {
                    saveProjectClickedCommand = new DelegateCommand(
                    () =>
                    {
                        OnSaveProjectClicked();
                    },
                    () =>
                    {
                        // 保存時のみボタン無効とする
                        return projectService.CanSave() && loggingViewModel?.IsLogging != true;
                    });
                }

                return saveProjectClickedCommand;
            }
        }

        /// <summary>
        /// Short state text (opening, saving, saved, save failed) shown after the project name;
        /// empty means no state part is shown.
        /// </summary>
        private string projectStateText = string.Empty;

        private DelegateCommand changeProjectNameClickedCommand;

        public DelegateCommand ChangeProjectNameClickedCommand
        {
            get
            {
               if (changeProjectNameClickedCommand == null)
                {
                    changeProjectNameClickedCommand = new DelegateCommand(
                    () =>
                    {
                        OnChangeProjectNameClicked();
                    },
                    () =>
                    {
                        // Renaming is also blocked on the startup screen, where no project has
                        // been opened or created yet.
                        return projectService.CanOperate
                            && ShownView != ViewTypes.Startup
                            && loggingViewModel?.IsLogging != true;
                    });
                }

              return changeProjectNameClickedCommand;
            }
        }

        private DelegateCommand closeClickedCommand;

        public DelegateCommand CloseClickedCommand
        {
            get
            {
               if (closeClickedCommand == null)
                {
                    closeClickedCommand = new DelegateCommand(
                    () =>
                    {
                        CloseWindow?.Invoke();
                    },
                    () =>
                    {
                        return projectService.CanOperate && loggingViewModel?.IsLogging != true;
                    });
                }

                return closeClickedCommand;
            }
        }

        private DelegateCommand usersManualClickedCommand;

        public DelegateCommand UsersManualClickedCommand
        {
            get
            {
                if (usersManualClickedCommand == null)
                {
                    usersManualClickedCommand = new DelegateCommand(
                    () =>
                    {
                        OnUsersManualClicked();
                    },
                    () =>
                    {
                        return CanOpenUsersManual();
                    });
                }

                return usersManualClickedCommand;
            }
        }

        private DelegateCommand softwareInformationClickedCommand;

        public DelegateCommand SoftwareInformationClickedCommand
        {
            get
            {
                if (softwareInformationClickedCommand == null)
                {
                    softwareInformationClickedCommand = new DelegateCommand(
                    () =>
                    {
                        OnSoftwareInformationClicked();
                    },
                    () =>
                    {
                        return projectService.CanOperate
                            && loggingViewModel?.IsLogging != true;
                    });
                }

                return softwareInformationClickedCommand;
            }
        }

        #endregion メニューに対応するコマンド

        private object contentViewModel;

        public object ContentViewModel
        {
            get { return contentViewModel; }
            set { SetProperty(ref contentViewModel, value); }
        }

        private object modalPopupViewModel;

        public object ModalPopupViewModel
        {
            get { return modalPopupViewModel; }
            set { SetProperty(ref modalPopupViewModel, value); }
        }

        private object modalPopup2ViewModel;

        public object ModalPopup2ViewModel
        {
            get { return modalPopup2ViewModel; }
            set { SetProperty(ref modalPopup2ViewModel, value); }
        }

        /// <summary>
        /// Checks only the first slot. The second slot is filled only while the first holds the
        /// sensor detail popup.
        /// </summary>
        public bool IsModalPopupShown
        {
            get { return (ModalPopupViewModel == null) ? false : true; }
        }

        #region GoHomeボタンのコマンド

        private DelegateCommand homeClickedCommand;

        public DelegateCommand HomeClickedCommand
        {
            get
            {
                if (homeClickedCommand == null)
                {
                    homeClickedCommand = new DelegateCommand(
                    () =>
                    {
                        OnHomeClicked();
                    },
                    () =>
                    {
                        return CanBackToHome;
                    });
                }

                return homeClickedCommand;
            }
        }

        /// <summary>
        /// False on the home screen itself or while logging runs; the home command uses it as its
        /// can-execute check.
        /// </summary>
        public bool CanBackToHome
        {
            get
            {
                return ShownView != ViewTypes.Home && loggingViewModel?.IsLogging != true;
            }
        }

        #endregion GoHomeボタンのコマンド

        #endregion 外部提供プロパティ

        public bool EnableUIControl
        {
            get { return enableUIControl; }
            // Raised from the basic settings screen through its EnableUIControlChanged event; the
            // setter notifies on every assignment.
            set 
            { 
                this.enableUIControl = value;
                RaisePropertyChanged(nameof(EnableUIControl));
            }
        }

        /// <summary>
        /// Runs on the UI dispatcher. After a successful save it fires once, three seconds later,
        /// because the Tick handler stops it again.
        /// </summary>
        private readonly DispatcherTimer savedStateHideTime = new DispatcherTimer()
        {
            Interval = new TimeSpan(0, 0, 3)
        };

        private bool enableUIControl = true;

        #endregion プロパティ

        #region 公開可能メソッド

        /// <summary>
        /// showStartup picks the first screen: true starts on the startup screen, false goes
        /// straight to home.
        /// </summary>
        internal MainViewModel(SharedInstanceContainer serviceContainer, bool showStartup = true)
        {
            this.serviceContainer = serviceContainer;

            this.projectService = serviceContainer.GetItem<IProjectService>();
            RegisterProjectServiceEventHandler();

            this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();

            this.startupViewModel = new StartupViewModel(serviceContainer);
            this.homeViewModel = new HomeViewModel(serviceContainer);

            // Assigned to the field directly, without a change notice; nothing can have subscribed
            // to this new instance yet.
            if (showStartup)
            {
                this.contentViewModel = startupViewModel;
            }
            else 
            {
                this.contentViewModel = homeViewModel;
            }

            // Clears the saved notice when the three seconds have passed and refreshes the title.
            this.savedStateHideTime.Tick +=
            (s, e) =>
            {
                savedStateHideTime.Stop();
                projectStateText = string.Empty;
                RaisePropertyChanged(nameof(WindowTitleBarText));
            };

            RegisterModalPopupServiceEventHandler();
            RegisterStartupViewModelEventHandler();
            RegisterHomeViewModelEventHandler();
        }

        private void RegisterProjectServiceEventHandler()
        {
            // Shows the opening state in the title while a project is being loaded; the post-open
            // handler clears it.
            projectService.ProjectOpenPreExecute +=
            (s, e) =>
            {
                this.projectStateText = ResourceManagers.GetApplicationString(nameof(Resources.ProjectOpening));
                RaisePropertyChanged(nameof(WindowTitleBarText));
            };

            projectService.ProjectOpenPostExecute +=
            (s, e) =>
            {
                this.projectStateText = string.Empty;
                RaisePropertyChanged(nameof(WindowTitleBarText));
            };

            // Stops a pending tick from an earlier save so that it cannot wipe the saving text
            // before this save ends.
            projectService.ProjectSavePreExecute +=
            (s, e) =>
            {
                savedStateHideTime.Stop();
                this.projectStateText = ResourceManagers.GetApplicationString(nameof(Resources.ProjectSaving));
                RaisePropertyChanged(nameof(WindowTitleBarText));
            };

            // e is the save result. If it is true, the saved text is shown and the timer removes
            // it three seconds later. If it is false, the failure text stays until the next open
            // or save replaces it.
            projectService.ProjectSavePostExecute +=
            (s, e) =>
            {
                if (e)
                {
                    this.projectStateText = ResourceManagers.GetApplicationString(nameof(Resources.ProjectSaved));
                    RaisePropertyChanged(nameof(WindowTitleBarText));

                    savedStateHideTime.Start();
                }
                else 
                {
                    savedStateHideTime.Stop();
                    this.projectStateText = ResourceManagers.GetApplicationString(nameof(Resources.ProjectSaveFailed));
                    RaisePropertyChanged(nameof(WindowTitleBarText));
                }
            };
        }

        #endregion 公開可能メソッド

        #region 内部メソッド

        /// <summary>
        /// With application name A, project P and state S, the result is "A  |  P  - S"; with no
        /// project name it is "A  - S"; with no state the trailing part is dropped.
        /// </summary>
        private string GetWindowTitleBarText()
        {
            if (projectService.Project.Name == string.Empty)
            {
                if (this.projectStateText != string.Empty)
                {
                    return $"{projectService.ApplicationName}  - {this.projectStateText}";
                }
                else
                {
                    return $"{projectService.ApplicationName}";
                }

            }
            else 
            {
                if (this.projectStateText != string.Empty)
                {
                    return $"{projectService.ApplicationName}  |  {projectService.Project.Name}  - {this.projectStateText}";
                }
                else
                {
                    return $"{projectService.ApplicationName}  |  {projectService.Project.Name}";
                }
            }
        }

        /// <summary>
        /// Checks the content type in a fixed order; null or any other type falls through to
        /// Startup.
        /// </summary>
        private ViewTypes GetShownView()
        {
            if (ContentViewModel is StartupViewModel)
            {
                return ViewTypes.Startup;
            }
            if (ContentViewModel is HomeViewModel)
            {
                return ViewTypes.Home;
            }
            if (ContentViewModel is SettingsViewModel)
            {
                return ViewTypes.Settings;
            }
            if (ContentViewModel is FeaturesAnalysisViewModel)
            {
                return ViewTypes.Analysis;
            }
            if (ContentViewModel is LoggingViewModel)
            {
                return ViewTypes.Logging;
            }
            if (ContentViewModel is DigitalMaintenanceLogViewModel)
            {
                return ViewTypes.DigitalMaintenanceLog;
            }

            return ViewTypes.Startup;
        }

        private void RegisterModalPopupServiceEventHandler()
        {
            // A popup opened while the sensor detail popup is showing goes into the second slot,
            // so both are shown stacked; any other popup takes the first slot.
            modalPopupService.PopupWindowShowRequested +=
            (s, e) =>
            {
                if (ModalPopupViewModel != null && ModalPopupViewModel is Settings.BasicSettings.ModalPopup.DetailSettingSensorViewModel)
                {
                    ModalPopup2ViewModel = e.PopupWindowViewModel;
                }
                else 
                {
                    ModalPopupViewModel = e.PopupWindowViewModel;
                }

                RaisePropertyChanged(nameof(IsModalPopupShown));

                // A close handler is attached to each popup as it opens. It picks the slot from
                // the state at close time: while a second popup sits over the sensor detail popup,
                // a close empties the second slot, otherwise it empties the first.
                e.PopupWindowViewModel.CloseRequested +=
                (a, d) =>
                {
                    if (ModalPopup2ViewModel != null && ModalPopupViewModel is Settings.BasicSettings.ModalPopup.DetailSettingSensorViewModel)
                    {
                        ModalPopup2ViewModel = null;
                    }
                    else
                    {
                        ModalPopupViewModel = null;
                    }
                    RaisePropertyChanged(nameof(IsModalPopupShown));
                };
            };

            // Empties both slots. Raising PropertyChanged with a null name tells WPF
            // bindings that every property may have changed.
            modalPopupService.PopupWindowClearRequested +=
            (s, e) =>
            {
                ModalPopup2ViewModel = null;
                ModalPopupViewModel = null;
                RaisePropertyChanged(nameof(IsModalPopupShown));
                RaisePropertyChanged(null!);
            };
        }

        private void RegisterStartupViewModelEventHandler()
        {
            // Drops any popup left from startup, such as the tutorial, shows home, and refreshes
            // the title because a project name is now set.
            startupViewModel.StartupFinished +=
            (s, e) =>
            {
                ModalPopupViewModel = null;
                RaisePropertyChanged(nameof(IsModalPopupShown));
                ContentViewModel = homeViewModel;
                RaisePropertyChanged(nameof(WindowTitleBarText));
            };
        }

        private void RegisterHomeViewModelEventHandler()
        {
            homeViewModel.BasicSettingsViewRequest +=
            (s, e) =>
            {
                // The sender carries the sensor key; a request whose sender is not a Guid is
                // ignored.
                if (s is Guid sensorKey)
                {
                    // The third argument is true here for basic settings and false for alarm
                    // settings; only this screen forwards EnableUIControlChanged to lock the main
                    // window controls.
                    settingsViewModel = new SettingsViewModel(serviceContainer, sensorKey, true);

                    settingsViewModel.Finished +=
                    (sn, ev) =>
                    {
                        ContentViewModel = homeViewModel;
                    };
                   
                    settingsViewModel.EnableUIControlChanged += (sn, ev) => 
                    { EnableUIControl = ev; };

                    ContentViewModel = settingsViewModel;
                }
            };

            homeViewModel.AlarmSettingsViewRequest +=
            (s, e) =>
            {
                if (s is Guid sensorKey)
                {
                    settingsViewModel = new SettingsViewModel(serviceContainer, sensorKey, false);

                    settingsViewModel.Finished +=
                    (sn, ev) =>
                    {
                        ContentViewModel = homeViewModel;
                    };

                    ContentViewModel = settingsViewModel;
                }
            };

            homeViewModel.AnalysisViewRequest +=
            (s, e) =>
            {
                // The sender carries the sensor key and the feature key as a pair, and the event
                // argument is passed on to the analysis screen unchanged.
                if (s is Tuple<Guid, Guid> tp)
                {
                    var sensorKey = tp.Item1;
                    var featureKey = tp.Item2;
                    analysisViewModel = new FeaturesAnalysisViewModel(serviceContainer, sensorKey, featureKey, e);

                    analysisViewModel.Finished +=
                    (sn, ev) =>
                    {
                        ContentViewModel = homeViewModel;
                    };

                    ContentViewModel = analysisViewModel;
                }
            };

            homeViewModel.LoggingViewRequest +=
            (s, e) =>
            {
                // A new logging view model replaces the old one each time, and the command checks
                // then read IsLogging from it.
                loggingViewModel = new LoggingViewModel(serviceContainer);
                ContentViewModel = loggingViewModel;

                // The precaution is shown only after the logging screen has become the content.
                loggingViewModel.ShowLoggingPrecaution();
            };

            homeViewModel.DigitalMaintenanceLogViewRequest +=
            (s, e) =>
            {
                // This screen has no Finished subscription; it is left through the home command.
                if (s is Guid sensorKey)
                {
                    digitalMaintenanceLogViewModel = new DigitalMaintenanceLogViewModel(serviceContainer, sensorKey);
                    ContentViewModel = digitalMaintenanceLogViewModel;
                }
            };
        }

        private void OnSaveProjectClicked()
        {
            projectService.Save();
        }

        private void OnChangeProjectNameClicked()
        {
            // The title is refreshed whenever the rename popup closes, whatever the reason, so
            // that a new name shows at once.
            projectNameChangeViewModel = new ProjectNameChangeViewModel(serviceContainer);
            projectNameChangeViewModel.CloseRequested +=
            (s, e) =>
            {
                RaisePropertyChanged(nameof(WindowTitleBarText));
            };

            modalPopupService.ShowModalPopup(this, projectNameChangeViewModel);
        }

        /// <summary>
        /// Looks for UsersManual.pdf next to the executable and opens Explorer with that file
        /// selected. If the directory or file is missing it returns without doing anything, and
        /// errors from starting the process are swallowed.
        /// </summary>
        private static void OnUsersManualClicked()
        {
            // AppContext.BaseDirectory ends with a separator, so GetDirectoryName returns the
            // folder itself; for example, "C:\App\" gives "C:\App".
            var baseDirectory = Path.GetDirectoryName(AppContext.BaseDirectory);
            if (baseDirectory == null)
            {
                return;
            }

            var pdfPath = Path.Combine(baseDirectory, "UsersManual.pdf");
            if (!File.Exists(pdfPath))
            {
                return;
            }

            try
            {
                System.Diagnostics.Process.Start(
                    "explorer.exe",
                    "/select," + pdfPath);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The same path check as OnUsersManualClicked, run again each time the command state is
        /// queried, so the menu item follows the file's presence.
        /// </summary>
        private static bool CanOpenUsersManual()
        {
            var baseDirectory = Path.GetDirectoryName(AppContext.BaseDirectory);
            if (baseDirectory == null)
            {
                return false;
            }

            var pdfPath = Path.Combine(baseDirectory, "UsersManual.pdf");
            return File.Exists(pdfPath);
        }

        private void OnSoftwareInformationClicked()
        {
            softwareInformationViewModel = new SoftwareInformationViewModel(projectService);
            modalPopupService.ShowModalPopup(this, softwareInformationViewModel);
        }

        private void OnHomeClicked()
        {
            // Read before the content switches, from the last settings view created. If any link
            // in the chain is null, the method only switches to home.
            var onStop = settingsViewModel?.SettingsContentViewModel?.PageViewModel;
            ContentViewModel = homeViewModel;

            if (onStop == null) 
            { 
                return; 
            }

            onStop.PostExecuteOnGoHome();
        }

        #endregion 内部メソッド
    }
}
