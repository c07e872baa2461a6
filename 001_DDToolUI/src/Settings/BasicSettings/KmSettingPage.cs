/*
 * Describes the three basic-settings pages of a Km device (communication, initial and optional)
 * and maps a page enum value to its view model. InitializePageViewModel must run first: it builds
 * the three view models keyed by BasicSettingsPagesKm and stores them in DicSettingPages, which
 * every lookup then reads. GetNamePlates builds one header plate per page, carrying the device's
 * completion flag and whether that page is the one shown. Non-basic settings have no pages here,
 * so their length is zero and the view-model lookup falls back to the communication page.
 */
using DDTool.Application.MonitoringDevices;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PageView;
using DDTool.UI.Common.Resources;

namespace DDTool.UI.Settings.BasicSettings;

internal class KmSettingPage : ISettingPageByModel
{
    public Dictionary<Enum, ISettingsPageViewModel> DicSettingPages { get; set; } = [];

    public IMonitoringDevice MonitoringDevice { get; set; }

    public bool CanWrite => false;

    public KmSettingPage(IMonitoringDevice monitoringDevice)
    {
        MonitoringDevice = monitoringDevice;
    }

    public List<NamePlate> GetNamePlates(bool isBasicSettings, object shownPage)
    {
        var namePlates = new List<NamePlate>();

        if (isBasicSettings)
        {
            namePlates.Add(new NamePlate(
                ResourceManagers.GetApplicationString("CommunicationSettings"),
                MonitoringDevice.IsCommunicationSettingsCompleted,
                shownPage is BasicSettingsPagesKm page && page == BasicSettingsPagesKm.Communication, false));
            namePlates.Add(new NamePlate(
                ResourceManagers.GetApplicationString("InitialSettings"),
                MonitoringDevice.IsInitialSettingsCompleted,
                shownPage is BasicSettingsPagesKm page1 && page1 == BasicSettingsPagesKm.Initial, false));
            namePlates.Add(new NamePlate(
                ResourceManagers.GetApplicationString("OptionSettings"),
                MonitoringDevice.IsTriggerSettingsCompleted,
                shownPage is BasicSettingsPagesKm page2 && page2 == BasicSettingsPagesKm.Option, false));
        }

        return namePlates;
    }

    public int GetPageLength(bool isBasicSettings)
    {
        // The count is the number of BasicSettingsPagesKm names, so adding a value to that enum
        // changes both this count and the index range GetPageFromIndex is fed.
        return !isBasicSettings ? 0 : Enum.GetNames(typeof(BasicSettingsPagesKm)).Length;
    }

    public ISettingsPageViewModel GetSettingsPageViewModel(bool isBasicSettings, object shownPage)
    {
        if (isBasicSettings)
        {
            if (shownPage is BasicSettingsPagesKm page && page == BasicSettingsPagesKm.Communication)
                return DicSettingPages[BasicSettingsPagesKm.Communication];

            if (shownPage is BasicSettingsPagesKm page1 && page1 == BasicSettingsPagesKm.Initial)
                return DicSettingPages[BasicSettingsPagesKm.Initial];

            if (shownPage is BasicSettingsPagesKm page2 && page2 == BasicSettingsPagesKm.Option)
                return DicSettingPages[BasicSettingsPagesKm.Option];
        }
        // Reached for non-basic requests or for a shownPage that is not a BasicSettingsPagesKm;
        // the indexer throws KeyNotFoundException if InitializePageViewModel has not filled the
        // dictionary yet.
        return DicSettingPages[BasicSettingsPagesKm.Communication];
    }

    public Dictionary<Enum, ISettingsPageViewModel> InitializePageViewModel(SharedInstanceContainer serviceContainer,
        Guid machineAndDeviceId)
    {
        // GetFirstPage takes the first enumerated entry as the start page, so the communication
        // page is added first.
        var dic = new Dictionary<Enum, ISettingsPageViewModel>();
        dic.Add(BasicSettingsPagesKm.Communication,
            new CommunicationSettingsViewModelForEthernetDevice(serviceContainer, machineAndDeviceId));
        dic.Add(BasicSettingsPagesKm.Initial,
            new KmInitialSettingsViewModel(serviceContainer, machineAndDeviceId, MonitoringDevice as Km ?? throw new InvalidOperationException()));
        dic.Add(BasicSettingsPagesKm.Option,
            new KmOptionalSettingsViewModel(serviceContainer, MonitoringDevice as Km ?? throw new InvalidOperationException()));

        DicSettingPages = dic;
        return dic;
    }

    /// <summary>
    /// Page state needs no refresh for this device.
    /// </summary>
    public void UpdateSettingState(bool isBasicSettings, object shownPage) { }

    public KeyValuePair<Enum, ISettingsPageViewModel> GetFirstPage(bool isBasicSettings)
    {
        // For non-basic settings it skips past the basic pages: with three entries and
        // GetPageLength(true) returning 3, ElementAtOrDefault(3) yields a default pair whose key
        // and value are both null.
        return isBasicSettings ? DicSettingPages.First() : DicSettingPages.ElementAtOrDefault(GetPageLength(true));
    }

    public object GetPageFromIndex(bool isBasicSettings, int index)
    {
        // isBasicSettings is ignored, and Enum.ToObject does not check the range, so an index
        // outside the defined values gives an undefined BasicSettingsPagesKm value instead of
        // throwing.
        return (BasicSettingsPagesKm)Enum.ToObject(typeof(BasicSettingsPagesKm), index);
    }
}
