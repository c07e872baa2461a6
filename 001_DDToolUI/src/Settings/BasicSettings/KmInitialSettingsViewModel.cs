/*
 * Backs the K-M series initial settings page. Nearly every editable property reads and writes
 * straight through to a KmInitialSettingsService built in the constructor. Enable flags and CT
 * expression text come from static Km helpers applied to the Km object's PhaseAndWireType. The
 * service's Updated event refreshes all bindings at once, which is how values changed by reads,
 * defaults or wiring choices reach the view. The read, write, default and completion actions
 * forward to service commands. The measurements and alarm confirmation popup opens from the bound
 * command or from a callback given to the service, and closing it informs the service and
 * refreshes the page.
 */
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Settings.BasicSettings.KM;
using DDTool.Application.UserInteraction;
using DDTool.Infrastructure.Utilities;
using DDTool.Domain.MonitoringDevice;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using DDTool.Domain.MonitoringDevice.KM.Settings;
using Km = DDTool.Domain.MonitoringDevice.KM.Km;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// K-M Series Initial settings Viewmodel class
    /// </summary>
    internal class KmInitialSettingsViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        /// <summary>
        /// 基本設定サービスインスタンス
        /// </summary>
        private readonly IKmInitialSettingsService kmInitialSettingsService;

        /// <summary>
        /// モーダルポップアップウィンドウの生成処理を行うインターフェースへの参照
        /// </summary>
        private readonly IModalPopupService modalPopupService;

        /// <summary>
        /// 現在選択している監視装置(カレントインスタンス)
        /// </summary>
        private readonly Km km;
        
        /// <summary>
        ///測定単位と装置アラーム設定の確認・選択モーダルポップアップウィンドウのViewModelクラスインスタンス
        /// </summary>
        private readonly MeasurementsAndAlarmConfirmationViewModel measurementsAndAlarmConfirmationViewModel;

        /// <summary>
        /// 測定単位と装置アラーム設定の確認・選択 確定ボタン用ハンドラ
        /// </summary>
        private DelegateCommand? measurementsAndAlarmConfirmationCommand;

        /// <summary>
        /// Property of the Forward buttom(CanExcute) 
        /// The next step have not to be active until this step finish.
        /// </summary>
        public bool CanForward
        {
            get
            {
                // Forward is allowed exactly when the service's completion command can run; the
                // value is picked up again on each full refresh from the Updated handler.
                return this.kmInitialSettingsService.SettingsCompletion.CanExecute();
            }
        }

        /// <summary>
        /// Model property for K-M Series Initial settings.
        /// </summary>
        public IMonitoringDevice MonitoringDevice => this.km;

        /// <summary>
        /// Property of the Wiring Methods
        /// </summary>
        public PhaseAndWireTypes PhaseAndWireType
        {
            get
            {
                return this.kmInitialSettingsService.PhaseAndWireType;
            }
            set
            {
                // The setter raises no notification itself. Values derived from the wiring type
                // are read from km, not from the service, and reach the view when the service
                // raises Updated.
                this.kmInitialSettingsService.PhaseAndWireType = value;
            }
        }

        /// <summary>
        /// Readonly property of the Ct Expression RelatedTo Circuit B
        /// </summary>
        public string CtExpressionForCircuitB
        {
            get
            {
                // Turns the circuit B expression for km's current wiring type into display text:
                // empty stays empty, anything else is wrapped in parentheses.
                return GetFormatedCtExpression(Km.GetCtExpressionForCircuitB(this.km.PhaseAndWireType));
            }
        }


        /// <summary>
        /// Property of the CircuitB GaugeOn settings
        /// </summary>
        public CircuitOnOff CircuitBOnOff
        {
            get
            {
                return this.kmInitialSettingsService.CircuitBOnOff;
            }
            set
            {
                // Only hands the value to the service; the page shows the effect after the next
                // Updated refresh.
                this.kmInitialSettingsService.CircuitBOnOff = value;
            }
        }

        /// <summary>
        /// Property of the CircuitB GaugeOn By Wiring Method settings
        /// </summary>
        public bool CircuitBCanBeEnabled
        {
            get
            {
                // Whether circuit B may be switched on is decided by the Km object for its wiring
                // type, not by the service.
                return this.km.CircuitBCanBeEnabled;
            }
        }

        /// <summary>
        /// Readonly property of the Ct Expression RelatedTo Circuit C
        /// </summary>
        public string CtExpressionForCircuitC
        {
            get
            {
                return GetFormatedCtExpression(Km.GetCtExpressionForCircuitC(this.km.PhaseAndWireType));
            }
        }

        /// <summary>
        /// Property of the CircuitC GaugeOn settings
        /// </summary>
        public CircuitOnOff CircuitCOnOff
        {
            get
            {
                return this.kmInitialSettingsService.CircuitCOnOff;
            }
            set
            {
                this.kmInitialSettingsService.CircuitCOnOff = value;
            }
        }

        /// <summary>
        /// Property of the CircuitC GaugeOn By Wiring Method settings
        /// </summary>
        public bool CircuitCCanBeEnabled
        {
            get
            {
                return this.km.CircuitCCanBeEnabled;
            }
        }

        /// <summary>
        /// Readonly property of the Ct Expression RelatedTo Circuit D
        /// </summary>
        public string CtExpressionForCircuitD
        {
            get
            {
                return GetFormatedCtExpression(Km.GetCtExpressionForCircuitD(this.km.PhaseAndWireType));
            }
        }
        /// <summary>
        /// Property of the CircuitD GaugeOn settings
        /// </summary>
        public CircuitOnOff CircuitDOnOff
        {
            get
            {
                return this.kmInitialSettingsService.CircuitDOnOff;
            }
            set
            {
                this.kmInitialSettingsService.CircuitDOnOff = value;
            }
        }

        /// <summary>
        /// Property of the CircuitD GaugeOn By Wiring Method settings
        /// </summary>
        public bool CircuitDCanBeEnabled
        {
            get
            {
                return this.km.CircuitDCanBeEnabled;
            }
        }

        /// <summary>
        /// Readonly property of the Ct Expression RelatedTo Circuit A
        /// </summary>
        public string CtExpressionForCircuitA
        {
            get
            {
                // Circuit A uses the same formatting rule as the other circuits.
                return GetFormatedCtExpression(Km.GetCtExpressionForCircuitA(this.km.PhaseAndWireType));
            }
        }


        /// <summary>
        /// Property of the CircuitA Ct Type selected index at the ComboBox
        /// </summary>
        public CtTypes CircuitACtType
        {
            get
            {
                // CT type selections live in the service, so this class keeps no copy that could
                // drift from values read from the device.
                return this.kmInitialSettingsService.CircuitACtType;
            }
            set
            {
                this.kmInitialSettingsService.CircuitACtType = value;
            }
        }

        /// <summary>
        /// Property of the CircuitB Ct Type selected index at the ComboBox
        /// </summary>
        public CtTypes CircuitBCtType
        {
            get
            {
                return this.kmInitialSettingsService.CircuitBCtType;
            }
            set
            {
                this.kmInitialSettingsService.CircuitBCtType = value;
            }
        }

        /// <summary>
        /// Property of the CircuitC Ct Type selected index at the ComboBox
        /// </summary>
        public CtTypes CircuitCCtType
        {
            get
            {
                return this.kmInitialSettingsService.CircuitCCtType;
            }
            set
            {
                this.kmInitialSettingsService.CircuitCCtType = value;
            }
        }

        /// <summary>
        /// Property of the CircuitD Ct Type selected index at the ComboBox
        /// </summary>
        public CtTypes CircuitDCtType
        {
            get
            {
                return this.kmInitialSettingsService.CircuitDCtType;
            }
            set
            {
                this.kmInitialSettingsService.CircuitDCtType = value;
            }
        }

        /// <summary>
        /// Property of the CircuitA Vt RelatedTo phase wire type selected index at the ComboBox
        /// </summary>
        public bool CircuitAVoltageSelectedEnabled
        {
            get
            {
                // Voltage selection for circuit A depends only on the wiring type.
                return Km.VoltageSelectedEnabled(this.km.PhaseAndWireType);
            }
        }

        /// <summary>
        /// Property of the CircuitA Vt RelatedTo phase wire type selected index at the ComboBox
        /// </summary>
        public VoltageSelectedTypes CircuitAVoltageSelectedType
        {
            get
            {
                return this.kmInitialSettingsService.CircuitAVoltageSelectedType;
            }
            set
            {
                this.kmInitialSettingsService.CircuitAVoltageSelectedType = value;
            }
        }

        /// <summary>
        /// Property of the CircuitB Vt RelatedTo phase wire type selected index at the ComboBox
        /// </summary>
        public bool CircuitBVoltageSelectedEnabled
        {
            get
            {
                // Circuit B also needs the circuit itself to be enabled for the wiring type, so
                // both checks must pass.
                return Km.VoltageSelectedEnabled(this.km.PhaseAndWireType) && this.km.CircuitBCanBeEnabled;
            }
        }

        /// <summary>
        /// Property of the CircuitB Vt RelatedTo phase wire type selected index at the ComboBox
        /// </summary>
        public VoltageSelectedTypes CircuitBVoltageSelectedType
        {
            get
            {
                return this.kmInitialSettingsService.CircuitBVoltageSelectedType;
            }
            set
            {
                this.kmInitialSettingsService.CircuitBVoltageSelectedType = value;
            }
        }

        /// <summary>
        /// Property of the CircuitC Vt RelatedTo phase wire type selected index at the ComboBox
        /// </summary>
        public bool CircuitCVoltageSelectedEnabled
        {
            get
            {
                return Km.VoltageSelectedEnabled(this.km.PhaseAndWireType);
            }
        }

        /// <summary>
        /// Property of the CircuitC Vt RelatedTo phase wire type selected index at the ComboBox
        /// </summary>
        public VoltageSelectedTypes CircuitCVoltageSelectedType
        {
            get
            {
                return this.kmInitialSettingsService.CircuitCVoltageSelectedType;
            }
            set
            {
                this.kmInitialSettingsService.CircuitCVoltageSelectedType = value;
            }
        }

        /// <summary>
        /// Property of the CircuitD Vt RelatedTo phase wire type selected index at the ComboBox
        /// </summary>
        public bool CircuitDVoltageSelectedEnabled
        {
            get
            {
                return Km.VoltageSelectedEnabled(this.km.PhaseAndWireType);
            }
        }

        /// <summary>
        /// Property of the CircuitD Vt RelatedTo phase wire type selected index at the ComboBox
        /// </summary>
        public VoltageSelectedTypes CircuitDVoltageSelectedType
        {
            get
            {
                return this.kmInitialSettingsService.CircuitDVoltageSelectedType;
            }
            set
            {
                this.kmInitialSettingsService.CircuitDVoltageSelectedType = value;
            }
        }
      
        /// <summary>
        /// Property of the VT Ratio 
        /// </summary>
        public QuantityParameter VtRatio
        {
            get
            {
                // Exposed read-only; the number itself is edited through VtRatioValue.
                return this.kmInitialSettingsService.VtRatio;
            }
        }

        /// <summary>
        /// prprperty of(数値) VT Ratio Textbox 
        /// </summary>
        public double VtRatioValue
        {
            get
            {
                return kmInitialSettingsService.VtRatioValue;
            }
            set
            {
                // The bound value goes straight to the service; no range check is applied in this
                // class.
                kmInitialSettingsService.VtRatioValue = value;
            }
        }

        /// <summary>
        /// 測定単位、アラーム設定を確認・変更する時に使用するコントロールハンドラ
        /// </summary>
        public DelegateCommand MeasurementsAndAlarmConfirmationCommand
        {
            get
            {
                // Created on first access and cached, so every binding shares one instance. Its
                // CanExecute asks the service whether confirming the measurements and alarm
                // settings is allowed right now.
                if (this.measurementsAndAlarmConfirmationCommand == null)
                {
                    this.measurementsAndAlarmConfirmationCommand = new DelegateCommand(() =>
                       this.OnMeasurementsAndAlarmConfirmationClicked(),
                       () => this.kmInitialSettingsService.CanExecuteToConfirmSettingsAndAlarm
                   );
                }
                // The same instance is returned on every later read.
                return this.measurementsAndAlarmConfirmationCommand;
            }
        }

        /// <summary>
        /// アラームが発生したかを表すプロパティ
        /// </summary>
        public bool ShowAlarmIcon => this.kmInitialSettingsService.AlarmOccurring;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceContainer"></param>
        /// <param name="machineAndDeviceId"></param>
        /// <param name="km"></param>
        internal KmInitialSettingsViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId, Km km)
        {
            // These three shared services come from the container and are passed on to the
            // settings service, which does the device communication.
            var communicationServiceContainer = serviceContainer.GetItem<Domain.Communication.CommunicationServiceContainer>();
            var monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
            var userInteractionService = serviceContainer.GetItem<IUserInteractionService>();

            // The confirmation handler is passed in so the service can open the popup itself. That
            // handler uses modalPopupService and the popup view model assigned further down, so it
            // only works once the constructor has finished.
            this.kmInitialSettingsService = new KmInitialSettingsService(communicationServiceContainer, monitoringDeviceService, userInteractionService, machineAndDeviceId, km, OnMeasurementsAndAlarmConfirmationClicked);
            // A null property name tells WPF bindings that every property may have changed, so one
            // event refreshes all values, enable flags and CanForward together.
            this.kmInitialSettingsService.Updated += (s, e) => this.RaisePropertyChanged(null);

            this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            this.km = km;
            
            // The popup view model shares this service instance, so choices made in the popup
            // change the same settings this page shows.
            this.measurementsAndAlarmConfirmationViewModel = new MeasurementsAndAlarmConfirmationViewModel(this.kmInitialSettingsService);
            this.measurementsAndAlarmConfirmationViewModel.CloseRequested += (s, e) =>
            {
                // On close the service is told first and the page refreshed second, so the
                // bindings see whatever state OnClosed leaves.
                this.kmInitialSettingsService.MeasurementsAndAlarm.OnClosed();
                this.RaisePropertyChanged(null);
            };
        }

        /// <summary>
        /// Implementation of the ISettingsPage.GetDefault buttom click method
        /// </summary>
        void ISettingsPageViewModel.SetDefaultValues()
        {
            // Defaults are loaded by the service; they appear here through the Updated refresh.
            this.kmInitialSettingsService.DefaultValuesSet.Execute();
        }
        
        /// <summary>
        /// Implementation of the ISettingsPage.Read buttom click method
        /// </summary>
        void ISettingsPageViewModel.OnReadClicked()
        {
            // Reading from the device is done by the service; the new values arrive through the
            // Updated handler.
            this.kmInitialSettingsService.SettingsRead.Execute();
        }

        /// <summary>
        /// Implementation of the ISettingsPage.Write buttom click method
        /// </summary>
        void ISettingsPageViewModel.OnWriteClicked()
        {
            // Sends the settings the service currently holds to the device.
            this.kmInitialSettingsService.SettingsWrite.Execute();
        }

        /// <summary>
        /// Implementation of the ISettingsPage.GoHome buttom click method
        /// </summary>
        /// <returns></returns>
        void ISettingsPageViewModel.PostExecuteOnGoHome()
        {
        }

        /// <summary>
        /// Implementation of the ISettingsPage.Back buttom click method
        /// </summary>
        /// <returns></returns>
        void ISettingsPageViewModel.PostExecuteOnBack()
        {
        }

        /// <summary>
        /// Implementation of the ISettingsPage.ProgressBar change method
        /// </summary>
        /// <returns></returns>
        System.Threading.Tasks.Task<bool> ISettingsPageViewModel.PreExecuteOnProgress()
        {
            // Always completes with true, so this page never holds back the progress step.
            return Task.Run(() => { return true; });
        }

        /// <summary>
        /// Implementation of the ISettingsPage.ProgressBar change method
        /// </summary>
        void ISettingsPageViewModel.PostExecuteOnProgress()
        {
            // Runs the same completion command whose CanExecute drives CanForward.
            this.kmInitialSettingsService.SettingsCompletion.Execute();
        }

        /// <summary>
        /// Summary:文字列を指定して、フォーマットした文字列を返却する処理
        /// Parameter: ctExpression
        /// 　　　ctExpression:CT定格電流が掛けられた一次電流値
        /// Return:ctExpressionの値をフォーマットした文字列
        /// </summary>
        /// <param name="ctExpression"></param>
        /// <returns></returns>
        private static string GetFormatedCtExpression(string ctExpression)
        {
            // Example: an empty expression returns empty, so no bare brackets appear, while "x"
            // becomes "(x)". A null argument is not equal to the empty string and would give "()".
            if (ctExpression == string.Empty)
            {
                return string.Empty;
            }
            return "(" + ctExpression + ")";
        }

        /// <summary>
        /// 参考：現在のアラーム設定値[選択項目なし:A]を再入力する場合のフロー
        /// 1.ポップアップを表示して「はい」を押下したとき、「OK」を押下したとき
        /// 2.ポップアップを表示して「いいえ」を押下したとき
        /// 　→A.「キャンセル」を押下したとき
        /// 　→B.「OK」押下
        /// 　　→入力フォームに値を入力する
        /// 　　→フォーカスを外す。
        /// 　　結果:[設定:A]の値が変わる
        /// 3.機器メーカー、監視装置型名、通信タイプを切り替えるとき
        /// 　ポップアップは表示せず、現在の設定値を用いて代入。
        /// </summary>
        private void OnMeasurementsAndAlarmConfirmationClicked()
        {
            // The popup is requested with this view model as owner; the service is told it was
            // shown only after ShowModalPopup returns.
            this.modalPopupService.ShowModalPopup(this, this.measurementsAndAlarmConfirmationViewModel);
            this.kmInitialSettingsService.MeasurementsAndAlarm.OnShown();
        }
    }
}
