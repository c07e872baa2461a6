/*
 * Owns the current Project and drives creating, opening, renaming and saving it, each guarded by a
 * Can... check. Open and save announce themselves through pre and post events and raise data-file
 * load and save requests for other code to handle. Saving refuses to write when the project file
 * on disk belongs to another entity or cannot be read. Opening also re-initializes each loaded
 * device and rebuilds empty machine condition data for K7dd devices from the device's logging
 * features.
 */
using DDTool.Application.Common.ExtensionMethod;
using DDTool.Application.Common.Interface;
using DDTool.Application.Config;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;
using Microsoft.VisualBasic.FileIO;

namespace DDTool.Application.Project;

public class ProjectService : IProjectService, IApplicationService
{
    private readonly IXmlSerializer xmlSerializer;
    private readonly IUserConfigService userConfigService;

    private Project project;

    public string ApplicationName { get; }
    public Version? ApplicationVersion { get; }
    /// <summary>
    /// Built as Major.Minor.Build; a null version leaves each part empty, giving "..".
    /// </summary>
    public string? ApplicationVersionText => $"{ApplicationVersion?.Major}.{ApplicationVersion?.Minor}" +
        $".{ApplicationVersion?.Build}";

    public event EventHandler? ProjectOpenPreExecute;
    public event EventHandler? ProjectOpenPostExecute;
    public event EventHandler? ProjectSavePreExecute;
    public event EventHandler<bool>? ProjectSavePostExecute;
    public event EventHandler<string?>? DataFileSaveRequest;
    public event EventHandler? DataFileLoadRequest;
    public event EventHandler? DataFileDeleteRequest;

    bool IApplicationService.CanOperate => CanOperate();

    Project IProjectService.Project => project;

    public ProjectService(string applicationName, Version applicationVersion,
        IXmlSerializer xmlSerializer, IUserConfigService userConfigService)
    {
        ApplicationName = applicationName;
        ApplicationVersion = applicationVersion;
        this.xmlSerializer = xmlSerializer;
        this.userConfigService = userConfigService;

        // A project object exists from construction on, so Project is never null even before one
        // is created or opened.
        project = new(applicationVersion);
    }

    bool IProjectService.ExistsSameNameProjectFolder(string projectFolderLocation, string projectName)
    {
        return ExistsSameNameProjectFolder(projectFolderLocation, projectName);
    }

    bool IProjectService.CanCreateNewProject(string projectFolderLocation, string projectName)
    {
        return CanCreateNewProject(projectFolderLocation, projectName);
    }

    void IProjectService.CreateNewProject(string projectFolderLocation, string projectName)
    {
        if (!CanCreateNewProject(projectFolderLocation, projectName))
        {
            return;
        }

        // The new project replaces the old one before the save, and the save result is ignored; if
        // the save fails, the new project stays current but unsaved.
        project = new(ApplicationVersion);
        project.CreateNew(projectFolderLocation, projectName);
        Save(false, "");
    }

    bool IProjectService.OpenProject(string path)
    {
        return OpenProject(path);
    }

    bool IProjectService.CanChangeProjectName(string newName, bool alsoProjectFolderName)
    {
        return CanChangeProjectName(newName, alsoProjectFolderName);
    }

    void IProjectService.ChangeProjectName(string newName, bool alsoProjectFolderName)
    {
        if (!CanChangeProjectName(newName, alsoProjectFolderName))
        {
            return;
        }

        // The old paths and name are captured first so a failed save can restore them and a
        // successful one can remove the old file and folder.
        string previousProjectFilePath = project.FilePath;
        string previousProjectFolderPath = project.FolderPath;
        string previousProjectName = project.Name;
        project.ChangeProjectName(newName, alsoProjectFolderName);

        if (!Save(true, previousProjectFolderPath))
        {
            // Restores the name (and folder, when it was renamed), then the exact previous file
            // path, which may differ from the one derived from the name.
            project.ChangeProjectName(previousProjectName, alsoProjectFolderName);
            project.FilePath = previousProjectFilePath;
            return;
        }

        // This runs only after a successful save: the old file goes to the recycle bin, and with a
        // folder rename the old folder is then force-deleted.
        if (File.Exists(previousProjectFilePath))
        {
            FileSystem.DeleteFile(previousProjectFilePath
                , UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
        }

        if (alsoProjectFolderName)
        {
            DirectoryHelper.ForceDeleteDirectory(previousProjectFolderPath);
        }
    }

    bool IProjectService.CanSave()
    {
        return CanSave();
    }

    void IProjectService.Save()
    {
        Save(false, "");
    }

    void IProjectService.RaiseDataFileDeleteRequest(Guid machineAndDeviceId)
    {
        // The device id is passed as the event sender, not this service.
        DataFileDeleteRequest?.Invoke(machineAndDeviceId, EventArgs.Empty);
    }

    private bool CanOperate()
    {
        return true;
    }

    private static bool ExistsSameNameProjectFolder(string projectFolderLocation, string projectName)
    {
        return Directory.Exists(Path.Combine(projectFolderLocation, projectName));
    }

    private bool CanCreateNewProject(string projectFolderLocation, string projectName)
    {
        if (!CanOperate())
        {
            return false;
        }

        // Location must exist and the name must not be blank. Location combined with name must be
        // at most 150 characters, and neither the folder nor the project file may exist yet. For
        // example, a 140-character location plus a 12-character name gives 153 with the separator
        // and is refused.
        bool validLocation = !string.IsNullOrWhiteSpace(projectFolderLocation) &&
            !string.IsNullOrEmpty(projectFolderLocation) && Directory.Exists(projectFolderLocation);
        bool validName = !string.IsNullOrWhiteSpace(projectName) && !string.IsNullOrEmpty(projectName);
        bool exceedLengthLimit = Path.Combine(projectFolderLocation, projectName).Length
            > Project.ProjectFolderPathLengthLimit;
        bool existsSameNameProjectFolder = ExistsSameNameProjectFolder(projectFolderLocation, projectName);
        bool existsSamePathProjectFile = ExistsSamePathProjectFile(projectFolderLocation, projectName);

        return validLocation && validName && !exceedLengthLimit && !existsSameNameProjectFolder
            && !existsSamePathProjectFile;
    }

    private static bool ExistsSamePathProjectFile(string projectFolderLocation, string projectName)
    {
        return File.Exists(Project.CreateStandardFilePath(projectFolderLocation, projectName));
    }

    /// <summary>
    /// Returns true, meaning collision, when the file on disk holds a project that is not
    /// EqualsAsEntity to the current one; any exception also counts as a collision. A missing file
    /// or a null result is no collision.
    /// </summary>
    private bool IsProjectCollision()
    {
        try
        {
            if (!File.Exists(project.FilePath))
            {
                return false;
            }

            var loadedProject = xmlSerializer.Deserialize<Project>(project.FilePath);
            if (loadedProject is null)
            {
                return false;
            }

            if (project.EqualsAsEntity(loadedProject))
            {
                return false;
            }
        }
        catch (Exception ex)
        {
        }

        return true;
    }

    private bool OpenProject(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }

        try
        {
            ProjectOpenPreExecute?.Invoke(this, EventArgs.Empty);

            var loadedProject = xmlSerializer.Deserialize<Project>(path);
            // A file from a newer version is refused. A file without a version passes, because
            // comparing null with zero is not greater.
            if (loadedProject is null || loadedProject.Version?.CompareTo(project.Version) > 0)
            {
                return false;
            }

            // If the file was moved or copied, its stored paths are replaced by ones derived from
            // where it was opened.
            if (loadedProject.FilePath != path)
            {
                loadedProject.ResetBy(path);
            }
            // The current project changes only after the checks pass. An exception after this
            // point still leaves the loaded project current but returns false.
            project = loadedProject;

            foreach (MachineAndMonitoringDevice mamd
                in project.MachineAndMonitoringDevices.ItemsSource)
            {
                InitializeLoadedDevice(mamd.MonitoringDevice);
            }

            SetValueCurrentMachineConditionData();
            DataFileLoadRequest?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception ex)
        {
            return false;
        }
        finally
        {
            // The post event fires on every path through the try, including the early return for a
            // null or newer file, but not for an empty path.
            ProjectOpenPostExecute?.Invoke(this, EventArgs.Empty);
        }

        return true;
    }

    /// <summary>
    /// Sets up what a device read from a file does not hold: its features, statuses and logging targets.
    /// </summary>
    internal static void InitializeLoadedDevice(IMonitoringDevice monitoringDevice)
    {
        // Device types not listed below are left exactly as they were read.
        if (monitoringDevice is K7dd k7dd)
        {
            k7dd.InitializeFeatures();
        }
        else if (monitoringDevice is K6cm k6cm)
        {
            k6cm.InitializeDevIpAddress();
            k6cm.InitializeAllLoggingFeaturesAndStatuses();
            k6cm.InitializeLoggingTargetInfo();
        }
        else if (monitoringDevice is K6pm k6pm)
        {
            k6pm.InitializeAllDataNeeded();
            k6pm.InitializeAllLoggingFeaturesAndStatuses();
            k6pm.InitializeLoggingTargetInfo();
        }
        else if (monitoringDevice is K7ge k7ge)
        {
            k7ge.InitializeAllLoggingFeaturesAndStatuses();
        }
        else if (monitoringDevice is K7tm k7tm)
        {
            k7tm.InitializeAllLoggingFeaturesAndStatuses();
            k7tm.SetDefaultValueToNewAddedParameters();
        }
        else if (monitoringDevice is Km km)
        {
            km.InitializeFeaturesAndStatuses();
        }
    }

    /// <summary>
    /// Only K7dd machines are handled. Entries with an empty Data collection are rebuilt, with the
    /// same capture time, from the device's AllLoggingFeaturesSource. For current data only the
    /// first entry is tested, and the whole list is replaced by one rebuilt entry. Every abnormal
    /// condition is also set to Models.All.
    /// </summary>
    private void SetValueCurrentMachineConditionData()
    {
        foreach (var mamd in project.MachineAndMonitoringDevices.ItemsSource)
        {
            if (!(mamd.MonitoringDevice is K7dd))
            {
                continue;
            }
            if (0 < mamd.Machine.CurrentMachineConditionData.Count &&
                0 == mamd.Machine.CurrentMachineConditionData[0].Data.Count)
            {
                DateTime captureDateTime = mamd.Machine.CurrentMachineConditionData[0].CaptureDateTime;
                mamd.Machine.CurrentMachineConditionData.Clear();
                mamd.Machine.CurrentMachineConditionData.Add(new(captureDateTime,
                    (mamd.MonitoringDevice as K7dd)?.AllLoggingFeaturesSource ?? []));
            }

            if (null != mamd.Machine.NormalMachineConditionData && 0 == mamd.Machine.NormalMachineConditionData.Data.Count)
            {
                mamd.Machine.NormalMachineConditionData = new(mamd.Machine.NormalMachineConditionData.CaptureDateTime,
                    (mamd.MonitoringDevice as K7dd)?.AllLoggingFeaturesSource ?? []);
            }

            foreach (var abnormalCondtition in mamd.Machine.AbnormalConditions.ItemsSource)
            {
                abnormalCondtition.ModelsType = Domain.MonitoringDevice.Models.All;
                if (abnormalCondtition.Data is not null &&
                    0 == abnormalCondtition.Data.Data.Count)
                {
                    abnormalCondtition.Data = new(
                        abnormalCondtition.Data.CaptureDateTime,
                        (mamd.MonitoringDevice as K7dd)?.AllLoggingFeaturesSource ?? []);
                }
            }
        }
    }

    private bool CanChangeProjectName(string newName, bool alsoProjectFolder)
    {
        // True when the project has no name yet, which blocks renaming a project that was never
        // created or opened.
        bool alreadyExists = project.Name == string.Empty;
        bool existsSameFilePath = File.Exists(project.CreateFilePathWith(newName));
        bool existsSameFolderPath = ExistsSameNameProjectFolder(project.FolderLocation, newName);
        if (alsoProjectFolder)
        {
            return CanOperate() && !alreadyExists && !existsSameFilePath && !existsSameFolderPath;
        }
        else
        {
            // Without a folder rename, an existing folder with the new name does not matter, since
            // the file stays in the current folder.
            return CanOperate() && !alreadyExists && !existsSameFilePath;
        }
    }

    private bool CanSave()
    {
        return CanOperate() && !string.IsNullOrWhiteSpace(project.Name)
            && project.Name != string.Empty && !string.IsNullOrWhiteSpace(project.FolderPath)
            && project.FolderPath != string.Empty && !string.IsNullOrWhiteSpace(project.FilePath)
            && project.FilePath != string.Empty;
    }

    /// <summary>
    /// The steps run in order: validity check, folder creation, collision check, data-file save
    /// request, timestamp, then the XML write. Every failure reports false through
    /// ProjectSavePostExecute and success reports true, while the pre event fires even when the
    /// save is refused.
    /// </summary>
    private bool Save(bool isChangingProjectName = false, string previousProjectFolderPath = "")
    {
        try
        {
            ProjectSavePreExecute?.Invoke(this, EventArgs.Empty);

            if (!CanSave())
            {
                ProjectSavePostExecute?.Invoke(this, false);
                return false;
            }

            // The folder is created before the collision check, so it is made even when that check
            // then refuses the save.
            if (!Directory.Exists(project.FolderPath))
            {
                Directory.CreateDirectory(project.FolderPath);
            }

            if (IsProjectCollision())
            {
                ProjectSavePostExecute?.Invoke(this, false);
                return false;
            }

            // During a rename, handlers receive the old folder path; otherwise they receive null.
            if (isChangingProjectName)
            {
                DataFileSaveRequest?.Invoke(this, previousProjectFolderPath);
            }
            else
            {
                DataFileSaveRequest?.Invoke(this, null);
            }

            project.LastUpdateDateTime = DateTime.Now;

            // A path ending in k_dd is saved under the project extension instead, so Line1.k_dd
            // becomes Line1.icproj; the range cuts exactly the length of k_dd.
            if (project.FilePath.EndsWith(Project.Extension_k_dd))
            {
                project.FilePath = project.FilePath[..^Project.Extension_k_dd.Length] + Project.Extension;
            }
            xmlSerializer.Serialize(project.FilePath, project);
        }
        catch (Exception ex)
        {
            ProjectSavePostExecute?.Invoke(this, false);
            return false;
        }

        ProjectSavePostExecute?.Invoke(this, true);
        return true;
    }
}
