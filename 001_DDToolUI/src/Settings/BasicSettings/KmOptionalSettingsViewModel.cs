/*
 * Exposes a Km device's optional settings (tariff on/off, current tariff, conversion factor, its
 * value and display units) to a settings page by passing every property read and write through to
 * a KmOptionalSettingsService built in the constructor. The service's Updated event is turned into
 * a property-change notification, so bindings pick up values the service changes. The page's read,
 * write and default actions run the matching service commands. Moving forward is split into an
 * awaited pre-completion check and, separately, the completion command.
 */
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Settings.BasicSettings.KM;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Domain.MonitoringDevice.KM.Settings;
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.Settings.BasicSettings;

internal class KmOptionalSettingsViewModel : PropertyChangeNotifier, ISettingsPageViewModel
{
    private readonly IKmOptionalSettingsService kmOptionalSettingsService;
    private readonly Km km;

    /// <summary>
    /// Forward is enabled exactly when the service's completion command reports that it can run.
    /// </summary>
    public bool CanForward => kmOptionalSettingsService.SettingsCompletion.CanExecute();
    public IMonitoringDevice MonitoringDevice => km;
    public TariffOnOff TariffOnOff { get => kmOptionalSettingsService.TariffOnOff; set => kmOptionalSettingsService.TariffOnOff = value; }

    public CurrentTariffs CurrentTariff
    {
        get => kmOptionalSettingsService.CurrentTariff;
        set => kmOptionalSettingsService.CurrentTariff = value;
    }

    public QuantityParameter? ConversionFactor => kmOptionalSettingsService.ConversionFactor;

    public double ConversionFactorValue
    {
        get => kmOptionalSettingsService.ConversionFactorValue;
        set => kmOptionalSettingsService.ConversionFactorValue = value;
    }

    public string ConversionDisplayUnits
    {
        get => kmOptionalSettingsService.ConversionDisplayUnits;
        set => kmOptionalSettingsService.ConversionDisplayUnits = value;
    }

    internal KmOptionalSettingsViewModel(SharedInstanceContainer serviceContainer, Km km)
    {
        var communicationServiceContainer = serviceContainer.GetItem<CommunicationServiceContainer>();
        var monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
        var userInteractionService = serviceContainer.GetItem<IUserInteractionService>();

        kmOptionalSettingsService = new KmOptionalSettingsService(communicationServiceContainer,
            monitoringDeviceService, userInteractionService, km);
        // Any update reported by the service, such as after a read or default reset, raises a
        // property-change notification on this view model.
        kmOptionalSettingsService.Updated += (s, e) => RaisePropertyChanged();

        this.km = km;
    }

    void ISettingsPageViewModel.SetDefaultValues()
    {
        kmOptionalSettingsService.DefaultValuesSet.Execute();
    }

    void ISettingsPageViewModel.OnReadClicked()
    {
        kmOptionalSettingsService.SettingsRead.Execute();
    }

    void ISettingsPageViewModel.OnWriteClicked()
    {
        kmOptionalSettingsService.SettingsWrite.Execute();
    }

    /// <summary>
    /// Leaving the page for home or back needs no work on this page.
    /// </summary>
    void ISettingsPageViewModel.PostExecuteOnGoHome() { }

    void ISettingsPageViewModel.PostExecuteOnBack() { }

    /// <summary>
    /// Returns the service's pre-completion result unchanged; the completion command itself runs
    /// only in PostExecuteOnProgress.
    /// </summary>
    Task<bool> ISettingsPageViewModel.PreExecuteOnProgress()
    {
        return kmOptionalSettingsService.PreExecuteOnSettingsCompletion();
    }

    void ISettingsPageViewModel.PostExecuteOnProgress()
    {
        kmOptionalSettingsService.SettingsCompletion.Execute();
    }
}
