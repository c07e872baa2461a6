/*
 * Builds the lists of K7ddFeatures used for reading and storing current values and for feature
 * alarms. Each entry pairs a resource display name, a FeatureSymbol assembled from the string
 * fields plus a phase text, and a fixed number: voltage kinds 0–5, current kinds 6–10, current
 * harmonics 11–135, current THD 136, and power, power factor and frequency 137–141. The public
 * builders take a WiringMethods value, and only _3P3W2M and _3P4W get phases 2 and 3 of current
 * features and the power entries, while GetVoltageFeatures emits all three phases for any wiring.
 * The three extension methods go the other way: they match generic IFeatures by name and attach
 * the same numbers, so any renumbering must be made on both sides. Private helpers supply the
 * phase text for a wiring method and index, and generate harmonic names and subscripts for orders
 * 0.5 to 63; no method here writes shared state, so calls need no particular order.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.Measurement;
using DDTool.Domain.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// K7DDの特徴量データを取得するためのクラス
    /// </summary>
    public static class K7ddFeaturesSource
    {
        /// <summary>
        /// Symbol parts shared by every FeatureSymbol built here: the first five name the quantity
        /// and the rest name the measure, so a voltage RMS symbol is built from Voltage and RMS;
        /// Frequency is the only public one.
        /// </summary>
        internal static string Voltage = "V";
        internal static string Current = "I";
        internal static string Power = "P";
        internal static string PowerFactor = "PF";
        public static string Frequency = "FREQ";
        internal static string RMS = "RMS";
        internal static string PeakPlus = "Peak+";
        internal static string PeakMinus = "Peak-";
        internal static string Unbalance = "Unb";
        internal static string Fundamental = "Fnd";
        internal static string THD = "THD";
        internal static string Active = "Act";
        internal static string Reactive = "React";
        internal static string Apparent = "Aprnt";
        //現在値取得・保存用↓↓↓

        /// <summary>
        /// 特定の結線方式に合わせたK7ddFeatures型(特徴量の種類、特徴量)の電圧特徴量データを生成して返す
        /// </summary>
        /// <param name="wiringMethod">結線方式</param>
        /// <returns>特徴量のリスト</returns>
        public static List<K7ddFeatures> GetVoltageFeatures(WiringMethods wiringMethod)
        {
            // For _3P3W2M the three texts are RS, ST and TR, for _3P4W they are R, S and T, and
            // for any other wiring method all three are empty, yet every phase entry below is
            // still added, so the list always has 16 entries.
            var index1 = GetVolategeFeaturesIndexText(wiringMethod, 1);
            var index2 = GetVolategeFeaturesIndexText(wiringMethod, 2);
            var index3 = GetVolategeFeaturesIndexText(wiringMethod, 3);
            // The last argument groups entries by kind: 0 RMS, 1 Peak+, 2 Peak-, 3 unbalance, 4
            // fundamental, 5 THD. ConvertVoltageFeaturesTo assigns the same numbers by name, so
            // both must change together; unbalance has a single entry with no phase text and
            // position 1.
            return new List<K7ddFeatures>()
            {
                new K7ddFeatures(FeaturesResources.V_RMS,new FeatureSymbol(Voltage, RMS, index1, 1),0),
                new K7ddFeatures(FeaturesResources.V_RMS,new FeatureSymbol(Voltage, RMS, index2, 2),0),
                new K7ddFeatures(FeaturesResources.V_RMS,new FeatureSymbol(Voltage, RMS, index3, 3),0),

                new K7ddFeatures(FeaturesResources.V_PeakPlus,new FeatureSymbol(Voltage, PeakPlus, index1,1),1),
                new K7ddFeatures(FeaturesResources.V_PeakPlus,new FeatureSymbol(Voltage, PeakPlus, index2,2),1),
                new K7ddFeatures(FeaturesResources.V_PeakPlus,new FeatureSymbol(Voltage, PeakPlus, index3,3),1),

                new K7ddFeatures(FeaturesResources.V_PeakMinus,new FeatureSymbol(Voltage, PeakMinus, index1,1),2),
                new K7ddFeatures(FeaturesResources.V_PeakMinus,new FeatureSymbol(Voltage, PeakMinus, index2,2),2),
                new K7ddFeatures(FeaturesResources.V_PeakMinus,new FeatureSymbol(Voltage, PeakMinus, index3,3),2),

                new K7ddFeatures(FeaturesResources.V_Unb,new FeatureSymbol(Voltage, Unbalance, null,1),3),

                new K7ddFeatures(FeaturesResources.V_Fnd,new FeatureSymbol(Voltage, Fundamental, index1,1),4),
                new K7ddFeatures(FeaturesResources.V_Fnd,new FeatureSymbol(Voltage, Fundamental, index2,2),4),
                new K7ddFeatures(FeaturesResources.V_Fnd,new FeatureSymbol(Voltage, Fundamental, index3,3),4),

                new K7ddFeatures(FeaturesResources.V_THD,new FeatureSymbol(Voltage, THD, index1,1),5),
                new K7ddFeatures(FeaturesResources.V_THD,new FeatureSymbol(Voltage, THD, index2,2),5),
                new K7ddFeatures(FeaturesResources.V_THD,new FeatureSymbol(Voltage, THD, index3,3),5)
            };
        }

        /// <summary>
        /// 特定の結線方式に合わせたK7ddFeatures型(特徴量の種類、特徴量)の電流特徴量データを生成して返す
        /// </summary>
        /// <param name="wiringMethod">結線方式</param>
        /// <returns>特徴量のリスト</returns>
        public static List<K7ddFeatures> GetCurrentFeatures(WiringMethods wiringMethod)
        {
            // Current texts are R, S and T for both three-phase methods, Ch1 for index 1 only
            // under SinglePaseCurrent, and empty otherwise.
            var index1 = GetCurrentFeaturesIndexText(wiringMethod, 1);
            var index2 = GetCurrentFeaturesIndexText(wiringMethod, 2);
            var index3 = GetCurrentFeaturesIndexText(wiringMethod, 3);
            var list = new List<K7ddFeatures>();
            list.Add(new K7ddFeatures(FeaturesResources.I_RMS, new FeatureSymbol(Current, RMS, index1, 1), 6));
            // Phases 2 and 3 appear only for the two three-phase methods, and any other wiring
            // yields phase 1 of each kind. The same test is repeated before each kind so the list
            // stays grouped by kind and ordered by phase within each kind.
            if (wiringMethod == WiringMethods._3P3W2M || wiringMethod == WiringMethods._3P4W)
            {
                list.Add(new K7ddFeatures(FeaturesResources.I_RMS, new FeatureSymbol(Current, RMS, index2, 2), 6));
                list.Add(new K7ddFeatures(FeaturesResources.I_RMS, new FeatureSymbol(Current, RMS, index3, 3), 6));
            }
            list.Add(new K7ddFeatures(FeaturesResources.I_PeakPlus, new FeatureSymbol(Current, PeakPlus, index1, 1), 7));
            if (wiringMethod == WiringMethods._3P3W2M || wiringMethod == WiringMethods._3P4W)
            {
                list.Add(new K7ddFeatures(FeaturesResources.I_PeakPlus, new FeatureSymbol(Current, PeakPlus, index2, 2), 7));
                list.Add(new K7ddFeatures(FeaturesResources.I_PeakPlus, new FeatureSymbol(Current, PeakPlus, index3, 3), 7));
            }
            list.Add(new K7ddFeatures(FeaturesResources.I_PeakMinus, new FeatureSymbol(Current, PeakMinus, index1, 1), 8));
            if (wiringMethod == WiringMethods._3P3W2M || wiringMethod == WiringMethods._3P4W)
            {
                list.Add(new K7ddFeatures(FeaturesResources.I_PeakMinus, new FeatureSymbol(Current, PeakMinus, index2, 2), 8));
                list.Add(new K7ddFeatures(FeaturesResources.I_PeakMinus, new FeatureSymbol(Current, PeakMinus, index3, 3), 8));
            }
            // Unbalance is added for every wiring method, including single-phase current, as one
            // entry with no phase text.
            list.Add(new K7ddFeatures(FeaturesResources.I_Unb, new FeatureSymbol(Current, Unbalance, null, 1), 9));
            list.Add(new K7ddFeatures(FeaturesResources.I_Fnd, new FeatureSymbol(Current, Fundamental, index1, 1), 10));
            if (wiringMethod == WiringMethods._3P3W2M || wiringMethod == WiringMethods._3P4W)
            {
                list.Add(new K7ddFeatures(FeaturesResources.I_Fnd, new FeatureSymbol(Current, Fundamental, index2, 2), 10));
                list.Add(new K7ddFeatures(FeaturesResources.I_Fnd, new FeatureSymbol(Current, Fundamental, index3, 3), 10));
            }
            // Harmonics sit between fundamental (10) and THD (136) and take numbers 11 to 135. The
            // helper adds phases 2 and 3 when index2 and index3 are non-empty rather than testing
            // the wiring method, which matches the tests above because the current index text is
            // empty for them outside three-phase wiring.
            list.AddRange(GetHarmonicCurrentFeatureSymbols(index1, index2, index3));
            list.Add(new K7ddFeatures(FeaturesResources.I_THD, new FeatureSymbol(Current, THD, index1, 1), 136));
            if (wiringMethod == WiringMethods._3P3W2M || wiringMethod == WiringMethods._3P4W)
            {
                list.Add(new K7ddFeatures(FeaturesResources.I_THD, new FeatureSymbol(Current, THD, index2, 2), 136));
                list.Add(new K7ddFeatures(FeaturesResources.I_THD, new FeatureSymbol(Current, THD, index3, 3), 136));
            }
            return list;
        }

        /// <summary>
        /// 特定の結線方式に合わせたK7ddFeatures型(特徴量の種類、特徴量)の有効、皮相、無効、力率、周波数の特徴量データを生成して返す
        /// </summary>
        /// <param name="wiringMethod">結線方式</param>
        /// <returns>特徴量のリスト</returns>
        public static List<K7ddFeatures> GetOtherFeatures(WiringMethods wiringMethod)
        {
            // Active, reactive and apparent power and power factor (137–140) are added only for
            // three-phase wiring, each as one entry with no phase text; frequency (141) is always
            // added, so any other wiring gets a one-entry list.
            var list = new List<K7ddFeatures>();
            if (wiringMethod == WiringMethods._3P3W2M || wiringMethod == WiringMethods._3P4W)
            {
                list.Add(new K7ddFeatures(FeaturesResources.P_Act, new FeatureSymbol(Power, Active, null, 1), 137));
                list.Add(new K7ddFeatures(FeaturesResources.P_React, new FeatureSymbol(Power, Reactive, null,1), 138));
                list.Add(new K7ddFeatures(FeaturesResources.P_Aprnt, new FeatureSymbol(Power, Apparent, null,1), 139));
                list.Add(new K7ddFeatures(FeaturesResources.PF, new FeatureSymbol(PowerFactor, null, null, 1), 140));
            }
            list.Add(new K7ddFeatures(FeaturesResources.FREQ, new FeatureSymbol(Frequency,null,null,1), 141));
            return list;
        }

        /// <summary>
        /// 計測機器に依存しない電圧特徴量一覧に、K7DDで使用するインデックスを付加して返す
        /// </summary>
        /// <param name="features">計測機器に依存しない電圧特徴量一覧</param>
        /// <returns>K7DDのインデックスが付加された電圧特徴量一覧(種類)</returns>
        public static IEnumerable<K7ddFeatures> ConvertVoltageFeaturesTo(this IEnumerable<IFeatures> features)
        {
            // Entries keep the input order, a feature whose Name matches none of the voltage names
            // is dropped, and the Symbol is passed through unchanged, so the phase text comes from
            // the caller.
            var list = new List<K7ddFeatures>();
            foreach (var f in features)
            {
                if (f.Name == FeaturesResources.V_RMS)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.V_RMS,f.Symbol,0));
                }
                else if(f.Name == FeaturesResources.V_PeakPlus)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.V_PeakPlus, f.Symbol, 1));
                }
                else if(f.Name == FeaturesResources.V_PeakMinus)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.V_PeakMinus,f.Symbol, 2));
                }
                else if(f.Name == FeaturesResources.V_Unb)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.V_Unb, f.Symbol, 3));
                }
                else if(f.Name == FeaturesResources.V_Fnd)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.V_Fnd, f.Symbol, 4));
                }
                else if(f.Name == FeaturesResources.V_THD)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.V_THD, f.Symbol, 5));
                }
            }
            return list;
        }

        /// <summary>
        /// 計測機器に依存しない電流特徴量一覧に、K7DDで使用するインデックスを付加して返す
        /// </summary>
        /// <param name="features">計測機器に依存しない電流特徴量一覧</param>
        /// <returns>K7DDのインデックスが付加された電流特徴量一覧(種類)</returns>
        public static IEnumerable<K7ddFeatures> ConvertCurrentFeaturesTo(this IEnumerable<IFeatures> features)
        {
            // Names are tested in order, and I_2 and I_3 are checked before the general harmonic
            // test, so they get the fixed numbers 13 and 15 that GetHarmonicCurrentFeatureSymbols
            // gives orders 2 and 3.
            var list = new List<K7ddFeatures>();
            foreach (var f in features)
            {
                if (f.Name == FeaturesResources.I_RMS)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.I_RMS,f.Symbol,6));
                }
                else if(f.Name == FeaturesResources.I_PeakPlus)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.I_PeakPlus, f.Symbol, 7));
                }
                else if(f.Name == FeaturesResources.I_PeakMinus)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.I_PeakMinus,f.Symbol, 8));
                }
                else if(f.Name == FeaturesResources.I_Unb)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.I_Unb, f.Symbol, 9));
                }
                else if( f.Name == FeaturesResources.I_Fnd)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.I_Fnd,f.Symbol,10));
                }
                else if(f.Name == FeaturesResources.I_2)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.I_2,f.Symbol,13));
                }
                else if(f.Name == FeaturesResources.I_3)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.I_3, f.Symbol, 15));
                }
                else if(f.Name.Contains(FeaturesResources._Harmonic))
                {
                    // The order is parsed from the symbol's Subscript with the current culture,
                    // the same culture used when the order text is formatted; if it does not
                    // parse, nothing is added for this feature.
                    if(double.TryParse(f.Symbol.Subscript,out var order))
                    {
                        // The stored name is rebuilt from the parsed order instead of taking
                        // f.Name; only the Name part of the pair is used here.
                        var nameAndSubscript = CreateCurrentHarmonicNameAndSubscript(order);
                        // 0.5 is handled apart because the general formula below would give 12 + 1
                        // - 3 = 10, the fundamental's number, while 0.5 is numbered 11.
                        if (order == 0.5)
                        {
                            list.Add(new K7ddFeatures(nameAndSubscript.Name,f.Symbol,11));
                        }
                        else
                        {
                            // Works out to 9 + 2 × order, matching the counter in
                            // GetHarmonicCurrentFeatureSymbols where order 1 is skipped: 1.5 gives
                            // 12 + 3 - 3 = 12, 2.5 gives 14, and 63 gives 12 + 126 - 3 = 135. The
                            // cast truncates, so 1.7 gives 12 + 3 - 3 = 12.
                            var i = 12 + (int)(order / 0.5) - 3;
                            list.Add(new K7ddFeatures(nameAndSubscript.Name, f.Symbol, i));
                        }
                    }
                }
                else if(f.Name == FeaturesResources.I_THD)
                {
                    // THD takes the number right after the last harmonic (135).
                    list.Add(new K7ddFeatures(FeaturesResources.I_THD,f.Symbol,136));
                }

            }

            return list;
        }

        /// <summary>
        /// 計測機器に依存しない有効、皮相、無効、力率、周波数の一覧に、K7DDで使用するインデックスを付加して返す
        /// </summary>
        /// <param name="features">計測機器に依存しないその他特徴量一覧</param>
        /// <returns>K7DDのインデックスが付加されたその他特徴量一覧(種類)</returns>
        public static IEnumerable<K7ddFeatures> ConvertOtherFeaturesTo(this IEnumerable<IFeatures> features)
        {
            // Same name-to-number mapping as GetOtherFeatures; unmatched names are dropped and
            // input order is kept.
            var list = new List<K7ddFeatures>();
            foreach (var f in features)
            {
                if (f.Name == FeaturesResources.P_Act)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.P_Act, f.Symbol, 137));
                }
                else if (f.Name == FeaturesResources.P_React)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.P_React, f.Symbol, 138));
                }
                else if (f.Name == FeaturesResources.P_Aprnt)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.P_Aprnt, f.Symbol, 139));
                }
                else if (f.Name == FeaturesResources.PF)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.PF, f.Symbol, 140));
                }
                else if(f.Name == FeaturesResources.FREQ)
                {
                    list.Add(new K7ddFeatures(FeaturesResources.FREQ, f.Symbol, 141));
                }
            }
            return list;
        }

        //現在値取得・保存用↑↑↑

        //特徴量アラーム用↓↓↓

        /// <summary>
        /// 特徴量アラーム。結線方式に合わせた標準の特徴量アラーム一覧を作成する
        /// </summary>
        /// <param name="wiringMethod">結線方式</param>
        /// <returns>特徴量一覧</returns>
        public static List<K7ddFeatures> GetDefaultAlarmFeatures(WiringMethods wiringMethod)
        {
            // Unlike GetVoltageFeatures, voltage entries here are limited to RMS, fundamental and
            // THD, and are added only for the three-phase methods; peaks and unbalance are left
            // out.
            var list = new List<K7ddFeatures>();
            var i1 = GetVolategeFeaturesIndexText(wiringMethod, 1);
            var i2 = GetVolategeFeaturesIndexText(wiringMethod, 2);
            var i3 = GetVolategeFeaturesIndexText(wiringMethod, 3);

            if (wiringMethod == WiringMethods._3P3W2M || wiringMethod== WiringMethods._3P4W)
            {
                list.Add(new K7ddFeatures(FeaturesResources.V_RMS, new FeatureSymbol(Voltage, RMS, i1, 1), 0));
                list.Add(new K7ddFeatures(FeaturesResources.V_RMS, new FeatureSymbol(Voltage, RMS, i2, 2), 0));
                list.Add(new K7ddFeatures(FeaturesResources.V_RMS, new FeatureSymbol(Voltage, RMS, i3, 3), 0));

                list.Add(new K7ddFeatures(FeaturesResources.V_Fnd, new FeatureSymbol(Voltage, Fundamental, i1, 1), 4));
                list.Add(new K7ddFeatures(FeaturesResources.V_Fnd, new FeatureSymbol(Voltage, Fundamental, i2, 2), 4));
                list.Add(new K7ddFeatures(FeaturesResources.V_Fnd, new FeatureSymbol(Voltage, Fundamental, i3, 3), 4));

                list.Add(new K7ddFeatures(FeaturesResources.V_THD, new FeatureSymbol(Voltage, THD, i1, 1), 5));
                list.Add(new K7ddFeatures(FeaturesResources.V_THD, new FeatureSymbol(Voltage, THD, i2, 2), 5));
                list.Add(new K7ddFeatures(FeaturesResources.V_THD, new FeatureSymbol(Voltage, THD, i3, 3), 5));
            }
            // The same three variables are reassigned with current texts before current entries
            // are built; under _3P3W2M the voltage texts are RS, ST and TR but current entries
            // need R, S and T.
            i1 = GetCurrentFeaturesIndexText(wiringMethod, 1);
            i2 = GetCurrentFeaturesIndexText(wiringMethod, 2);
            i3 = GetCurrentFeaturesIndexText(wiringMethod, 3);

            // Current RMS, fundamental and THD follow the same phase rule as GetCurrentFeatures;
            // peaks, unbalance and harmonics are not included.
            list.Add(new K7ddFeatures(FeaturesResources.I_RMS, new FeatureSymbol(Current, RMS, i1, 1), 6));
            if (wiringMethod == WiringMethods._3P3W2M || wiringMethod == WiringMethods._3P4W)
            {
                list.Add(new K7ddFeatures(FeaturesResources.I_RMS, new FeatureSymbol(Current, RMS, i2, 2), 6));
                list.Add(new K7ddFeatures(FeaturesResources.I_RMS, new FeatureSymbol(Current, RMS, i3, 3), 6));
            }
            list.Add(new K7ddFeatures(FeaturesResources.I_Fnd, new FeatureSymbol(Current, Fundamental, i1, 1), 10));
            if (wiringMethod == WiringMethods._3P3W2M || wiringMethod == WiringMethods._3P4W)
            {
                list.Add(new K7ddFeatures(FeaturesResources.I_Fnd, new FeatureSymbol(Current, Fundamental, i2, 2), 10));
                list.Add(new K7ddFeatures(FeaturesResources.I_Fnd, new FeatureSymbol(Current, Fundamental, i3, 3), 10));
            }

            list.Add(new K7ddFeatures(FeaturesResources.I_THD, new FeatureSymbol(Current, THD, i1, 1), 136));
            if (wiringMethod == WiringMethods._3P3W2M || wiringMethod == WiringMethods._3P4W)
            {
                list.Add(new K7ddFeatures(FeaturesResources.I_THD, new FeatureSymbol(Current, THD, i2, 2), 136));
                list.Add(new K7ddFeatures(FeaturesResources.I_THD, new FeatureSymbol(Current, THD, i3, 3), 136));
            }
            // Only active power and power factor are included for three-phase wiring, without
            // reactive and apparent power; frequency closes the list for every wiring.
            if (wiringMethod == WiringMethods._3P3W2M || wiringMethod == WiringMethods._3P4W)
            {
                list.Add(new K7ddFeatures(FeaturesResources.P_Act, new FeatureSymbol(Power, Active, null, 1), 137));
                list.Add(new K7ddFeatures(FeaturesResources.PF, new FeatureSymbol(PowerFactor, null, null, 1), 140));
            }
            list.Add(new K7ddFeatures(FeaturesResources.FREQ, new FeatureSymbol(Frequency, null, null, 1), 141));
            return list;
        }

        /// <summary>
        /// 基本的に全てのチャンネルに設定されるであろう特徴量アラームを作成する
        /// </summary>
        /// <param name="wiringMethod">結線方式</param>
        /// <returns>特徴量一覧</returns>
        public static List<K7ddFeatures> GetBasicLoggingFeatures(WiringMethods wiringMethod)
        {
            // One entry per kind, always phase 1: voltage RMS for three-phase wiring, current RMS
            // and THD always, active power for three-phase, and frequency always. For
            // SinglePaseCurrent this gives current RMS and THD with phase text Ch1, then
            // frequency.
            var list = new List<K7ddFeatures>();
            var i1 = GetVolategeFeaturesIndexText(wiringMethod, 1);
            if (wiringMethod == WiringMethods._3P3W2M || wiringMethod == WiringMethods._3P4W)
            {
                list.Add(new K7ddFeatures(FeaturesResources.V_RMS, new FeatureSymbol(Voltage, RMS, i1, 1), 0));
            }
            // Reassigned to the current text so that under _3P3W2M the current entries get R
            // rather than the voltage pair RS.
            i1 = GetCurrentFeaturesIndexText(wiringMethod, 1);
            list.Add(new K7ddFeatures(FeaturesResources.I_RMS, new FeatureSymbol(Current, RMS, i1, 1), 6));
            list.Add(new K7ddFeatures(FeaturesResources.I_THD, new FeatureSymbol(Current, THD, i1, 1), 136));
            if (wiringMethod == WiringMethods._3P3W2M || wiringMethod == WiringMethods._3P4W)
            {
                list.Add(new K7ddFeatures(FeaturesResources.P_Act, new FeatureSymbol(Power, Active, null, 1), 137));
            }
            list.Add(new K7ddFeatures(FeaturesResources.FREQ, new FeatureSymbol(Frequency, null, null, 1), 141));

            return list;
        }

        //特徴量アラーム用↑↑↑

        //↓↓↓内部メソッドここから

        /// <summary>
        /// 結線方式と添え字の番号からK7DDブロック番号の末尾2桁に使われるインデックスを生成する
        /// </summary>
        /// <param name="wiringMethod">結線方式(型)</param>
        /// <param name="index">要素の添え字(int型)</param>
        /// <returns>末尾2桁に使われるインデックス文字列</returns>
        private static string GetVolategeFeaturesIndexText(WiringMethods wiringMethod, int index)
        {
            // _3P3W2M uses pairs of phase letters and _3P4W single letters; any other wiring
            // method, or an index outside 1 to 3, falls through to string.Empty, which callers use
            // as the phase text without error.
            if (wiringMethod == WiringMethods._3P3W2M)
            {
                if (index == 1)
                {
                    return "RS";
                }
                else if (index == 2)
                {
                    return "ST";
                }
                else if (index == 3)
                {
                    return "TR";
                }
            }
            else if(wiringMethod == WiringMethods._3P4W)
            {
                if (index == 1)
                {
                    return "R";
                }
                else if (index == 2)
                {
                    return "S";
                }
                else if (index == 3)
                {
                    return "T";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 結線方式と添え字の番号からK7DDブロック番号の末尾2桁に使われるインデックスを生成する
        /// </summary>
        /// <param name="wiringMethod">結線方式(型)</param>
        /// <param name="index">要素の添え字(int型)</param>
        /// <returns>末尾2桁に使われるインデックス文字列</returns>
        private static string GetCurrentFeaturesIndexText(WiringMethods wiringMethod, int index)
        {
            // Both three-phase methods share R, S and T. SinglePaseCurrent returns Ch1 only for
            // index 1, so indexes 2 and 3 come back empty, and GetHarmonicCurrentFeatureSymbols
            // relies on that empty text to leave out phases 2 and 3.
            if (wiringMethod == WiringMethods._3P3W2M || wiringMethod == WiringMethods._3P4W)
            {
                if (index == 1)
                {
                    return "R";
                }
                else if (index == 2)
                {
                    return "S";
                }
                else if (index == 3)
                {
                    return "T";
                }
            }
            else if (wiringMethod == WiringMethods.SinglePaseCurrent)
            {
                if (index == 1)
                {
                    return "Ch1";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 結線方式に合わせたI(n) 任意の次数の電流高調波の特徴量を生成する
        /// </summary>
        /// <param name="index1">K7DDブロック番号の末尾に使われるインデックス</param>
        /// <param name="index2">K7DDブロック番号の末尾に使われるインデックス</param>
        /// <param name="index3">K7DDブロック番号の末尾に使われるインデックス</param>
        /// <returns>0.5~63次のI(n)の特徴量</returns>
        private static List<K7ddFeatures> GetHarmonicCurrentFeatureSymbols(string index1, string index2, string index3)
        {
            var list = new List<K7ddFeatures>();
            // i counts emitted orders, so each order's number is 10 + i, running from 11 for 0.5
            // up to 135 for 63; ConvertCurrentFeaturesTo must reproduce this mapping.
            var i = 1;
            // Steps of 0.5 are exact in binary floating point, so the equality tests against 1, 2
            // and 3 below hold; the loop visits 126 values and emits 125 of them.
            for (var j = 0.5; j <= 63; j += 0.5)//全ての高調波要素を生成する
            {
                // Order 1 is skipped without advancing i, so 0.5 takes 11 and 1.5 takes 12.
                if (j == 1)
                {
                    continue;
                }

                string name;
                string subscript;
                // Orders 2 and 3 use their own resource names and plain subscripts instead of
                // generated ones, which keeps them matching the I_2 and I_3 tests in
                // ConvertCurrentFeaturesTo.
                if(j == 2)
                {
                    name = FeaturesResources.I_2;
                    subscript = "2";
                }
                else if (j == 3)
                {
                    name = FeaturesResources.I_3;
                    subscript = "3";
                }
                else
                {
                    var namAndSubscript = CreateCurrentHarmonicNameAndSubscript(j);
                    name = namAndSubscript.Name;
                    subscript = namAndSubscript.Subscript;
                }
                // Phase 1 is always added; index1 is itself empty for a wiring method that
                // GetCurrentFeaturesIndexText does not handle.
                list.Add(new K7ddFeatures(name, new FeatureSymbol(Current, subscript, index1, 1), 10 + i));
                // Either later index being empty means phase 1 only; i must still advance on this
                // path, otherwise every following order would reuse the same number.
                if (index2 == string.Empty || index3 == string.Empty)
                {
                    i++;//0.5ずつ進むため、+1加算する
                    continue;
                }

                list.Add(new K7ddFeatures(name, new FeatureSymbol(Current, subscript, index2, 2), 10 + i));
                list.Add(new K7ddFeatures(name, new FeatureSymbol(Current, subscript, index3, 3), 10 + i));

                i++;
            }

            return list;
        }

        /// <summary>
        /// 次数の小数点以下が0であった場合、末尾の0を削除して作成する。
        /// </summary>
        private static (string Name, string Subscript) CreateCurrentHarmonicNameAndSubscript(double order)
        {
            // N1 gives one decimal place in the current culture; if the last character is 0, N0 is
            // used instead, so 5.0 becomes 5 and 10.0 becomes 10 while 2.5 stays 2.5.
            var o = order.ToString("N1");
            if (o.TakeLast(1).Any(x => x == '0'))
            {
                o = order.ToString("N0");
            }
            // The name joins the I_ prefix resource, the order text and the harmonic suffix
            // resource; the same order text is returned as the subscript, which
            // ConvertCurrentFeaturesTo parses back into a number.
            var name = FeaturesResources.I_ + o + FeaturesResources._Harmonic;
            var subscript = o;
            return (name, subscript);
        }
    }
}
