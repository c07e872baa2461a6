/*
 * Drives the project, machine and monitoring-device services against a temporary folder, building
 * them the same way every time through CreateServices. A project lives in a folder named after it,
 * which ProjectFile mirrors. The tests create, save and reopen a project with a separate set of
 * services. They refuse a file written by a newer version or a missing path, rename a project
 * together with its folder, duplicate and delete items of several device models, and edit machine
 * names and abnormal conditions. Jobs that end by moving files to the recycle bin run through
 * TestProgram.RunUpToRecycleBin.
 */
using DDTool.Application.Common.ExtensionMethod;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Machine;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Infrastructure.Utilities;
using Xunit;

namespace DDTool.Tests.Application;

/// <summary>
/// Jobs 1-4 and 9-15, through the application services built as the program's start builds them.
/// </summary>
public sealed class ProjectJobsTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own folder, which Dispose removes recursively.
    /// </summary>
    private readonly string location = Directory.CreateTempSubdirectory("ddtool").FullName;
    private readonly IProjectService projectService;
    private readonly IMachineService machineService;
    private readonly IMachineAndMonitoringDevicesService devicesService;

    /// <summary>
    /// The shared services run as version 1.0, and tests that need another version call
    /// CreateServices again.
    /// </summary>
    public ProjectJobsTests()
    {
        (projectService, machineService, devicesService) = CreateServices(new Version(1, 0));
    }

    public void Dispose() => Directory.Delete(location, true);

    /// <summary>
    /// The machine service depends on the project service, and the devices service depends on both,
    /// so the three are built in this order around one project service; the user config uses the
    /// same XmlSerializer.
    /// </summary>
    private static (IProjectService, IMachineService, IMachineAndMonitoringDevicesService) CreateServices(Version version)
    {
        var xmlSerializer = new XmlSerializer();
        IProjectService projectService = new ProjectService("DDTool", version, xmlSerializer, TestUserConfig.Create(xmlSerializer));
        IMachineService machineService = new MachineService(projectService);
        return (projectService, machineService, new MachineAndMonitoringDevicesService(projectService, machineService));
    }

    /// <summary>
    /// For example, "Line1" gives location/Line1/Line1.icproj.
    /// </summary>
    private string ProjectFile(string name) => Path.Combine(location, name, $"{name}.icproj");

    private static void RunUpToRecycleBin(Action job) => TestProgram.RunUpToRecycleBin(job);

    [Fact]
    public void CreateSaveAndOpenProject()
    {
        projectService.CreateNewProject(location, "Line1");
        Assert.True(File.Exists(ProjectFile("Line1")));

        devicesService.AddNewItem("Press", new K7dd());
        // Save has to run before reopening, or the file on disk would not yet hold the Press item.
        projectService.Save();

        // A separate service set reads the file from disk, so the assertions check what was
        // persisted, not the first service's memory.
        var (reopened, _, _) = CreateServices(new Version(1, 0));
        Assert.True(reopened.OpenProject(ProjectFile("Line1")));
        var item = Assert.Single(reopened.Project.MachineAndMonitoringDevices.Items);
        Assert.Equal("Press", item.Machine.Name);
        Assert.IsType<K7dd>(item.MonitoringDevice);
    }

    [Fact]
    public void ProjectOfNewerVersionIsRefused()
    {
        // A project written by version 2.0 services is refused by the 1.0 service, which returns
        // false; a missing path also gives false.
        var (newer, _, _) = CreateServices(new Version(2, 0));
        newer.CreateNewProject(location, "Newer");

        Assert.False(projectService.OpenProject(ProjectFile("Newer")));
        Assert.False(projectService.OpenProject(Path.Combine(location, "missing.icproj")));
    }

    [Fact]
    public void RenameProjectAndItsFolder()
    {
        projectService.CreateNewProject(location, "Old");
        // An existing project of the same name in the location blocks creating another one.
        Assert.False(projectService.CanCreateNewProject(location, "Old"));

        // With alsoProjectFolderName set, the folder is renamed as well, so the file is found at
        // New/New.icproj.
        RunUpToRecycleBin(() => projectService.ChangeProjectName("New", alsoProjectFolderName: true));

        Assert.True(File.Exists(ProjectFile("New")));
        Assert.Equal("New", projectService.Project.Name);
    }

    [Fact]
    public void AddDuplicateAndDeleteMachine()
    {
        projectService.CreateNewProject(location, "Plant");
        var k7tm = new K7tm();
        // The set point is changed before adding, so the duplicate can be checked for carrying it
        // over.
        k7tm.ChannelParameters[0].TemperatureSetPoint.SetValue(150);
        devicesService.AddNewItem("Heater", k7tm);
        // A name already in use and a whitespace-only name are both refused.
        Assert.False(devicesService.CanAddItem("Heater"));
        Assert.False(devicesService.CanAddItem("  "));
        var source = Assert.Single(devicesService.GetItemsCopy());

        devicesService.DuplicateAndAddNewItem(source.Id, "Heater 2");

        var copy = devicesService.GetItemsCopy().Single(i => i.Machine.Name == "Heater 2");
        var copiedDevice = Assert.IsType<K7tm>(copy.MonitoringDevice);
        // The duplicate gets a device Id of its own but keeps the source's channel settings.
        Assert.NotEqual(k7tm.Id, copiedDevice.Id);
        Assert.Equal(150, copiedDevice.ChannelParameters[0].TemperatureSetPoint.Value);
        Assert.NotEmpty(copy.Machine.AbnormalConditions.Items);
        Assert.NotNull(copiedDevice.Statuses);  // not serialised: the set-up after the copy makes it

        devicesService.AddNewItem("Press", new K6cm(K6cmModels.VB));
        devicesService.AddNewItem("Panel", new Km());
        foreach (var name in new[] { "Press", "Panel" })
        {
            // Each source is looked up by machine name because the service assigns the item Ids.
            devicesService.DuplicateAndAddNewItem(devicesService.GetItemsCopy().Single(i => i.Machine.Name == name).Id, name + " 2");
        }

        var items = devicesService.GetItemsCopy();
        var k6cmCopy = Assert.IsType<K6cm>(items.Single(i => i.Machine.Name == "Press 2").MonitoringDevice);
        Assert.Equal(K6cmModels.VB, k6cmCopy.Model);
        Assert.NotEmpty(k6cmCopy.AllLoggingFeatures);
        Assert.NotEmpty(Assert.IsType<Km>(items.Single(i => i.Machine.Name == "Panel 2").MonitoringDevice).AllFeatures);

        RunUpToRecycleBin(() => devicesService.DeleteItem(copy.Id));

        Assert.DoesNotContain(devicesService.GetItemsCopy(), i => i.Machine.Name == "Heater 2");
    }

    [Fact]
    public void RenameMachineAndEditAbnormalConditions()
    {
        projectService.CreateNewProject(location, "Plant");
        devicesService.AddNewItem("Pump", new K7dd());
        var machine = projectService.Project.MachineAndMonitoringDevices.Items[0].Machine;

        Assert.False(machineService.CanChangeMachineName(machine.Id, " "));
        // GetValidItemName trims " Fan " to "Fan", which then passes the name check.
        machineService.ChangeMachineName(machine.Id, " Fan ".GetValidItemName());
        Assert.Equal("Fan", machine.Name);

        machineService.AddAbnormalCondition(machine.Id, "Bearing", "Wear");
        var added = machine.AbnormalConditions.Items.Single(a => a.PartsName == "Bearing");
        // The same part and abnormal name pair cannot be added twice to one machine.
        Assert.False(machineService.CanAddAbnormalCondition(machine.Id, "Bearing", "Wear"));

        // The rename changes the existing object, so the reference held in added shows the new
        // names.
        machineService.RenameAbnormalCondition(machine.Id, added.Id, "Belt", "Slip");
        Assert.Equal(("Belt", "Slip"), (added.PartsName, added.AbnormalName));

        machineService.DeleteAbnormalCondition(machine.Id, added.Id);
        Assert.DoesNotContain(machine.AbnormalConditions.Items, a => a.Id == added.Id);
    }
}
