/*
 * The program's start. It creates the services in the order their constructors need (several
 * subscribe to the project's save and load events and to the machine condition data service), registers
 * them in the shared container under their interface names, and the communication services in
 * the CommunicationServiceContainer too. Then it shows the main window with MainViewModel.
 */
using System.Globalization;
using System.IO;
using System.Windows;
using DDTool.Application.AlarmSettings;
using DDTool.Application.Common.Interface;
using DDTool.Application.Config;
using DDTool.Application.DataFile;
using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.K6pmImage;
using DDTool.Application.Logging;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Application.ReferenceRegistanceRegistrationService;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Common.Interface;
using DDTool.Domain.Communication;
using DDTool.Infrastructure.Communication;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI
{
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Passed with the assembly version to ProjectService, which is given both when it is
        /// created.
        /// </summary>
        private const string ApplicationName = "DDTool";

        /// <summary>
        /// base.OnStartup runs first. The container is then built completely before MainViewModel
        /// gets it, so every service already exists when the view model reads one.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var container = CreateServices();

            var mainViewModel = new MainViewModel(container);
            var mainWindow = new MainWindow { DataContext = mainViewModel };
            // The view model closes the window through this delegate and never holds a MainWindow
            // reference itself.
            mainViewModel.CloseWindow = mainWindow.Close;
            // Assigning Application.MainWindow lets other code reach this window through
            // Application.Current.MainWindow.
            MainWindow = mainWindow;
            mainWindow.Show();
        }

        /// <summary>
        /// Each service is built after every service its constructor takes, so the statements
        /// cannot be reordered freely. For example, MachineConditionDataService needs
        /// projectService and dataFileService to exist already. Internal and static, so the
        /// container can be built without showing a window.
        /// </summary>
        internal static SharedInstanceContainer CreateServices()
        {
            var container = new SharedInstanceContainer();

            IXmlSerializer xmlSerializer = new XmlSerializer();
            ICsvReader csvReader = new CsvReader();
            ICsvWriter csvWriter = new CsvWriter();
            // Directory.CreateDirectory does nothing when the folder already exists, so this is
            // harmless on every start. It runs before UserConfigService is created.
            Directory.CreateDirectory(UserConfig.FileLocation);
            IUserConfigService userConfigService = new UserConfigService(xmlSerializer);
            // AppContext.BaseDirectory is the folder of the running application.
            ISetupConfigService setupConfigService = new SetupConfigService(xmlSerializer, AppContext.BaseDirectory);
            // Set before any view is created, so resource strings looked up afterwards use this
            // culture. A name that CultureInfo does not know makes its constructor throw here.
            CultureInfo.CurrentUICulture = new CultureInfo(setupConfigService.GetCultuerInfoText());
            // RegisterItem's type argument is inferred from the variable's declared type. The
            // interface-typed locals above therefore register each service under its interface,
            // not its concrete class.
            container.RegisterItem(xmlSerializer);
            container.RegisterItem(csvReader);
            container.RegisterItem(csvWriter);
            container.RegisterItem(userConfigService);
            container.RegisterItem(setupConfigService);

            // The single ModbusCommunicationService is shared by every device communication
            // service created below. The Modbus client gets the user config.
            IModbusTcpClient modbusTcpClient = new ModbusTcpClient(userConfigService);
            IModbusCommunicationService modbusCommunicationService = new ModbusCommunicationService(modbusTcpClient);
            var communicationServices = new CommunicationServiceContainer();
            container.RegisterItem(modbusCommunicationService);
            // Declared with var, so this registers under the CommunicationServiceContainer class
            // itself. LoggingService receives the same instance.
            container.RegisterItem(communicationServices);
            communicationServices.RegisterItem(modbusCommunicationService);
            // Register puts each device service into both containers under the type argument given
            // here, not under the concrete class passed as the value.
            Register<IK7ddCommunicationService>(container, communicationServices, new K7ddCommunicationService(modbusCommunicationService));
            Register<IK6pmCommunicationService>(container, communicationServices, new K6pmCommunicationService(modbusCommunicationService));
            Register<IK6cmCommunicationService>(container, communicationServices, new K6cmCommunicationService(modbusCommunicationService));
            Register<IK7tmCommunicationService>(container, communicationServices, new K7tmCommunicationService(modbusCommunicationService));
            Register<IK7geCommunicationService>(container, communicationServices, new K7geCommunicationService(modbusCommunicationService));
            Register<IKmCommunicationService>(container, communicationServices, new KmCommunicationService(modbusCommunicationService));

            // Falls back to 1.0 when the assembly name carries no version.
            var version = typeof(App).Assembly.GetName().Version ?? new Version(1, 0);
            IProjectService projectService = new ProjectService(ApplicationName, version, xmlSerializer, userConfigService);
            IMachineService machineService = new MachineService(projectService);
            IMonitoringDeviceService monitoringDeviceService = new MonitoringDeviceService(projectService);
            IDataFileService dataFileService = new DataFileService(csvReader, csvWriter);
            IMachineConditionDataService machineConditionDataService = new MachineConditionDataService(projectService, dataFileService);
            container.RegisterItem(projectService);
            container.RegisterItem(machineService);
            // The explicit type argument keys this service by the interface. Without it, the
            // new-expression's concrete class would be used as the key.
            container.RegisterItem<IMachineAndMonitoringDevicesService>(new MachineAndMonitoringDevicesService(projectService, machineService));
            container.RegisterItem(monitoringDeviceService);
            container.RegisterItem(dataFileService);
            container.RegisterItem(machineConditionDataService);
            container.RegisterItem<IFeaturesAnalysisService>(new FeaturesAnalysisService(dataFileService, projectService, machineConditionDataService));
            container.RegisterItem<IDigitalMaintenanceLogService>(new DigitalMaintenanceLogService(projectService, dataFileService, machineService, machineConditionDataService));
            // LoggingService is the only service here that receives the communication container
            // holding the Modbus and device services.
            container.RegisterItem<ILoggingService>(new LoggingService(projectService, userConfigService, communicationServices, dataFileService));
            container.RegisterItem<IAlarmSettingsService>(new AlarmSettingsService(projectService));
            container.RegisterItem<IReferenceRegistanceRegistrationService>(new ReferenceRegistanceRegistrationService(projectService, dataFileService));
            container.RegisterItem<IK6pmImageService>(new K6pmImageService(projectService, monitoringDeviceService));

            // One ModalPopupService is registered and also wrapped by the UserInteractionService,
            // so both work on the same popup service.
            IModalPopupService modalPopupService = new ModalPopupService();
            container.RegisterItem(modalPopupService);
            container.RegisterItem<IUserInteractionService>(new UserInteraction.UserInteractionService(modalPopupService));
            return container;
        }

        /// <summary>
        /// T is written out at each call, so the main container and the communication container
        /// both key the service by the same interface.
        /// </summary>
        private static void Register<T>(SharedInstanceContainer container, CommunicationServiceContainer communicationServices, T service)
        {
            container.RegisterItem(service);
            communicationServices.RegisterItem(service);
        }
    }
}
