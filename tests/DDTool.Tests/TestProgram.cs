/*
 * Builds the application services around one shared Modbus service and opens a new project in a
 * temporary folder for each test. Every service receives the services built before it, so the
 * constructor's order matters. The project is created only after all services exist. AddMachine
 * puts a device into the project and returns its entry, and Dispose deletes the whole temporary
 * folder.
 */
using System.Net;
using DDTool.Application.AlarmSettings;
using DDTool.Application.DataFile;
using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.Logging;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;

namespace DDTool.Tests;

/// <summary>
/// The application services in the order the program's start (App.CreateServices) creates them, with a new
/// project in a temporary folder.
/// </summary>
internal sealed class TestProgram : IDisposable
{
    /// <summary>
    /// Each instance gets its own new temporary folder, removed recursively by Dispose.
    /// </summary>
    public string Location { get; } = Directory.CreateTempSubdirectory("ddtool").FullName;
    public IProjectService Project { get; }
    public IMachineService Machines { get; }
    public IMachineAndMonitoringDevicesService Devices { get; }
    public IMonitoringDeviceService MonitoringDevices { get; }
    public IDataFileService DataFiles { get; }
    public IMachineConditionDataService MachineConditionData { get; }
    public IFeaturesAnalysisService FeaturesAnalysis { get; }
    public IDigitalMaintenanceLogService MaintenanceLog { get; }
    public ILoggingService Logging { get; }
    public IAlarmSettingsService AlarmSettings { get; }

    public TestProgram(IModbusCommunicationService modbus)
    {
        var xmlSerializer = new XmlSerializer();
        var userConfig = TestUserConfig.Create(xmlSerializer);
        // The container holds the shared Modbus service and one service per model interface, each
        // wrapping that same Modbus instance. The logging service receives this container.
        var communicationServices = new CommunicationServiceContainer();
        communicationServices.RegisterItem(modbus);
        communicationServices.RegisterItem<IK7ddCommunicationService>(new K7ddCommunicationService(modbus));
        communicationServices.RegisterItem<IK6pmCommunicationService>(new K6pmCommunicationService(modbus));
        communicationServices.RegisterItem<IK6cmCommunicationService>(new K6cmCommunicationService(modbus));
        communicationServices.RegisterItem<IK7tmCommunicationService>(new K7tmCommunicationService(modbus));
        communicationServices.RegisterItem<IK7geCommunicationService>(new K7geCommunicationService(modbus));
        communicationServices.RegisterItem<IKmCommunicationService>(new KmCommunicationService(modbus));

        Project = new ProjectService("DDTool", new Version(1, 0), xmlSerializer, userConfig);
        Machines = new MachineService(Project);
        MonitoringDevices = new MonitoringDeviceService(Project);
        DataFiles = new DataFileService(new CsvReader(), new CsvWriter());
        MachineConditionData = new MachineConditionDataService(Project, DataFiles);
        Devices = new MachineAndMonitoringDevicesService(Project, Machines);
        FeaturesAnalysis = new FeaturesAnalysisService(DataFiles, Project, MachineConditionData);
        MaintenanceLog = new DigitalMaintenanceLogService(Project, DataFiles, Machines, MachineConditionData);
        Logging = new LoggingService(Project, userConfig, communicationServices, DataFiles);
        AlarmSettings = new AlarmSettingsService(Project);
        // Called last, once every service is built.
        Project.CreateNewProject(Location, "Line1");
    }

    /// <summary>Adds a machine with the device at the address and gives back its entry.</summary>
    public MachineAndMonitoringDevice AddMachine(string name, IMonitoringDevice device, IPAddress address)
    {
        // The address is set before AddNewItem, so the stored entry holds it.
        device.IpAddress = address;
        Devices.AddNewItem(name, device);
        // Single throws if no machine has the name, or if two do, so each test gives its machines
        // distinct names.
        return Project.Project.MachineAndMonitoringDevices.Items.Single(x => x.Machine.Name == name);
    }

    public string MachineFolder(MachineAndMonitoringDevice entry) => Project.Project.GetMachineFolderPath(entry.Machine.Id);

    /// <summary>
    /// Old files and folders go to the recycle bin, which only Windows offers; the job's own work is done before that step.
    /// </summary>
    public static void RunUpToRecycleBin(Action job)
    {
        // The test passes when the job raises nothing, or when it raises
        // PlatformNotSupportedException on a system other than Windows. Any other error fails the
        // assertion with the exception's text.
        var error = Xunit.Record.Exception(job);
        Xunit.Assert.True(error is null || (!OperatingSystem.IsWindows() && error is PlatformNotSupportedException), error?.ToString());
    }

    public void Dispose() => Directory.Delete(Location, true);
}
