/*
 * Holds a project's version, timestamps, folder and file paths and its machine and device
 * collection, as a data-contract entity. The paths follow one layout: FolderPath is FolderLocation
 * combined with Name, and FilePath is Name plus the project extension inside FolderPath. Machine
 * and abnormal-condition folders nest below FolderPath by id. CreateNew and ChangeProjectName
 * derive the paths from the name, while ResetBy derives the name and folders back from a file
 * path.
 */
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.Common;
using System.Runtime.Serialization;

namespace DDTool.Application.Project;

[DataContract(Namespace = "")]
public class Project : Entity
{
    public static readonly string DefaultProjectFolderLocation = $@"C:\OMRON\Application\Condition Monitoring Configuration Tool";
    public static readonly string DefaultProjectName = $"NewProject";
    public static readonly string Extension = "icproj";
    public static readonly string Extension_k_dd = "k_dd";
    /// <summary>
    /// Upper limit for the length of location combined with name when a new project is created.
    /// </summary>
    public static readonly int ProjectFolderPathLengthLimit = 150;

    [DataMember]
    internal Version? Version { get; private set; }
    [DataMember]
    internal DateTime CreateDateTime { get; private set; }
    [DataMember]
    internal DateTime LastUpdateDateTime { get; set; }
    [DataMember]
    public string FolderLocation { get; private set; } = DefaultProjectFolderLocation;
    [DataMember]
    public string Name { get; private set; } = string.Empty;
    [DataMember]
    internal string FolderPath { get; private set; } = string.Empty;
    [DataMember]
    internal string FilePath { get; set; } = string.Empty;
    [DataMember]
    public MachineAndMonitoringDevices.MachineAndMonitoringDevices MachineAndMonitoringDevices { get; private set; } = new MachineAndMonitoringDevices.MachineAndMonitoringDevices();

    internal Project(Version version) : base(Guid.NewGuid())
    {
        this.Version = version;
    }

    public string GetMachineFolderPath(Guid machineId)
    {
        return Path.Combine(FolderPath, machineId.ToString());
    }

    public string GetAbnormalFolderPath(Guid machineId, Guid abnormalConditionId)
    {
        string machineFolderPath = GetMachineFolderPath(machineId);
        return Path.Combine(machineFolderPath, abnormalConditionId.ToString());
    }

    internal void CreateNew(string projectFolderLocation, string projectName)
    {
        InitializeStandardly(projectFolderLocation, projectName);
    }

    /// <summary>
    /// Static, so a path can be checked before any project exists; for example, location D:\Work
    /// with name Line1 gives D:\Work\Line1\Line1.icproj.
    /// </summary>
    internal static string CreateStandardFilePath(string projectFolderLocation, string projectName)
    {
        string projectFolderPath = Path.Combine(projectFolderLocation, projectName);
        string projectFilePath = Path.Combine(projectFolderPath, $"{projectName}.{Extension}");
        return projectFilePath;
    }

    /// <summary>
    /// Keeps the current folder and swaps only the file name.
    /// </summary>
    internal string CreateFilePathWith(string newProjectName)
    {
        string projectFilePath = Path.Combine(FolderPath, $"{newProjectName}.{Extension}");
        return projectFilePath;
    }

    /// <summary>
    /// Reverses the layout: for D:\Work\Line1\Line1.icproj, Name becomes Line1, FolderPath
    /// D:\Work\Line1 and FolderLocation D:\Work. A null path changes nothing, and a path with no
    /// directory part keeps the previous folder values.
    /// </summary>
    internal void ResetBy(string? filePath)
    {
        if (filePath is null)
        {
            return;
        }

        FilePath = filePath;
        Name = Path.GetFileNameWithoutExtension(filePath);
        string? newFolderPath = Path.GetDirectoryName(filePath);
        if (newFolderPath is not null)
        {
            FolderPath = newFolderPath;
        }
        string? newFolderLocation = Path.GetDirectoryName(newFolderPath);
        if (newFolderLocation is not null)
        {
            FolderLocation = newFolderLocation;
        }
    }

    internal void ChangeProjectName(string newName, bool alsoProjectFolder)
    {
        Name = newName;
        SetStandardPaths(alsoProjectFolder);
    }

    private void InitializeStandardly(string projectFolderLocation, string projectName)
    {
        CreateDateTime = DateTime.Now;
        LastUpdateDateTime = CreateDateTime;
        FolderLocation = projectFolderLocation;
        Name = projectName;
        SetStandardPaths(true);
    }

    /// <summary>
    /// When the folder is not renamed, FolderPath keeps its old value, so the new FilePath points
    /// into the existing folder under the new name.
    /// </summary>
    private void SetStandardPaths(bool alsoProjectFolder = true)
    {
        if (alsoProjectFolder)
        {
            FolderPath = Path.Combine(FolderLocation, Name);
        }
        FilePath = Path.Combine(FolderPath, Name + $".{Extension}");
    }
}
