/*
 * Backs the communication settings screen for one monitoring device. It holds the address used to
 * reach the device for a test, plus the IP address, subnet mask and default gateway to be written.
 * Four commands are exposed, and their can-execute checks read this state. Two flags record
 * whether the test address, and every parameter, are unchanged since the last successful test or
 * write; any property change clears them and the device's completion flag through
 * OnSettingsChanged, which raises Updated. Tests and writes are set up only for Km devices, and
 * write results come back through WriteProcessFinished, which reloads the fields from the device
 * object.
 */
using DDTool.Application.Common.Command;
using DDTool.Application.Common.ExtensionMethod;
using DDTool.Application.Communication;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.Application.SecureCommunication;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Communication;
using DDTool.Domain.Ethernet;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.KM;
using System.Net;
using System.Net.Sockets;

namespace DDTool.Application.Settings.BasicSettings;
public class CommunicationSettingsService : ICommunicationSettingsService
{
    public event EventHandler? Updated;

    private IMonitoringDevice monitoringDevice;
    private readonly IProjectService projectService;
    private readonly IUserInteractionService userInteractionService;
    private readonly IKmCommunicationService kmCommunicationService;
    private readonly CommunicationService communicationService;
    private readonly SecureCommunicationService secureCommunicationService;
    /// <summary>
    /// Set after a successful test, or at construction when the device is already complete; cleared
    /// when a test starts or the test address changes. It feeds CanEditSettings.
    /// </summary>
    private bool communicationTestIpAddressIsNotChangedAfterTestSucceeded;
    /// <summary>
    /// True when nothing changed since the last successful test or write; CanCompleteSettings
    /// accepts it even while the device's completion flag is false.
    /// </summary>
    private bool anyParameterIsNotChangedAfterCommunicationSucceeded;

    public byte[] IpAddressBytesOnCommunicationTest
    {
        get
        {
            return ipAddressBytesOnCommunicationTest;
        }
        set
        {
            // Equal bytes return early, so assigning the same address neither warns the user nor
            // clears any completion state.
            if (value.SequenceEqual(ipAddressBytesOnCommunicationTest))
            {
                return;
            }

            // The caution is shown only when the device was already marked complete, and before
            // the value is stored; OnSettingsChanged then clears that mark.
            if (monitoringDevice.IsCommunicationSettingsCompleted)
            {
                NotifySettingsChangeConfirmation();
            }

            ipAddressBytesOnCommunicationTest = value;
            // With the device mark also cleared below, CanEditSettings turns false until a test
            // with the new address succeeds.
            communicationTestIpAddressIsNotChangedAfterTestSucceeded = false;
            OnSettingsChanged();
        }
    }
    public byte[]? IpAddressBytesOnSettings
    {
        get
        {
            return ipAddressBytesOnSettings;
        }
        set
        {
            // When the extension reports the new value matches the stored one, nothing is stored
            // and no change is signalled.
            if (value.IsNotNullAndSequenceEqual(ipAddressBytesOnSettings))
            {
                return;
            }

            ipAddressBytesOnSettings = value;
            OnSettingsChanged();
        }
    }
    public byte[]? SubnetmaskBytesOnSettings
    {
        get
        {
            return subnetmaskBytesOnSettings;
        }
        set
        {
            if (value.IsNotNullAndSequenceEqual(subnetmaskBytesOnSettings))
            {
                return;
            }

            subnetmaskBytesOnSettings = value;
            OnSettingsChanged();
        }
    }
    public byte[]? DefaultGatewayBytesOnSettings
    {
        get
        {
            return defaultGatewayBytesOnSettings;
        }
        set
        {
            if (value.IsNotNullAndSequenceEqual(defaultGatewayBytesOnSettings))
            {
                return;
            }

            defaultGatewayBytesOnSettings = value;
            OnSettingsChanged();
        }
    }

    /// <summary>
    /// Compared against every other device in the project, as in IsIpAddressDuplicated.
    /// </summary>
    public bool IpAddressDuplicatedOnCommunicationTest => IsIpAddressDuplicated(IpAddressBytesOnCommunicationTest);
    public bool IpAddressDuplicatedOnSettings => IsIpAddressDuplicated(IpAddressBytesOnSettings);

    /// <summary>
    /// Editing is unlocked once a test with the current test address succeeded, or while the device
    /// is still marked complete.
    /// </summary>
    public bool CanEditSettings => communicationTestIpAddressIsNotChangedAfterTestSucceeded || monitoringDevice.IsCommunicationSettingsCompleted;

    private byte[] ipAddressBytesOnCommunicationTest = IPAddress.None.GetAddressBytes();
    private byte[]? ipAddressBytesOnSettings;
    private byte[]? subnetmaskBytesOnSettings;
    private byte[]? defaultGatewayBytesOnSettings;

    public ApplicationServiceCommand CommunicationTest { get; }
    public ApplicationServiceCommand SettingsWrite { get; }
    public ApplicationServiceCommand DefaultValuesSet { get; }
    public ApplicationServiceCommand SettingsCompletion { get; }

    public CommunicationSettingsService(CommunicationServiceContainer communicationServices, IProjectService projectService, IUserInteractionService userInteractionService, IMonitoringDevice device)
    {
        monitoringDevice = device;
        this.projectService = projectService;
        this.userInteractionService = userInteractionService;

        // Resolved once; every KM test, write, cancel and busy check goes through this instance.
        kmCommunicationService = communicationServices.GetItem<IKmCommunicationService>();

        // Both helpers report write completion to the same handler, so a write finished through
        // either one reloads the fields.
        communicationService = new(this.userInteractionService);
        communicationService.WriteProcessFinished += OnCommunicationServiceWriteProcessFinished;
        secureCommunicationService = new(this.userInteractionService);
        secureCommunicationService.WriteProcessFinished += OnCommunicationServiceWriteProcessFinished;

        // The fields are loaded directly, bypassing the setters, so construction neither warns nor
        // clears the completion flag.
        SyncronizeIPAddressOnCommunicationTest(monitoringDevice);
        SyncronizeSettingsValues(monitoringDevice);
        // A device already marked complete starts with both unchanged flags set, so editing and
        // completion are available at once.
        if (monitoringDevice.IsCommunicationSettingsCompleted)
        {
            communicationTestIpAddressIsNotChangedAfterTestSucceeded = true;
            anyParameterIsNotChangedAfterCommunicationSucceeded = true;
        }

        CommunicationTest = new(ExecuteCommunicationTest, CanExecuteCommunicationTest);
        SettingsWrite = new(WriteCommunicationSettings, CanWriteCommunicationSettings);
        DefaultValuesSet = new(SetDafaultValuesToCommunicationSettings, () => !IsCommunicationProcessing());
        SettingsCompletion = new(CompleteCommunicationSettings, CanCompleteSettings);
    }

    private void NotifySettingsChangeConfirmation()
    {
        userInteractionService.Notify(Properties.Resources.SettingsChangeConfirmation, Properties.Resources.CautionForCommunicationSettingsChange, null);
    }

    private void SyncronizeIPAddressOnCommunicationTest(IMonitoringDevice device)
    {
        ipAddressBytesOnCommunicationTest = device.IpAddress.GetAddressBytes();
    }

    private void SyncronizeSettingsValues(IMonitoringDevice device)
    {
        if (device is IEthernetDevice eDevice)
        {
            ipAddressBytesOnSettings = eDevice.IpAddressBytes;
            subnetmaskBytesOnSettings = eDevice.SubnetMaskBytes;
            defaultGatewayBytesOnSettings = eDevice.DefaultGatewayBytes;
        }
    }

    private void OnCommunicationServiceWriteProcessFinished(object? sender, WriteProcessResults e)
    {
        // Canceled and failed writes unmark the device; success reloads the test address and
        // settings from the device object and marks every parameter unchanged.
        if (e is WriteProcessResults.Canceled or WriteProcessResults.Failed)
        {
            monitoringDevice.IsCommunicationSettingsCompleted = false;
        }
        else if (e == WriteProcessResults.Succeeded)
        {
            SyncronizeIPAddressOnCommunicationTest(monitoringDevice);
            SyncronizeSettingsValues(monitoringDevice);
            anyParameterIsNotChangedAfterCommunicationSucceeded = true;
        }

        // Raised for every result, including one that matches neither branch.
        Updated?.Invoke(this, EventArgs.Empty);
    }

    private async void ExecuteCommunicationTest()
    {
        // Both flags are cleared first, so editing and completion stay blocked while the test runs
        // and after it fails.
        communicationTestIpAddressIsNotChangedAfterTestSucceeded = false;
        anyParameterIsNotChangedAfterCommunicationSucceeded = false;
        Guid cancelId = Guid.NewGuid();
        Func<Task<CommunicationResults<(bool unknownFailure, bool differentDevice)>>>? communicationTestFunc = null;
        Action? cancel = null;

        // Only a Km device gets test and cancel delegates; any other type leaves them null and the
        // next line throws before anything is shown.
        if (monitoringDevice is Km km)
        {
            communicationTestFunc = () => kmCommunicationService.CommunicationTest(new IPAddress(IpAddressBytesOnCommunicationTest), km, cancelId);
            cancel = () => kmCommunicationService.Cancel(cancelId);
        }
        if (communicationTestFunc is null || cancel is null) throw new NullReferenceException();

        // The cancel action carries the same cancelId as the test call, so cancelling targets this
        // request.
        communicationService.ShowCommunicating(cancel);
        CommunicationResults<(bool unknownFailure, bool differentDevice)> result = await communicationTestFunc();
        // Unknown failure is checked before the different-device case; each shows its own message,
        // skips the generic result display and unmarks the device.
        if (result.Option.unknownFailure)
        {
            userInteractionService.Notify(Properties.Resources.CommunicationError, Properties.Resources.NotificationForUnkownCommunicationFailure, null);
            monitoringDevice.IsCommunicationSettingsCompleted = false;
        }
        else if (result.Option.differentDevice)
        {
            userInteractionService.Notify(Properties.Resources.CommunicationError, Properties.Resources.NotificationForDifferentDevice, null);
            monitoringDevice.IsCommunicationSettingsCompleted = false;
        }
        else
        {
            // On success only the settings values are reloaded; the test address keeps what the
            // user tested with.
            communicationService.ShowCommunicationResult(result, true);
            // An error wins over success; a result with neither leaves both flags cleared and the
            // device mark as it was.
            if (result.IsAnyErrorOccured) monitoringDevice.IsCommunicationSettingsCompleted = false;
            else if (result.IsSucceeded)
            {
                SyncronizeSettingsValues(monitoringDevice);
                communicationTestIpAddressIsNotChangedAfterTestSucceeded = true;
                anyParameterIsNotChangedAfterCommunicationSucceeded = true;
            }
        }

        Updated?.Invoke(this, EventArgs.Empty);
    }

    private bool CanExecuteCommunicationTest()
    {
        // A test needs an idle channel and a test address no other project device uses.
        return IsCommunicationProcessing() is false && IpAddressDuplicatedOnCommunicationTest is false;
    }

    private void WriteCommunicationSettings()
    {
        // All three settings values are required; a null one throws before any flag changes.
        if (IpAddressBytesOnSettings is null || SubnetmaskBytesOnSettings is null || DefaultGatewayBytesOnSettings is null) throw new NullReferenceException();

        anyParameterIsNotChangedAfterCommunicationSucceeded = false;

        IPasswordProtectableDeviceCommunicationService? passwordProtectableDeviceCommunicationService = null;
        // Passed to the secure write; the Km branch sets it to 1.
        byte unitId = 0;
        Guid cancelId = Guid.NewGuid();
        Func<Task<CommunicationResults>>? writeCommunicationAddressesWithoutConnectionOpen = null;
        Action? cancel = null;

        if (monitoringDevice is Km km)
        {
            passwordProtectableDeviceCommunicationService = kmCommunicationService;
            unitId = 1;
            // The device is contacted at the test address while the three settings values are the
            // ones written.
            writeCommunicationAddressesWithoutConnectionOpen = (() => kmCommunicationService.WriteCommunicationAddressesWithoutConnectionOpen(new IPAddress(IpAddressBytesOnCommunicationTest), IpAddressBytesOnSettings, SubnetmaskBytesOnSettings, DefaultGatewayBytesOnSettings, km, cancelId));
            cancel = () => kmCommunicationService.Cancel(cancelId);
        }
        if (passwordProtectableDeviceCommunicationService is null || writeCommunicationAddressesWithoutConnectionOpen is null || cancel is null) throw new NullReferenceException();

        // Its outcome is handled in OnCommunicationServiceWriteProcessFinished through the
        // WriteProcessFinished subscription, not here; the device is cast to
        // PasswordProtectableDevice for the call.
        secureCommunicationService.WriteForPasswordProtectableDevice(passwordProtectableDeviceCommunicationService, new IPAddress(ipAddressBytesOnCommunicationTest), unitId, (PasswordProtectableDevice)monitoringDevice, writeCommunicationAddressesWithoutConnectionOpen, cancelId, cancel, true, null, false);
    }

    private bool CanWriteCommunicationSettings()
    {
        // Writing also needs editing unlocked and a new IP address no other project device uses.
        return IsCommunicationProcessing() is false && CanEditSettings && IpAddressDuplicatedOnSettings is false;
    }

    private void SetDafaultValuesToCommunicationSettings()
    {
        // Devices without Ethernet defaults make this command do nothing.
        if (monitoringDevice is not IEthernetDevice device) return;

        // If all four values already equal the defaults, nothing is assigned and no event fires.
        if (IpAddressBytesOnCommunicationTest.IsNotNullAndSequenceEqual(device.DefaultBytesOfIpAddress)
            && IpAddressBytesOnSettings.IsNotNullAndSequenceEqual(device.DefaultBytesOfIpAddress)
            && SubnetmaskBytesOnSettings.IsNotNullAndSequenceEqual(device.DefaultBytesOfSubnetmask)
            && DefaultGatewayBytesOnSettings.IsNotNullAndSequenceEqual(device.DefaultBytesOfDefaultGateway)) return;

        // Assigning through the properties runs their change logic: a differing test address can
        // show the caution and clears the test-success flag, each change raises Updated, and one
        // more Updated follows below.
        IpAddressBytesOnCommunicationTest = device.DefaultBytesOfIpAddress;
        IpAddressBytesOnSettings = device.DefaultBytesOfIpAddress;
        SubnetmaskBytesOnSettings = device.DefaultBytesOfSubnetmask;
        DefaultGatewayBytesOnSettings = device.DefaultBytesOfDefaultGateway;
        Updated?.Invoke(this, EventArgs.Empty);
    }

    private void CompleteCommunicationSettings()
    {
        // Marks completion directly, with no communication.
        monitoringDevice.IsCommunicationSettingsCompleted = true;
    }

    private bool CanCompleteSettings()
    {
        // Completion is allowed while idle when the device is already complete or nothing changed
        // since the last successful test or write.
        return IsCommunicationProcessing() is false && (monitoringDevice.IsCommunicationSettingsCompleted || anyParameterIsNotChangedAfterCommunicationSucceeded);
    }

    private bool IsCommunicationProcessing()
    {
        bool result;
        // Only a Km device can report busy; every other type counts as idle.
        if (monitoringDevice is Km)
        {
            result = kmCommunicationService.IsInCommunicationProcess;
        }
        else
        {
            result = false;
        }
        return result;
    }

    private bool IsIpAddressDuplicated(byte[]? checkedIpAddressBytes)
    {
        // A missing address never counts as a duplicate.
        if (checkedIpAddressBytes is null) return false;

        IPAddress checkedIpAddress = new(checkedIpAddressBytes);

        foreach (var device in projectService.Project.MachineAndMonitoringDevices.Items.Where(x => x.MonitoringDevice.Id != monitoringDevice.Id))
        {
            if (device.MonitoringDevice.IpAddress.Equals(checkedIpAddress)) return true;
        }

        return false;
    }

    private void OnSettingsChanged()
    {
        // Every settings change unmarks the device, so completing again needs a new successful
        // test or write, or the explicit completion command.
        anyParameterIsNotChangedAfterCommunicationSucceeded = false;
        monitoringDevice.IsCommunicationSettingsCompleted = false;
        Updated?.Invoke(this, EventArgs.Empty);
    }
}
