namespace DDTool.Domain.Properties {
    /// <summary>
    ///  A strongly-typed resource class...
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        ///  Initializes a new instance of the Resources class...
        /// </summary>
        internal Resources() {
        }
        
        /// <summary>
        ///  Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DDTool.Domain.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///  Overrides the current thread's CurrentUICulture property for all
        ///  resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string _0to100A
        {
            get {
                return ResourceManager.GetString("0to100A", resourceCulture);
            }
        }
        
        public static string _0to150V {
            get {
                return ResourceManager.GetString("0to150V", resourceCulture);
            }
        }
        
        public static string _0to200A {
            get {
                return ResourceManager.GetString("0to200A", resourceCulture);
            }
        }
        
        public static string _0to25A {
            get {
                return ResourceManager.GetString("0to25A", resourceCulture);
            }
        }
        
        public static string _0to300V {
            get {
                return ResourceManager.GetString("0to300V", resourceCulture);
            }
        }
        
        public static string _0to400A {
            get {
                return ResourceManager.GetString("0to400A", resourceCulture);
            }
        }
        
        public static string _0to5A {
            get {
                return ResourceManager.GetString("0to5A", resourceCulture);
            }
        }
        
        public static string _0to600V {
            get {
                return ResourceManager.GetString("0to600V", resourceCulture);
            }
        }
        
        public static string _100A {
            get {
                return ResourceManager.GetString("100A", resourceCulture);
            }
        }
        
        public static string _10Minutes {
            get {
                return ResourceManager.GetString("10Minutes", resourceCulture);
            }
        }

        public static string _10Seconds {
            get {
                return ResourceManager.GetString("10Seconds", resourceCulture);
            }
        }

        public static string _115_2kbps {
            get {
                return ResourceManager.GetString("115.2kbps", resourceCulture);
            }
        }
        
        public static string _120V {
            get {
                return ResourceManager.GetString("120V", resourceCulture);
            }
        }
        
        public static string _19_2kbps {
            get {
                return ResourceManager.GetString("19.2kbps", resourceCulture);
            }
        }
        
        public static string _1Hours {
            get {
                return ResourceManager.GetString("1Hours", resourceCulture);
            }
        }
        
        public static string _1Minutes
        {
            get {
                return ResourceManager.GetString("1Minutes", resourceCulture);
            }
        }
        
        public static string _1P2W {
            get {
                return ResourceManager.GetString("1P2W", resourceCulture);
            }
        }
        
        public static string _1P2W2 {
            get {
                return ResourceManager.GetString("1P2W2", resourceCulture);
            }
        }
        
        public static string _1P3W {
            get {
                return ResourceManager.GetString("1P3W", resourceCulture);
            }
        }
        
        public static string _1P3W2 {
            get {
                return ResourceManager.GetString("1P3W2", resourceCulture);
            }
        }
        
        public static string _200A {
            get {
                return ResourceManager.GetString("200A", resourceCulture);
            }
        }
        
        public static string _230_4kbps {
            get {
                return ResourceManager.GetString("230.4kbps", resourceCulture);
            }
        }
        
        public static string _240V {
            get {
                return ResourceManager.GetString("240V", resourceCulture);
            }
        }
        
        public static string _25A {
            get {
                return ResourceManager.GetString("25A", resourceCulture);
            }
        }

        public static string _30Minutes {
            get {
                return ResourceManager.GetString("30Minutes", resourceCulture);
            }
        }
        
        public static string _30Seconds {
            get {
                return ResourceManager.GetString("30Seconds", resourceCulture);
            }
        }
        
        public static string _38_4kbps {
            get {
                return ResourceManager.GetString("38.4kbps", resourceCulture);
            }
        }
        
        public static string _3P3W {
            get {
                return ResourceManager.GetString("3P3W", resourceCulture);
            }
        }
        
        public static string _3P3W2M {
            get {
                return ResourceManager.GetString("3P3W2M", resourceCulture);
            }
        }
        
        public static string _3P4W {
            get {
                return ResourceManager.GetString("3P4W", resourceCulture);
            }
        }

        public static string _3P4W_forKM {
            get {
                return ResourceManager.GetString("3P4W_forKM", resourceCulture);
            }
        }

        public static string _400A {
            get {
                return ResourceManager.GetString("400A", resourceCulture);
            }
        }
        
        public static string _480V {
            get {
                return ResourceManager.GetString("480V", resourceCulture);
            }
        }
        
        public static string _50A {
            get {
                return ResourceManager.GetString("50A", resourceCulture);
            }
        }
        
        public static string _57_6kbps {
            get {
                return ResourceManager.GetString("57.6kbps", resourceCulture);
            }
        }
        
        public static string _5A {
            get {
                return ResourceManager.GetString("5A", resourceCulture);
            }
        }
        
        public static string _5Seconds {
            get {
                return ResourceManager.GetString("5Seconds", resourceCulture);
            }
        }
        
        public static string _600A {
            get {
                return ResourceManager.GetString("600A", resourceCulture);
            }
        }
        
        public static string _600V {
            get {
                return ResourceManager.GetString("600V", resourceCulture);
            }
        }
        
        public static string _6Hours {
            get {
                return ResourceManager.GetString("6Hours", resourceCulture);
            }
        }
        
        public static string _9_6kbps {
            get {
                return ResourceManager.GetString("9.6kbps", resourceCulture);
            }
        }
        
        public static string AbnormalData {
            get {
                return ResourceManager.GetString("AbnormalData", resourceCulture);
            }
        }

        public static string AccelerationAlarm {
            get {
                return ResourceManager.GetString("AccelerationAlarm", resourceCulture);
            }
        }

        public static string AccelerationAlarm_Abnormal {
            get {
                return ResourceManager.GetString("AccelerationAlarm_Abnormal", resourceCulture);
            }
        }
        
        public static string ActiveEnergyReset {
            get {
                return ResourceManager.GetString("ActiveEnergyReset", resourceCulture);
            }
        }
        
        public static string ActivePower_NoUnits {
            get {
                return ResourceManager.GetString("ActivePower_NoUnits", resourceCulture);
            }
        }
        
        public static string ADError {
            get {
                return ResourceManager.GetString("ADError", resourceCulture);
            }
        }
        
        public static string Alarm {
            get {
                return ResourceManager.GetString("Alarm", resourceCulture);
            }
        }

        public static string Alarm1 {
            get {
                return ResourceManager.GetString("Alarm1", resourceCulture);
            }
        }
        
        public static string Alarm2 {
            get {
                return ResourceManager.GetString("Alarm2", resourceCulture);
            }
        }

        public static string AlarmClassification {
            get {
                return ResourceManager.GetString("AlarmClassification", resourceCulture);
            }
        }

        public static string AlarmLatch {
            get {
                return ResourceManager.GetString("AlarmLatch", resourceCulture);
            }
        }
        
        public static string AlarmLatchRelease {
            get {
                return ResourceManager.GetString("AlarmLatchRelease", resourceCulture);
            }
        }
        
        public static string AlarmOutputLevel {
            get {
                return ResourceManager.GetString("AlarmOutputLevel", resourceCulture);
            }
        }

        public static string AlarmPolarity
        {
            get
            {
                return ResourceManager.GetString("AlarmPolarity", resourceCulture);
            }
        }
        
        public static string AlarmPolarityNC {
            get {
                return ResourceManager.GetString("AlarmPolarityNC", resourceCulture);
            }
        }
        
        public static string AlarmPolarityNO {
            get {
                return ResourceManager.GetString("AlarmPolarityNO", resourceCulture);
            }
        }
        
        public static string AlarmSetting {
            get {
                return ResourceManager.GetString("AlarmSetting", resourceCulture);
            }
        }

        public static string AlarmThresholds {
            get {
                return ResourceManager.GetString("AlarmThresholds", resourceCulture);
            }
        }

        public static string AlarmTiming {
            get {
                return ResourceManager.GetString("AlarmTiming", resourceCulture);
            }
        }

        public static string AlarmValue1 {
            get {
                return ResourceManager.GetString("AlarmValue1", resourceCulture);
            }
        }
        
        public static string AlarmValue2 {
            get {
                return ResourceManager.GetString("AlarmValue2", resourceCulture);
            }
        }
        
        public static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }

        public static string AmbientTemp
        {
            get
            {
                return ResourceManager.GetString("AmbientTemp", resourceCulture);
            }
        }

        public static string ArrivalPredictedTemperature
        {
            get
            {
                return ResourceManager.GetString("ArrivalPredictedTemperature", resourceCulture);
            }
        }

        public static string AutomaticMeasurement {
            get {
                return ResourceManager.GetString("AutomaticMeasurement", resourceCulture);
            }
        }

        public static string AutomaticMeasurementInProgress {
            get {
                return ResourceManager.GetString("AutomaticMeasurementInProgress", resourceCulture);
            }
        }

        public static string AutomaticMeasurementStart {
            get {
                return ResourceManager.GetString("AutomaticMeasurementStart", resourceCulture);
            }
        }

        public static string AutomaticMeasurementStopped {
            get {
                return ResourceManager.GetString("AutomaticMeasurementStopped", resourceCulture);
            }
        }

        public static string AutoRange {
            get {
                return ResourceManager.GetString("AutoRange", resourceCulture);
            }
        }

        public static string AverageProcessing {
            get {
                return ResourceManager.GetString("AverageProcessing", resourceCulture);
            }
        }
        
        public static string AverageProcessingOFF {
            get {
                return ResourceManager.GetString("AverageProcessingOFF", resourceCulture);
            }
        }
        
        public static string AverageProcessingON {
            get {
                return ResourceManager.GetString("AverageProcessingON", resourceCulture);
            }
        }
        
        public static string BaudRate1 {
            get {
                return ResourceManager.GetString("BaudRate1", resourceCulture);
            }
        }
        
        public static string Blank {
            get {
                return ResourceManager.GetString("Blank", resourceCulture);
            }
        }
        
        public static string Caculation {
            get {
                return ResourceManager.GetString("Caculation", resourceCulture);
            }
        }
        
        public static string Celcius {
            get {
                return ResourceManager.GetString("Celcius", resourceCulture);
            }
        }
        
        public static string CH1 {
            get {
                return ResourceManager.GetString("CH1", resourceCulture);
            }
        }
        
        public static string CH2 {
            get {
                return ResourceManager.GetString("CH2", resourceCulture);
            }
        }
        
        public static string ChangeRate {
            get {
                return ResourceManager.GetString("ChangeRate", resourceCulture);
            }
        }
        
        public static string ChannelNumber {
            get {
                return ResourceManager.GetString("ChannelNumber", resourceCulture);
            }
        }
        
        public static string CI2_CurrentIndCr {
            get {
                return ResourceManager.GetString("CI2_CurrentIndCr", resourceCulture);
            }
        }
        
        public static string CI2_CurrentIndWa {
            get {
                return ResourceManager.GetString("CI2_CurrentIndWa", resourceCulture);
            }
        }
        
        public static string CI2_CurrentMaxIn {
            get {
                return ResourceManager.GetString("CI2_CurrentMaxIn", resourceCulture);
            }
        }
        
        public static string CI2_CurrentMaxUn {
            get {
                return ResourceManager.GetString("CI2_CurrentMaxUn", resourceCulture);
            }
        }
        
        public static string CI2_CurrentMinIn {
            get {
                return ResourceManager.GetString("CI2_CurrentMinIn", resourceCulture);
            }
        }
        
        public static string CI2_CurrentMinUn {
            get {
                return ResourceManager.GetString("CI2_CurrentMinUn", resourceCulture);
            }
        }
        
        public static string CI2_CurrentPreIn {
            get {
                return ResourceManager.GetString("CI2_CurrentPreIn", resourceCulture);
            }
        }
        
        public static string CI2_CurrentPreUn {
            get {
                return ResourceManager.GetString("CI2_CurrentPreUn", resourceCulture);
            }
        }
        
        public static string CI2_CurrentStatus {
            get {
                return ResourceManager.GetString("CI2_CurrentStatus", resourceCulture);
            }
        }
        
        public static string CI2_Deg1IndCr {
            get {
                return ResourceManager.GetString("CI2_Deg1IndCr", resourceCulture);
            }
        }
        
        public static string CI2_Deg1IndWa {
            get {
                return ResourceManager.GetString("CI2_Deg1IndWa", resourceCulture);
            }
        }
        
        public static string CI2_Deg1MaxIn {
            get {
                return ResourceManager.GetString("CI2_Deg1MaxIn", resourceCulture);
            }
        }
        
        public static string CI2_Deg1MaxUn {
            get {
                return ResourceManager.GetString("CI2_Deg1MaxUn", resourceCulture);
            }
        }
        
        public static string CI2_Deg1MinIn {
            get {
                return ResourceManager.GetString("CI2_Deg1MinIn", resourceCulture);
            }
        }
        
        public static string CI2_Deg1MinUn {
            get {
                return ResourceManager.GetString("CI2_Deg1MinUn", resourceCulture);
            }
        }
        
        public static string CI2_Deg1PreIn {
            get {
                return ResourceManager.GetString("CI2_Deg1PreIn", resourceCulture);
            }
        }
        
        public static string CI2_Deg1PreUn {
            get {
                return ResourceManager.GetString("CI2_Deg1PreUn", resourceCulture);
            }
        }
        
        public static string CI2_Deg2IndCr {
            get {
                return ResourceManager.GetString("CI2_Deg2IndCr", resourceCulture);
            }
        }
        
        public static string CI2_Deg2IndWa {
            get {
                return ResourceManager.GetString("CI2_Deg2IndWa", resourceCulture);
            }
        }
        
        public static string CI2_Deg2MaxIn {
            get {
                return ResourceManager.GetString("CI2_Deg2MaxIn", resourceCulture);
            }
        }
        
        public static string CI2_Deg2MaxUn {
            get {
                return ResourceManager.GetString("CI2_Deg2MaxUn", resourceCulture);
            }
        }
        
        public static string CI2_Deg2MinIn {
            get {
                return ResourceManager.GetString("CI2_Deg2MinIn", resourceCulture);
            }
        }
        
        public static string CI2_Deg2MinUn {
            get {
                return ResourceManager.GetString("CI2_Deg2MinUn", resourceCulture);
            }
        }
        
        public static string CI2_Deg2PreIn {
            get {
                return ResourceManager.GetString("CI2_Deg2PreIn", resourceCulture);
            }
        }
        
        public static string CI2_Deg2PreUn {
            get {
                return ResourceManager.GetString("CI2_Deg2PreUn", resourceCulture);
            }
        }
        
        public static string CI2_DegLv1Status {
            get {
                return ResourceManager.GetString("CI2_DegLv1Status", resourceCulture);
            }
        }
        
        public static string CI2_DegLv2Status {
            get {
                return ResourceManager.GetString("CI2_DegLv2Status", resourceCulture);
            }
        }
        
        public static string Circuit {
            get {
                return ResourceManager.GetString("Circuit", resourceCulture);
            }
        }
        
        public static string CircuitA {
            get {
                return ResourceManager.GetString("CircuitA", resourceCulture);
            }
        }
        
        public static string CircuitB {
            get {
                return ResourceManager.GetString("CircuitB", resourceCulture);
            }
        }
        
        public static string CircuitB_OnOff {
            get {
                return ResourceManager.GetString("CircuitB_OnOff", resourceCulture);
            }
        }
        
        public static string CircuitC {
            get {
                return ResourceManager.GetString("CircuitC", resourceCulture);
            }
        }
        
        public static string CircuitC_OnOff {
            get {
                return ResourceManager.GetString("CircuitC_OnOff", resourceCulture);
            }
        }
        
        public static string CircuitD {
            get {
                return ResourceManager.GetString("CircuitD", resourceCulture);
            }
        }
        
        public static string CircuitD_OnOff {
            get {
                return ResourceManager.GetString("CircuitD_OnOff", resourceCulture);
            }
        }
        
        public static string CircuitTopology {
            get {
                return ResourceManager.GetString("CircuitTopology", resourceCulture);
            }
        }
        
        public static string CircuitTopology0 {
            get {
                return ResourceManager.GetString("CircuitTopology0", resourceCulture);
            }
        }
        
        public static string CircuitTopology1 {
            get {
                return ResourceManager.GetString("CircuitTopology1", resourceCulture);
            }
        }
        
        public static string ColorScale {
            get {
                return ResourceManager.GetString("ColorScale", resourceCulture);
            }
        }
        
        public static string CommonToAllCHs {
            get {
                return ResourceManager.GetString("CommonToAllCHs", resourceCulture);
            }
        }
        
        public static string Communication {
            get {
                return ResourceManager.GetString("Communication", resourceCulture);
            }
        }

        public static string ComprehensiveAlarm1 {
            get {
                return ResourceManager.GetString("ComprehensiveAlarm1", resourceCulture);
            }
        }
        
        public static string ComprehensiveAlarm2 {
            get {
                return ResourceManager.GetString("ComprehensiveAlarm2", resourceCulture);
            }
        }
        
        public static string Conection {
            get {
                return ResourceManager.GetString("Conection", resourceCulture);
            }
        }
        
        public static string Continuous {
            get {
                return ResourceManager.GetString("Continuous", resourceCulture);
            }
        }
        
        public static string ConversionDisplayUnits {
            get {
                return ResourceManager.GetString("ConversionDisplayUnits", resourceCulture);
            }
        }
        
        public static string ConversionFactor {
            get {
                return ResourceManager.GetString("ConversionFactor", resourceCulture);
            }
        }
        
        public static string CountTimes0 {
            get {
                return ResourceManager.GetString("CountTimes0", resourceCulture);
            }
        }
        
        public static string CountTimes1 {
            get {
                return ResourceManager.GetString("CountTimes1", resourceCulture);
            }
        }

        public static string CountTimes2
        {
            get {
                return ResourceManager.GetString("CountTimes2", resourceCulture);
            }
        }

        public static string CountTimes3
        {
            get
            {
                return ResourceManager.GetString("CountTimes3", resourceCulture);
            }
        }

        public static string CountTimes4
        {
            get
            {
                return ResourceManager.GetString("CountTimes4", resourceCulture);
            }
        }

        public static string CountTimes5
        {
            get
            {
                return ResourceManager.GetString("CountTimes5", resourceCulture);
            }
        }

        public static string Critical {
            get {
                return ResourceManager.GetString("Critical", resourceCulture);
            }
        }

        public static string CTInputRange {
            get {
                return ResourceManager.GetString("CTInputRange", resourceCulture);
            }
        }

        public static string CtType
        {
            get
            {
                return ResourceManager.GetString("CtType", resourceCulture);
            }
        }

        public static string Current1_NoUnits
        {
            get
            {
                return ResourceManager.GetString("Current1_NoUnits", resourceCulture);
            }
        }

        public static string Current2_NoUnits {
            get {
                return ResourceManager.GetString("Current2_NoUnits", resourceCulture);
            }
        }
        
        public static string Current3_NoUnits {
            get {
                return ResourceManager.GetString("Current3_NoUnits", resourceCulture);
            }
        }
        
        public static string CurrentFeatures {
            get {
                return ResourceManager.GetString("CurrentFeatures", resourceCulture);
            }
        }
        
        public static string CurrentInputRange {
            get {
                return ResourceManager.GetString("CurrentInputRange", resourceCulture);
            }
        }
        
        public static string CurrentInputRange_K7DD {
            get {
                return ResourceManager.GetString("CurrentInputRange_K7DD", resourceCulture);
            }
        }
        
        public static string CurrentMeasurements {
            get {
                return ResourceManager.GetString("CurrentMeasurements", resourceCulture);
            }
        }
        
        public static string CurrentTariff {
            get {
                return ResourceManager.GetString("CurrentTariff", resourceCulture);
            }
        }

        public static string CurrentTemp
        {
            get {
                return ResourceManager.GetString("CurrentTemp", resourceCulture);
            }
        }

        public static string CurrentTemperature
        {
            get
            {
                return ResourceManager.GetString("CurrentTemperature", resourceCulture);
            }
        }

        public static string CurrentValueAlarm
        {
            get {
                return ResourceManager.GetString("CurrentValueAlarm", resourceCulture);
            }
        }

        public static string CurrentValueAlarm_Abnormal
        {
            get {
                return ResourceManager.GetString("CurrentValueAlarm_Abnormal", resourceCulture);
            }
        }
        
        public static string CurrentValueOutOfRangeError {
            get {
                return ResourceManager.GetString("CurrentValueOutOfRangeError", resourceCulture);
            }
        }
        
        public static string CurrentValueOutOfRangeErrorOccured {
            get {
                return ResourceManager.GetString("CurrentValueOutOfRangeErrorOccured", resourceCulture);
            }
        }
        
        public static string Data {
            get {
                return ResourceManager.GetString("Data", resourceCulture);
            }
        }
        
        public static string DefaultGateway {
            get {
                return ResourceManager.GetString("DefaultGateway", resourceCulture);
            }
        }
        
        public static string DegradationLevel1Alarm {
            get {
                return ResourceManager.GetString("DegradationLevel1Alarm", resourceCulture);
            }
        }
        
        public static string DegradationLevel1Alarm_Abnormal {
            get {
                return ResourceManager.GetString("DegradationLevel1Alarm_Abnormal", resourceCulture);
            }
        }
        
        public static string DegradationLevel1MovingAverageTimes {
            get {
                return ResourceManager.GetString("DegradationLevel1MovingAverageTimes", resourceCulture);
            }
        }
       
        public static string DegradationLevel2Alarm {
            get {
                return ResourceManager.GetString("DegradationLevel2Alarm", resourceCulture);
            }
        }
         
        public static string DegradationLevel2Alarm_Abnormal {
            get {
                return ResourceManager.GetString("DegradationLevel2Alarm_Abnormal", resourceCulture);
            }
        }
        
        public static string DegradationLevel2MovingAverageTimes {
            get {
                return ResourceManager.GetString("DegradationLevel2MovingAverageTimes", resourceCulture);
            }
        }
        
        public static string DegreeOfProgress {
            get {
                return ResourceManager.GetString("DegreeOfProgress", resourceCulture);
            }
        }
        
        public static string DelayCount {
            get {
                return ResourceManager.GetString("DelayCount", resourceCulture);
            }
        }
        
        public static string Delayed {
            get {
                return ResourceManager.GetString("Delayed", resourceCulture);
            }
        }
        
        public static string DetailOfProgress {
            get {
                return ResourceManager.GetString("DetailOfProgress", resourceCulture);
            }
        }
        
        public static string DeteriorationAlarm_Critical {
            get {
                return ResourceManager.GetString("DeteriorationAlarm_Critical", resourceCulture);
            }
        }

        public static string DeteriorationAlarm_Warning {
            get {
                return ResourceManager.GetString("DeteriorationAlarm_Warning", resourceCulture);
            }
        }


        public static string DeviceError {
            get {
                return ResourceManager.GetString("DeviceError", resourceCulture);
            }
        }
        
        public static string DeviceError_K7TM {
            get {
                return ResourceManager.GetString("DeviceError_K7TM", resourceCulture);
            }
        }
        
        public static string DeviceErrorOccured {
            get {
                return ResourceManager.GetString("DeviceErrorOccured", resourceCulture);
            }
        }
        
        public static string DifferentialTemperatureAlarm {
            get {
                return ResourceManager.GetString("DifferentialTemperatureAlarm", resourceCulture);
            }
        }
        
        public static string DifferentialTemperatureAlarm_Abnormal {
            get {
                return ResourceManager.GetString("DifferentialTemperatureAlarm_Abnormal", resourceCulture);
            }
        }
        
        public static string Disable {
            get {
                return ResourceManager.GetString("Disable", resourceCulture);
            }
        }
        
        public static string DisplayTargetCH {
            get {
                return ResourceManager.GetString("DisplayTargetCH", resourceCulture);
            }
        }

        public static string DisplayValueType
        {
            get
            {
                return ResourceManager.GetString("DisplayValueType", resourceCulture);
            }
        }

        public static string DrivingTotalUse {
            get {
                return ResourceManager.GetString("DrivingTotalUse", resourceCulture);
            }
        }
        
        public static string DrivingTotalUseOFF {
            get {
                return ResourceManager.GetString("DrivingTotalUseOFF", resourceCulture);
            }
        }
        
        public static string DrivingTotalUseON {
            get {
                return ResourceManager.GetString("DrivingTotalUseON", resourceCulture);
            }
        }
        
        public static string DuplicateIPAddress {
            get {
                return ResourceManager.GetString("DuplicateIPAddress", resourceCulture);
            }
        }

        public static string Early
        {
            get {
                return ResourceManager.GetString("Early", resourceCulture);
            }
        }

        public static string Enable {
            get {
                return ResourceManager.GetString("Enable", resourceCulture);
            }
        }
        
        public static string ErrorExistence {
            get {
                return ResourceManager.GetString("ErrorExistence", resourceCulture);
            }
        }

        public static string Even {
            get {
                return ResourceManager.GetString("Even", resourceCulture);
            }
        }

        public static string ExpectationLine
        {
            get {
                return ResourceManager.GetString("ExpectationLine", resourceCulture);
            }
        }

        public static string ExpectedArrivalDate
        {
            get
            {
                return ResourceManager.GetString("ExpectedArrivalDate", resourceCulture);
            }
        }

        public static string Fahrenheit {
            get {
                return ResourceManager.GetString("Fahrenheit", resourceCulture);
            }
        }

        public static string Fall {
            get {
                return ResourceManager.GetString("Fall", resourceCulture);
            }
        }

        public static string FeaturesAlarmThresholdsCanBeDrawn
        {
            get {
                return ResourceManager.GetString("FeaturesAlarmThresholdsCanBeDrawn", resourceCulture);
            }
        }

        public static string FeaturesAlarmThresholdsCannotToBeDrawn
        {
            get {
                return ResourceManager.GetString("FeaturesAlarmThresholdsCannotToBeDrawn", resourceCulture);
            }
        }

        public static string FeaturesName {
            get {
                return ResourceManager.GetString("FeaturesName", resourceCulture);
            }
        }

        public static string FeaturesSelected
        {
            get {
                return ResourceManager.GetString("FeaturesSelected", resourceCulture);
            }
        }

        public static string FrequencyFeatures {
            get {
                return ResourceManager.GetString("FrequencyFeatures", resourceCulture);
            }
        }
        
        public static string FrequencyOutOfRangeError {
            get {
                return ResourceManager.GetString("FrequencyOutOfRangeError", resourceCulture);
            }
        }
        
        public static string FrequencyOutOfRangeErrorOccured {
            get {
                return ResourceManager.GetString("FrequencyOutOfRangeErrorOccured", resourceCulture);
            }
        }
        
        public static string FunctionCode {
            get {
                return ResourceManager.GetString("FunctionCode", resourceCulture);
            }
        }
        
        public static string HeaterBurnoutAlarm {
            get {
                return ResourceManager.GetString("HeaterBurnoutAlarm", resourceCulture);
            }
        }
        
        public static string HeaterBurnoutAlarmValue_Current {
            get {
                return ResourceManager.GetString("HeaterBurnoutAlarmValue_Current", resourceCulture);
            }
        }
        
        public static string HeaterBurnoutAlarmValue_Voltage {
            get {
                return ResourceManager.GetString("HeaterBurnoutAlarmValue_Voltage", resourceCulture);
            }
        }
        
        public static string HeaterDeteriorationAlarmCritical {
            get {
                return ResourceManager.GetString("HeaterDeteriorationAlarmCritical", resourceCulture);
            }
        }
        
        public static string HeaterDeteriorationAlarmValue_Critical {
            get {
                return ResourceManager.GetString("HeaterDeteriorationAlarmValue_Critical", resourceCulture);
            }
        }
        
        public static string HeaterDeteriorationAlarmValue_Warning {
            get {
                return ResourceManager.GetString("HeaterDeteriorationAlarmValue_Warning", resourceCulture);
            }
        }
        
        public static string HeaterDeteriorationAlarmWarning {
            get {
                return ResourceManager.GetString("HeaterDeteriorationAlarmWarning", resourceCulture);
            }
        }
        
        public static string Histogram {
            get {
                return ResourceManager.GetString("Histogram", resourceCulture);
            }
        }
        
        public static string Hysteresis {
            get {
                return ResourceManager.GetString("Hysteresis", resourceCulture);
            }
        }

        public static string IndividualAlarmResult_Critical {
            get {
                return ResourceManager.GetString("IndividualAlarmResult_Critical", resourceCulture);
            }
        }

        public static string IndividualAlarmResult_Warning {
            get {
                return ResourceManager.GetString("IndividualAlarmResult_Warning", resourceCulture);
            }
        }

        public static string IndividualAlarmResultCritical {
            get {
                return ResourceManager.GetString("IndividualAlarmResultCritical", resourceCulture);
            }
        }

        public static string IndividualAlarmResultWarning {
            get {
                return ResourceManager.GetString("IndividualAlarmResultWarning", resourceCulture);
            }
        }

        public static string Info_AbnormalData {
            get {
                return ResourceManager.GetString("Info_AbnormalData", resourceCulture);
            }
        }

        public static string Info_AccelerationAlarm {
            get {
                return ResourceManager.GetString("Info_AccelerationAlarm", resourceCulture);
            }
        }

        public static string Info_AccelerationAlarm_Abnormal {
            get {
                return ResourceManager.GetString("Info_AccelerationAlarm_Abnormal", resourceCulture);
            }
        }

        public static string Info_AlarmIconSuffix {
            get {
                return ResourceManager.GetString("Info_AlarmIconSuffix", resourceCulture);
            }
        }

        public static string Info_AlarmLatch
        {
            get
            {
                return ResourceManager.GetString("Info_AlarmLatch", resourceCulture);
            }
        }

        public static string Info_AlarmOutputLevel {
            get {
                return ResourceManager.GetString("Info_AlarmOutputLevel", resourceCulture);
            }
        }

        public static string Info_AlarmPolarity_K7GE {
            get {
                return ResourceManager.GetString("Info_AlarmPolarity_K7GE", resourceCulture);
            }
        }

        public static string Info_AlarmPolarity_K7TM {
            get {
                return ResourceManager.GetString("Info_AlarmPolarity_K7TM", resourceCulture);
            }
        }

        public static string Info_AlarmSensorNo {
            get {
                return ResourceManager.GetString("Info_AlarmSensorNo", resourceCulture);
            }
        }

        public static string Info_BaudRate1
        {
            get {
                return ResourceManager.GetString("Info_BaudRate1", resourceCulture);
            }
        }

        public static string Info_CircuitTopology {
            get {
                return ResourceManager.GetString("Info_CircuitTopology", resourceCulture);
            }
        }

        public static string Info_ConversionDisplayUnits
        {
            get {
                return ResourceManager.GetString("Info_ConversionDisplayUnits", resourceCulture);
            }
        }

        public static string Info_ConversionFactor {
            get {
                return ResourceManager.GetString("Info_ConversionFactor", resourceCulture);
            }
        }

        public static string Info_CTInputRange {
            get {
                return ResourceManager.GetString("Info_CTInputRange", resourceCulture);
            }
        }

        public static string Info_CtType
        {
            get
            {
                return ResourceManager.GetString("Info_CtType", resourceCulture);
            }
        }

        public static string Info_CurrentTariff
        {
            get {
                return ResourceManager.GetString("Info_CurrentTariff", resourceCulture);
            }
        }

        public static string Info_CurrentValueAlarm
        {
            get
            {
                return ResourceManager.GetString("Info_CurrentValueAlarm", resourceCulture);
            }
        }

        public static string Info_CurrentValueAlarm_Abnormal
        {
            get
            {
                return ResourceManager.GetString("Info_CurrentValueAlarm_Abnormal", resourceCulture);
            }
        }

        public static string Info_DefaultGateway
        {
            get {
                return ResourceManager.GetString("Info_DefaultGateway", resourceCulture);
            }
        }

        public static string Info_DegradationLevel1Alarm
        {
            get {
                return ResourceManager.GetString("Info_DegradationLevel1Alarm", resourceCulture);
            }
        }

        public static string Info_DegradationLevel1Alarm_Abnormal
        {
            get {
                return ResourceManager.GetString("Info_DegradationLevel1Alarm_Abnormal", resourceCulture);
            }
        }

        public static string Info_DegradationLevel1MovingAverageTimes
        {
            get {
                return ResourceManager.GetString("Info_DegradationLevel1MovingAverageTimes", resourceCulture);
            }
        }

        public static string Info_DegradationLevel2Alarm
        {
            get {
                return ResourceManager.GetString("Info_DegradationLevel2Alarm", resourceCulture);
            }
        }

        public static string Info_DegradationLevel2Alarm_Abnormal
        {
            get {
                return ResourceManager.GetString("Info_DegradationLevel2Alarm_Abnormal", resourceCulture);
            }
        }

        public static string Info_DegradationLevel2MovingAverageTimes
        {
            get
            {
                return ResourceManager.GetString("Info_DegradationLevel2MovingAverageTimes", resourceCulture);
            }
        }

        public static string Info_DelayCount_K6CM
        {
            get
            {
                return ResourceManager.GetString("Info_DelayCount_K6CM", resourceCulture);
            }
        }

        public static string Info_DelayCount_K7DD
        {
            get
            {
                return ResourceManager.GetString("Info_DelayCount_K7DD", resourceCulture);
            }
        }

        public static string Info_DifferentialTemperatureAlarm
        {
            get {
                return ResourceManager.GetString("Info_DifferentialTemperatureAlarm", resourceCulture);
            }
        }

        public static string Info_DifferentialTemperatureAlarm_Abnormal
        {
            get {
                return ResourceManager.GetString("Info_DifferentialTemperatureAlarm_Abnormal", resourceCulture);
            }
        }

        public static string Info_DisplayValueType
        {
            get {
                return ResourceManager.GetString("Info_DisplayValueType", resourceCulture);
            }
        }

        public static string Info_HeaterBurnoutAlarmValue_Current
        {
            get {
                return ResourceManager.GetString("Info_HeaterBurnoutAlarmValue_Current", resourceCulture);
            }
        }

        public static string Info_HeaterBurnoutAlarmValue_Voltage
        {
            get {
                return ResourceManager.GetString("Info_HeaterBurnoutAlarmValue_Voltage", resourceCulture);
            }
        }

        public static string Info_HeaterDeteriorationAlarmValue_Critical
        {
            get {
                return ResourceManager.GetString("Info_HeaterDeteriorationAlarmValue_Critical", resourceCulture);
            }
        }

        public static string Info_HeaterDeteriorationAlarmValue_Warning
        {
            get {
                return ResourceManager.GetString("Info_HeaterDeteriorationAlarmValue_Warning", resourceCulture);
            }
        }

        public static string Info_Hysteresis
        {
            get {
                return ResourceManager.GetString("Info_Hysteresis", resourceCulture);
            }
        }

        public static string Info_InsulationResistanceAlarm
        {
            get {
                return ResourceManager.GetString("Info_InsulationResistanceAlarm", resourceCulture);
            }
        }

        public static string Info_InsulationResistanceAlarm_Abnormal
        {
            get {
                return ResourceManager.GetString("Info_InsulationResistanceAlarm_Abnormal", resourceCulture);
            }
        }

        public static string Info_InverterSpecialMeasurement
        {
            get {
                return ResourceManager.GetString("Info_InverterSpecialMeasurement", resourceCulture);
            }
        }

        public static string Info_IpAddress
        {
            get {
                return ResourceManager.GetString("Info_IpAddress", resourceCulture);
            }
        }

        public static string Info_IpAddressSetting
        {
            get {
                return ResourceManager.GetString("Info_IpAddressSetting", resourceCulture);
            }
        }

        public static string Info_K6cmGroupboxAlarm
        {
            get {
                return ResourceManager.GetString("Info_K6cmGroupboxAlarm", resourceCulture);
            }
        }

        public static string Info_K6pmHigherAlarmBlinking
        {
            get {
                return ResourceManager.GetString("Info_K6pmHigherAlarmBlinking", resourceCulture);
            }
        }

        public static string Info_K6pmLowerAlarmBlinking
        {
            get {
                return ResourceManager.GetString("Info_K6pmLowerAlarmBlinking", resourceCulture);
            }
        }

        public static string Info_K6pmSensorAngleDeviation
        {
            get {
                return ResourceManager.GetString("Info_K6pmSensorAngleDeviation", resourceCulture);
            }
        }

        public static string Info_K6pmSensorCommunicationError
        {
            get {
                return ResourceManager.GetString("Info_K6pmSensorCommunicationError", resourceCulture);
            }
        }

        public static string Info_K6pmSensorCommunicationSuccess
        {
            get {
                return ResourceManager.GetString("Info_K6pmSensorCommunicationSuccess", resourceCulture);
            }
        }

        public static string Info_K6pmTemperatureMeasurementRangeExceeded
        {
            get {
                return ResourceManager.GetString("Info_K6pmTemperatureMeasurementRangeExceeded", resourceCulture);
            }
        }

        public static string Info_LastResistanceValueChangeRateAlarmValue
        {
            get {
                return ResourceManager.GetString("Info_LastResistanceValueChangeRateAlarmValue", resourceCulture);
            }
        }

        public static string Info_LogCycle
        {
            get {
                return ResourceManager.GetString("Info_LogCycle", resourceCulture);
            }
        }

        public static string Info_MeasureCount_K6CM
        {
            get {
                return ResourceManager.GetString("Info_MeasureCount_K6CM", resourceCulture);
            }
        }

        public static string Info_MeasureCount_K7DD
        {
            get {
                return ResourceManager.GetString("Info_MeasureCount_K7DD", resourceCulture);
            }
        }

        public static string Info_MeasurementCurrentLowerLimitValue
        {
            get {
                return ResourceManager.GetString("Info_MeasurementCurrentLowerLimitValue", resourceCulture);
            }
        }

        public static string Info_MeasurementValueCalculationCycle
        {
            get {
                return ResourceManager.GetString("Info_MeasurementValueCalculationCycle", resourceCulture);
            }
        }

        public static string Info_MeasurementVoltageLowerLimitValue
        {
            get {
                return ResourceManager.GetString("Info_MeasurementVoltageLowerLimitValue", resourceCulture);
            }
        }

        public static string Info_MotorTemperatureAlarm
        {
            get {
                return ResourceManager.GetString("Info_MotorTemperatureAlarm", resourceCulture);
            }
        }

        public static string Info_MotorTemperatureAlarm_Abnormal
        {
            get {
                return ResourceManager.GetString("Info_MotorTemperatureAlarm_Abnormal", resourceCulture);
            }
        }

        public static string Info_MovingAverageTimes
        {
            get {
                return ResourceManager.GetString("Info_MovingAverageTimes", resourceCulture);
            }
        }

        public static string Info_MovingAverageTimes_K6CM_CI2
        {
            get {
                return ResourceManager.GetString("Info_MovingAverageTimes_K6CM_CI2", resourceCulture);
            }
        }

        public static string Info_NormalData
        {
            get {
                return ResourceManager.GetString("Info_NormalData", resourceCulture);
            }
        }

        public static string Info_NormalFluctuationDeviation
        {
            get {
                return ResourceManager.GetString("Info_NormalFluctuationDeviation", resourceCulture);
            }
        }

        public static string Info_OtherFeatures
        {
            get {
                return ResourceManager.GetString("Info_OtherFeatures", resourceCulture);
            }
        }

        public static string Info_OtherTriggerFeatures
        {
            get
            {
                return ResourceManager.GetString("Info_OtherTriggerFeatures", resourceCulture);
            }
        }

        public static string Info_Parity1
        {
            get {
                return ResourceManager.GetString("Info_Parity1", resourceCulture);
            }
        }

        public static string Info_PhaseAndWireType
        {
            get {
                return ResourceManager.GetString("Info_PhaseAndWireType", resourceCulture);
            }
        }

        public static string Info_PowerMovingAverageCount
        {
            get {
                return ResourceManager.GetString("Info_PowerMovingAverageCount", resourceCulture);
            }
        }

        public static string Info_PowerStabilizationRange
        {
            get {
                return ResourceManager.GetString("Info_PowerStabilizationRange", resourceCulture);
            }
        }

        public static string Info_PredictedArrivalTime
        {
            get {
                return ResourceManager.GetString("Info_PredictedArrivalTime", resourceCulture);
            }
        }

        public static string Info_ReferenceResistanceValueChangeRate
        {
            get {
                return ResourceManager.GetString("Info_ReferenceResistanceValueChangeRate", resourceCulture);
            }
        }

        public static string Info_ResistanceValueMovingAverageCount
        {
            get {
                return ResourceManager.GetString("Info_ResistanceValueMovingAverageCount", resourceCulture);
            }
        }

        public static string Info_SecurityFunctionEnabledDisabled
        {
            get
            {
                return ResourceManager.GetString("Info_SecurityFunctionEnabledDisabled", resourceCulture);
            }
        }

        public static string Info_SecuritySettings
        {
            get {
                return ResourceManager.GetString("Info_SecuritySettings", resourceCulture);
            }
        }

        public static string Info_SendWaitTime1
        {
            get {
                return ResourceManager.GetString("Info_SendWaitTime1", resourceCulture);
            }
        }

        public static string Info_SensorNo
        {
            get {
                return ResourceManager.GetString("Info_SensorNo", resourceCulture);
            }
        }

        public static string Info_SettingModeTR3
        {
            get {
                return ResourceManager.GetString("Info_SettingModeTR3", resourceCulture);
            }
        }

        public static string Info_SpeedAlarm
        {
            get {
                return ResourceManager.GetString("Info_SpeedAlarm", resourceCulture);
            }
        }

        public static string Info_SpeedAlarm_Abnormal
        {
            get {
                return ResourceManager.GetString("Info_SpeedAlarm_Abnormal", resourceCulture);
            }
        }

        public static string Info_StabilizationDiscriminationMethod
        {
            get {
                return ResourceManager.GetString("Info_StabilizationDiscriminationMethod", resourceCulture);
            }
        }

        public static string Info_SubnetMask
        {
            get {
                return ResourceManager.GetString("Info_SubnetMask", resourceCulture);
            }
        }

        public static string Info_TariffOnOff
        {
            get {
                return ResourceManager.GetString("Info_TariffOnOff", resourceCulture);
            }
        }

        public static string Info_TemperatureDataWriteCycle
        {
            get {
                return ResourceManager.GetString("Info_TemperatureDataWriteCycle", resourceCulture);
            }
        }

        public static string Info_TemperatureSetPoint
        {
            get {
                return ResourceManager.GetString("Info_TemperatureSetPoint", resourceCulture);
            }
        }

        public static string Info_TemperatureStabilizationRange
        {
            get {
                return ResourceManager.GetString("Info_TemperatureStabilizationRange", resourceCulture);
            }
        }

        public static string Info_TemperatureUnit
        {
            get {
                return ResourceManager.GetString("Info_TemperatureUnit", resourceCulture);
            }
        }

        public static string Info_TemperatureUnit_K6CM
        {
            get {
                return ResourceManager.GetString("Info_TemperatureUnit_K6CM", resourceCulture);
            }
        }

        public static string Info_ThresholdCalculation
        {
            get {
                return ResourceManager.GetString("Info_ThresholdCalculation", resourceCulture);
            }
        }

        public static string Info_TimeoutOrInvalidResponseOccurs
        {
            get {
                return ResourceManager.GetString("Info_TimeoutOrInvalidResponseOccurs", resourceCulture);
            }
        }

        public static string Info_Tr3OutputMode
        {
            get {
                return ResourceManager.GetString("Info_Tr3OutputMode", resourceCulture);
            }
        }

        public static string Info_TransistorOutputMethod
        {
            get {
                return ResourceManager.GetString("Info_TransistorOutputMethod", resourceCulture);
            }
        }

        public static string Info_TransistorOutputType
        {
            get {
                return ResourceManager.GetString("Info_TransistorOutputType", resourceCulture);
            }
        }

        public static string Info_TriggerClassification
        {
            get {
                return ResourceManager.GetString("Info_TriggerClassification", resourceCulture);
            }
        }

        public static string Info_TriggerFeaturesOnExternal
        {
            get {
                return ResourceManager.GetString("Info_TriggerFeaturesOnExternal", resourceCulture);
            }
        }

        public static string Info_TriggerLevel
        {
            get {
                return ResourceManager.GetString("Info_TriggerLevel", resourceCulture);
            }
        }

        public static string Info_TriggerLevel_CI2
        {
            get {
                return ResourceManager.GetString("Info_TriggerLevel_CI2", resourceCulture);
            }
        }

        public static string Info_TriggerLevel_IS
        {
            get {
                return ResourceManager.GetString("Info_TriggerLevel_IS", resourceCulture);
            }
        }

        public static string Info_TriggerLevel_VB
        {
            get {
                return ResourceManager.GetString("Info_TriggerLevel_VB", resourceCulture);
            }
        }

        public static string Info_TriggerMode_CI
        {
            get
            {
                return ResourceManager.GetString("Info_TriggerMode_CI", resourceCulture);
            }
        }

        public static string Info_TriggerMode_IS
        {
            get
            {
                return ResourceManager.GetString("Info_TriggerMode_IS", resourceCulture);
            }
        }

        public static string Info_TriggerMode_K7DD
        {
            get {
                return ResourceManager.GetString("Info_TriggerMode_K7DD", resourceCulture);
            }
        }

        public static string Info_TriggerMode_VB
        {
            get
            {
                return ResourceManager.GetString("Info_TriggerMode_VB", resourceCulture);
            }
        }

        public static string Info_TriggerSource
        {
            get {
                return ResourceManager.GetString("Info_TriggerSource", resourceCulture);
            }
        }

        public static string Info_TriggerType_CI
        {
            get {
                return ResourceManager.GetString("Info_TriggerType_CI", resourceCulture);
            }
        }

        public static string Info_TriggerType_IS
        {
            get
            {
                return ResourceManager.GetString("Info_TriggerType_IS", resourceCulture);
            }
        }

        public static string Info_TriggerType_VB
        {
            get
            {
                return ResourceManager.GetString("Info_TriggerType_VB", resourceCulture);
            }
        }

        public static string Info_UseRunningTime
        {
            get
            {
                return ResourceManager.GetString("Info_UseRunningTime", resourceCulture);
            }
        }

        public static string Info_UseRunningTime_K6CM
        {
            get
            {
                return ResourceManager.GetString("Info_UseRunningTime_K6CM", resourceCulture);
            }
        }

        public static string Info_UseRunningTimeK7tm
        {
            get
            {
                return ResourceManager.GetString("Info_UseRunningTimeK7tm", resourceCulture);
            }
        }

        public static string Info_UsingInverter {
            get {
                return ResourceManager.GetString("Info_UsingInverter", resourceCulture);
            }
        }

        public static string Info_VoltageInputRange {
            get {
                return ResourceManager.GetString("Info_VoltageInputRange", resourceCulture);
            }
        }

        public static string Info_VoltageSelected {
            get {
                return ResourceManager.GetString("Info_VoltageSelected", resourceCulture);
            }
        }

        public static string Info_VtRatio {
            get {
                return ResourceManager.GetString("Info_VtRatio", resourceCulture);
            }
        }

        public static string InfraredThermalSensorSettings {
            get {
                return ResourceManager.GetString("InfraredThermalSensorSettings", resourceCulture);
            }
        }
        
        public static string Initial {
            get {
                return ResourceManager.GetString("Initial", resourceCulture);
            }
        }
        
        public static string InitializeCumulativeDataAndSettings {
            get {
                return ResourceManager.GetString("InitializeCumulativeDataAndSettings", resourceCulture);
            }
        }
        
        public static string InitializeSettingValues {
            get {
                return ResourceManager.GetString("InitializeSettingValues", resourceCulture);
            }
        }
        
        public static string InitSettingDisplayValueTypeMax {
            get {
                return ResourceManager.GetString("InitSettingDisplayValueTypeMax", resourceCulture);
            }
        }

        public static string InitSettingDisplayValueTypeMin {
            get {
                return ResourceManager.GetString("InitSettingDisplayValueTypeMin", resourceCulture);
            }
        }

        public static string InitSettingDisplayValueTypePV {
            get {
                return ResourceManager.GetString("InitSettingDisplayValueTypePV", resourceCulture);
            }
        }

        public static string InitSettingTransistorOutputMethodNormalClose {
            get {
                return ResourceManager.GetString("InitSettingTransistorOutputMethodNormalClose", resourceCulture);
            }
        }

        public static string InitSettingTransistorOutputMethodNormalOpen {
            get {
                return ResourceManager.GetString("InitSettingTransistorOutputMethodNormalOpen", resourceCulture);
            }
        }

        public static string Inner {
            get {
                return ResourceManager.GetString("Inner", resourceCulture);
            }
        }
        
        public static string InputCircuitError {
            get {
                return ResourceManager.GetString("InputCircuitError", resourceCulture);
            }
        }
        
        public static string InputCircuitErrorOccured {
            get {
                return ResourceManager.GetString("InputCircuitErrorOccured", resourceCulture);
            }
        }

        public static string InputFrequencyWarning
        {
            get {
                return ResourceManager.GetString("InputFrequencyWarning", resourceCulture);
            }
        }

        public static string InputPresent {
            get {
                return ResourceManager.GetString("InputPresent", resourceCulture);
            }
        }

        public static string InsulationResistanceAlarm
        {
            get {
                return ResourceManager.GetString("InsulationResistanceAlarm", resourceCulture);
            }
        }

        public static string InsulationResistanceAlarm_Abnormal
        {
            get {
                return ResourceManager.GetString("InsulationResistanceAlarm_Abnormal", resourceCulture);
            }
        }

        public static string IntegratedDeteriorationAlarm_Critical {
            get {
                return ResourceManager.GetString("IntegratedDeteriorationAlarm_Critical", resourceCulture);
            }
        }
    
        public static string IntegratedDeteriorationAlarm_Warning {
            get {
                return ResourceManager.GetString("IntegratedDeteriorationAlarm_Warning", resourceCulture);
            }
        }
        
        public static string Internal {
            get {
                return ResourceManager.GetString("Internal", resourceCulture);
            }
        }
        
        public static string InternalCommunicationError {
            get {
                return ResourceManager.GetString("InternalCommunicationError", resourceCulture);
            }
        }
        
        public static string InterruptionTemperatureMeasurement {
            get {
                return ResourceManager.GetString("InterruptionTemperatureMeasurement", resourceCulture);
            }
        }

        public static string InterWireVoltage
        {
            get {
                return ResourceManager.GetString("InterWireVoltage", resourceCulture);
            }
        }

        public static string InverterSpecialMeasurement {
            get {
                return ResourceManager.GetString("InverterSpecialMeasurement", resourceCulture);
            }
        }
        
        public static string IpAddress {
            get {
                return ResourceManager.GetString("IpAddress", resourceCulture);
            }
        }
        
        public static string IS_I0cPreIn {
            get {
                return ResourceManager.GetString("IS_I0cPreIn", resourceCulture);
            }
        }
        
        public static string IS_I0cPreUn {
            get {
                return ResourceManager.GetString("IS_I0cPreUn", resourceCulture);
            }
        }
        
        public static string IS_I0cStatus {
            get {
                return ResourceManager.GetString("IS_I0cStatus", resourceCulture);
            }
        }
        
        public static string IS_I0rMaxIn {
            get {
                return ResourceManager.GetString("IS_I0rMaxIn", resourceCulture);
            }
        }
        
        public static string IS_I0rMaxUn {
            get {
                return ResourceManager.GetString("IS_I0rMaxUn", resourceCulture);
            }
        }
        
        public static string IS_I0rMinIn {
            get {
                return ResourceManager.GetString("IS_I0rMinIn", resourceCulture);
            }
        }
        
        public static string IS_I0rMinUn {
            get {
                return ResourceManager.GetString("IS_I0rMinUn", resourceCulture);
            }
        }
        
        public static string IS_I0rPreIn {
            get {
                return ResourceManager.GetString("IS_I0rPreIn", resourceCulture);
            }
        }
        
        public static string IS_I0rPreUn {
            get {
                return ResourceManager.GetString("IS_I0rPreUn", resourceCulture);
            }
        }
        
        public static string IS_I0rStatus {
            get {
                return ResourceManager.GetString("IS_I0rStatus", resourceCulture);
            }
        }
        
        public static string IS_InsResStatus {
            get {
                return ResourceManager.GetString("IS_InsResStatus", resourceCulture);
            }
        }
        
        public static string IS_InsulcationResIndCr {
            get {
                return ResourceManager.GetString("IS_InsulcationResIndCr", resourceCulture);
            }
        }
        
        public static string IS_InsulcationResIndWa {
            get {
                return ResourceManager.GetString("IS_InsulcationResIndWa", resourceCulture);
            }
        }
        
        public static string IS_InsulcationResMaxIn {
            get {
                return ResourceManager.GetString("IS_InsulcationResMaxIn", resourceCulture);
            }
        }
        
        public static string IS_InsulcationResMaxUn {
            get {
                return ResourceManager.GetString("IS_InsulcationResMaxUn", resourceCulture);
            }
        }
        
        public static string IS_InsulcationResMinIn {
            get {
                return ResourceManager.GetString("IS_InsulcationResMinIn", resourceCulture);
            }
        }
        
        public static string IS_InsulcationResMinUn {
            get {
                return ResourceManager.GetString("IS_InsulcationResMinUn", resourceCulture);
            }
        }
        
        public static string IS_InsulcationResPreIn {
            get {
                return ResourceManager.GetString("IS_InsulcationResPreIn", resourceCulture);
            }
        }

        public static string IS_InsulcationResPreUn {
            get {
                return ResourceManager.GetString("IS_InsulcationResPreUn", resourceCulture);
            }
        }

        public static string K6cmBtnRefer {
            get {
                return ResourceManager.GetString("K6cmBtnRefer", resourceCulture);
            }
        }

        public static string K6cmBtnSetValue {
            get {
                return ResourceManager.GetString("K6cmBtnSetValue", resourceCulture);
            }
        }

        public static string K6cmGroupboxAccelerationAlarm
        {
            get {
                return ResourceManager.GetString("K6cmGroupboxAccelerationAlarm", resourceCulture);
            }
        }

        public static string K6cmGroupboxAlarm
        {
            get {
                return ResourceManager.GetString("K6cmGroupboxAlarm", resourceCulture);
            }
        }

        public static string K6cmGroupboxVelocityAlarm {
            get {
                return ResourceManager.GetString("K6cmGroupboxVelocityAlarm", resourceCulture);
            }
        }

        public static string K6cmLblCapacity {
            get {
                return ResourceManager.GetString("K6cmLblCapacity", resourceCulture);
            }
        }

        public static string K6cmLblFurnished {
            get {
                return ResourceManager.GetString("K6cmLblFurnished", resourceCulture);
            }
        }

        public static string K6cmLblMeasurementTarget {
            get {
                return ResourceManager.GetString("K6cmLblMeasurementTarget", resourceCulture);
            }
        }

        public static string K6cmLblMotorDriveFrequency {
            get {
                return ResourceManager.GetString("K6cmLblMotorDriveFrequency", resourceCulture);
            }
        }

        public static string K6cmLblMotorShaftDiameter {
            get {
                return ResourceManager.GetString("K6cmLblMotorShaftDiameter", resourceCulture);
            }
        }

        public static string K6cmLblNumberOfMotorPoles {
            get {
                return ResourceManager.GetString("K6cmLblNumberOfMotorPoles", resourceCulture);
            }
        }


        public static string K7DD_PQ {
            get {
                return ResourceManager.GetString("K7DD_PQ", resourceCulture);
            }
        }

        public static string K7DD_PQ_Type
        {
            get
            {
                return ResourceManager.GetString("K7DD_PQ_Type", resourceCulture);
            }
        }

        public static string K7DD_TH {
            get {
                return ResourceManager.GetString("K7DD_TH", resourceCulture);
            }
        }

        public static string K7DD_TH_Type
        {
            get
            {
                return ResourceManager.GetString("K7DD_TH_Type", resourceCulture);
            }
        }

        public static string K7TM_RecordTime {
            get {
                return ResourceManager.GetString("K7TM_RecordTime", resourceCulture);
            }
        }

        public static string Kelvin {
            get {
                return ResourceManager.GetString("Kelvin", resourceCulture);
            }
        }

        public static string KM_Alarm {
            get {
                return ResourceManager.GetString("KM_Alarm", resourceCulture);
            }
        }

        public static string LastResistanceValueChangeRateAlarm
        {
            get {
                return ResourceManager.GetString("LastResistanceValueChangeRateAlarm", resourceCulture);
            }
        }

        public static string LastResistanceValueChangeRateAlarmValue
        {
            get {
                return ResourceManager.GetString("LastResistanceValueChangeRateAlarmValue", resourceCulture);
            }
        }

        public static string Late
        {
            get {
                return ResourceManager.GetString("Late", resourceCulture);
            }
        }

        public static string Level
        {
            get {
                return ResourceManager.GetString("Level", resourceCulture);
            }
        }

        public static string LogCycle {
            get {
                return ResourceManager.GetString("LogCycle", resourceCulture);
            }
        }
        
        public static string LogDisabledOccured {
            get {
                return ResourceManager.GetString("LogDisabledOccured", resourceCulture);
            }
        }

        public static string LowerAlarm
        {
            get {
                return ResourceManager.GetString("LowerAlarm", resourceCulture);
            }
        }

        public static string Machine {
            get {
                return ResourceManager.GetString("Machine", resourceCulture);
            }
        }
        
        public static string MainCpuDataFlashError {
            get {
                return ResourceManager.GetString("MainCpuDataFlashError", resourceCulture);
            }
        }
        
        public static string MainCpuError {
            get {
                return ResourceManager.GetString("MainCpuError", resourceCulture);
            }
        }
        
        public static string MainUnitInternalError {
            get {
                return ResourceManager.GetString("MainUnitInternalError", resourceCulture);
            }
        }
        
        public static string ManualMeasurement {
            get {
                return ResourceManager.GetString("ManualMeasurement", resourceCulture);
            }
        }

        public static string MaximumCH
        {
            get {
                return ResourceManager.GetString("MaximumCH", resourceCulture);
            }
        }

        public static string MaximumCH1
        {
            get {
                return ResourceManager.GetString("MaximumCH1", resourceCulture);
            }
        }
        
        public static string MaximumCH2 {
            get {
                return ResourceManager.GetString("MaximumCH2", resourceCulture);
            }
        }
        
        public static string MaximumCH3 {
            get {
                return ResourceManager.GetString("MaximumCH3", resourceCulture);
            }
        }
        
        public static string MaximumCH4 {
            get {
                return ResourceManager.GetString("MaximumCH4", resourceCulture);
            }
        }
        
        public static string MaximumCH5 {
            get {
                return ResourceManager.GetString("MaximumCH5", resourceCulture);
            }
        }
        
        public static string MaximumCH6 {
            get {
                return ResourceManager.GetString("MaximumCH6", resourceCulture);
            }
        }
        
        public static string MaximumCH7 {
            get {
                return ResourceManager.GetString("MaximumCH7", resourceCulture);
            }
        }
        
        public static string MaximumCH8 {
            get {
                return ResourceManager.GetString("MaximumCH8", resourceCulture);
            }
        }

        public static string MaximumTemperature
        {
            get {
                return ResourceManager.GetString("MaximumTemperature", resourceCulture);
            }
        }

        public static string MaximumValueInputError {
            get {
                return ResourceManager.GetString("MaximumValueInputError", resourceCulture);
            }
        }
        
        public static string MaximumValueUnmeasuredState {
            get {
                return ResourceManager.GetString("MaximumValueUnmeasuredState", resourceCulture);
            }
        }
        
        public static string MaxNumberOfChannels {
            get {
                return ResourceManager.GetString("MaxNumberOfChannels", resourceCulture);
            }
        }
        

        public static string MaxTemp
        {
            get {
                return ResourceManager.GetString("MaxTemp", resourceCulture);
            }
        }

        public static string MaxTemperature {
            get {
                return ResourceManager.GetString("MaxTemperature", resourceCulture);
            }
        }

        public static string MeasureCount
        {
            get {
                return ResourceManager.GetString("MeasureCount", resourceCulture);
            }
        }

        public static string Measured
        {
            get
            {
                return ResourceManager.GetString("Measured", resourceCulture);
            }
        }

        public static string MeasurementCurrentLowerLimitValue {
            get {
                return ResourceManager.GetString("MeasurementCurrentLowerLimitValue", resourceCulture);
            }
        }
        
        public static string MeasurementFailed {
            get {
                return ResourceManager.GetString("MeasurementFailed", resourceCulture);
            }
        }
        
        public static string MeasurementRange {
            get {
                return ResourceManager.GetString("MeasurementRange", resourceCulture);
            }
        }

        public static string Measurements {
            get {
                return ResourceManager.GetString("Measurements", resourceCulture);
            }
        }

        public static string MeasurementsName {
            get {
                return ResourceManager.GetString("MeasurementsName", resourceCulture);
            }
        }

        public static string MeasurementValue
        {
            get {
                return ResourceManager.GetString("MeasurementValue", resourceCulture);
            }
        }

        public static string MeasurementValueCalculationCycle {
            get {
                return ResourceManager.GetString("MeasurementValueCalculationCycle", resourceCulture);
            }
        }

        public static string MeasurementValueHolding {
            get {
                return ResourceManager.GetString("MeasurementValueHolding", resourceCulture);
            }
        }

        public static string MeasurementVoltageLowerLimitValue {
            get {
                return ResourceManager.GetString("MeasurementVoltageLowerLimitValue", resourceCulture);
            }
        }

        public static string MeasureTime
        {
            get {
                return ResourceManager.GetString("MeasureTime", resourceCulture);
            }
        }

        public static string MemoryError {
            get {
                return ResourceManager.GetString("MemoryError", resourceCulture);
            }
        }
        
        public static string MesCpuDataFlashError {
            get {
                return ResourceManager.GetString("MesCpuDataFlashError", resourceCulture);
            }
        }
        
        public static string MesCpuError {
            get {
                return ResourceManager.GetString("MesCpuError", resourceCulture);
            }
        }
        
        public static string MessageForInputFrequencyWarning {
            get {
                return ResourceManager.GetString("MessageForInputFrequencyWarning", resourceCulture);
            }
        }
        
        public static string MessageForNegativeActivePowerWarning {
            get {
                return ResourceManager.GetString("MessageForNegativeActivePowerWarning", resourceCulture);
            }
        }
        
        public static string MessageForPhaseSequeceWarning {
            get {
                return ResourceManager.GetString("MessageForPhaseSequeceWarning", resourceCulture);
            }
        }
        
        public static string MessageForVrOpenPhaseWarning {
            get {
                return ResourceManager.GetString("MessageForVrOpenPhaseWarning", resourceCulture);
            }
        }
        
        public static string MessageForVsOpenPhaseWarning {
            get {
                return ResourceManager.GetString("MessageForVsOpenPhaseWarning", resourceCulture);
            }
        }
        
        public static string MessageForVtOpenPhaseWarning {
            get {
                return ResourceManager.GetString("MessageForVtOpenPhaseWarning", resourceCulture);
            }
        }

        public static string Middle
        {
            get {
                return ResourceManager.GetString("Middle", resourceCulture);
            }
        }

        public static string MinimumValueInputError {
            get {
                return ResourceManager.GetString("MinimumValueInputError", resourceCulture);
            }
        }
        
        public static string MinimumValueUnmeasuredState {
            get {
                return ResourceManager.GetString("MinimumValueUnmeasuredState", resourceCulture);
            }
        }
        
        public static string MonitoringCondition {
            get {
                return ResourceManager.GetString("MonitoringCondition", resourceCulture);
            }
        }
        
        public static string MonitoringDelayTime {
            get {
                return ResourceManager.GetString("MonitoringDelayTime", resourceCulture);
            }
        }
        
        public static string MonitoringDeviceStatusError {
            get {
                return ResourceManager.GetString("MonitoringDeviceStatusError", resourceCulture);
            }
        }
        
        public static string MonitoringExistence {
            get {
                return ResourceManager.GetString("MonitoringExistence", resourceCulture);
            }
        }

        public static string MonitoringMode {
            get {
                return ResourceManager.GetString("MonitoringMode", resourceCulture);
            }
        }
       
        public static string Motor {
            get {
                return ResourceManager.GetString("Motor", resourceCulture);
            }
        }

        public static string MotorPolesEight
        {
            get {
                return ResourceManager.GetString("MotorPolesEight", resourceCulture);
            }
        }

        public static string MotorPolesFour
        {
            get {
                return ResourceManager.GetString("MotorPolesFour", resourceCulture);
            }
        }

        public static string MotorPolesSix
        {
            get {
                return ResourceManager.GetString("MotorPolesSix", resourceCulture);
            }
        }

        public static string MotorPolesTwo
        {
            get {
                return ResourceManager.GetString("MotorPolesTwo", resourceCulture);
            }
        }

        public static string MotorStopWatingTime {
            get {
                return ResourceManager.GetString("MotorStopWatingTime", resourceCulture);
            }
        }

        public static string MotorTemperatureAlarm {
            get {
                return ResourceManager.GetString("MotorTemperatureAlarm", resourceCulture);
            }
        }

        public static string MotorTemperatureAlarm_Abnormal {
            get {
                return ResourceManager.GetString("MotorTemperatureAlarm_Abnormal", resourceCulture);
            }
        }

        public static string MovingAverageCount10 {
            get {
                return ResourceManager.GetString("MovingAverageCount10", resourceCulture);
            }
        }

        public static string MovingAverageCount20 {
            get {
                return ResourceManager.GetString("MovingAverageCount20", resourceCulture);
            }
        }
        
        public static string MovingAverageCount40 {
            get {
                return ResourceManager.GetString("MovingAverageCount40", resourceCulture);
            }
        }

        public static string MovingAverageTimes {
            get {
                return ResourceManager.GetString("MovingAverageTimes", resourceCulture);
            }
        }

        public static string MovingAverageTimes_K6CM_VB {
            get {
                return ResourceManager.GetString("MovingAverageTimes_K6CM_VB", resourceCulture);
            }
        }

        public static string NegativeActivePowerWarning
        {
            get {
                return ResourceManager.GetString("NegativeActivePowerWarning", resourceCulture);
            }
        }

        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }

        public static string NormalData {
            get {
                return ResourceManager.GetString("NormalData", resourceCulture);
            }
        }

        public static string NormalDataAcquisitionStatus {
            get {
                return ResourceManager.GetString("NormalDataAcquisitionStatus", resourceCulture);
            }
        }

        public static string NormalFluctuationDeviation
        {
            get {
                return ResourceManager.GetString("NormalFluctuationDeviation", resourceCulture);
            }
        }

        public static string NormallyClose {
            get {
                return ResourceManager.GetString("NormallyClose", resourceCulture);
            }
        }

        public static string NormallyOpen {
            get {
                return ResourceManager.GetString("NormallyOpen", resourceCulture);
            }
        }

        public static string Notification
        {
            get {
                return ResourceManager.GetString("Notification", resourceCulture);
            }
        }
        
        public static string NotLogCollectingOccured {
            get {
                return ResourceManager.GetString("NotLogCollectingOccured", resourceCulture);
            }
        }

        public static string NotMeasured
        {
            get {
                return ResourceManager.GetString("NotMeasured", resourceCulture);
            }
        }
        
        public static string NotMeasured_TriggerOff {
            get {
                return ResourceManager.GetString("NotMeasured_TriggerOff", resourceCulture);
            }
        }
        
        public static string NotOperatingOccured {
            get {
                return ResourceManager.GetString("NotOperatingOccured", resourceCulture);
            }
        }

        public static string NotStabilizedError {
            get {
                return ResourceManager.GetString("NotStabilizedError", resourceCulture);
            }
        }

        public static string NotUsed
        {
            get {
                return ResourceManager.GetString("NotUsed", resourceCulture);
            }
        }
        
        public static string Occurrence {
            get {
                return ResourceManager.GetString("Occurrence", resourceCulture);
            }
        }
        
        public static string Odd {
            get {
                return ResourceManager.GetString("Odd", resourceCulture);
            }
        }

        public static string Off
        {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        public static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        public static string OperatingCondition_StoppingMeasurement {
            get {
                return ResourceManager.GetString("OperatingCondition_StoppingMeasurement", resourceCulture);
            }
        }

        public static string Operation {
            get {
                return ResourceManager.GetString("Operation", resourceCulture);
            }
        }

        public static string OperationLevel
        {
            get {
                return ResourceManager.GetString("OperationLevel", resourceCulture);
            }
        }
        
        public static string OperationStop {
            get {
                return ResourceManager.GetString("OperationStop", resourceCulture);
            }
        }
        
        public static string Or {
            get {
                return ResourceManager.GetString("Or", resourceCulture);
            }
        }
        
        public static string OtherFeatures {
            get {
                return ResourceManager.GetString("OtherFeatures", resourceCulture);
            }
        }
        
        public static string OtherTriggerFeaturesForConfirmation {
            get {
                return ResourceManager.GetString("OtherTriggerFeaturesForConfirmation", resourceCulture);
            }
        }
        
        public static string Outer {
            get {
                return ResourceManager.GetString("Outer", resourceCulture);
            }
        }
        
        public static string OverlayMeasurement {
            get {
                return ResourceManager.GetString("OverlayMeasurement", resourceCulture);
            }
        }

        public static string ParameterCalculationCycle
        {
            get
            {
                return ResourceManager.GetString("ParameterCalculationCycle", resourceCulture);
            }
        }

        public static string ParameterInitialization
        {
            get
            {
                return ResourceManager.GetString("ParameterInitialization", resourceCulture);
            }
        }

        public static string Parity1 {
            get {
                return ResourceManager.GetString("Parity1", resourceCulture);
            }
        }

        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }

        public static string PhaseAndWireType
        {
            get {
                return ResourceManager.GetString("PhaseAndWireType", resourceCulture);
            }
        }
        
        public static string PhaseSequeceWarning {
            get {
                return ResourceManager.GetString("PhaseSequeceWarning", resourceCulture);
            }
        }

        public static string PhaseVoltage
        {
            get {
                return ResourceManager.GetString("PhaseVoltage", resourceCulture);
            }
        }

        public static string PositionAdjustmentMode
        {
            get {
                return ResourceManager.GetString("PositionAdjustmentMode", resourceCulture);
            }
        }

        public static string Power {
            get {
                return ResourceManager.GetString("Power", resourceCulture);
            }
        }

        public static string PowerAndFrequencyFeatures {
            get {
                return ResourceManager.GetString("PowerAndFrequencyFeatures", resourceCulture);
            }
        }
        
        public static string PowerAndFrequencyMeasurements {
            get {
                return ResourceManager.GetString("PowerAndFrequencyMeasurements", resourceCulture);
            }
        }

        public static string PowerFactor {
            get {
                return ResourceManager.GetString("PowerFactor", resourceCulture);
            }
        }

        public static string PowerMovingAverageCount
        {
            get {
                return ResourceManager.GetString("PowerMovingAverageCount", resourceCulture);
            }
        }

        public static string PowerStabilizationRange {
            get {
                return ResourceManager.GetString("PowerStabilizationRange", resourceCulture);
            }
        }

        public static string PredictedArrivalTime {
            get {
                return ResourceManager.GetString("PredictedArrivalTime", resourceCulture);
            }
        }

        public static string PresentValueInputError {
            get {
                return ResourceManager.GetString("PresentValueInputError", resourceCulture);
            }
        }
        
        public static string PresentValueUnmeasuredState {
            get {
                return ResourceManager.GetString("PresentValueUnmeasuredState", resourceCulture);
            }
        }
        
        public static string ProgressTrend {
            get {
                return ResourceManager.GetString("ProgressTrend", resourceCulture);
            }
        }
        
        public static string Read {
            get {
                return ResourceManager.GetString("Read", resourceCulture);
            }
        }

        public static string ReadLogData
        {
            get {
                return ResourceManager.GetString("ReadLogData", resourceCulture);
            }
        }
        
        public static string ReferedRecentDataCounts {
            get {
                return ResourceManager.GetString("ReferedRecentDataCounts", resourceCulture);
            }
        }
        
        public static string ReferenceResistanceValueChangeRate {
            get {
                return ResourceManager.GetString("ReferenceResistanceValueChangeRate", resourceCulture);
            }
        }

        public static string ReferenceResistanceValueEvaluationState
        {
            get {
                return ResourceManager.GetString("ReferenceResistanceValueEvaluationState", resourceCulture);
            }
        }

        public static string ReferenceResistanceValueRegistered {
            get {
                return ResourceManager.GetString("ReferenceResistanceValueRegistered", resourceCulture);
            }
        }

        public static string ReferenceResistanceValueRegistrationSucceeded
        {
            get {
                return ResourceManager.GetString("ReferenceResistanceValueRegistrationSucceeded", resourceCulture);
            }
        }

        public static string ReferenceResistanceValueTemporarilyRegistered
        {
            get {
                return ResourceManager.GetString("ReferenceResistanceValueTemporarilyRegistered", resourceCulture);
            }
        }

        public static string RegistrationStatus {
            get {
                return ResourceManager.GetString("RegistrationStatus", resourceCulture);
            }
        }

        public static string RegistrationStatus_Aborted
        {
            get {
                return ResourceManager.GetString("RegistrationStatus_Aborted", resourceCulture);
            }
        }

        public static string RegistrationStatus_Canceled
        {
            get {
                return ResourceManager.GetString("RegistrationStatus_Canceled", resourceCulture);
            }
        }

        public static string RegistrationStatus_ComFailed
        {
            get {
                return ResourceManager.GetString("RegistrationStatus_ComFailed", resourceCulture);
            }
        }

        public static string RegistrationStatus_Failed
        {
            get {
                return ResourceManager.GetString("RegistrationStatus_Failed", resourceCulture);
            }
        }

        public static string RegistrationStatus_Succeeded
        {
            get
            {
                return ResourceManager.GetString("RegistrationStatus_Succeeded", resourceCulture);
            }
        }

        public static string RegistrationStatus_UnderEvaluation
        {
            get {
                return ResourceManager.GetString("RegistrationStatus_UnderEvaluation", resourceCulture);
            }
        }

        public static string RegistrationStatus_WaitingEvaluation
        {
            get
            {
                return ResourceManager.GetString("RegistrationStatus_WaitingEvaluation", resourceCulture);
            }
        }

        public static string RegistrationTarget
        {
            get {
                return ResourceManager.GetString("RegistrationTarget", resourceCulture);
            }
        }

        public static string ResetMinMax
        {
            get {
                return ResourceManager.GetString("ResetMinMax", resourceCulture);
            }
        }
        public static string ResetTemp
        {
            get {
                return ResourceManager.GetString("ResetTemp", resourceCulture);
            }
        }

        public static string ResistanceValueMovingAverageCount
        {
            get {
                return ResourceManager.GetString("ResistanceValueMovingAverageCount", resourceCulture);
            }
        }

        public static string ResistanceValueOutOfRangeError {
            get {
                return ResourceManager.GetString("ResistanceValueOutOfRangeError", resourceCulture);
            }
        }
        
        public static string Rise {
            get {
                return ResourceManager.GetString("Rise", resourceCulture);
            }
        }
        
        public static string RunningTime {
            get {
                return ResourceManager.GetString("RunningTime", resourceCulture);
            }
        }
        
        public static string RunningTimeError {
            get {
                return ResourceManager.GetString("RunningTimeError", resourceCulture);
            }
        }
        
        public static string RunningTimeMeasurementError {
            get {
                return ResourceManager.GetString("RunningTimeMeasurementError", resourceCulture);
            }
        }
        
        public static string RunningTimeReaches {
            get {
                return ResourceManager.GetString("RunningTimeReaches", resourceCulture);
            }
        }
        
        public static string RunningTimeStatus {
            get {
                return ResourceManager.GetString("RunningTimeStatus", resourceCulture);
            }
        }

        public static string Score
        {
            get {
                return ResourceManager.GetString("Score", resourceCulture);
            }
        }
        
        public static string SecurityFunction_ShortExpression
        {
            get {
                return ResourceManager.GetString("SecurityFunction_ShortExpression", resourceCulture);
            }
        }

        public static string SecurityFunctionEnabledDisabled
        {
            get {
                return ResourceManager.GetString("SecurityFunctionEnabledDisabled", resourceCulture);
            }
        }

        public static string SecuritySettings
        {
            get {
                return ResourceManager.GetString("SecuritySettings", resourceCulture);
            }
        }

        public static string SegmentArrivalPredictedTemperature
        {
            get {
                return ResourceManager.GetString("SegmentArrivalPredictedTemperature", resourceCulture);
            }
        }

        public static string SegmentCurrentTemperature
        {
            get {
                return ResourceManager.GetString("SegmentCurrentTemperature", resourceCulture);
            }
        }

        public static string SegmentMaxTemperature
        {
            get {
                return ResourceManager.GetString("SegmentMaxTemperature", resourceCulture);
            }
        }

        public static string SelectionCriteriaByScore
        {
            get {
                return ResourceManager.GetString("SelectionCriteriaByScore", resourceCulture);
            }
        }
        
        public static string SendWaitTime1
        {
            get {
                return ResourceManager.GetString("SendWaitTime1", resourceCulture);
            }
        }

        public static string Sensor {
            get {
                return ResourceManager.GetString("Sensor", resourceCulture);
            }
        }
        
        public static string SensorAngleDeviation {
            get {
                return ResourceManager.GetString("SensorAngleDeviation", resourceCulture);
            }
        }
        
        public static string SensorCommunicationError {
            get {
                return ResourceManager.GetString("SensorCommunicationError", resourceCulture);
            }
        }

        public static string SensorCurrentTemperatureThreshold1
        {
            get {
                return ResourceManager.GetString("SensorCurrentTemperatureThreshold1", resourceCulture);
            }
        }

        public static string SensorCurrentTemperatureThreshold2
        {
            get {
                return ResourceManager.GetString("SensorCurrentTemperatureThreshold2", resourceCulture);
            }
        }

        public static string SensorDifferentialTemperatureThreshold1
        {
            get {
                return ResourceManager.GetString("SensorDifferentialTemperatureThreshold1", resourceCulture);
            }
        }

        public static string SensorDifferentialTemperatureThreshold2
        {
            get {
                return ResourceManager.GetString("SensorDifferentialTemperatureThreshold2", resourceCulture);
            }
        }

        public static string SensorError {
            get {
                return ResourceManager.GetString("SensorError", resourceCulture);
            }
        }

        public static string SensorInternalPredictedArrivalTemperatureThreshold1
        {
            get {
                return ResourceManager.GetString("SensorInternalPredictedArrivalTemperatureThreshold1", resourceCulture);
            }
        }

        public static string SensorInternalPredictedArrivalTemperatureThreshold2
        {
            get {
                return ResourceManager.GetString("SensorInternalPredictedArrivalTemperatureThreshold2", resourceCulture);
            }
        }

        public static string SensorInternalTemperatureThreshold1
        {
            get {
                return ResourceManager.GetString("SensorInternalTemperatureThreshold1", resourceCulture);
            }
        }

        public static string SensorInternalTemperatureThreshold2
        {
            get {
                return ResourceManager.GetString("SensorInternalTemperatureThreshold2", resourceCulture);
            }
        }

        public static string SensorMonitorTarget {
            get {
                return ResourceManager.GetString("SensorMonitorTarget", resourceCulture);
            }
        }

        public static string SensorNo
        {
            get {
                return ResourceManager.GetString("SensorNo", resourceCulture);
            }
        }

        public static string SensorPredictedArrivalTemperatureThreshold1
        {
            get {
                return ResourceManager.GetString("SensorPredictedArrivalTemperatureThreshold1", resourceCulture);
            }
        }

        public static string SensorPredictedArrivalTemperatureThreshold2
        {
            get {
                return ResourceManager.GetString("SensorPredictedArrivalTemperatureThreshold2", resourceCulture);
            }
        }

        public static string SensorSearchMode
        {
            get {
                return ResourceManager.GetString("SensorSearchMode", resourceCulture);
            }
        }

        public static string SensorType32x32
        {
            get {
                return ResourceManager.GetString("SensorType32x32", resourceCulture);
            }
        }

        public static string Setting {
            get {
                return ResourceManager.GetString("Setting", resourceCulture);
            }
        }
        
        public static string SettingChangeProtection {
            get {
                return ResourceManager.GetString("SettingChangeProtection", resourceCulture);
            }
        }
        
        public static string SettingChangeProtectionOFF {
            get {
                return ResourceManager.GetString("SettingChangeProtectionOFF", resourceCulture);
            }
        }
        
        public static string SettingChangeProtectionON {
            get {
                return ResourceManager.GetString("SettingChangeProtectionON", resourceCulture);
            }
        }
        
        public static string SettingLock {
            get {
                return ResourceManager.GetString("SettingLock", resourceCulture);
            }
        }

        public static string SettingMode {
            get {
                return ResourceManager.GetString("SettingMode", resourceCulture);
            }
        }

        public static string SettingTargetCH
        {
            get {
                return ResourceManager.GetString("SettingTargetCH", resourceCulture);
            }
        }
        
        public static string SignificantFeatures {
            get {
                return ResourceManager.GetString("SignificantFeatures", resourceCulture);
            }
        }

        public static string SinglePhaseCurrent {
            get {
                return ResourceManager.GetString("SinglePhaseCurrent", resourceCulture);
            }
        }
        
        public static string SlaveAddress {
            get {
                return ResourceManager.GetString("SlaveAddress", resourceCulture);
            }
        }
        
        public static string SoftwareReset {
            get {
                return ResourceManager.GetString("SoftwareReset", resourceCulture);
            }
        }
        
        public static string SpeedAlarm {
            get {
                return ResourceManager.GetString("SpeedAlarm", resourceCulture);
            }
        }
        
        public static string SpeedAlarm_Abnormal {
            get {
                return ResourceManager.GetString("SpeedAlarm_Abnormal", resourceCulture);
            }
        }
        
        public static string StabilizationConditionPowerTemperature {
            get {
                return ResourceManager.GetString("StabilizationConditionPowerTemperature", resourceCulture);
            }
        }
        
        public static string StabilizationConditionResistanceValue {
            get {
                return ResourceManager.GetString("StabilizationConditionResistanceValue", resourceCulture);
            }
        }

        public static string StabilizationDiscriminationMethod {
            get {
                return ResourceManager.GetString("StabilizationDiscriminationMethod", resourceCulture);
            }
        }

        public static string StabilizedState {
            get {
                return ResourceManager.GetString("StabilizedState", resourceCulture);
            }
        }

        public static string SubnetMask
        {
            get {
                return ResourceManager.GetString("SubnetMask", resourceCulture);
            }
        }
        
        public static string SwitchToOperationStop {
            get {
                return ResourceManager.GetString("SwitchToOperationStop", resourceCulture);
            }
        }
        
        public static string SwitchToSettingMode {
            get {
                return ResourceManager.GetString("SwitchToSettingMode", resourceCulture);
            }
        }
        
        public static string T1 {
            get {
                return ResourceManager.GetString("T1", resourceCulture);
            }
        }
        
        public static string T2 {
            get {
                return ResourceManager.GetString("T2", resourceCulture);
            }
        }
        
        public static string T3 {
            get {
                return ResourceManager.GetString("T3", resourceCulture);
            }
        }
        
        public static string T4 {
            get {
                return ResourceManager.GetString("T4", resourceCulture);
            }
        }
        
        public static string TariffOnOff {
            get {
                return ResourceManager.GetString("TariffOnOff", resourceCulture);
            }
        }
        
        public static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        
        public static string TemperatureAlarmThreshold1 {
            get {
                return ResourceManager.GetString("TemperatureAlarmThreshold1", resourceCulture);
            }
        }
        
        public static string TemperatureAlarmThreshold2 {
            get {
                return ResourceManager.GetString("TemperatureAlarmThreshold2", resourceCulture);
            }
        }
        
        public static string TemperatureDataNotRefreshedError {
            get {
                return ResourceManager.GetString("TemperatureDataNotRefreshedError", resourceCulture);
            }
        }

        public static string TemperatureDataWriteCycle
        {
            get {
                return ResourceManager.GetString("TemperatureDataWriteCycle", resourceCulture);
            }
        }

        public static string TemperatureDiff {
            get {
                return ResourceManager.GetString("TemperatureDiff", resourceCulture);
            }
        }
        
        public static string TemperatureMeasurementRangeExceeded {
            get {
                return ResourceManager.GetString("TemperatureMeasurementRangeExceeded", resourceCulture);
            }
        }

        public static string TemperatureSetPoint {
            get {
                return ResourceManager.GetString("TemperatureSetPoint", resourceCulture);
            }
        }

        public static string TemperatureStabilizationRange {
            get {
                return ResourceManager.GetString("TemperatureStabilizationRange", resourceCulture);
            }
        }

        public static string TemperatureUnit {
            get {
                return ResourceManager.GetString("TemperatureUnit", resourceCulture);
            }
        }
        
        public static string TempInsideSensor {
            get {
                return ResourceManager.GetString("TempInsideSensor", resourceCulture);
            }
        }
        
        public static string TempUnit {
            get {
                return ResourceManager.GetString("TempUnit", resourceCulture);
            }
        }
        
        public static string ThermalImage {
            get {
                return ResourceManager.GetString("ThermalImage", resourceCulture);
            }
        }
        
        public static string ThermalRotate {
            get {
                return ResourceManager.GetString("ThermalRotate", resourceCulture);
            }
        }
        
        public static string Threshold1 {
            get {
                return ResourceManager.GetString("Threshold1", resourceCulture);
            }
        }
        
        public static string Threshold2 {
            get {
                return ResourceManager.GetString("Threshold2", resourceCulture);
            }
        }
        
        public static string ThresholdCalculation {
            get {
                return ResourceManager.GetString("ThresholdCalculation", resourceCulture);
            }
        }

        public static string ThresholdSetting
        {
            get {
                return ResourceManager.GetString("ThresholdSetting", resourceCulture);
            }
        }
          
        public static string TimeToWaitToStabilize {
            get {
                return ResourceManager.GetString("TimeToWaitToStabilize", resourceCulture);
            }
        }
        
        public static string Tr1 {
            get {
                return ResourceManager.GetString("Tr1", resourceCulture);
            }
        }
        
        public static string Tr2 {
            get {
                return ResourceManager.GetString("Tr2", resourceCulture);
            }
        }

        public static string Tr3
        {
            get {
                return ResourceManager.GetString("Tr3", resourceCulture);
            }
        }

        public static string Tr3OutputMode {
            get {
                return ResourceManager.GetString("Tr3OutputMode", resourceCulture);
            }
        }

        public static string TransistorOutputMethod {
            get {
                return ResourceManager.GetString("TransistorOutputMethod", resourceCulture);
            }
        }

        public static string TransistorOutputState1 {
            get {
                return ResourceManager.GetString("TransistorOutputState1", resourceCulture);
            }
        }
        
        public static string TransistorOutputState2 {
            get {
                return ResourceManager.GetString("TransistorOutputState2", resourceCulture);
            }
        }
        
        public static string TransistorOutputState3 {
            get {
                return ResourceManager.GetString("TransistorOutputState3", resourceCulture);
            }
        }
        
        public static string TransistorOutputType {
            get {
                return ResourceManager.GetString("TransistorOutputType", resourceCulture);
            }
        }
        
        public static string TransistorOutputType_Off {
            get {
                return ResourceManager.GetString("TransistorOutputType_Off", resourceCulture);
            }
        }
        
        public static string TransistorOutputType_On {
            get {
                return ResourceManager.GetString("TransistorOutputType_On", resourceCulture);
            }
        }
        
        public static string TriggerClassification {
            get {
                return ResourceManager.GetString("TriggerClassification", resourceCulture);
            }
        }
        
        public static string TriggerFeaturesForConfirmation {
            get {
                return ResourceManager.GetString("TriggerFeaturesForConfirmation", resourceCulture);
            }
        }
        
        public static string TriggerFeaturesTriggerSource {
            get {
                return ResourceManager.GetString("TriggerFeaturesTriggerSource", resourceCulture);
            }
        }
        
        public static string TriggerFeaturesWaveform {
            get {
                return ResourceManager.GetString("TriggerFeaturesWaveform", resourceCulture);
            }
        }
        
        public static string TriggerInput {
            get {
                return ResourceManager.GetString("TriggerInput", resourceCulture);
            }
        }
        
        public static string TriggerInputContacts {
            get {
                return ResourceManager.GetString("TriggerInputContacts", resourceCulture);
            }
        }
        
        public static string TriggerLevel {
            get {
                return ResourceManager.GetString("TriggerLevel", resourceCulture);
            }
        }
        
        public static string TriggerMode {
            get {
                return ResourceManager.GetString("TriggerMode", resourceCulture);
            }
        }
        
        public static string TriggerMode0 {
            get {
                return ResourceManager.GetString("TriggerMode0", resourceCulture);
            }
        }
        
        public static string TriggerMode1 {
            get {
                return ResourceManager.GetString("TriggerMode1", resourceCulture);
            }
        }

        public static string TriggerMode2
        {
            get {
                return ResourceManager.GetString("TriggerMode2", resourceCulture);
            }
        }

        public static string TriggerOFF {
            get {
                return ResourceManager.GetString("TriggerOFF", resourceCulture);
            }
        }
        
        public static string TriggerSignalReverse {
            get {
                return ResourceManager.GetString("TriggerSignalReverse", resourceCulture);
            }
        }
        
        public static string TriggerSignalReverseOFF {
            get {
                return ResourceManager.GetString("TriggerSignalReverseOFF", resourceCulture);
            }
        }
        
        public static string TriggerSignalReverseON {
            get {
                return ResourceManager.GetString("TriggerSignalReverseON", resourceCulture);
            }
        }
        
        public static string TriggerSource {
            get {
                return ResourceManager.GetString("TriggerSource", resourceCulture);
            }
        }
        
        public static string TriggerType {
            get {
                return ResourceManager.GetString("TriggerType", resourceCulture);
            }
        }
        
        public static string TriggerType0 {
            get {
                return ResourceManager.GetString("TriggerType0", resourceCulture);
            }
        }
        
        public static string TriggerType1 {
            get {
                return ResourceManager.GetString("TriggerType1", resourceCulture);
            }
        }
        
        public static string TriggerType2 {
            get {
                return ResourceManager.GetString("TriggerType2", resourceCulture);
            }
        }

        public static string UnexpectedlyChangedFeatures {
            get {
                return ResourceManager.GetString("UnexpectedlyChangedFeatures", resourceCulture);
            }
        }

        public static string UnitId {
            get {
                return ResourceManager.GetString("UnitId", resourceCulture);
            }
        }

        public static string UpperAlarm
        {
            get {
                return ResourceManager.GetString("UpperAlarm", resourceCulture);
            }
        }
        
        public static string Used {
            get {
                return ResourceManager.GetString("Used", resourceCulture);
            }
        }
        
        public static string UseRunningTime {
            get {
                return ResourceManager.GetString("UseRunningTime", resourceCulture);
            }
        }

        public static string UsingInverter {
            get {
                return ResourceManager.GetString("UsingInverter", resourceCulture);
            }
        }
        
        public static string UsingInverter0 {
            get {
                return ResourceManager.GetString("UsingInverter0", resourceCulture);
            }
        }
        
        public static string UsingInverter1 {
            get {
                return ResourceManager.GetString("UsingInverter1", resourceCulture);
            }
        }

        public static string V_R
        {
            get {
                return ResourceManager.GetString("V_R", resourceCulture);
            }
        }
        
        public static string V_RT {
            get {
                return ResourceManager.GetString("V_RT", resourceCulture);
            }
        }

        public static string V_T {
            get {
                return ResourceManager.GetString("V_T", resourceCulture);
            }
        }
        
        public static string VB_AccelerationIndCr {
            get {
                return ResourceManager.GetString("VB_AccelerationIndCr", resourceCulture);
            }
        }
        
        public static string VB_AccelerationIndWa {
            get {
                return ResourceManager.GetString("VB_AccelerationIndWa", resourceCulture);
            }
        }
        
        public static string VB_AccelerationMaxIn {
            get {
                return ResourceManager.GetString("VB_AccelerationMaxIn", resourceCulture);
            }
        }
        
        public static string VB_AccelerationMaxUn {
            get {
                return ResourceManager.GetString("VB_AccelerationMaxUn", resourceCulture);
            }
        }
        
        public static string VB_AccelerationMinIn {
            get {
                return ResourceManager.GetString("VB_AccelerationMinIn", resourceCulture);
            }
        }
        
        public static string VB_AccelerationMinUn {
            get {
                return ResourceManager.GetString("VB_AccelerationMinUn", resourceCulture);
            }
        }
        
        public static string VB_AccelerationPreIn {
            get {
                return ResourceManager.GetString("VB_AccelerationPreIn", resourceCulture);
            }
        }
        
        public static string VB_AccelerationPreUn {
            get {
                return ResourceManager.GetString("VB_AccelerationPreUn", resourceCulture);
            }
        }
        
        public static string VB_AccStatus {
            get {
                return ResourceManager.GetString("VB_AccStatus", resourceCulture);
            }
        }
        
        public static string VB_MotoTempIndCr {
            get {
                return ResourceManager.GetString("VB_MotoTempIndCr", resourceCulture);
            }
        }
        
        public static string VB_MotoTempIndWa {
            get {
                return ResourceManager.GetString("VB_MotoTempIndWa", resourceCulture);
            }
        }
        
        public static string VB_MotoTempMaxIn {
            get {
                return ResourceManager.GetString("VB_MotoTempMaxIn", resourceCulture);
            }
        }
        
        public static string VB_MotoTempMaxUn {
            get {
                return ResourceManager.GetString("VB_MotoTempMaxUn", resourceCulture);
            }
        }
        
        public static string VB_MotoTempMinIn {
            get {
                return ResourceManager.GetString("VB_MotoTempMinIn", resourceCulture);
            }
        }
        
        public static string VB_MotoTempMinUn {
            get {
                return ResourceManager.GetString("VB_MotoTempMinUn", resourceCulture);
            }
        }
        
        public static string VB_MotoTempPreIn {
            get {
                return ResourceManager.GetString("VB_MotoTempPreIn", resourceCulture);
            }
        }
        
        public static string VB_MotoTempPreUn {
            get {
                return ResourceManager.GetString("VB_MotoTempPreUn", resourceCulture);
            }
        }
        
        public static string VB_MotTempStatus {
            get {
                return ResourceManager.GetString("VB_MotTempStatus", resourceCulture);
            }
        }
        
        public static string VB_TempGapIndCr {
            get {
                return ResourceManager.GetString("VB_TempGapIndCr", resourceCulture);
            }
        }
        
        public static string VB_TempGapIndWa {
            get {
                return ResourceManager.GetString("VB_TempGapIndWa", resourceCulture);
            }
        }
        
        public static string VB_TempGapMaxIn {
            get {
                return ResourceManager.GetString("VB_TempGapMaxIn", resourceCulture);
            }
        }
        
        public static string VB_TempGapMaxUn {
            get {
                return ResourceManager.GetString("VB_TempGapMaxUn", resourceCulture);
            }
        }
        
        public static string VB_TempGapMinIn {
            get {
                return ResourceManager.GetString("VB_TempGapMinIn", resourceCulture);
            }
        }
        
        public static string VB_TempGapMinUn {
            get {
                return ResourceManager.GetString("VB_TempGapMinUn", resourceCulture);
            }
        }
        
        public static string VB_TempGapPreIn {
            get {
                return ResourceManager.GetString("VB_TempGapPreIn", resourceCulture);
            }
        }
        
        public static string VB_TempGapPreUn {
            get {
                return ResourceManager.GetString("VB_TempGapPreUn", resourceCulture);
            }
        }
        
        public static string VB_TempGapStatus {
            get {
                return ResourceManager.GetString("VB_TempGapStatus", resourceCulture);
            }
        }
        
        public static string VB_VelocityIndCr {
            get {
                return ResourceManager.GetString("VB_VelocityIndCr", resourceCulture);
            }
        }
        
        public static string VB_VelocityIndWa {
            get {
                return ResourceManager.GetString("VB_VelocityIndWa", resourceCulture);
            }
        }
        
        public static string VB_VelocityMaxIn {
            get {
                return ResourceManager.GetString("VB_VelocityMaxIn", resourceCulture);
            }
        }
        
        public static string VB_VelocityMaxUn {
            get {
                return ResourceManager.GetString("VB_VelocityMaxUn", resourceCulture);
            }
        }
        
        public static string VB_VelocityMinIn {
            get {
                return ResourceManager.GetString("VB_VelocityMinIn", resourceCulture);
            }
        }
        
        public static string VB_VelocityMinUn {
            get {
                return ResourceManager.GetString("VB_VelocityMinUn", resourceCulture);
            }
        }
        
        public static string VB_VelocityPreIn {
            get {
                return ResourceManager.GetString("VB_VelocityPreIn", resourceCulture);
            }
        }
        
        public static string VB_VelocityPreUn {
            get {
                return ResourceManager.GetString("VB_VelocityPreUn", resourceCulture);
            }
        }
        
        public static string VB_VelStatus {
            get {
                return ResourceManager.GetString("VB_VelStatus", resourceCulture);
            }
        }
        
        public static string VBThComboFrequency {
            get {
                return ResourceManager.GetString("VBThComboFrequency", resourceCulture);
            }
        }
        
        public static string VBThComboRoTation {
            get {
                return ResourceManager.GetString("VBThComboRoTation", resourceCulture);
            }
        }
        
        public static string Voltage1_NoUnits {
            get {
                return ResourceManager.GetString("Voltage1_NoUnits", resourceCulture);
            }
        }
        
        public static string Voltage1to2_NoUnits {
            get {
                return ResourceManager.GetString("Voltage1to2_NoUnits", resourceCulture);
            }
        }
        
        public static string Voltage1to3_NoUnits {
            get {
                return ResourceManager.GetString("Voltage1to3_NoUnits", resourceCulture);
            }
        }
        
        public static string Voltage2_NoUnits {
            get {
                return ResourceManager.GetString("Voltage2_NoUnits", resourceCulture);
            }
        }
        
        public static string Voltage2to3_NoUnits {
            get {
                return ResourceManager.GetString("Voltage2to3_NoUnits", resourceCulture);
            }
        }
        
        public static string Voltage3_NoUnits {
            get {
                return ResourceManager.GetString("Voltage3_NoUnits", resourceCulture);
            }
        }
        
        public static string VoltageFeatures {
            get {
                return ResourceManager.GetString("VoltageFeatures", resourceCulture);
            }
        }
        
        public static string VoltageInputRange {
            get {
                return ResourceManager.GetString("VoltageInputRange", resourceCulture);
            }
        }
        
        public static string VoltageMeasurements {
            get {
                return ResourceManager.GetString("VoltageMeasurements", resourceCulture);
            }
        }
        
        public static string VoltageSelected {
            get {
                return ResourceManager.GetString("VoltageSelected", resourceCulture);
            }
        }
        
        public static string VoltageValueOutOfRangeError {
            get {
                return ResourceManager.GetString("VoltageValueOutOfRangeError", resourceCulture);
            }
        }
        
        public static string VoltageValueOutOfRangeErrorOccured {
            get {
                return ResourceManager.GetString("VoltageValueOutOfRangeErrorOccured", resourceCulture);
            }
        }
        
        public static string VrOpenPhaseWarning {
            get {
                return ResourceManager.GetString("VrOpenPhaseWarning", resourceCulture);
            }
        }
        
        public static string VsOpenPhaseWarning {
            get {
                return ResourceManager.GetString("VsOpenPhaseWarning", resourceCulture);
            }
        }
        
        public static string VtOpenPhaseWarning {
            get {
                return ResourceManager.GetString("VtOpenPhaseWarning", resourceCulture);
            }
        }
        
        public static string VtRatio {
            get {
                return ResourceManager.GetString("VtRatio", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string WarningOrCritical {
            get {
                return ResourceManager.GetString("WarningOrCritical", resourceCulture);
            }
        }
        
        public static string WiringMethod {
            get {
                return ResourceManager.GetString("WiringMethod", resourceCulture);
            }
        }
        
        public static string Write {
            get {
                return ResourceManager.GetString("Write", resourceCulture);
            }
        }
    }
}
