using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.Common;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.UI.Common;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Common.Resources;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using DDTool.Infrastructure.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// Exactly one device object is expected. k6pm or k6cm is filled in by the constructor, and the
    /// MonitoringDevice and DeviceAddress properties pick between them with currentVersion, so each
    /// switch on currentVersion below has a K6PM and a K6CM branch that differ only in the generic
    /// type or service.
    /// </summary>
    internal class CommunicationSettingsK6ViewModel : CommunicationSettingsBaseViewModel
    {
        #region global variable

        /// <summary>
        /// 現在のデバイスモデルを取得／設定する
        /// </summary>
        private readonly Models currentVersion;

        /// <summary>
        /// K6pm
        /// </summary>
        private readonly K6pm k6pm;

        /// <summary>
        /// K6cm
        /// </summary>
        private readonly K6cm k6cm;

        /// <summary>
        /// IP address duplicate
        /// </summary>

        public bool IsIpAddressTextBox { get; set; }

        /// <summary>
        /// check popup K6cm
        /// </summary>
        public bool IsCheckShowPopup { get; set; }

         /// <summary>
         /// check popup
         /// </summary>
        public bool IsCheckShowPopupIPAddress { get; set; }

        /// <summary>
        /// IP address writing duplicate
        /// </summary>
        public bool WritingIpAddressDuplicated { get; set; }

        /// <summary>
        /// flag check button default
        /// </summary>
        public bool IsSetDefault { get; set; }

        /// <summary>
        /// communication test or write is success
        /// </summary>
        private bool isCommunicateSucess;

        /// <summary>
        /// Communication service.
        /// </summary>
        private readonly IK6pmCommunicationService k6pmCommunicationService;

        /// <summary>
        /// Communication service.
        /// </summary>
        private readonly IK6cmCommunicationService k6cmCommunicationService;

        /// <summary>
        /// Communication process execution manager
        /// </summary>
        private readonly CommunicationViewModel communicationViewModel;

        #endregion

        #region properties

        /// <summary>
        /// Gets current monitoring device.
        /// </summary>
        private IMonitoringDevice MonitoringDevice => currentVersion == Models.K6PM ? k6pm : k6cm;

        /// <summary>
        /// Gets current monitoring device address
        /// </summary>
        private IDeviceAddress DeviceAddress => currentVersion == Models.K6PM ? k6pm : k6cm;

        /// <summary>
        /// Gets whether or not to advance to the next screen.
        /// </summary>
        public override bool CanForward => this.isCommunicateSucess || this.MonitoringDevice.IsCommunicationSettingsCompleted;

        /// <summary>
        /// 端末のオプションコマンドクリックコマンド
        /// </summary>
        private DelegateCommand optionalCommandClickedCommand;

        /// <summary>
        /// The address the tool uses to reach the device: it is the first argument to
        /// CommunicationTest and WriteDeviceAddress. The getter runs CheckDuplicateIP on every
        /// read, so any refresh of this binding also re-evaluates the duplicate flags.
        /// </summary>
        public byte[] IpAddressBytes
        {
            get
            {
                // The duplicate check runs first so the flags it raises match the address returned
                // below.
                CheckDuplicateIP();
                return this.MonitoringDevice.IpAddress.GetAddressBytes();
            }
            set
            {
                // The IPAddress(byte[]) constructor takes 4 bytes for IPv4 or 16 for IPv6 and
                // throws for any other length or for null, so a bad array fails here before any
                // state changes.
                var address = new IPAddress(value);

                switch (currentVersion)
                {
                    case Models.K6PM:
                        // In this branch the new address is not assigned. It goes only to
                        // ShowSettingsConfirmation, and the device keeps its old address unless
                        // OnConfirmationClosed later applies the change on Ok.
                        if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation<K6pm>(this.MonitoringDevice, nameof(this.MonitoringDevice.IpAddress), address))
                        {
                            ShowSettingsConfirmation(nameof(this.MonitoringDevice.IpAddress), address);
                            // This flag makes CheckDuplicateIP clear IsIpAddressTextBox while the
                            // confirmation is pending. UpdateIsIpAddressTextBox resets it.
                            IsCheckShowPopupIPAddress = true;
                            // nameof here yields "IpAddress", the device property's name, not
                            // "IpAddressBytes".
                            RaisePropertyChanged(nameof(this.MonitoringDevice.IpAddress));
                            CheckDuplicateIP();
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                            // Returning skips the IpAddressBytes notification at the end of the
                            // setter.
                            return;
                        }
                        else
                        {
                            // This branch leaves IsCommunicationSettingsCompleted as it was,
                            // unlike the other setters, so CanForward may stay true through that
                            // flag after the IP address changes.
                            this.MonitoringDevice.IpAddress = address;
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));

                        }
                        break;

                    // This mirrors the K6PM case except for the generic argument K6cm.
                    case Models.K6CM:
                        if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation<K6cm>(this.MonitoringDevice, nameof(this.MonitoringDevice.IpAddress), address))
                        {
                            ShowSettingsConfirmation(nameof(this.MonitoringDevice.IpAddress), address);
                            IsCheckShowPopupIPAddress = true;
                            RaisePropertyChanged(nameof(this.MonitoringDevice.IpAddress));
                            CheckDuplicateIP();
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                            return;
                        }
                        else
                        {
                            this.MonitoringDevice.IpAddress = address;
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                        }
                        break;
                }

                RaisePropertyChanged(nameof(this.IpAddressBytes));
            }
        }
        /// <summary>
        /// The address held in DevIpAddress. OnWriteClicked sends it to the device and then copies
        /// it into IpAddressBytes. Unlike IpAddressBytes, reading it runs no duplicate check.
        /// </summary>
        public byte[] AddressBytes
        {
            get { return this.DeviceAddress.DevIpAddress.Address.GetAddressBytes(); }
            set
            {
                var address = new IPAddress(value);

                switch (currentVersion)
                {
                    case Models.K6PM:
                        // The property name passed is "AddressBytes", this view model's own name.
                        // OnConfirmationClosed forwards the same name to
                        // ModifyCommunicationSettings.
                        if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation<K6pm>(this.MonitoringDevice, nameof(this.AddressBytes), address))
                        {
                            ShowSettingsConfirmation(nameof(this.AddressBytes), address);
                            // While this is set, CheckDuplicateIP forces
                            // WritingIpAddressDuplicated to false.
                            IsCheckShowPopup = true;
                            // Unlike IpAddressBytes, the confirmation branch also stores the new
                            // address right away, so the popup does not hold the value back.
                            this.DeviceAddress.DevIpAddress.Address = address;
                            RaisePropertyChanged(nameof(this.AddressBytes));
                            // Clearing both the device flag and isCommunicateSucess turns
                            // CanForward false until a new test or write succeeds.
                            this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                            CheckDuplicateIP();
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                            return;
                        }
                        else
                        {
                            this.DeviceAddress.DevIpAddress.Address = address;
                            this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                        }
                        break;
                    case Models.K6CM:
                        if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation<K6cm>(this.MonitoringDevice, nameof(this.AddressBytes), address))
                        {
                            ShowSettingsConfirmation(nameof(this.AddressBytes), address);
                            IsCheckShowPopup = true;
                            this.DeviceAddress.DevIpAddress.Address = address;
                            RaisePropertyChanged(nameof(this.AddressBytes));
                            this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                            CheckDuplicateIP();
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                            return;
                        }
                        else
                        {
                            this.DeviceAddress.DevIpAddress.Address = address;
                            this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                        }
                        break;
                }
                // Only the direct path reaches here. It rechecks duplicates after storing the
                // address so WritingIpAddressDuplicated reflects the new value.
                CheckDuplicateIP();
                RaisePropertyChanged(nameof(this.AddressBytes));
            }
        }
        /// <summary>
        /// The getter returns the stored array itself, and the setter stores the array it receives.
        /// </summary>
        public byte[] SubnetMask
        {
            get { return this.DeviceAddress.DevIpAddress.SubnetMask; }
            set
            {
                switch (currentVersion)
                {
                    case Models.K6PM:
                        // nameof on the nested member yields "SubnetMask", which is the same
                        // string as this view model's own property name.
                        if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation<K6pm>(this.MonitoringDevice, nameof(this.DeviceAddress.DevIpAddress.SubnetMask), value))
                        {
                            ShowSettingsConfirmation(nameof(this.DeviceAddress.DevIpAddress.SubnetMask), value);
                            // The mask is stored in both branches. The confirmation branch only
                            // adds the popup.
                            this.DeviceAddress.DevIpAddress.SubnetMask = value;
                            // Because the name is "SubnetMask", this notifies the same binding as
                            // the final notification, which the return below skips.
                            RaisePropertyChanged(nameof(this.DeviceAddress.DevIpAddress.SubnetMask));
                            this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                            return;
                        }
                        else
                        {
                            this.DeviceAddress.DevIpAddress.SubnetMask = value;
                            this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                        }
                        break;
                    case Models.K6CM:
                        if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation<K6cm>(this.MonitoringDevice, nameof(this.DeviceAddress.DevIpAddress.SubnetMask), value))
                        {
                            ShowSettingsConfirmation(nameof(this.DeviceAddress.DevIpAddress.SubnetMask), value);
                            this.DeviceAddress.DevIpAddress.SubnetMask = value;
                            RaisePropertyChanged(nameof(this.DeviceAddress.DevIpAddress.SubnetMask));
                            this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                            return;
                        }
                        else
                        {
                            this.DeviceAddress.DevIpAddress.SubnetMask = value;
                            this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                        }
                        break;
                }
                // Reached only when no confirmation was needed.
                RaisePropertyChanged(nameof(this.SubnetMask));
            }
        }
        /// <summary>
        /// This follows the SubnetMask pattern. The raised name "DefaultGateway" matches this
        /// property, and no duplicate check runs.
        /// </summary>
        public byte[] DefaultGateway
        {
            get { return this.DeviceAddress.DevIpAddress.DefaultGateway; }
            set
            {
                switch (currentVersion)
                {
                    case Models.K6PM:
                        if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation<K6pm>(this.MonitoringDevice, nameof(this.DeviceAddress.DevIpAddress.DefaultGateway), value))
                        {
                            ShowSettingsConfirmation(nameof(this.DeviceAddress.DevIpAddress.DefaultGateway), value);
                            this.DeviceAddress.DevIpAddress.DefaultGateway = value;
                            RaisePropertyChanged(nameof(this.DeviceAddress.DevIpAddress.DefaultGateway));
                            this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                            return;
                        }
                        else
                        {
                            this.DeviceAddress.DevIpAddress.DefaultGateway = value;
                            this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                        }
                        break;
                    case Models.K6CM:
                        if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation<K6cm>(this.MonitoringDevice, nameof(this.DeviceAddress.DevIpAddress.DefaultGateway), value))
                        {
                            ShowSettingsConfirmation(nameof(this.DeviceAddress.DevIpAddress.DefaultGateway), value);
                            this.DeviceAddress.DevIpAddress.DefaultGateway = value;
                            RaisePropertyChanged(nameof(this.DeviceAddress.DevIpAddress.DefaultGateway));
                            this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                            return;
                        }
                        else
                        {
                            this.DeviceAddress.DevIpAddress.DefaultGateway = value;
                            this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                            this.isCommunicateSucess = false;
                            RaisePropertyChanged(nameof(this.CanForward));
                        }
                        break;
                }

                RaisePropertyChanged(nameof(this.DefaultGateway));
            }
        }

        /// <summary>
        /// The command is created on the first read and cached. Its can-execute delegate returns
        /// true, so the button is never disabled by the command.
        /// </summary>
        public DelegateCommand OptionalCommandClickedCommand
        {
            get
            {
                if (this.optionalCommandClickedCommand == null)
                {
                    this.optionalCommandClickedCommand = new DelegateCommand(() =>
                    {
                        this.OnOptionalCommandClicked();
                    }, () => true);
                }

                return this.optionalCommandClickedCommand;
            }
        }
        /// <summary>
        /// body setting visible
        /// </summary>
        public Visibility VisibleBodySetting
        {
            // The body is collapsed when a communication test starts and made visible only after a
            // test that returns both version bytes. CheckDuplicateIP checks the write address only
            // while it is visible.
            get => visibleBodySetting;
            set => SetProperty(ref visibleBodySetting, value);
        }
        /// <summary>
        /// hint text box IP address
        /// </summary>
        public string HintIpAddress
        {
            // The hint shows the current model's DefaultIpAddress formatted into the
            // Info_IpAddress resource string. Any model other than K6PM uses the K6cm default.
            get
            {
                if (currentVersion == Models.K6PM)
                    return string.Format(ResourceManagers.GetDomainString("Info_IpAddress"), new IPAddress(K6pm.DefaultIpAddress).ToString());
                else
                    return string.Format(ResourceManagers.GetDomainString("Info_IpAddress"), new IPAddress(K6cm.DefaultIpAddress).ToString());
            }
        }
        /// <summary>
        /// check IP address duplicate
        /// </summary>
        public bool IsEnabledDuplicateAddress { get; set; } = true;

        #endregion

        /// <summary>
        /// It starts collapsed, so body settings stay hidden until a communication test succeeds.
        /// </summary>
        private Visibility visibleBodySetting = Visibility.Collapsed;
        #region constructor
        /// <summary>
        /// The MonitoringDevice and DeviceAddress properties depend on currentVersion and the
        /// device fields, so both must be set before the CommunicationViewModel is built at the
        /// end.
        /// </summary>
        internal CommunicationSettingsK6ViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) : base(serviceContainer, machineAndDeviceId)
        {


            MachineAndMonitoringDevice projectDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId);
            if (projectDevice == null)
            {
                // An id that is not in the project fails construction with an
                // ArgumentNullException that carries no parameter name.
                throw new ArgumentNullException();
            }

            // The two type tests are independent ifs. If the device matched both, the later K6cm
            // assignment would set currentVersion. If it matches neither, both fields stay null
            // and currentVersion keeps its default.
            if (projectDevice.MonitoringDevice is K6pm)
            {
                currentVersion = Models.K6PM;
                this.k6pm = (K6pm)projectDevice.MonitoringDevice;
                this.k6pmCommunicationService = serviceContainer.GetItem<IK6pmCommunicationService>();
            }

            if (projectDevice.MonitoringDevice is K6cm)
            {
                currentVersion = Models.K6CM;
                this.k6cm = (K6cm)projectDevice.MonitoringDevice;
                this.k6cmCommunicationService = serviceContainer.GetItem<IK6cmCommunicationService>();
            }

            // The communication runner is bound to the device chosen above and is used by both the
            // test and the write.
            this.communicationViewModel = new CommunicationViewModel(serviceContainer, this.MonitoringDevice);
        }





        #endregion

        #region methods

        /// <summary>
        /// Set the properties.
        /// </summary>
        public override void SetDefaultValues()
        {
            // IsSetDefault is true and raised for the duration of the reset, then set back to
            // false and raised again at the end.
            this.IsSetDefault = true;
            RaisePropertyChanged(nameof(this.IsSetDefault));


            switch (currentVersion)
            {
                case Models.K6PM:
                    if (this.k6pm != null)
                    {
                        // Completion state is cleared only when the device reports that the reset
                        // took effect. On false, CanForward keeps its previous value.
                        if (this.k6pm.SetDefaultValuesToCommunicationSettings())
                        {
                            this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                            this.isCommunicateSucess = false;
                        }

                    }
                    break;
                case Models.K6CM:
                    if (this.k6cm != null)
                    {
                        if (this.k6cm.SetDefaultValuesToCommunicationSettings())
                        {
                            this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                            this.isCommunicateSucess = false;
                        }
                    }
                    break;
            }

            // A null property name tells WPF bindings that every property changed. This also
            // re-reads IpAddressBytes and so reruns CheckDuplicateIP.
            RaisePropertyChanged(null);
            this.IsSetDefault = false;
            RaisePropertyChanged(nameof(this.IsSetDefault));
        }



        /// <summary>
        /// Execute communication test.
        /// </summary>
        public override async void OnCommunicationTestClicked()
        {
            // Success and body visibility are reset before awaiting, so a failed or abandoned test
            // leaves CanForward dependent on the device flag alone.
            this.isCommunicateSucess = false;
            this.VisibleBodySetting = Visibility.Collapsed;


            if (currentVersion == Models.K6PM)
            {
                CommunicationResults<(K6pmModels?, uint?, uint?)> result = null;

                // ShowCommunicatingWith runs the lambda with a cancel id and returns its result.
                // The tuple holds a model and two version bytes.
                result = await
                     this.communicationViewModel.ShowCommunicatingWith(async cancelId =>
                     {
                         return await this.k6pmCommunicationService.CommunicationTest(this.MonitoringDevice.IpAddress, DeviceAddress, cancelId);

                     }, null);
                // All bindings are refreshed after communication, whatever the outcome.
                RaisePropertyChanged(null);


                // On an invalid response the device flag is cleared and the method returns without
                // a popup.
                if (result.IsInvalidResponse)
                {
                    this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                    return;
                }

                if (result.IsSucceeded)
                {
                    // The NG popup appears only for a reported success that lacks part of the
                    // tuple.
                    if (!result.Option.Item1.HasValue || !result.Option.Item2.HasValue || !result.Option.Item3.HasValue)
                    {
                        this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                        ShowCommunicationConfirmationNG(CommunicationConfirmContents.Completed);
                        return;
                    }
                }

                // Results that did not succeed fall through to here. A missing model or version
                // byte returns quietly, with the device flag cleared.
                if (result.Option.Item1 == null)
                {
                    this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                    return;
                }

                if (result.Option.Item2 == null || result.Option.Item3 == null)
                {
                    this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                    return;
                }
                // From here both version bytes are known to be present.
                if (result.Option.Item2 != null)
                {
                    var hiByte = result.Option.Item2.GetValueOrDefault();
                    if (result.Option.Item3 != null)
                    {
                        var lowByte = result.Option.Item3.GetValueOrDefault();

                        try
                        {
                            // The high value is formatted as two hex digits, and a leading '0' is
                            // dropped. For example, 0x01 becomes "01" and then "1", which parses
                            // as 1, while 0x12 gives "12" and parses as decimal 12. A letter
                            // digit, as in 0x0A giving "A", makes uint.Parse throw.
                            var hiByteVer = hiByte.ToString("X2");
                            var charArr = hiByteVer.ToCharArray();
                            if (charArr[0] == '0')
                            {
                                hiByteVer = charArr[1].ToString();
                            }
                            var lowByteVer = lowByte.ToString("X2");
                            // Only the first hex digit of the low value is kept. For example, 0x35
                            // becomes "35", then "3", which parses as 3, so high 0x01 with low
                            // 0x35 gives SetVersion(1, 3).
                            lowByteVer = lowByteVer.ToCharArray()[0].ToString();

                            this.k6pm.SetVersion(uint.Parse(hiByteVer), uint.Parse(lowByteVer));
                        }
                        catch (Exception)
                        {
                            // Any parse failure records version 0, 0. The test still counts as
                            // successful below.
                            this.k6pm.SetVersion(0, 0);
                        }
                        // The test is marked successful here, which shows the body and lets
                        // CanForward become true.
                        this.isCommunicateSucess = true;
                        this.VisibleBodySetting = Visibility.Visible;
                        RaisePropertyChanged(nameof(this.CanForward));
                        // Returning here stops the method; the K6CM block below cannot match
                        // anyway, since currentVersion holds one value.
                        return;
                    }
                }

            }

            // This mirrors the K6PM path, except that CommunicationTest also receives the k6cm
            // object. HasValue and null checks on the nullable items are equivalent.
            if (currentVersion == Models.K6CM)
            {
                var result = await
                     this.communicationViewModel.ShowCommunicatingWith(async cancelId =>
                     {
                         return await this.k6cmCommunicationService.CommunicationTest(this.MonitoringDevice.IpAddress, DeviceAddress, this.k6cm, cancelId);

                     }, null);

                RaisePropertyChanged(null);

                if (result.IsInvalidResponse)
                {
                    this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                    return;
                }
                if (result.IsSucceeded)
                {
                    if (!result.Option.Item1.HasValue || !result.Option.Item2.HasValue || !result.Option.Item3.HasValue)
                    {
                        this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                        ShowCommunicationConfirmationNG(CommunicationConfirmContents.Completed);
                        return;
                    }
                }


                if (!result.Option.Item1.HasValue)
                {
                    this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                    return;
                }

                if (result.Option.Item2 == null || result.Option.Item3 == null)
                {
                    this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                    return;
                }
                if (result.Option.Item2 != null)
                {
                    var hiByte = result.Option.Item2.GetValueOrDefault();
                    if (result.Option.Item3 != null)
                    {
                        var lowByte = result.Option.Item3.GetValueOrDefault();

                        try
                        {
                            var hiByteVer = hiByte.ToString("X2");
                            var charArr = hiByteVer.ToCharArray();
                            if (charArr[0] == '0')
                            {
                                hiByteVer = charArr[1].ToString();
                            }
                            var lowByteVer = lowByte.ToString("X2");
                            lowByteVer = lowByteVer.ToCharArray()[0].ToString();
                            // UInt32.Parse is the same method as uint.Parse and parses the hex
                            // digits as decimal.
                            this.k6cm.SetVersion(UInt32.Parse(hiByteVer), UInt32.Parse(lowByteVer));
                        }
                        catch (Exception)
                        {
                            this.k6cm.SetVersion(0, 0);
                        }
                        this.isCommunicateSucess = true;
                        this.VisibleBodySetting = Visibility.Visible;
                        // No return follows, because the method ends after this block.
                        RaisePropertyChanged(nameof(this.CanForward));
                    }
                }
            }
        }
        /// <summary>
        /// Update isIpAddressTextbox radio button when leave Ipaddress field
        /// </summary>
        public override void UpdateIsIpAddressTextBox()
        {
            // Both popup flags are cleared before rechecking, so duplicate indications suppressed
            // during a confirmation can show again.
            this.IsCheckShowPopup = false;
            this.IsCheckShowPopupIPAddress = false;
            CheckDuplicateIP();
        }
        /// <summary>
        /// Execute communication result ng confirm.
        /// </summary>
        private void ShowCommunicationConfirmationNG(CommunicationConfirmContents confirmContent)
        {
            // The NG content is shown in a modal popup owned by this view model.
            var popup = new CommunicationNGViewModel(confirmContent);
            this.modalPopupService.ShowModalPopup(this, popup);
        }

        /// <summary>
        /// Execute write process.
        /// </summary>
        public override async void OnWriteClicked()
        {
            // The result stays null if currentVersion is neither model, and the final copy is then
            // skipped.
            CommunicationResults result = null;
            if (currentVersion == Models.K6PM)
            {
                result = await
                    this.communicationViewModel.ShowCommunicatingWith(async cancelId =>
                    {
                        // The current IpAddress is used to reach the device, and the whole k6pm
                        // object is passed so the service can read the address settings to write.
                        return await this.k6pmCommunicationService.WriteDeviceAddress(this.MonitoringDevice.IpAddress, this.k6pm, cancelId);
                    }, null);

                // On error both completion flags are cleared. A successful write does not set
                // isCommunicateSucess here.
                if (result.IsAnyErrorOccured)
                {
                    this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                    this.isCommunicateSucess = false;
                    return;
                }
            }

            if (currentVersion == Models.K6CM)
            {
                result = await
                    this.communicationViewModel.ShowCommunicatingWith(async cancelId =>
                    {
                        return await this.k6cmCommunicationService.WriteDeviceAddress(this.MonitoringDevice.IpAddress, this.k6cm, cancelId);
                    }, null);
                if (result.IsAnyErrorOccured)
                {
                    this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                    this.isCommunicateSucess = false;
                    return;
                }
            }

            // Store the address settings as the device's IP address after writing.
            if (result != null && !result.IsAnyErrorOccured)
            {
                // Assigning through the setter rather than the device applies the confirmation
                // check, so a popup may appear here. Both setter branches reset
                // isCommunicateSucess to false.
                this.IpAddressBytes = this.AddressBytes;
            }
        }

        /// <summary>
        /// The Where query is lazy and is enumerated again by each loop below. Substring(0, 2)
        /// throws if a model name has fewer than two characters.
        /// </summary>
        private void CheckDuplicateIP()
        {
            IEnumerable<MachineAndMonitoringDevice> devices = this.projectService.Project.MachineAndMonitoringDevices.Items.Where(p => p.Id != this.machineAndDeviceId);
            string modelName = string.Empty;

            // If k6cm is set it is used first. If neither device field is set, modelName stays
            // empty.
            if (k6cm != null)
            {
                modelName = k6cm.ModelName.ToString().Substring(0, 2);
            }
            else if (k6pm != null)
            {
                modelName = k6pm.ModelName.ToString().Substring(0, 2);
            }

            // This is the write address from DevIpAddress, which the second loop compares.
            IPAddress iPAddress = new IPAddress(AddressBytes); //address device

            // Pairs where both model prefixes contain "K7" are skipped. Each compared device that
            // does not match resets the flags, and the first match sets them and stops the loop,
            // so any match leaves them set. If no device is compared, the flags keep their
            // previous values.
            foreach (MachineAndMonitoringDevice device in devices)
            {
                string modelNameDevice = device.MonitoringDevice.ModelName.ToString().Substring(0, 2);
                // A fresh copy of this device's own IP address is built for each comparison.
                IPAddress iPAddressApplication = new IPAddress(this.MonitoringDevice.IpAddress.GetAddressBytes()); //address applicataion
                if (!modelName.Contains("K7") || !modelNameDevice.Contains("K7"))
                {
                    if (device.MonitoringDevice.IpAddress.Equals(iPAddressApplication))
                    {

                        this.IsEnabledDuplicateAddress = false;
                        this.IsIpAddressTextBox = true;
                        break;
                    }
                    else
                    {
                        this.IsEnabledDuplicateAddress = true;
                        this.IsIpAddressTextBox = false;
                    }
                }
            }
            // The write address is checked only while the body is visible, and this loop has no K7
            // exclusion. When the body is hidden, WritingIpAddressDuplicated keeps its previous
            // value.
            if (VisibleBodySetting == Visibility.Visible)
            {
                foreach (MachineAndMonitoringDevice device in devices)
                {
                    if (device.MonitoringDevice.IpAddress.Equals(iPAddress))
                    {

                        this.WritingIpAddressDuplicated = true;
                        break;
                    }
                    else
                    {
                        this.WritingIpAddressDuplicated = false;
                    }
                }
            }

            // A pending confirmation overrides the results above and clears the matching duplicate
            // indicator.
            if (IsCheckShowPopup == true)
            {
                this.WritingIpAddressDuplicated = false;
            }
            if (this.IsCheckShowPopupIPAddress)
            {
                this.IsIpAddressTextBox = false;
            }
            // These are plain auto-properties that raise nothing themselves, so they are notified
            // here.
            RaisePropertyChanged(nameof(this.WritingIpAddressDuplicated));
            RaisePropertyChanged(nameof(this.IsEnabledDuplicateAddress));
            RaisePropertyChanged(nameof(this.IsIpAddressTextBox));
        }

        /// <summary>
        /// オプションコマンドボタン押下時メソッド
        /// </summary>
        private void OnOptionalCommandClicked()
        {
            // The popup gets the base class's Modbus service together with the current device and
            // model.
            var viewModel = new ModbusOptionalCommandViewModel(this.modbusCommunicationService, this.MonitoringDevice, currentVersion);
            viewModel.CloseRequested += (s, e) =>
            {
                // When the popup closes, every binding is refreshed, since the popup works on the
                // same device object.
                this.RaisePropertyChanged(null);
            };
            this.modalPopupService.ShowModalPopup(this, viewModel);
        }

        /// <summary>
        /// Receives the property name and value that a setter passed to ShowSettingsConfirmation:
        /// "IpAddress", "AddressBytes", "SubnetMask" or "DefaultGateway".
        /// </summary>
        public override void OnConfirmationClosed(PopupWindowCloseEvnetArgs args, string propertyName, object value)
        {

            // A null args gives a null CloseReason, which is not Ok, so the change is skipped but
            // the notifications still run.
            if (args?.CloseReason == CloseReasons.Ok)
            {
                switch (currentVersion)
                {
                    case Models.K6PM:
                        // The service applies the named change to the device, using the generic
                        // type that matches the current model.
                        this.monitoringDeviceService.ModifyCommunicationSettings<K6pm>(this.MonitoringDevice, propertyName, value);
                        break;
                    case Models.K6CM:
                        this.monitoringDeviceService.ModifyCommunicationSettings<K6cm>(this.MonitoringDevice, propertyName, value);
                        break;
                }
            }

            // For "IpAddress" this name does not match a property of this view model, which is why
            // IpAddressBytes is raised as well.
            this.RaisePropertyChanged(propertyName);
            // The IP address is raised too, so the view shows the device's address after a cancel.
            this.RaisePropertyChanged(nameof(this.IpAddressBytes));
        }
        #endregion
    }
}
