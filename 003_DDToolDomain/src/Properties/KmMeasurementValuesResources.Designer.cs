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
    internal class KmMeasurementValuesResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal KmMeasurementValuesResources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DDTool.Domain.Properties.KmMeasurementValuesResources", typeof(KmMeasurementValuesResources).Assembly);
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
        
        /// <summary>
        ///   逆流有効電力量[積算非リセット][kWh] に類似した文字列を検索します。
        /// </summary>
        internal static string ActiveEnergy_Export_NotResettable_kWh {
            get {
                return ResourceManager.GetString("ActiveEnergy_Export_NotResettable_kWh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   逆流有効電力量[積算非リセット][Wh] に類似した文字列を検索します。
        /// </summary>
        internal static string ActiveEnergy_Export_NotResettable_Wh {
            get {
                return ResourceManager.GetString("ActiveEnergy_Export_NotResettable_Wh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   逆流有効電力量[積算リセット][kWh] に類似した文字列を検索します。
        /// </summary>
        internal static string ActiveEnergy_Export_Resettable_kWh {
            get {
                return ResourceManager.GetString("ActiveEnergy_Export_Resettable_kWh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   逆流有効電力量[積算リセット][Wh] に類似した文字列を検索します。
        /// </summary>
        internal static string ActiveEnergy_Export_Resettable_Wh {
            get {
                return ResourceManager.GetString("ActiveEnergy_Export_Resettable_Wh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   有効電力量[積算非リセット][kWh] に類似した文字列を検索します。
        /// </summary>
        internal static string ActiveEnergy_Import_NotResettable_kWh {
            get {
                return ResourceManager.GetString("ActiveEnergy_Import_NotResettable_kWh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   有効電力量[積算非リセット][Wh] に類似した文字列を検索します。
        /// </summary>
        internal static string ActiveEnergy_Import_NotResettable_Wh {
            get {
                return ResourceManager.GetString("ActiveEnergy_Import_NotResettable_Wh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   有効電力量[積算リセット][kWh] に類似した文字列を検索します。
        /// </summary>
        internal static string ActiveEnergy_Import_Resettable_kWh {
            get {
                return ResourceManager.GetString("ActiveEnergy_Import_Resettable_kWh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   有効電力量[積算リセット][Wh] に類似した文字列を検索します。
        /// </summary>
        internal static string ActiveEnergy_Import_Resettable_Wh {
            get {
                return ResourceManager.GetString("ActiveEnergy_Import_Resettable_Wh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   有効電力[W] に類似した文字列を検索します。
        /// </summary>
        internal static string ActivePower {
            get {
                return ResourceManager.GetString("ActivePower", resourceCulture);
            }
        }
        
        /// <summary>
        ///   × 0.001 に類似した文字列を検索します。
        /// </summary>
        internal static string ConversionValue_0_001times {
            get {
                return ResourceManager.GetString("ConversionValue_0_001times", resourceCulture);
            }
        }
        
        /// <summary>
        ///   × 1000 に類似した文字列を検索します。
        /// </summary>
        internal static string ConversionValue_1000times {
            get {
                return ResourceManager.GetString("ConversionValue_1000times", resourceCulture);
            }
        }
        
        /// <summary>
        ///   合計無効電力量[積算非リセット][kVarh] に類似した文字列を検索します。
        /// </summary>
        internal static string CumulativeTotalReactivePower_NotResettable_kVarh {
            get {
                return ResourceManager.GetString("CumulativeTotalReactivePower_NotResettable_kVarh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   合計無効電力量[積算非リセット][Varh] に類似した文字列を検索します。
        /// </summary>
        internal static string CumulativeTotalReactivePower_NotResettable_Varh {
            get {
                return ResourceManager.GetString("CumulativeTotalReactivePower_NotResettable_Varh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   合計無効電力量[積算リセット][kVarh] に類似した文字列を検索します。
        /// </summary>
        internal static string CumulativeTotalReactivePower_Resettable_kVarh {
            get {
                return ResourceManager.GetString("CumulativeTotalReactivePower_Resettable_kVarh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   合計無効電力量[積算リセット][Varh] に類似した文字列を検索します。
        /// </summary>
        internal static string CumulativeTotalReactivePower_Resettable_Varh {
            get {
                return ResourceManager.GetString("CumulativeTotalReactivePower_Resettable_Varh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   電流[1ch][A] に類似した文字列を検索します。
        /// </summary>
        internal static string Current1 {
            get {
                return ResourceManager.GetString("Current1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   電流[2ch][A] に類似した文字列を検索します。
        /// </summary>
        internal static string Current2 {
            get {
                return ResourceManager.GetString("Current2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   電流[3ch][A] に類似した文字列を検索します。
        /// </summary>
        internal static string Current3 {
            get {
                return ResourceManager.GetString("Current3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   周波数[Hz] に類似した文字列を検索します。
        /// </summary>
        internal static string Frequency {
            get {
                return ResourceManager.GetString("Frequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   力率 に類似した文字列を検索します。
        /// </summary>
        internal static string PowerFactor {
            get {
                return ResourceManager.GetString("PowerFactor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   逆流無効電力量[積算非リセット][kVarh] に類似した文字列を検索します。
        /// </summary>
        internal static string ReactiveEnergy_Export_NotResettable_kVarh {
            get {
                return ResourceManager.GetString("ReactiveEnergy_Export_NotResettable_kVarh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   逆流無効電力量[積算非リセット][Varh] に類似した文字列を検索します。
        /// </summary>
        internal static string ReactiveEnergy_Export_NotResettable_Varh {
            get {
                return ResourceManager.GetString("ReactiveEnergy_Export_NotResettable_Varh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   逆流無効電力量[積算リセット][kVarh] に類似した文字列を検索します。
        /// </summary>
        internal static string ReactiveEnergy_Export_Resettable_kVarh {
            get {
                return ResourceManager.GetString("ReactiveEnergy_Export_Resettable_kVarh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   逆流無効電力量[積算リセット][Varh] に類似した文字列を検索します。
        /// </summary>
        internal static string ReactiveEnergy_Export_Resettable_Varh {
            get {
                return ResourceManager.GetString("ReactiveEnergy_Export_Resettable_Varh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無効電力量[積算非リセット][kVarh] に類似した文字列を検索します。
        /// </summary>
        internal static string ReactiveEnergy_Import_NotResettable_kVarh {
            get {
                return ResourceManager.GetString("ReactiveEnergy_Import_NotResettable_kVarh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無効電力量[積算非リセット][Varh] に類似した文字列を検索します。
        /// </summary>
        internal static string ReactiveEnergy_Import_NotResettable_Varh {
            get {
                return ResourceManager.GetString("ReactiveEnergy_Import_NotResettable_Varh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無効電力量[積算リセット][kVarh] に類似した文字列を検索します。
        /// </summary>
        internal static string ReactiveEnergy_Import_Resettable_kVarh {
            get {
                return ResourceManager.GetString("ReactiveEnergy_Import_Resettable_kVarh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無効電力量[積算リセット][Varh] に類似した文字列を検索します。
        /// </summary>
        internal static string ReactiveEnergy_Import_Resettable_Varh {
            get {
                return ResourceManager.GetString("ReactiveEnergy_Import_Resettable_Varh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無効電力[var] に類似した文字列を検索します。
        /// </summary>
        internal static string ReactivePower {
            get {
                return ResourceManager.GetString("ReactivePower", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T1 有効電力量[積算非リセット][kWh] に類似した文字列を検索します。
        /// </summary>
        internal static string T1ActiveEnergy_Import_NotResettable_kWh {
            get {
                return ResourceManager.GetString("T1ActiveEnergy_Import_NotResettable_kWh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T1 有効電力量[積算非リセット][Wh] に類似した文字列を検索します。
        /// </summary>
        internal static string T1ActiveEnergy_Import_NotResettable_Wh {
            get {
                return ResourceManager.GetString("T1ActiveEnergy_Import_NotResettable_Wh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T1 有効電力量[積算リセット][kWh] に類似した文字列を検索します。
        /// </summary>
        internal static string T1ActiveEnergy_Import_Resettable_kWh {
            get {
                return ResourceManager.GetString("T1ActiveEnergy_Import_Resettable_kWh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T1 有効電力量[積算リセット][Wh] に類似した文字列を検索します。
        /// </summary>
        internal static string T1ActiveEnergy_Import_Resettable_Wh {
            get {
                return ResourceManager.GetString("T1ActiveEnergy_Import_Resettable_Wh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T2 有効電力量[積算非リセット][kWh] に類似した文字列を検索します。
        /// </summary>
        internal static string T2ActiveEnergy_Import_NotResettable_kWh {
            get {
                return ResourceManager.GetString("T2ActiveEnergy_Import_NotResettable_kWh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T2 有効電力量[積算非リセット][Wh] に類似した文字列を検索します。
        /// </summary>
        internal static string T2ActiveEnergy_Import_NotResettable_Wh {
            get {
                return ResourceManager.GetString("T2ActiveEnergy_Import_NotResettable_Wh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T2 有効電力量[積算リセット][kWh] に類似した文字列を検索します。
        /// </summary>
        internal static string T2ActiveEnergy_Import_Resettable_kWh {
            get {
                return ResourceManager.GetString("T2ActiveEnergy_Import_Resettable_kWh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T2 有効電力量[積算リセット][Wh] に類似した文字列を検索します。
        /// </summary>
        internal static string T2ActiveEnergy_Import_Resettable_Wh {
            get {
                return ResourceManager.GetString("T2ActiveEnergy_Import_Resettable_Wh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T3 有効電力量[積算非リセット][kWh] に類似した文字列を検索します。
        /// </summary>
        internal static string T3ActiveEnergy_Import_NotResettable_kWh {
            get {
                return ResourceManager.GetString("T3ActiveEnergy_Import_NotResettable_kWh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T3 有効電力量[積算非リセット][Wh] に類似した文字列を検索します。
        /// </summary>
        internal static string T3ActiveEnergy_Import_NotResettable_Wh {
            get {
                return ResourceManager.GetString("T3ActiveEnergy_Import_NotResettable_Wh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T3 有効電力量[積算リセット][kWh] に類似した文字列を検索します。
        /// </summary>
        internal static string T3ActiveEnergy_Import_Resettable_kWh {
            get {
                return ResourceManager.GetString("T3ActiveEnergy_Import_Resettable_kWh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T3 有効電力量[積算リセット][Wh] に類似した文字列を検索します。
        /// </summary>
        internal static string T3ActiveEnergy_Import_Resettable_Wh {
            get {
                return ResourceManager.GetString("T3ActiveEnergy_Import_Resettable_Wh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T4 有効電力量[積算非リセット][kWh] に類似した文字列を検索します。
        /// </summary>
        internal static string T4ActiveEnergy_Import_NotResettable_kWh {
            get {
                return ResourceManager.GetString("T4ActiveEnergy_Import_NotResettable_kWh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T4 有効電力量[積算非リセット][Wh] に類似した文字列を検索します。
        /// </summary>
        internal static string T4ActiveEnergy_Import_NotResettable_Wh {
            get {
                return ResourceManager.GetString("T4ActiveEnergy_Import_NotResettable_Wh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T4 有効電力量[積算リセット][kWh] に類似した文字列を検索します。
        /// </summary>
        internal static string T4ActiveEnergy_Import_Resettable_kWh {
            get {
                return ResourceManager.GetString("T4ActiveEnergy_Import_Resettable_kWh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   T4 有効電力量[積算リセット][Wh] に類似した文字列を検索します。
        /// </summary>
        internal static string T4ActiveEnergy_Import_Resettable_Wh {
            get {
                return ResourceManager.GetString("T4ActiveEnergy_Import_Resettable_Wh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   電圧[1ch][V] に類似した文字列を検索します。
        /// </summary>
        internal static string Voltage1 {
            get {
                return ResourceManager.GetString("Voltage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   線間電圧[1-2ch][V] に類似した文字列を検索します。
        /// </summary>
        internal static string Voltage1to2 {
            get {
                return ResourceManager.GetString("Voltage1to2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   線間電圧[1-3ch][V] に類似した文字列を検索します。
        /// </summary>
        internal static string Voltage1to3 {
            get {
                return ResourceManager.GetString("Voltage1to3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   電圧[2ch][V] に類似した文字列を検索します。
        /// </summary>
        internal static string Voltage2 {
            get {
                return ResourceManager.GetString("Voltage2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   線間電圧[2-3ch][V] に類似した文字列を検索します。
        /// </summary>
        internal static string Voltage2to3 {
            get {
                return ResourceManager.GetString("Voltage2to3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   電圧[3ch][V] に類似した文字列を検索します。
        /// </summary>
        internal static string Voltage3 {
            get {
                return ResourceManager.GetString("Voltage3", resourceCulture);
            }
        }
    }
}
