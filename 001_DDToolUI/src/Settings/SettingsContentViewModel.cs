/*
 * Drives the step-by-step settings pages for one device. A model-specific ISettingPageByModel
 * supplies page names, page view models, page order and write rules, and this class tracks which
 * page is shown. ShownPage is a page key that converts to an integer index, and setting it swaps
 * PageViewModel and the title. The Read, Write and Default buttons are passed on to the shown
 * page's view model. Back and Forward step the index and raise Finished when they run past either
 * end. For some models it listens to page events so it can move ahead or check the Forward button
 * again.
 */
using DDTool.Application.Machine;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PageView;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Settings.BasicSettings;
using DDTool.UI.Settings.SecuritySettings;
using DDTool.UI.Settings.SensorAlarmSetting;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Threading;

namespace DDTool.UI.Settings;

internal class SettingsContentViewModel : PropertyChangeNotifier
{
    private readonly IModbusCommunicationService modbusCommunicationService;
    private readonly IModalPopupService modalPopupService;
    private IMonitoringDevice MonitoringDevice { get; set; }

    private ISettingPageByModel settingPage;
    private object shownPage;

    public bool IsBasicSettings { get; }

    /// <summary>
    /// Captured at construction so that page events raised on other threads can be sent back to
    /// this dispatcher.
    /// </summary>
    private Dispatcher currentDispatch;

    /// <summary>
    /// Built again from the page object on every read.
    /// </summary>
    public List<NamePlate> NamePlates => settingPage.GetNamePlates(IsBasicSettings, ShownPage);

    public object ShownPage
    {
        get => shownPage;
        set
        {
            SetProperty(ref shownPage, value);
            // PageViewModel follows every assignment, even when SetProperty finds the value
            // unchanged. PageTitle is computed, so it is raised separately.
            PageViewModel = settingPage.GetSettingsPageViewModel(IsBasicSettings, shownPage);
            RaisePropertyChanged(nameof(PageTitle));
        }
    }

    private Models currentModel;
    public Models CurrentModel
    {
        get => currentModel;
        set
        {
            SetProperty(ref currentModel, value);
        }
    }
    /// <summary>
    /// The page key is turned into an index into the name plates. For example, a key of 2 gives the
    /// third plate's name, and an index past the end gives an empty string.
    /// </summary>
    public string PageTitle => NamePlates.ElementAtOrDefault(Convert.ToInt32(ShownPage))?.Name ?? string.Empty;
    private bool enableUIControl = true;

    public bool EnableUIControl
    {
        get => enableUIControl;
        set
        {
            // Unlike the other setters, this raises a change even when the value is the same.
            enableUIControl = value;
            RaisePropertyChanged(nameof(EnableUIControl));
        }
    }

    private ISettingsPageViewModel pageViewModel;
    public ISettingsPageViewModel PageViewModel
    {
        get => pageViewModel;
        set => SetProperty(ref pageViewModel, value);
    }

    private DelegateCommand setDefaultValueClickedCommand;
    public DelegateCommand SetDefaultValueClickedCommand
        => setDefaultValueClickedCommand ??= new(() =>
         {
             // Each button looks up the view model for the shown page again from the page object
             // instead of using PageViewModel.
             settingPage.GetSettingsPageViewModel(IsBasicSettings, ShownPage).SetDefaultValues();
         },
         () => true);

    private DelegateCommand readClickedCommand;

    public DelegateCommand ReadClickedCommand
        => readClickedCommand ??= new(() =>
         {
             settingPage.GetSettingsPageViewModel(IsBasicSettings, ShownPage).OnReadClicked();
         },
         () => true);

    private DelegateCommand writeClickedCommand;

    public DelegateCommand WriteClickedCommand
        => writeClickedCommand ??= new(() =>
         {
             settingPage.GetSettingsPageViewModel(IsBasicSettings, ShownPage).OnWriteClicked();
         },
         () => CanWrite());

    private bool CanWrite()
    {
        return this.IsBasicSettings
            ? this.PageViewModel is CommunicationSettingsK6ViewModel p
                ? p.VisibleBodySetting == Visibility.Visible &&
                    !p.AddressBytes.SequenceEqual(IPAddress.Any.GetAddressBytes()) &&
                    !p.WritingIpAddressDuplicated
                : this.PageViewModel is not CommunicationSettingsViewModelForEthernetDevice e || e.CanWrite
            : this.settingPage.CanWrite;
    }

    private DelegateCommand backClickedCommand;
    public DelegateCommand BackClickedCommand
        => backClickedCommand ??= new(OnBackClicked, () => true);

    private DelegateCommand forwardClickedCommand;
    /// <summary>
    /// Forward is enabled according to the shown page's CanForward. The handlers below refresh it
    /// through InvalidateCommand.
    /// </summary>
    public DelegateCommand ForwardClickedCommand
        => forwardClickedCommand ??= new(OnProgressClicked, () => this.settingPage.GetSettingsPageViewModel(this.IsBasicSettings, this.ShownPage).CanForward);

    internal event EventHandler Finished;
    internal event EventHandler<bool> EnableUIControlChanged;


    internal SettingsContentViewModel(SharedInstanceContainer serviceContainer, ISettingPageByModel settingPage, Models currentModel, Guid machineAndDeviceId, bool isBasicSettings)
    {
        modbusCommunicationService = serviceContainer.GetItem<IModbusCommunicationService>();
        modalPopupService = serviceContainer.GetItem<IModalPopupService>();

        IProjectService projectService = serviceContainer.GetItem<IProjectService>();
        MonitoringDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice;

        currentDispatch = Dispatcher.CurrentDispatcher;
        this.settingPage = settingPage;

        // Must come before the event wiring and GetFirstPage below, because both read page view
        // models from the page object.
        this.settingPage.InitializePageViewModel(serviceContainer, machineAndDeviceId);
        this.IsBasicSettings = isBasicSettings;
        CurrentModel = currentModel;

        // For K6PM, the hyperlink on the sensor alarm page jumps one page ahead, and changes to
        // completed button states refresh Forward.
        if (this.settingPage is K6pmSettingPage k6pmSettingPage)
        {
            k6pmSettingPage.sensorAlarmSettingsViewModel.OnClickHyperLinkSetting += this.OnClickHyperLinkSetting;
            k6pmSettingPage.settingSensorViewModel.OnStateButtonCompletedChanged += this.OnStateButtonCompletedChanged;
            k6pmSettingPage.sensorAlarmSettingsViewModel.OnStateButtonCompletedChanged += this.OnStateButtonCompletedChanged;
        }
        else if (this.settingPage is K7tmSettingPage k7tmSettingPage)
        {
            // For K7TM, the reference resistance page can lock the UI. Its flag is copied to
            // EnableUIControl, passed outward, and Forward is checked again.
            if (this.settingPage.GetSettingsPageViewModel(true, BasicSettingsPagesK7TM.ReferenceResistance) is ReferenceResistanceSettingsK7TMViewModel refResSetK7TMvm)
            {
                refResSetK7TMvm.EnableUIControlChanged += (s, e) =>
                {
                    this.EnableUIControl = e;
                    this.EnableUIControlChanged?.Invoke(this, e);
                    this.ForwardClickedCommand.InvalidateCommand();
                };
            }
        }

        var firstPage = this.settingPage.GetFirstPage(isBasicSettings);
        // Sets the backing fields directly so the ShownPage setter does not run and replace the
        // view model returned by GetFirstPage.
        this.shownPage = firstPage.Key;
        this.pageViewModel = firstPage.Value;
    }

    private void OnStateButtonCompletedChanged(object sender, EventArgs e)
    {
        // BeginInvoke queues the refresh on the captured dispatcher, because the event can come
        // from another thread.
        this.currentDispatch?.BeginInvoke(() => this.ForwardClickedCommand.InvalidateCommand());
    }

    private void OnClickHyperLinkSetting(object sender, EventArgs e)
    {
        // Moves to the next index without running UpdateSettingState or the pre- and post-step
        // hooks that Forward uses.
        var pageIndex = Convert.ToInt32(ShownPage) + 1;
        ShownPage = settingPage.GetPageFromIndex(IsBasicSettings, pageIndex);
        // A null property name is the INotifyPropertyChanged convention for "all properties", so
        // NamePlates and the other computed values are read again.
        RaisePropertyChanged(null);
    }

    private void OnBackClicked()
    {
        // Captured first because moving replaces PageViewModel. PostExecuteOnBack runs on the page
        // that was left, after the move.
        ISettingsPageViewModel beforeRunUpdate = PageViewModel;
        MoveToPreviousPage();
        beforeRunUpdate.PostExecuteOnBack();
    }

    private async void OnProgressClicked()
    {
        var currentPageViewModel = PageViewModel;
        // If the current page's check returns false, the view stays where it is. Otherwise it
        // moves on, and then the post-step hook runs on the page that was left.
        var isDone = await currentPageViewModel.PreExecuteOnProgress();
        if (!isDone)
        {
            return;
        }

        MoveToNextPage();
        currentPageViewModel.PostExecuteOnProgress();
    }

    private void MoveToPreviousPage()
    {
        // From index 0 this gives -1, which raises Finished without changing the page.
        var pageIndex = Convert.ToInt32(ShownPage) - 1;

        if (pageIndex < 0)
        {
            Finished?.Invoke(this, EventArgs.Empty);
            return;
        }

        ShownPage = settingPage.GetPageFromIndex(IsBasicSettings, pageIndex);
        RaisePropertyChanged(null);
    }

    private void MoveToNextPage()
    {
        // Records the state of the page being left before moving on.
        settingPage.UpdateSettingState(IsBasicSettings, ShownPage);

        var pageIndex = Convert.ToInt32(ShownPage) + 1;

        int lastIndex = settingPage.GetPageLength(IsBasicSettings);

        // With 4 pages, moving forward from index 3 gives 4, which is greater than 3, so Finished
        // is raised instead of changing the page.
        if (pageIndex > lastIndex - 1)
        {
            Finished?.Invoke(this, EventArgs.Empty);
            return;
        }

        ShownPage = settingPage.GetPageFromIndex(IsBasicSettings, pageIndex);
        RaisePropertyChanged(null);
    }
}
