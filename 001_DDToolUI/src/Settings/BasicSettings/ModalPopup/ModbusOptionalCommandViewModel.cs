/*
 * Builds a raw Modbus request from hex text, sends it to the device's IP address and shows the
 * reply as space-separated byte pairs. The text comes from typing or from preset buttons. The unit
 * ID comes from free-text UnitId for most models and from a fixed list through SelectedUnitId for
 * KM; the constructor and the set-default button pick its starting value per model. Every edit of
 * unit ID, function code or data rebuilds the Request preview and clears Response. During a send,
 * IsCommunicating disables the buttons and a 500 ms timer animates dots in Response until the
 * result replaces them.
 */
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Threading;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    internal class ModbusOptionalCommandViewModel : PopupViewModelBase
    {
        private readonly IModbusCommunicationService modbusCommunicationService;
        private readonly IMonitoringDevice monitoringDevice;
        /// <summary>
        /// One ID per popup instance, passed to every SendAsync and to Cancel on close, so closing
        /// cancels only requests started from this popup.
        /// </summary>
        private readonly Guid communicationCancelId;
        /// <summary>
        /// Runs on the UI dispatcher only while a send is in flight; each tick advances the dot
        /// animation in Response.
        /// </summary>
        private readonly DispatcherTimer coffeecupTimer;

        private Models currentModel;
        /// <summary>
        /// Free-text hex unit ID, used by every model except KM.
        /// </summary>
        private string unitId = string.Empty;

        /// <summary>
        /// Unit ID picked from SelectableUnitIds; read instead of unitId only when CurrentModel is
        /// KM.
        /// </summary>
        private string selectedUnitId = string.Empty;

        /// <summary>
        /// Empty unless the model is KM, when the constructor replaces it with
        /// Km.SelectableUnitIds; the KM paths read its first entry, so that list must hold at least
        /// one ID.
        /// </summary>
        public IReadOnlyList<string> SelectableUnitIds { get; } = new List<string>();

        private string functionCode = string.Empty;

        private string data = string.Empty;

        private bool isCommunicating;

        private string response = string.Empty;

        internal ModbusOptionalCommandViewModel(IModbusCommunicationService modbusCommunicationService,
                                              IMonitoringDevice monitoringDevice,
                                              Models currentModel = Models.K7DD)
        {
            this.modbusCommunicationService = modbusCommunicationService;
            // Must be set before the switch below, which reads CurrentModel to choose the starting
            // unit ID.
            CurrentModel = currentModel;

            communicationCancelId = Guid.NewGuid();

            coffeecupTimer = new DispatcherTimer();
            coffeecupTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            coffeecupTimer.Tick += (s, e) => Coffeecup();

            this.monitoringDevice = monitoringDevice;

            switch (CurrentModel)
            {
                case Models.K7DD:
                case Models.K7GE:
                case Models.K7TM:
                    // The slave address becomes two uppercase hex digits, so an address of 1 gives
                    // "01"; if the device is not an RTU slave, UnitId stays empty and Execute
                    // stays disabled because CanExecute needs two characters.
                    if (monitoringDevice is IModbusRtuSlave mrs)
                    {
                        UnitId = mrs.SlaveAddress.Value.ToString("X2");
                    }
                    break;

                case Models.K6PM:
                case Models.K6CM:
                    UnitId = "FF";
                    break;

                case Models.KM:
                    // KM swaps the empty list for the fixed one and preselects its first entry.
                    SelectableUnitIds = Km.SelectableUnitIds;
                    SelectedUnitId = SelectableUnitIds[0];
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Assigned from outside; invoked with a null parameter after every completed send, and
        /// skipped while unassigned.
        /// </summary>
        internal DelegateCommand FocusCommand { get; set; }

        public Models CurrentModel
        {
            get { return currentModel; }
            set { SetProperty(ref currentModel, value); }
        }

        /// <summary>
        /// Each of the four request fields, on change, raises Request so the preview rebuilds and
        /// clears Response so an old reply never sits beside a new request; these steps run
        /// whatever SetProperty finds.
        /// </summary>
        public string UnitId
        {
            get => unitId;
            set
            {
                SetProperty(ref unitId, value);

                RaisePropertyChanged(nameof(Request));
                Response = string.Empty;
            }
        }

        public string SelectedUnitId
        {
            get => selectedUnitId;
            set
            {
                SetProperty(ref selectedUnitId, value);
                RaisePropertyChanged(nameof(Request));
                Response = string.Empty;
            }
        }

        public string FunctionCode
        {
            get => functionCode;
            set
            {
                SetProperty(ref functionCode, value);
                RaisePropertyChanged(nameof(Request));
                Response = string.Empty;
            }
        }

        public string Data
        {
            get => data;
            set
            {
                SetProperty(ref data, value);
                RaisePropertyChanged(nameof(Request));
                Response = string.Empty;
            }
        }

        /// <summary>
        /// True from just before SendAsync until its result is written; every button except Close
        /// checks it to stay disabled meanwhile.
        /// </summary>
        public bool IsCommunicating
        {
            get => isCommunicating;
            set => SetProperty(ref isCommunicating, value);
        }

        private DelegateCommand? executeClickedCommand;
        /// <summary>
        /// Enabled only while CanExecute passes; the command is created on first access and then
        /// reused.
        /// </summary>
        public DelegateCommand ExecuteClickedCommand
            => executeClickedCommand ??= new DelegateCommand(
                () => { OnExecuteClicked(); },
                () => CanExecute());

        /// <summary>
        /// Rebuilt on every read rather than stored, so it always matches the current fields.
        /// </summary>
        public string Request => GetRequestText();

        public string Response
        {
            get => response;
            set
            {
                SetProperty(ref response, value);
                RaisePropertyChanged(nameof(Response));
            }
        }

        private DelegateCommand? softwareResetCommand;
        /// <summary>
        /// Preset buttons only fill in FunctionCode and Data; nothing is sent until Execute is
        /// pressed.
        /// </summary>
        public DelegateCommand SoftwareResetCommand
            => softwareResetCommand ??= new DelegateCommand(
                () => { OnSoftwareResetClicked(); },
                () => !IsCommunicating);

        private DelegateCommand? resetMinMaxCommand;
        public DelegateCommand ResetMinMaxCommand
            => resetMinMaxCommand ??= new DelegateCommand(
                () => { ResetMinMaxClicked(); },
                () => !IsCommunicating);

        private DelegateCommand? automaticMeasurementStartCommand;
        public DelegateCommand AutomaticMeasurementStartCommand
            => automaticMeasurementStartCommand ??= new DelegateCommand(
                () => { OnAutomaticMeasurementStartClicked(); },
                () => !IsCommunicating);

        private DelegateCommand? switchToOperationStopCommand;
        public DelegateCommand SwitchToOperationStopCommand
            => switchToOperationStopCommand ??= new DelegateCommand(
                () => { OnSwitchToOperationStopClicked(); },
                () => !IsCommunicating);

        private DelegateCommand? initializeSettingValuesCommand;
        public DelegateCommand InitializeSettingValuesCommand
            => initializeSettingValuesCommand ??= new DelegateCommand(
                () => { OnInitializeSettingValuesClicked(); },
                () => !IsCommunicating);

        private DelegateCommand? setDefaultValueCommand;
        public DelegateCommand SetDefaultValueCommand
            => setDefaultValueCommand ??= new DelegateCommand(
                () => { OnSetDefaultValueClicked(); },
                () => !IsCommunicating);

        private DelegateCommand? closeCommand;
        /// <summary>
        /// Always enabled, so a send in progress can be abandoned by closing.
        /// </summary>
        public DelegateCommand CloseCommand
            => closeCommand ??= new DelegateCommand(
                () => { OnCloseClicked(); },
                () => true);

        private DelegateCommand? alarmLatchReleaseCommand;
        public DelegateCommand AlarmLatchReleaseCommand
            => alarmLatchReleaseCommand ??= new DelegateCommand(
                () => { OnAlarmLatchReleaseClicked(); },
                () => !IsCommunicating);

        private DelegateCommand? activeEnergyResetCommand;
        public DelegateCommand ActiveEnergyResetCommand
            => activeEnergyResetCommand ??= new DelegateCommand(
                () => { OnActiveEnergyResetClicked(); },
                () => !IsCommunicating);

        private DelegateCommand? switchToSettingModeCommand;
        public DelegateCommand SwitchToSettingModeCommand
            => switchToSettingModeCommand ??= new DelegateCommand(
                () => { OnSwitchToSettingModeClicked(); },
                () => !IsCommunicating);

        private DelegateCommand? initializeCumulativeDataAndSettingsCommand;
        public DelegateCommand InitializeCumulativeDataAndSettingsCommand
            => initializeCumulativeDataAndSettingsCommand ??= new DelegateCommand(
                () => { OnInitializeCumulativeDataAndSettingsClicked(); },
                () => !IsCommunicating);

        /// <summary>
        /// Parses the unit ID (SelectedUnitId for KM, UnitId otherwise) and the function code as
        /// hex, e.g. "0A" gives 10, and returns without sending or any message if either fails;
        /// CanExecute checks only lengths, so text such as "ZZ" can reach this point.
        /// </summary>
        private async void OnExecuteClicked()
        {
            byte unitId;
            if (CurrentModel == Models.KM)
            {
                if (!byte.TryParse(SelectedUnitId, NumberStyles.HexNumber,
                                                null, out unitId))
                {
                    return;
                }
            }
            else
            {
                if (!byte.TryParse(UnitId, NumberStyles.HexNumber,
                                               null, out unitId))
                {
                    return;
                }
            }

            if (!byte.TryParse(FunctionCode, NumberStyles.HexNumber,
                                           null, out byte functionCode))
            {
                return;
            }


            byte[] data;
            try
            {
                data = GetBytes(Data);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException)
            {
                return;
            }

            // The busy flag and dot timer start before the await, and the post step stops them
            // before the outcome is written.
            OnCommunicationPreExecuted();
            // Carries this popup's cancel ID, so Close can abort the send while it is awaited.
            var results = await modbusCommunicationService.SendAsync(monitoringDevice.IpAddress, unitId, functionCode, data, communicationCancelId);
            OnCommunicationPostExecuted(results);
            FocusCommand?.Execute(null);//may be null
            // A null property name tells bindings that every property changed, refreshing all
            // displayed values at once.
            RaisePropertyChanged(null);
        }

        private void OnCommunicationPreExecuted()
        {
            IsCommunicating = true;
            // Clearing Response lets the first timer tick start the animation from ".".
            Response = string.Empty;
            coffeecupTimer.Start();
        }

        private void OnCommunicationPostExecuted(CommunicationResults<string> results)
        {
            // The timer is stopped first so no further tick replaces the outcome written below
            // with dots.
            coffeecupTimer.Stop();
            IsCommunicating = false;

            // Outcomes are checked in the order cancel, timeout, invalid response, and the first
            // that holds sets a fixed word.
            if (results.IsCanceled)
            {
                Response = "Canceled";
                return;
            }

            if (results.IsTimeout)
            {
                Response = "Timeout";
                return;
            }

            if (results.IsInvalidResponse)
            {
                Response = "Invalid Response";
                return;
            }

            // A normal reply is split into byte pairs, e.g. "0106D0000001" becomes "01 06 D0 00 00
            // 01".
            Response = GetEveryTwoSeparated(results.Option);
        }

        /// <summary>
        /// Advances the busy indicator one step per tick: empty or ". . ." becomes ".", "." becomes
        /// ". .", ". ." becomes ". . ."; any other text, such as a finished reply, is left as it
        /// is.
        /// </summary>
        private void Coffeecup()
        {
            if (Response == string.Empty || response == ". . .")
            {
                Response = ".";
                return;
            }

            if (response == ".")
            {
                Response = ". .";
                return;
            }

            if (response == ". .")
            {
                Response = ". . .";
                return;
            }
        }

        /// <summary>
        /// Turns hex text into bytes two characters at a time; an odd last character gets a low
        /// '0', so "ABC" gives 0xAB and 0xC0, and empty text gives an empty array.
        /// </summary>
        private static byte[] GetBytes(string hexText)
        {
            List<byte> result = new List<byte>();

            for (int i = 0; i < hexText.Length; i += 2)
            {
                char upper = hexText[i];
                char lower = '0';
                if (i + 1 < hexText.Length)
                {
                    lower = hexText[i + 1];
                }

                result.Add(Convert.ToByte($"{upper}{lower}", 16));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Checks only emptiness and length, not hex validity: unit ID and function code must be
        /// exactly two characters, data at least one, and no send may be running.
        /// </summary>
        private bool CanExecute()
        {
            bool isUnitIdValid;

            if (CurrentModel == Models.KM)
            {
                isUnitIdValid = SelectedUnitId != string.Empty && SelectedUnitId.Length == 2;
            }
            else
            {
                isUnitIdValid = UnitId != string.Empty && UnitId.Length == 2;
            }

            return isUnitIdValid &&
                   FunctionCode != string.Empty && FunctionCode.Length == 2 &&
                   Data != string.Empty &&
                   !IsCommunicating;
        }

        /// <summary>
        /// Builds the preview, e.g. UnitId "01", FunctionCode "06" and Data "D0000001" give "01 06
        /// D0 00 00 01"; the KM unit ID is used as it stands, without pair splitting.
        /// </summary>
        private string GetRequestText()
        {
            string unitId = string.Empty;
            if(CurrentModel == Models.KM)
            {
                unitId = SelectedUnitId;
            }
            else
            {
                unitId = GetEveryTwoSeparated(UnitId);
            }

            string func = GetEveryTwoSeparated(FunctionCode);
            string data = GetEveryTwoSeparated(Data);


            return unitId + " " + func + " " + data;
        }

        /// <summary>
        /// Splits text into space-separated pairs; an odd last character is shown with '_' in the
        /// missing place, so "ABC" gives "AB C_", whereas GetBytes sends that last byte as C0.
        /// Empty input gives an empty string.
        /// </summary>
        private static string GetEveryTwoSeparated(string input)
        {
            string result = string.Empty;

            for (int i = 0; i < input.Length; i += 2)
            {
                char upper = input[i];
                char lower = '_';
                if (i + 1 < input.Length)
                {
                    lower = input[i + 1];
                }

                if (result == string.Empty)
                {
                    result = $"{upper}{lower}";
                }
                else
                {
                    result += $" {upper}{lower}";
                }
            }

            return result;
        }

        /// <summary>
        /// Each preset writes a single register, with Data as a four-digit hex address followed by
        /// a four-digit hex value, e.g. 0xD000 and 1 give "D0000001".
        /// </summary>
        private void OnSoftwareResetClicked()
        {
            FunctionCode = ((byte)ModbusFunctionCodes.Order).ToString("X2");

            // Models without a case here keep their earlier Data while FunctionCode is still
            // overwritten.
            switch (CurrentModel)
            {
                case Models.K7DD:
                    Data = 0xD000.ToString("X4") +
                           1.ToString("X4");
                    break;
                case Models.K6PM:
                    Data = 0xD000.ToString("X4") +
                           ((Int16)K6pmDataRange.SoftwareReset).ToString("X4");
                    break;
                case Models.K7GE:
                    Data = 0x0000.ToString("X4") +
                           0x0600.ToString("X4");
                    break;
                case Models.K7TM:
                    Data = 0xD000.ToString("X4") +
                           1.ToString("X4");
                    break;
                case Models.K6CM:
                    Data = 0xD000.ToString("X4") +
                           ((Int16)K6cmDataRange.SoftwareReset.Range).ToString("X4");
                    break;
                case Models.KM:
                    Data = 0xFFFF.ToString("X4") +
                           0x9900.ToString("X4");
                    break;
                default:
                    break;
            }
        }

        private void OnAutomaticMeasurementStartClicked()
        {
            FunctionCode = ((byte)ModbusFunctionCodes.Order).ToString("X2");
            // Same address and value for every model.
            Data = 0x0000.ToString("X4") +
                   0x0100.ToString("X4");
        }

        private void ResetMinMaxClicked()
        {
            FunctionCode = ((byte)ModbusFunctionCodes.Order).ToString("X2");
            // Uses the K6CM value whatever CurrentModel is.
            Data = 0xD001.ToString("X4") +
                   ((Int16)K6cmDataRange.MaxMinReset).ToString("X4");

        }

        private void OnSwitchToOperationStopClicked()
        {
            FunctionCode = ((byte)ModbusFunctionCodes.Order).ToString("X2");

            // Only two models get data here; for the rest Data keeps its earlier text.
            switch (CurrentModel)
            {
                case Models.K7DD:
                    Data = 0xD002.ToString("X4") +
                           1.ToString("X4");
                    break;
                case Models.K7TM:
                    Data = 0xD002.ToString("X4") +
                           1.ToString("X4");
                    break;
                default:
                    break;
            }
        }

        private void OnInitializeSettingValuesClicked()
        {
            FunctionCode = ((byte)ModbusFunctionCodes.Order).ToString("X2");
            switch (CurrentModel)
            {
                case Models.K7DD:
                    Data = 0xD001.ToString("X4") +
                           1.ToString("X4");
                    break;
                case Models.K7GE:
                    Data = 0x0000.ToString("X4") +
                           0x0B00.ToString("X4");
                    break;
                case Models.K7TM:
                    Data = 0xD001.ToString("X4") +
                           1.ToString("X4");
                    break;
                default:
                    break;
            }
        }

        private void OnAlarmLatchReleaseClicked()
        {
            FunctionCode = ((byte)ModbusFunctionCodes.Order).ToString("X2");
            switch (CurrentModel)
            {
                case Models.K7TM:
                    Data = 0xD003.ToString("X4") +
                           1.ToString("X4");
                    break;
                default:
                    break;
            }
        }

        private void OnActiveEnergyResetClicked()
        {
            FunctionCode = ((byte)ModbusFunctionCodes.Order).ToString("X2");
            // Same address and value for every model, as in the two presets below.
            Data = 0xFFFF.ToString("X4") +
                   0x0300.ToString("X4");
        }

        private void OnSwitchToSettingModeClicked()
        {
            FunctionCode = ((byte)ModbusFunctionCodes.Order).ToString("X2");
            Data = 0xFFFF.ToString("X4") +
                   0x0700.ToString("X4");
        }

        private void OnInitializeCumulativeDataAndSettingsClicked()
        {
            FunctionCode = ((byte)ModbusFunctionCodes.Order).ToString("X2");
            Data = 0xFFFF.ToString("X4") +
                   0x0900.ToString("X4");
        }

        /// <summary>
        /// Clearing FunctionCode and Data disables Execute until new values are entered; the unit
        /// ID goes back to the per-model starting value the constructor picks.
        /// </summary>
        private void OnSetDefaultValueClicked()
        {
            FunctionCode = string.Empty;
            Data = string.Empty;

            switch (CurrentModel)
            {
                case Models.K7DD:
                case Models.K7GE:
                case Models.K7TM:
                    if (monitoringDevice is IModbusRtuSlave mrs)
                    {
                        UnitId = mrs.SlaveAddress.Value.ToString("X2");
                    }
                    break;

                case Models.K6PM:
                case Models.K6CM:
                    UnitId = "FF";
                    break;

                case Models.KM:
                    SelectedUnitId = SelectableUnitIds[0];
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Cancels any send started under this popup's ID, then asks the host to close the popup.
        /// </summary>
        private void OnCloseClicked()
        {
            modbusCommunicationService.Cancel(communicationCancelId);
            RaiseCloseRequest();
        }
    }
}
