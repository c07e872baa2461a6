/*
 * Holds the shared services and addressing values for one device's communication settings page,
 * taking the services once from the service container. A setting change goes through
 * ShowSettingsConfirmation, which opens a modal popup. When the popup closes, OnConfirmationClosed
 * receives its close arguments along with the property name and value, and for address changes
 * UpdateIsIpAddressTextBox then runs. Derived pages supply the write, default-value and test
 * behavior by overriding the empty virtual methods.
 */
using DDTool.Application.Common.Interface;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using System.Net;

namespace DDTool.UI.Settings.BasicSettings
{
  internal abstract class CommunicationSettingsBaseViewModel : PropertyChangeNotifier, ISettingsPageViewModel
  {
    #region Fields

    public readonly IModbusCommunicationService modbusCommunicationService;
    public readonly IModalPopupService modalPopupService;
    public readonly IProjectService projectService;
    public readonly IMachineAndMonitoringDevicesService machineAndMonitoringDevicesService;
    public readonly IMonitoringDeviceService monitoringDeviceService;
    public readonly Guid machineAndDeviceId;

    #endregion

    #region Init

    /// <summary>
    /// Every service is fetched here, so the container must already hold each one when a page is
    /// built.
    /// </summary>
    protected CommunicationSettingsBaseViewModel( SharedInstanceContainer serviceContainer, Guid machineAndDeviceId )
    {
      modbusCommunicationService = serviceContainer.GetItem<IModbusCommunicationService>();
      modalPopupService = serviceContainer.GetItem<IModalPopupService>();
      projectService = serviceContainer.GetItem<IProjectService>();
      machineAndMonitoringDevicesService = serviceContainer.GetItem<IMachineAndMonitoringDevicesService>();
      monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
      this.machineAndDeviceId = machineAndDeviceId;
    }

    #endregion
    #region Properties

    public abstract bool CanForward { get; }

    public byte[] IpAddressBytes { get; set; } = null!;
    public byte[] AddressBytes { get; set; } = null!;

    public IPAddress IpAddress { get; set; } = null!;

    #endregion

    #region Operation Methods

    public void OnReadClicked()
    {

    }

    public virtual void OnWriteClicked()
    {

    }

    public virtual void SetDefaultValues()
    {

    }

    #region Communication Test

    public virtual void OnCommunicationTestClicked() { }

    #endregion

    #region SettingsChangeConfirmation

    public void ShowSettingsConfirmation( string propertyName, object value )
    {
      SettingsChangeConfirmationViewModel modalPopupViewModel = new( BasicSettingsPages.Communication );
      // This handler is subscribed before the address refresh below, so with in-order event
      // invocation the close result is handled before the entry is refreshed.
      modalPopupViewModel.CloseRequested += ( s, e ) => OnConfirmationClosed( e, propertyName, value );

      // The refresh handler is added only for IpAddress and AddressBytes; every other property
      // name gets just the close handling.
      if ( propertyName == nameof( IpAddress ) || propertyName == nameof( AddressBytes ) )
        modalPopupViewModel.CloseRequested += ( s, e ) => UpdateIsIpAddressTextBox();

      modalPopupService.ShowModalPopup( this, modalPopupViewModel );
    }

    public virtual void OnConfirmationClosed( PopupWindowCloseEvnetArgs args, string propertyName, object value )
    {

    }

    public virtual void UpdateIsIpAddressTextBox()
    {

    }

    #endregion

    #region Commands

    private DelegateCommand communicationTestClickedCommand = null!;
    /// <summary>
    /// The command is created on first access and then reused, and it is enabled only while
    /// monitoringDeviceService.CanOperate is true.
    /// </summary>
    public DelegateCommand CommunicationTestClickedCommand =>
      communicationTestClickedCommand ??= new DelegateCommand( () => OnCommunicationTestClicked(), () => monitoringDeviceService.CanOperate );

    #endregion

    #endregion
    #region ISettingsPageViewModel Interface Implementation

    public void PostExecuteOnGoHome()
    {

    }

    public void PostExecuteOnBack()
    {

    }

    /// <summary>
    /// This always completes with true, so moving forward is never held up by this page.
    /// </summary>
    public Task<bool> PreExecuteOnProgress()
    {
      return Task.Run( () =>
      {
        return true;
      } );
    }

    public void PostExecuteOnProgress()
    {

    }

    #endregion
  }
}
