/*
 * Edits and transfers the per-channel heater alarm thresholds of a K7tm device held in the current
 * project. Each threshold exists for channel 1 and channel 2, taken from ChannelParameters[0] and
 * [1]. Each is shown as a QuantityParameter and as a double whose setter clears the match and
 * completed flags before storing the value. The constructor resolves the device by id through the
 * project service and builds a CommunicationViewModel for it. OnReadClicked and OnWriteClicked
 * then run the K7tm communication service inside ShowCommunicatingWith, and only an error-free
 * transfer sets settingsMatchToDevice to true, which CanForward depends on.
 */
using DDTool.Application.AlarmSettings;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Communication;
using System.Windows.Controls;

namespace DDTool.UI.Settings.AlarmSettings;

public partial class AlarmSettingsK7TMView : UserControl
{
    public AlarmSettingsK7TMView()
    {
        InitializeComponent();
    }
}

internal class AlarmSettingsK7TMViewModel : AlarmSettingsBaseViewModel
{
    private readonly IK7tmCommunicationService communicationService;

    private readonly K7tm device;

    private readonly CommunicationViewModel communicationViewModel;

    internal bool CanWrite => true;
    /// <summary>
    /// Forwarding is allowed while the shown settings match the device or the device is flagged
    /// complete. Any threshold edit clears both, so it stays false until a read or write succeeds.
    /// </summary>
    public override bool CanForward => settingsMatchToDevice || MonitoringDevice.IsAlarmSettingsCompleted;

    public override IMonitoringDevice MonitoringDevice => device;

    /// <summary>
    /// The K7tm object seen as a Modbus RTU slave, used only to pass its slave address to the
    /// communication service.
    /// </summary>
    private IModbusRtuSlave ModbusRtuSlave => device;
    /// <summary>
    /// Reflects IsTwoCH only; the channel 2 properties below always read ChannelParameters[1]
    /// whatever this returns.
    /// </summary>
    public bool ShowCH2 => device.IsTwoCH;

    /// <summary>
    /// Each threshold comes as a pair: the QuantityParameter itself, and a Selected double that
    /// reads ValueAsDecimal and writes through SetValueChange.
    /// </summary>
    public QuantityParameter HeaterDeteriorationAlarmValue_Warning_CH1
        => device.ChannelParameters[0].HeaterDeteriorationAlarmValue_Warning;
    public double SelectedHeaterDeteriorationAlarmValue_Warning_CH1
    {
        get => device.ChannelParameters[0].HeaterDeteriorationAlarmValue_Warning.ValueAsDecimal;
        set
        {
            // Both flags are cleared before the value is stored, then CanForward is raised so
            // bound controls see it turn false.
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[0].HeaterDeteriorationAlarmValue_Warning, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    public QuantityParameter HeaterDeteriorationAlarmValue_Warning_CH2
        => device.ChannelParameters[1].HeaterDeteriorationAlarmValue_Warning;
    /// <summary>
    /// Same pattern as channel 1, but bound to ChannelParameters[1].
    /// </summary>
    public double SelectedHeaterDeteriorationAlarmValue_Warning_CH2
    {
        get => device.ChannelParameters[1].HeaterDeteriorationAlarmValue_Warning.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[1].HeaterDeteriorationAlarmValue_Warning, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    public QuantityParameter HeaterDeteriorationAlarmValue_Critical_CH1
        => device.ChannelParameters[0].HeaterDeteriorationAlarmValue_Critical;
    /// <summary>
    /// The critical threshold is edited independently of the warning one, and both edits reset the
    /// same two flags.
    /// </summary>
    public double SelectedHeaterDeteriorationAlarmValue_Critical_CH1
    {
        get => device.ChannelParameters[0].HeaterDeteriorationAlarmValue_Critical.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[0].HeaterDeteriorationAlarmValue_Critical, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    public QuantityParameter HeaterDeteriorationAlarmValue_Critical_CH2
        => device.ChannelParameters[1].HeaterDeteriorationAlarmValue_Critical;
    public double SelectedHeaterDeteriorationAlarmValue_Critical_CH2
    {
        get => device.ChannelParameters[1].HeaterDeteriorationAlarmValue_Critical.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[1].HeaterDeteriorationAlarmValue_Critical, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    /// <summary>
    /// LastResistanceValueChangeRateAlarmValue follows the same per-channel pattern, with index 0
    /// for CH1 and index 1 for CH2.
    /// </summary>
    public QuantityParameter LastResistanceValueChangeRateAlarmValue_CH1
        => device.ChannelParameters[0].LastResistanceValueChangeRateAlarmValue;
    public double SelectedLastResistanceValueChangeRateAlarmValue_CH1
    {
        get => device.ChannelParameters[0].LastResistanceValueChangeRateAlarmValue.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[0].LastResistanceValueChangeRateAlarmValue, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    public QuantityParameter LastResistanceValueChangeRateAlarmValue_CH2
        => device.ChannelParameters[1].LastResistanceValueChangeRateAlarmValue;
    public double SelectedLastResistanceValueChangeRateAlarmValue_CH2
    {
        get => device.ChannelParameters[1].LastResistanceValueChangeRateAlarmValue.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[1].LastResistanceValueChangeRateAlarmValue, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    /// <summary>
    /// The burnout voltage and current thresholds repeat the pattern. Each of the twelve setters
    /// writes only its own channel's parameter.
    /// </summary>
    public QuantityParameter HeaterBurnoutAlarmValue_Voltage_CH1
        => device.ChannelParameters[0].HeaterBurnoutAlarmValue_Voltage;
    public double SelectedHeaterBurnoutAlarmValue_Voltage_CH1
    {
        get => device.ChannelParameters[0].HeaterBurnoutAlarmValue_Voltage.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[0].HeaterBurnoutAlarmValue_Voltage, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    public QuantityParameter HeaterBurnoutAlarmValue_Voltage_CH2
        => device.ChannelParameters[1].HeaterBurnoutAlarmValue_Voltage;
    public double SelectedHeaterBurnoutAlarmValue_Voltage_CH2
    {
        get => device.ChannelParameters[1].HeaterBurnoutAlarmValue_Voltage.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[1].HeaterBurnoutAlarmValue_Voltage, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    public QuantityParameter HeaterBurnoutAlarmValue_Current_CH1
        => device.ChannelParameters[0].HeaterBurnoutAlarmValue_Current;
    public double SelectedHeaterBurnoutAlarmValue_Current_CH1
    {
        get => device.ChannelParameters[0].HeaterBurnoutAlarmValue_Current.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[0].HeaterBurnoutAlarmValue_Current, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    public QuantityParameter HeaterBurnoutAlarmValue_Current_CH2
        => device.ChannelParameters[1].HeaterBurnoutAlarmValue_Current;
    public double SelectedHeaterBurnoutAlarmValue_Current_CH2
    {
        get => device.ChannelParameters[1].HeaterBurnoutAlarmValue_Current.ValueAsDecimal;
        set
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            SetValueChange(device.ChannelParameters[1].HeaterBurnoutAlarmValue_Current, value);
            RaisePropertyChanged(nameof(CanForward));
        }
    }

    /// <summary>
    /// No AlarmSettingsInfo is kept here, so the default, read and write actions never change an
    /// alarm settings type.
    /// </summary>
    internal AlarmSettingsK7TMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) : base(serviceContainer, machineAndDeviceId)
    {
        communicationService = serviceContainer.GetItem<IK7tmCommunicationService>();
        
        var machineAndDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId);
        var machine = machineAndDevice?.Machine;
        var k7Tm = machineAndDevice?.MonitoringDevice as K7tm;

        // An unknown id, a device with no machine, or a device that is not a K7tm stops
        // construction with ArgumentNullException.
        if (machineAndDevice is null || machine is null || k7Tm is null)
            throw new ArgumentNullException();

        device = k7Tm;
        RaisePropertyChanged();

        communicationViewModel = new CommunicationViewModel(serviceContainer, k7Tm);
    }

    public override void SetDefaultValues()
    {
        // The flags are cleared only when SetDefaultValuesToAlarmSettings returns true, and
        // RaisePropertyChanged runs either way.
        if (device.SetDefaultValuesToAlarmSettings())
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
        }
        RaisePropertyChanged();
    }

    public override async void OnReadClicked()
    {
        // The delegate receives the cancel id from ShowCommunicatingWith and passes it along with
        // the IP address, the slave address narrowed to a byte, and the device object.
        var result = await communicationViewModel.ShowCommunicatingWith
            (
                async (cancelId) => await communicationService.ReadAlarmSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, device, cancelId),
                null, true
            );

        // Any error clears both flags and returns before RaisePropertyChanged, so CanForward
        // evaluates false afterwards.
        if (result.IsAnyErrorOccured)
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            return;
        }

        // Only an error-free read marks the shown values as matching the device.
        settingsMatchToDevice = true;
        RaisePropertyChanged();
    }

    public override async void OnWriteClicked()
    {
        // Writing passes the same address, slave address, device and cancel id as reading, but
        // calls the service's write method.
        var result = await communicationViewModel.ShowCommunicatingWith
            (
                async (cancelId) => await communicationService.WriteAlarmSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, device, cancelId),
                null, true
            );

        // A failed write clears both flags just as a failed read does.
        if (result.IsAnyErrorOccured)
        {
            settingsMatchToDevice = false;
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            return;
        }

        // After a successful write the shown values count as matching the device, which re-enables
        // CanForward.
        settingsMatchToDevice = true;
        RaisePropertyChanged();
    }
}
