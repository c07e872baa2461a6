namespace DDTool.Domain.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // またはアラート メッセージ翻訳の Tools ビジュアル スタジオ経由で自動生成さました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class FeaturesResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal FeaturesResources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DDTool.Domain.Properties.FeaturesResources", typeof(FeaturesResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string _Harmonic {
            get {
                return ResourceManager.GetString("_Harmonic", resourceCulture);
            }
        }
        
        internal static string CI2_CurrentMax {
            get {
                return ResourceManager.GetString("CI2_CurrentMax", resourceCulture);
            }
        }
        
        internal static string CI2_CurrentMin {
            get {
                return ResourceManager.GetString("CI2_CurrentMin", resourceCulture);
            }
        }
        
        internal static string CI2_CurrentPV {
            get {
                return ResourceManager.GetString("CI2_CurrentPV", resourceCulture);
            }
        }
        
        internal static string CI2_DegLv1Max {
            get {
                return ResourceManager.GetString("CI2_DegLv1Max", resourceCulture);
            }
        }
        
        internal static string CI2_DegLv1Min {
            get {
                return ResourceManager.GetString("CI2_DegLv1Min", resourceCulture);
            }
        }
        
        internal static string CI2_DegLv1PV {
            get {
                return ResourceManager.GetString("CI2_DegLv1PV", resourceCulture);
            }
        }
        
        internal static string CI2_DegLv2Max {
            get {
                return ResourceManager.GetString("CI2_DegLv2Max", resourceCulture);
            }
        }
        
        internal static string CI2_DegLv2Min {
            get {
                return ResourceManager.GetString("CI2_DegLv2Min", resourceCulture);
            }
        }
        
        internal static string CI2_DegLv2PV {
            get {
                return ResourceManager.GetString("CI2_DegLv2PV", resourceCulture);
            }
        }
        
        internal static string CurV {
            get {
                return ResourceManager.GetString("CurV", resourceCulture);
            }
        }
        
        internal static string EipCpuVer {
            get {
                return ResourceManager.GetString("EipCpuVer", resourceCulture);
            }
        }
        
        internal static string FREQ {
            get {
                return ResourceManager.GetString("FREQ", resourceCulture);
            }
        }
        
        internal static string I_ {
            get {
                return ResourceManager.GetString("I_", resourceCulture);
            }
        }
        
        internal static string I_2 {
            get {
                return ResourceManager.GetString("I_2", resourceCulture);
            }
        }
        
        internal static string I_3 {
            get {
                return ResourceManager.GetString("I_3", resourceCulture);
            }
        }
        
        internal static string I_Fnd {
            get {
                return ResourceManager.GetString("I_Fnd", resourceCulture);
            }
        }
        
        internal static string I_PeakMinus {
            get {
                return ResourceManager.GetString("I_PeakMinus", resourceCulture);
            }
        }
        
        internal static string I_PeakPlus {
            get {
                return ResourceManager.GetString("I_PeakPlus", resourceCulture);
            }
        }
        
        internal static string I_RMS {
            get {
                return ResourceManager.GetString("I_RMS", resourceCulture);
            }
        }
        
        internal static string I_THD {
            get {
                return ResourceManager.GetString("I_THD", resourceCulture);
            }
        }
        
        internal static string I_Unb {
            get {
                return ResourceManager.GetString("I_Unb", resourceCulture);
            }
        }
        
        internal static string IS_I0cPV {
            get {
                return ResourceManager.GetString("IS_I0cPV", resourceCulture);
            }
        }
        
        internal static string IS_I0rMax {
            get {
                return ResourceManager.GetString("IS_I0rMax", resourceCulture);
            }
        }
        
        internal static string IS_I0rMin {
            get {
                return ResourceManager.GetString("IS_I0rMin", resourceCulture);
            }
        }
        
        internal static string IS_I0rPV {
            get {
                return ResourceManager.GetString("IS_I0rPV", resourceCulture);
            }
        }
        
        internal static string IS_InsResMax {
            get {
                return ResourceManager.GetString("IS_InsResMax", resourceCulture);
            }
        }
        
        internal static string IS_InsResMin {
            get {
                return ResourceManager.GetString("IS_InsResMin", resourceCulture);
            }
        }
        
        internal static string IS_InsResPV {
            get {
                return ResourceManager.GetString("IS_InsResPV", resourceCulture);
            }
        }
        
        internal static string MainCpuVer {
            get {
                return ResourceManager.GetString("MainCpuVer", resourceCulture);
            }
        }
        
        internal static string MesCpuVer {
            get {
                return ResourceManager.GetString("MesCpuVer", resourceCulture);
            }
        }
        
        internal static string NumOfTriggers {
            get {
                return ResourceManager.GetString("NumOfTriggers", resourceCulture);
            }
        }
        
        internal static string P_Act {
            get {
                return ResourceManager.GetString("P_Act", resourceCulture);
            }
        }
        
        internal static string P_Aprnt {
            get {
                return ResourceManager.GetString("P_Aprnt", resourceCulture);
            }
        }
        
        internal static string P_React {
            get {
                return ResourceManager.GetString("P_React", resourceCulture);
            }
        }
        
        internal static string PF {
            get {
                return ResourceManager.GetString("PF", resourceCulture);
            }
        }
        
        internal static string Power {
            get {
                return ResourceManager.GetString("Power", resourceCulture);
            }
        }
        
        internal static string PowerChangeRate {
            get {
                return ResourceManager.GetString("PowerChangeRate", resourceCulture);
            }
        }
        
        internal static string RRVCR {
            get {
                return ResourceManager.GetString("RRVCR", resourceCulture);
            }
        }
        
        internal static string RunTime {
            get {
                return ResourceManager.GetString("RunTime", resourceCulture);
            }
        }
        
        internal static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        
        internal static string V_Fnd {
            get {
                return ResourceManager.GetString("V_Fnd", resourceCulture);
            }
        }
        
        internal static string V_PeakMinus {
            get {
                return ResourceManager.GetString("V_PeakMinus", resourceCulture);
            }
        }
        
        internal static string V_PeakPlus {
            get {
                return ResourceManager.GetString("V_PeakPlus", resourceCulture);
            }
        }
        
        internal static string V_RMS {
            get {
                return ResourceManager.GetString("V_RMS", resourceCulture);
            }
        }
        
        internal static string V_THD {
            get {
                return ResourceManager.GetString("V_THD", resourceCulture);
            }
        }
        
        internal static string V_Unb {
            get {
                return ResourceManager.GetString("V_Unb", resourceCulture);
            }
        }
        
        internal static string VB_AccMax {
            get {
                return ResourceManager.GetString("VB_AccMax", resourceCulture);
            }
        }
        
        internal static string VB_AccMin {
            get {
                return ResourceManager.GetString("VB_AccMin", resourceCulture);
            }
        }
        
        internal static string VB_AccPV {
            get {
                return ResourceManager.GetString("VB_AccPV", resourceCulture);
            }
        }
        
        internal static string VB_MotTempMax {
            get {
                return ResourceManager.GetString("VB_MotTempMax", resourceCulture);
            }
        }
        
        internal static string VB_MotTempMin {
            get {
                return ResourceManager.GetString("VB_MotTempMin", resourceCulture);
            }
        }
        
        internal static string VB_MotTempPV {
            get {
                return ResourceManager.GetString("VB_MotTempPV", resourceCulture);
            }
        }
        
        internal static string VB_TempGapMax {
            get {
                return ResourceManager.GetString("VB_TempGapMax", resourceCulture);
            }
        }
        
        internal static string VB_TempGapMin {
            get {
                return ResourceManager.GetString("VB_TempGapMin", resourceCulture);
            }
        }
        
        internal static string VB_TempGapPV {
            get {
                return ResourceManager.GetString("VB_TempGapPV", resourceCulture);
            }
        }
        
        internal static string VB_VelMax {
            get {
                return ResourceManager.GetString("VB_VelMax", resourceCulture);
            }
        }
        
        internal static string VB_VelMin {
            get {
                return ResourceManager.GetString("VB_VelMin", resourceCulture);
            }
        }
        
        internal static string VB_VelPV {
            get {
                return ResourceManager.GetString("VB_VelPV", resourceCulture);
            }
        }
        
        internal static string VolV {
            get {
                return ResourceManager.GetString("VolV", resourceCulture);
            }
        }
    }
}
