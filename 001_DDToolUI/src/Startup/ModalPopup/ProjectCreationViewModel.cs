/*
 * Backs a modal popup that collects a project name and a parent folder, checks them, and creates
 * the project through the project service. Every name that is set is cleaned first. The name and
 * folder together drive two alert flags and the OK command's enabled state. A file system watcher
 * on the folder raises property-change notifications when files or directories appear, vanish or
 * are renamed, so the alerts can be checked again. Cancel and OK both dispose the watcher. Cancel
 * then asks the popup to close, while OK raises Created.
 */
using DDTool.Application.Common.ExtensionMethod;
using DDTool.Application.Project;
using DDTool.Infrastructure.ExtensionMethod;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.Dialog;
using DDTool.UI.Common.PopupWindow;
using System.IO;

namespace DDTool.UI.Startup.ModalPopup;

internal class ProjectCreationViewModel : PopupViewModelBase
{
    private readonly IProjectService projectService;
    private FileSystemWatcher fileSystemWatcher;

    private string projectName;
    public string ProjectName
    {
        get => projectName;
        set
        {
            // The value passes through the file-name cleaner first and then the item-name cleaner,
            // so the stored name can differ from what was typed. The alert is raised again because
            // it depends on the name.
            SetProperty(ref projectName, ItemNameValidator.GetValidItemName(FilenameValidator.GetValidFileName(value)));
            RaisePropertyChanged(nameof(ShowProjectNameAlert));
        }
    }
    /// <summary>
    /// True only when a folder with the same name already exists under the chosen location and
    /// neither string is empty.
    /// </summary>
    public bool ShowProjectNameAlert 
        => projectService.ExistsSameNameProjectFolder(ProjectFolderLocation, ProjectName) && ProjectName != string.Empty && ProjectFolderLocation != string.Empty;

    private string projectFolderLocation;
    public string ProjectFolderLocation
    {
        get => projectFolderLocation;
        set
        {
            SetProperty(ref projectFolderLocation, value);
            // A folder change affects both alerts, so both are raised.
            RaisePropertyChanged(nameof(ShowProjectNameAlert));
            RaisePropertyChanged(nameof(ShowProjectFolderAlert));
        }
    }
    /// <summary>
    /// Directory.Exists returns false for a null, empty or missing path, so the alert shows in all
    /// three cases.
    /// </summary>
    public bool ShowProjectFolderAlert => !Directory.Exists(ProjectFolderLocation);

    private bool useDefaultLacation = true;
    public bool UseDefaultLacation
    {
        get => useDefaultLacation;
        set
        {
            SetProperty(ref useDefaultLacation, value);
            // Turning the option on resets the folder to the default. Turning it off leaves the
            // current folder as it is.
            if (UseDefaultLacation)
            {
                ProjectFolderLocation = Project.DefaultProjectFolderLocation;
            }
        }
    }

    private DelegateCommand cancelCommand;
    public DelegateCommand CancelCommand
        => cancelCommand ??= new(OnCancelClicked, () => true);

    private DelegateCommand okCommand;
    /// <summary>
    /// The enabled state is left to the service, using the backing folder field and the cleaned
    /// name.
    /// </summary>
    public DelegateCommand OkCommand
        => okCommand ??= new(OnOkClicked, () => projectService.CanCreateNewProject(projectFolderLocation, ProjectName));

    private DelegateCommand folderReferCommand;
    public DelegateCommand FolderReferCommand
        => folderReferCommand ??= new(OnFolderReferClicked, () => true);

    internal event EventHandler Created;

    internal ProjectCreationViewModel(SharedInstanceContainer serviceContainer)
    {
        projectService = serviceContainer.GetItem<IProjectService>();

        // These are backing fields, so no change notifications are raised during construction.
        projectName = Project.DefaultProjectName;
        projectFolderLocation = Project.DefaultProjectFolderLocation;

        RegisterFileSystemHandler();
    }

    /// <summary>
    /// Watches only the folder that is current at call time, and does nothing when that folder is
    /// empty. A missing folder is created first, because FileSystemWatcher.Path rejects a directory
    /// that does not exist.
    /// </summary>
    internal void RegisterFileSystemHandler()
    {
        if (projectFolderLocation == string.Empty)
        {
            return;
        }

        if (!Directory.Exists(projectFolderLocation))
        {
            _ = Directory.CreateDirectory(projectFolderLocation);
        }

        DisposeFileSystemWatcher();

        fileSystemWatcher = new()
        {
            Path = projectFolderLocation,
            Filter = string.Empty,
            NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName,
            IncludeSubdirectories = true
        };

        // FileSystemWatcher raises these events on thread-pool threads, not on the UI thread.
        fileSystemWatcher.Changed += (s, e) => RaisePropertyChanged();
        fileSystemWatcher.Created += (s, e) => RaisePropertyChanged();
        fileSystemWatcher.Deleted += (s, e) => RaisePropertyChanged();
        fileSystemWatcher.Renamed += (s, e) => RaisePropertyChanged();

        fileSystemWatcher.EnableRaisingEvents = true;
    }

    private void DisposeFileSystemWatcher()
    {
        if (fileSystemWatcher != null)
        {
            fileSystemWatcher.Changed -= (s, e) => RaisePropertyChanged();
            fileSystemWatcher.Created -= (s, e) => RaisePropertyChanged();
            fileSystemWatcher.Deleted -= (s, e) => RaisePropertyChanged();
            fileSystemWatcher.Renamed -= (s, e) => RaisePropertyChanged();

            // Events are stopped before disposal. Setting the field to null makes a second call do
            // nothing.
            fileSystemWatcher.EnableRaisingEvents = false;

            fileSystemWatcher.Dispose();
            fileSystemWatcher = null;
        }
    }

    private void OnFolderReferClicked()
    {
        var folder = CommonDialog.OpenProjectFolderBrowserDialog();
        // A null or empty result leaves the folder unchanged.
        if (!string.IsNullOrEmpty(folder))
        {
            ProjectFolderLocation = folder;
        }
    }

    private void OnCancelClicked()
    {
        DisposeFileSystemWatcher();
        RaiseCloseRequest(CloseReasons.Cancel);
    }

    private void OnOkClicked()
    {
        // The project is created before the watcher is disposed. Unlike Cancel, OK raises no close
        // request itself; it only signals Created.
        projectService.CreateNewProject(ProjectFolderLocation, ProjectName);

        DisposeFileSystemWatcher();
        Created?.Invoke(this, EventArgs.Empty);
    }
}
