/*
 * Edits and transfers the two alarm thresholds of a K7ge device held in the current project. The
 * view model finds the device by id through the project service and shows each threshold as a
 * QuantityParameter and as a double. Every edit clears the match and completed flags. Reads and
 * writes run the K7ge communication service inside CommunicationViewModel.ShowCommunicatingWith.
 * Only an error-free transfer sets settingsMatchToDevice back to true, and that is what re-enables
 * CanForward.
 */
using DDTool.Application.AlarmSettings;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Communication;
using System.Windows.Controls;

namespace DDTool.UI.Settings.AlarmSettings;

public partial class AlarmSettingsK7GEView : UserControl
{
    public AlarmSettingsK7GEView()
    {
        InitializeComponent();
    }
}

internal class AlarmSettingsK7GEViewModel : AlarmSettingsBaseViewModel
{
    private readonly IK7geCommunicationService k7geCommunicationService;
    private readonly AlarmSettingsInfo alarmSettingsInfo;
    private readonly K7ge k7ge;

    private readonly CommunicationViewModel communicationViewModel;

    internal bool CanWrite => true;
    /// <summary>
    /// True after a successful read or write, or when the device is already marked completed. For
    /// example, a successful read makes it true; editing AlarmValue1Value then clears both flags,
    /// and it stays false until the next successful transfer.
    /// </summary>
    public override bool CanForward => settingsMatchToDevice || MonitoringDevice.IsAlarmSettingsCompleted;

    public override IMonitoringDevice MonitoringDevice => k7ge;

    /// <summary>
    /// The same K7ge object seen as a Modbus RTU slave, used only to supply the slave address for
    /// transfers.
    /// </summary>
    private IModbusRtuSlave ModbusRtuSlave => k7ge;

    public QuantityParameter AlarmValue1 => k7ge.AlarmValue1;
    public double AlarmValue1Value
    {
        get => k7ge.AlarmValue1.ValueAsDecimal;
        set
        {
            // Both flags are cleared before the value is stored, so when CanForward is raised last
            // it reports false after any edit.
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            settingsMatchToDevice = false;
            SetValueChange(k7ge.AlarmValue1, value);
            RaisePropertyChanged(nameof(AlarmValue1Value));
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    public QuantityParameter AlarmValue2 => k7ge.AlarmValue2;
    public double AlarmValue2Value
    {
        get => k7ge.AlarmValue2.ValueAsDecimal;
        set
        {
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            settingsMatchToDevice = false;
            SetValueChange(k7ge.AlarmValue2, value);
            RaisePropertyChanged(nameof(AlarmValue2Value));
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    internal AlarmSettingsK7GEViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) : base(serviceContainer, machineAndDeviceId)
    {
        k7geCommunicationService = serviceContainer.GetItem<IK7geCommunicationService>();

        var machineAndDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId);
        var machine = machineAndDevice?.Machine;
        var k7Tm = machineAndDevice?.MonitoringDevice as K7ge;

        // An unknown id, a device with no machine, or a device of another type stops construction
        // with ArgumentNullException.
        if (machineAndDevice is null || machine is null || k7Tm is null)
            throw new ArgumentNullException();

        alarmSettingsInfo = machineAndDevice.AlarmSettingsInfo;
        k7ge = k7Tm;
        RaisePropertyChanged();

        communicationViewModel = new CommunicationViewModel(serviceContainer, k7Tm);
    }

    public override void SetDefaultValues()
    {
        // The flags are cleared only when SetDefaultValuesToAlarmSettings returns true, but the
        // settings type is set to DefaultSettings either way.
        if (k7ge.SetDefaultValuesToAlarmSettings())
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
        }
        alarmSettingsInfo.AlarmSettingsType = AlarmSettingsTypes.DefaultSettings;
        RaisePropertyChanged();
    }

    public override async void OnReadClicked()
    {
        // The IP address and slave address are read when the delegate runs, and the slave address
        // is narrowed to a byte for the call.
        var result = await communicationViewModel.ShowCommunicatingWith
            (
                async (cancelId) => await k7geCommunicationService.ReadAlarmSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, k7ge, cancelId),
                null, true
            );

        // After any error the shown values can no longer be taken to match the device, so both
        // flags are cleared and CanForward becomes false.
        if (result.IsAnyErrorOccured)
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            return;
        }

        settingsMatchToDevice = true;
        // A successful read also records the settings type as DefaultSettings, as SetDefaultValues
        // does.
        alarmSettingsInfo.AlarmSettingsType = AlarmSettingsTypes.DefaultSettings;
        RaisePropertyChanged();
    }

    public override async void OnWriteClicked()
    {
        var result = await communicationViewModel.ShowCommunicatingWith
            (
                async (cancelId) => await k7geCommunicationService.WriteAlarmSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, k7ge, cancelId),
                null, true
            );

        if (result.IsAnyErrorOccured)
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            return;
        }

        // A successful write leaves AlarmSettingsType unchanged.
        settingsMatchToDevice = true;
        RaisePropertyChanged();
    }
}
