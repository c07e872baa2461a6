/*
 * Builds the lists of measurement definitions for a KM device and maps existing features back to
 * them. Each KmMeasurements pairs a display name with a FeatureSymbol and a number. The Get
 * methods build these lists from the wiring type and the on/off state of circuits B to D. The
 * Convert extension methods rebuild KmMeasurements from IFeatures by matching names, and they must
 * hand out the same number for each name as the Get methods do. The remaining methods sort
 * features by their symbol strings to choose decimal places, default logging and change
 * calculation. The only shared state is the set of static readonly symbol strings.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.Properties;
using static DDTool.Domain.MonitoringDevice.KM.KmFeaturesSource;
using DDTool.Domain.MonitoringDevice.KM.Settings;
using KmValueProps = DDTool.Domain.Properties.KmMeasurementValuesResources;

namespace DDTool.Domain.MonitoringDevice.KM;

public static class KmFeaturesSource {
    /// <summary>
    /// Symbol body strings that are compared by equality or Contains in GetDecimalPlace,
    /// IsDefaultLoggingTarget and IsChangeCalculationTarget. Changing a value here changes both the
    /// symbols that are built and how they are later sorted.
    /// </summary>
    internal static readonly string Voltage = "V";
    internal static readonly string Current = "I";
    internal static readonly string Power = "P";
    internal static readonly string PowerFactor = "PF";
    public static readonly string Frequency = "FREQ";
    internal static readonly string ActiveEnergy = "ActE";
    internal static readonly string ReactiveEnergy = "ReactE";
    internal static readonly string CTRP = "CTRP";
    internal static readonly string Conv = "Conv";

    /// <summary>
    /// Subscripts that are kept as fields, unlike the other subscript literals, because
    /// GetOtherMeasurements builds symbols with them and IsDefaultLoggingTarget compares
    /// Symbol.Subscript against them. The two places stay in step only while both use these fields.
    /// </summary>
    private static readonly string import_Resettable_Wh = "Imp_Res_Wh";
    private static readonly string export_Resettable_Wh = "Exp_Res_Wh";
    private static readonly string import_Resettable_kWh = "Imp_Res_kWh";
    private static readonly string export_Resettable_kWh = "Exp_Res_kWh";

    /// <summary>
    /// Returns voltage definitions chosen by wiring type: _3P4W gives six entries (RN, SN, TN, RS,
    /// RT, ST), the single-phase two-wire types give only RN, the single-phase three-wire types
    /// give RN, TN and RT, and _3P3W gives only the three pair entries RS, RT and ST. Any other
    /// wiring type returns an empty list. Every entry uses 1 as the last FeatureSymbol argument.
    /// </summary>
    public static List<KmMeasurements> GetVoltageMeasurements(PhaseAndWireTypes phaseAndWireType) {
        List<KmMeasurements> wokingFeatureProps = new List<KmMeasurements>();

        if (phaseAndWireType == PhaseAndWireTypes._3P4W) {
            // The numbers 0, 2, 4, 20, 22 and 24 are repeated in ConvertToVoltageMeasurements for
            // the same resource names. A change here must be made there as well.
            wokingFeatureProps.Add(new KmMeasurements(KmValueProps.Voltage1, new FeatureSymbol(Voltage, "RN", "", 1), 0));
            wokingFeatureProps.Add(new KmMeasurements(KmValueProps.Voltage2, new FeatureSymbol(Voltage, "SN", "", 1), 2));
            wokingFeatureProps.Add(new KmMeasurements(KmValueProps.Voltage3, new FeatureSymbol(Voltage, "TN", "", 1), 4));
            wokingFeatureProps.Add(new KmMeasurements(KmValueProps.Voltage1to2, new FeatureSymbol(Voltage, "RS", "", 1), 20));
            wokingFeatureProps.Add(new KmMeasurements(KmValueProps.Voltage1to3, new FeatureSymbol(Voltage, "RT", "", 1), 22));
            wokingFeatureProps.Add(new KmMeasurements(KmValueProps.Voltage2to3, new FeatureSymbol(Voltage, "ST", "", 1), 24));
        }
        else if (phaseAndWireType == PhaseAndWireTypes._1P2W
            || phaseAndWireType == PhaseAndWireTypes._1P2W2) {
            wokingFeatureProps.Add(new KmMeasurements(KmValueProps.Voltage1, new FeatureSymbol(Voltage, "RN", "", 1), 0));
        }
        else if (phaseAndWireType == PhaseAndWireTypes._1P3W
            || phaseAndWireType == PhaseAndWireTypes._1P3W2) {
            wokingFeatureProps.Add(new KmMeasurements(KmValueProps.Voltage1, new FeatureSymbol(Voltage, "RN", "", 1), 0));
            wokingFeatureProps.Add(new KmMeasurements(KmValueProps.Voltage3, new FeatureSymbol(Voltage, "TN", "", 1), 4));
            wokingFeatureProps.Add(new KmMeasurements(KmValueProps.Voltage1to3, new FeatureSymbol(Voltage, "RT", "", 1), 22));
        }
        else if (phaseAndWireType == PhaseAndWireTypes._3P3W) {
            wokingFeatureProps.Add(new KmMeasurements(KmValueProps.Voltage1to2, new FeatureSymbol(Voltage, "RS", "", 1), 20));
            wokingFeatureProps.Add(new KmMeasurements(KmValueProps.Voltage1to3, new FeatureSymbol(Voltage, "RT", "", 1), 22));
            wokingFeatureProps.Add(new KmMeasurements(KmValueProps.Voltage2to3, new FeatureSymbol(Voltage, "ST", "", 1), 24));
        }

        return wokingFeatureProps;
    }

    /// <summary>
    /// 電流(A)のFeature定義をPhaseAndWireTypeをもとに取得
    /// </summary>
    public static List<KmMeasurements> GetCurrentMeasurements(PhaseAndWireTypes phaseAndWireType, CircuitOnOff circuitBOnOff, CircuitOnOff circuitCOnOff, CircuitOnOff circuitDOnOff) {
        // Each tuple is skipped when Item2 is false or Item3 is null. Item1 is compared against
        // the circuit letters "A" to "D", and Item3 supplies the last FeatureSymbol argument.
        var validCircuitInfo = Km.GetValidCircuitInfos(phaseAndWireType);
        List<KmMeasurements> wokingFeatureProps = new List<KmMeasurements>();
        foreach (var info in validCircuitInfo) {
            if (info.Item2 is false) {
                continue;
            }
            if (!info.Item3.HasValue) {
                continue;
            }
            // If Item1 is none of "A" to "D", circuitName stays empty and the entry is still
            // added, so its name starts with a single space.
            string circuitName = string.Empty;
            if (info.Item1 == "A") {
                circuitName = Resources.CircuitA;
            }
            else if (info.Item1 == "B") {
                // Circuit A has no on/off parameter, so it is included whenever its tuple passes
                // the two checks above. Only B, C and D can be switched off by the caller.
                if (circuitBOnOff == CircuitOnOff.Off) {
                    continue;
                }
                circuitName = Resources.CircuitB;
            }
            else if (info.Item1 == "C") {
                if (circuitCOnOff == CircuitOnOff.Off) {
                    continue;
                }
                circuitName = Resources.CircuitC;
            }
            else if (info.Item1 == "D") {
                if (circuitDOnOff == CircuitOnOff.Off) {
                    continue;
                }
                circuitName = Resources.CircuitD;
            }

            // Every circuit gets the same numbers 6, 8 and 10. Entries from different circuits
            // differ only in the name prefix and in this value n.
            byte n = info.Item3.Value;
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.Current1, new FeatureSymbol(Current, "R", "", n), 6));
            // For the single-phase two-wire types each circuit contributes only its R current, and
            // the loop moves on to the next tuple.
            if (phaseAndWireType == PhaseAndWireTypes._1P2W
                || phaseAndWireType == PhaseAndWireTypes._1P2W2) {
                continue;
            }

            //1P3W,1P3W2の場合、R+Tが記録される
            //なので、SはNとして登録
            //1P3W2の場合、回路A以外は不正値なので登録しない
            string sCurSymbol = "S";
            if (phaseAndWireType == PhaseAndWireTypes._1P3W
                || phaseAndWireType == PhaseAndWireTypes._1P3W2) {
                sCurSymbol = "N";
                // The check runs after the R entry was added, so under _1P3W2 circuit A yields R,
                // N and T while circuit B yields only its R entry. Under _1P3W every qualifying
                // circuit yields R, N and T.
                if (phaseAndWireType == PhaseAndWireTypes._1P3W2 && info.Item1 != "A") {
                    continue;
                }
            }
            // The number 8 goes with the second current whether its subscript is "S" or "N", so
            // ConvertToCurrentMeasurements, which matches on the name, handles both the same way.
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.Current2, new FeatureSymbol(Current, sCurSymbol, "", n), 8));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.Current3, new FeatureSymbol(Current, "T", "", n), 10));
        }

        return wokingFeatureProps;
    }

    /// <summary>
    /// Uses the same circuit filtering as GetCurrentMeasurements and adds 41 entries per qualifying
    /// circuit, after a single frequency entry. For example, with circuits A and B both qualifying,
    /// the list holds 1 + 41 + 41 = 83 entries.
    /// </summary>
    public static List<KmMeasurements> GetOtherMeasurements(PhaseAndWireTypes phaseAndWireType, CircuitOnOff circuitBOnOff, CircuitOnOff circuitCOnOff, CircuitOnOff circuitDOnOff) {
        var validCircuitInfo = Km.GetValidCircuitInfos(phaseAndWireType);
        List<KmMeasurements> wokingFeatureProps = new List<KmMeasurements>();

        // Frequency is added once, with no circuit prefix and with 1 as the last argument, before
        // the loop. The list therefore holds at least this entry even when no circuit qualifies.
        wokingFeatureProps.Add(new KmMeasurements(KmValueProps.Frequency, new FeatureSymbol(Frequency, "", "", 1), 14));
        foreach (var info in validCircuitInfo) {
            if (info.Item2 is false) {
                continue;
            }
            if (!info.Item3.HasValue) {
                continue;
            }
            string circuitName = string.Empty;
            if (info.Item1 == "A") {
                circuitName = Resources.CircuitA;
            }
            else if (info.Item1 == "B") {
                if (circuitBOnOff == CircuitOnOff.Off) {
                    continue;
                }
                circuitName = Resources.CircuitB;
            }
            else if (info.Item1 == "C") {
                if (circuitCOnOff == CircuitOnOff.Off) {
                    continue;
                }
                circuitName = Resources.CircuitC;
            }
            else if (info.Item1 == "D") {
                if (circuitDOnOff == CircuitOnOff.Off) {
                    continue;
                }
                circuitName = Resources.CircuitD;
            }

            byte n = info.Item3.Value;
            // The numbers 12, 16 and 18 are shared with GetOtherLoggingMeasurements and
            // ConvertToOtherMeasurements for the same resource names.
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.PowerFactor, new FeatureSymbol(PowerFactor, "", "", n), 12));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ActivePower, new FeatureSymbol(Power, "act", "", n), 16));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ReactivePower, new FeatureSymbol(Power, "react", "", n), 18));
            // The energy entries fall into four groups of ten: non-resettable Wh/Varh from 512,
            // non-resettable kWh/kVarh from 544, resettable Wh/Varh from 576 and resettable
            // kWh/kVarh from 608. Within each group the number steps by 2.
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ActiveEnergy_Import_NotResettable_Wh, new FeatureSymbol(ActiveEnergy, "Imp_NotRes_Wh", "", n), 512));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ActiveEnergy_Export_NotResettable_Wh, new FeatureSymbol(ActiveEnergy, "Exp_NotRes_Wh", "", n), 514));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ReactiveEnergy_Import_NotResettable_Varh, new FeatureSymbol(ReactiveEnergy, "Imp_NotRes_Varh", "", n), 516));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ReactiveEnergy_Export_NotResettable_Varh, new FeatureSymbol(ReactiveEnergy, "Exp_NotRes_Varh", "", n), 518));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.CumulativeTotalReactivePower_NotResettable_Varh, new FeatureSymbol(CTRP, "NotRes_Varh", "", n), 520));
            // Interpolation here and concatenation on the next lines give the same body form, such
            // as "T1ActE" and "T2ActE". These bodies are not equal to ActiveEnergy, so
            // GetDecimalPlace and IsDefaultLoggingTarget treat them differently from plain "ActE".
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T1ActiveEnergy_Import_NotResettable_Wh, new FeatureSymbol($"T1{ActiveEnergy}", "Imp_NotRes_Wh", "", n), 522));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T2ActiveEnergy_Import_NotResettable_Wh, new FeatureSymbol("T2" + ActiveEnergy, "Imp_NotRes_Wh", "", n), 524));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T3ActiveEnergy_Import_NotResettable_Wh, new FeatureSymbol("T3" + ActiveEnergy, "Imp_NotRes_Wh", "", n), 526));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T4ActiveEnergy_Import_NotResettable_Wh, new FeatureSymbol("T4" + ActiveEnergy, "Imp_NotRes_Wh", "", n), 528));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ActiveEnergy_Import_NotResettable_kWh, new FeatureSymbol(ActiveEnergy, "Imp_NotRes_kWh", "", n), 544));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ActiveEnergy_Export_NotResettable_kWh, new FeatureSymbol(ActiveEnergy, "Exp_NotRes_kWh", "", n), 546));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ReactiveEnergy_Import_NotResettable_kVarh, new FeatureSymbol(ReactiveEnergy, "Imp_NotRes_kVarh", "", n), 548));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ReactiveEnergy_Export_NotResettable_kVarh, new FeatureSymbol(ReactiveEnergy, "Exp_NotRes_kVarh", "", n), 550));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.CumulativeTotalReactivePower_NotResettable_kVarh, new FeatureSymbol(CTRP, "NotRes_kVarh", "", n), 552));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T1ActiveEnergy_Import_NotResettable_kWh, new FeatureSymbol($"T1{ActiveEnergy}", "Imp_NotRes_kWh", "", n), 554));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T2ActiveEnergy_Import_NotResettable_kWh, new FeatureSymbol("T2" + ActiveEnergy, "Imp_NotRes_kWh", "", n), 556));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T3ActiveEnergy_Import_NotResettable_kWh, new FeatureSymbol("T3" + ActiveEnergy, "Imp_NotRes_kWh", "", n), 558));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T4ActiveEnergy_Import_NotResettable_kWh, new FeatureSymbol("T4" + ActiveEnergy, "Imp_NotRes_kWh", "", n), 560));
            // These four resettable active-energy entries use the private subscript fields. That
            // is what lets IsDefaultLoggingTarget recognise them as default logging targets, while
            // the reactive and T1 to T4 resettable entries use literals and are not recognised.
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ActiveEnergy_Import_Resettable_Wh, new FeatureSymbol(ActiveEnergy, import_Resettable_Wh, "", n), 576));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ActiveEnergy_Export_Resettable_Wh, new FeatureSymbol(ActiveEnergy, export_Resettable_Wh, "", n), 578));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ReactiveEnergy_Import_Resettable_Varh, new FeatureSymbol(ReactiveEnergy, "Imp_Res_Varh", "", n), 580));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ReactiveEnergy_Export_Resettable_Varh, new FeatureSymbol(ReactiveEnergy, "Exp_Res_Varh", "", n), 582));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.CumulativeTotalReactivePower_Resettable_Varh, new FeatureSymbol(CTRP, "Res_Varh", "", n), 584));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T1ActiveEnergy_Import_Resettable_Wh, new FeatureSymbol($"T1{ActiveEnergy}", "Imp_Res_Wh", "", n), 586));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T2ActiveEnergy_Import_Resettable_Wh, new FeatureSymbol("T2" + ActiveEnergy, "Imp_Res_Wh", "", n), 588));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T3ActiveEnergy_Import_Resettable_Wh, new FeatureSymbol("T3" + ActiveEnergy, "Imp_Res_Wh", "", n), 590));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T4ActiveEnergy_Import_Resettable_Wh, new FeatureSymbol("T4" + ActiveEnergy, "Imp_Res_Wh", "", n), 592));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ActiveEnergy_Import_Resettable_kWh, new FeatureSymbol(ActiveEnergy, import_Resettable_kWh, "", n), 608));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ActiveEnergy_Export_Resettable_kWh, new FeatureSymbol(ActiveEnergy, export_Resettable_kWh, "", n), 610));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ReactiveEnergy_Import_Resettable_kVarh, new FeatureSymbol(ReactiveEnergy, "Imp_Res_kVarh", "", n), 612));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ReactiveEnergy_Export_Resettable_kVarh, new FeatureSymbol(ReactiveEnergy, "Exp_Res_kVarh", "", n), 614));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.CumulativeTotalReactivePower_Resettable_kVarh, new FeatureSymbol(CTRP, "Res_kVarh", "", n), 616));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T1ActiveEnergy_Import_Resettable_kWh, new FeatureSymbol($"T1{ActiveEnergy}", "Imp_Res_kWh", "", n), 618));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T2ActiveEnergy_Import_Resettable_kWh, new FeatureSymbol("T2" + ActiveEnergy, "Imp_Res_kWh", "", n), 620));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T3ActiveEnergy_Import_Resettable_kWh, new FeatureSymbol("T3" + ActiveEnergy, "Imp_Res_kWh", "", n), 622));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.T4ActiveEnergy_Import_Resettable_kWh, new FeatureSymbol("T4" + ActiveEnergy, "Imp_Res_kWh", "", n), 624));

            // The two Conv entries use the subscripts "1000" and "0.001". Their body Conv counts
            // as both a default logging target and a change calculation target.
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ConversionValue_1000times, new FeatureSymbol(Conv, "1000", "", n), 768));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ConversionValue_0_001times, new FeatureSymbol(Conv, "0.001", "", n), 770));
        }

        return wokingFeatureProps;
    }

    /// <summary>
    /// Uses the same circuit filtering as the other Get methods but adds only power factor and
    /// active power for each circuit. There is no frequency entry and there are no energy entries.
    /// The numbers 12 and 16 match GetOtherMeasurements.
    /// </summary>
    public static List<KmMeasurements> GetOtherLoggingMeasurements(PhaseAndWireTypes phaseAndWireType, CircuitOnOff circuitBOnOff, CircuitOnOff circuitCOnOff, CircuitOnOff circuitDOnOff) {
        var validCircuitInfo = Km.GetValidCircuitInfos(phaseAndWireType);
        List<KmMeasurements> wokingFeatureProps = new List<KmMeasurements>();

        foreach (var info in validCircuitInfo) {
            if (info.Item2 is false) {
                continue;
            }
            if (!info.Item3.HasValue) {
                continue;
            }
            string circuitName = string.Empty;
            if (info.Item1 == "A") {
                circuitName = Resources.CircuitA;
            }
            else if (info.Item1 == "B") {
                if (circuitBOnOff == CircuitOnOff.Off) {
                    continue;
                }
                circuitName = Resources.CircuitB;
            }
            else if (info.Item1 == "C") {
                if (circuitCOnOff == CircuitOnOff.Off) {
                    continue;
                }
                circuitName = Resources.CircuitC;
            }
            else if (info.Item1 == "D") {
                if (circuitDOnOff == CircuitOnOff.Off) {
                    continue;
                }
                circuitName = Resources.CircuitD;
            }

            byte n = info.Item3.Value;
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.PowerFactor, new FeatureSymbol(PowerFactor, "", "", n), 12));
            wokingFeatureProps.Add(new KmMeasurements(circuitName + " " + KmValueProps.ActivePower, new FeatureSymbol(Power, "act", "", n), 16));
        }

        return wokingFeatureProps;
    }

    /// <summary>
    /// Returns 0 for a null argument and for any body not listed. Voltage, frequency and power give
    /// 1, current gives 3 and power factor gives 2.
    /// </summary>
    public static int GetDecimalPlace(IFeatures? features) {
        if (features == null) {
            return 0;
        }
        // The comparison is exact equality, so energy bodies such as "ActE", "T1ActE" or "ReactE"
        // fall through and return 0.
        if (features.Symbol.Body == Voltage || features.Symbol.Body == Frequency || features.Symbol.Body == Power) {
            return 1;
        }
        else if (features.Symbol.Body == Current) {
            return 3;
        }
        else if (features.Symbol.Body == PowerFactor) {
            return 2;
        }

        return 0;
    }

    /// <summary>
    /// Unlike GetDecimalPlace, this method has no null check, so a null argument throws
    /// NullReferenceException when Symbol is read. Bodies compared by equality are accepted
    /// outright, and plain ActiveEnergy is accepted only with one of the four resettable
    /// subscripts.
    /// </summary>
    public static bool IsDefaultLoggingTarget(IFeatures features) {
        if (features.Symbol.Body == Voltage
            || features.Symbol.Body == Current
            || features.Symbol.Body == Frequency
            || features.Symbol.Body == PowerFactor
            || features.Symbol.Body == Power
            || features.Symbol.Body == Conv) {
            return true;
        }
        else if (features.Symbol.Body == ActiveEnergy) {
            // Example: body "ActE" with subscript "Imp_Res_kWh" returns true, and "ActE" with
            // "Imp_NotRes_Wh" returns false. Body "T1ActE" with "Imp_Res_Wh" also returns false,
            // because the body check above it uses equality.
            if (features.Symbol.Subscript == import_Resettable_Wh
                || features.Symbol.Subscript == export_Resettable_Wh
                || features.Symbol.Subscript == import_Resettable_kWh
                || features.Symbol.Subscript == export_Resettable_kWh) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Matches each feature name exactly against the six voltage resource names and rebuilds the
    /// entry with the resource text and the number GetVoltageMeasurements uses. Features with any
    /// other name, including prefixed names, are dropped. The result is a fully built List rather
    /// than a lazy sequence.
    /// </summary>
    public static IEnumerable<KmMeasurements> ConvertToVoltageMeasurements(this IEnumerable<IFeatures> features) {
        List<KmMeasurements> result = new();
        foreach (var f in features) {
            if (f.Name == KmMeasurementValuesResources.Voltage1) {
                result.Add(new KmMeasurements(KmMeasurementValuesResources.Voltage1, f.Symbol, 0));
            }
            else if (f.Name == KmMeasurementValuesResources.Voltage2) {
                result.Add(new KmMeasurements(KmMeasurementValuesResources.Voltage2, f.Symbol, 2));
            }
            else if (f.Name == KmMeasurementValuesResources.Voltage3) {
                result.Add(new KmMeasurements(KmMeasurementValuesResources.Voltage3, f.Symbol, 4));
            }
            else if (f.Name == KmMeasurementValuesResources.Voltage1to2) {
                result.Add(new KmMeasurements(KmMeasurementValuesResources.Voltage1to2, f.Symbol, 20));
            }
            else if (f.Name == KmMeasurementValuesResources.Voltage1to3) {
                result.Add(new KmMeasurements(KmMeasurementValuesResources.Voltage1to3, f.Symbol, 22));
            }
            else if (f.Name == KmMeasurementValuesResources.Voltage2to3) {
                result.Add(new KmMeasurements(KmMeasurementValuesResources.Voltage2to3, f.Symbol, 24));
            }
        }

        return result;
    }

    /// <summary>
    /// Matches by Contains rather than equality, because current names carry a circuit prefix such
    /// as CircuitA followed by a space. The original f.Name is kept, and features that match none
    /// of the three names are dropped.
    /// </summary>
    public static IEnumerable<KmMeasurements> ConvertToCurrentMeasurements(this IEnumerable<IFeatures> features) {
        List<KmMeasurements> result = new();
        foreach (var f in features) {
            // The first matching branch wins. If one current resource text were a substring of a
            // later one, features with the later name would be given the earlier number, so keep
            // this in mind when changing resource texts or the branch order.
            if (f.Name.Contains(KmMeasurementValuesResources.Current1)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 6));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.Current2)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 8));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.Current3)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 10));
            }
        }

        return result;
    }

    /// <summary>
    /// Assigns each feature the number GetOtherMeasurements uses for the resource name it contains,
    /// keeping f.Name unchanged. Features that match no branch are dropped from the returned list.
    /// </summary>
    public static IEnumerable<KmMeasurements> ConvertToOtherMeasurements(this IEnumerable<IFeatures> features) {
        List<KmMeasurements> result = new();
        foreach (var f in features) {
            // Frequency is tested first and power factor before active power, and the first
            // Contains match decides the number. Changing the branch order can change which number
            // a feature gets whenever one resource text is contained in another.
            if (f.Name.Contains(KmMeasurementValuesResources.Frequency)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 14));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.PowerFactor)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 12));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ActivePower)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 16));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ReactivePower)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 18));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ActiveEnergy_Import_NotResettable_Wh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 512));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ActiveEnergy_Export_NotResettable_Wh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 514));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ReactiveEnergy_Import_NotResettable_Varh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 516));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ReactiveEnergy_Export_NotResettable_Varh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 518));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.CumulativeTotalReactivePower_NotResettable_Varh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 520));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T1ActiveEnergy_Import_NotResettable_Wh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 522));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T2ActiveEnergy_Import_NotResettable_Wh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 524));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T3ActiveEnergy_Import_NotResettable_Wh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 526));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T4ActiveEnergy_Import_NotResettable_Wh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 528));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ActiveEnergy_Import_NotResettable_kWh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 544));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ActiveEnergy_Export_NotResettable_kWh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 546));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ReactiveEnergy_Import_NotResettable_kVarh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 548));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ReactiveEnergy_Export_NotResettable_kVarh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 550));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.CumulativeTotalReactivePower_NotResettable_kVarh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 552));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T1ActiveEnergy_Import_NotResettable_kWh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 554));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T2ActiveEnergy_Import_NotResettable_kWh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 556));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T3ActiveEnergy_Import_NotResettable_kWh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 558));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T4ActiveEnergy_Import_NotResettable_kWh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 560));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ActiveEnergy_Import_Resettable_Wh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 576));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ActiveEnergy_Export_Resettable_Wh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 578));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ReactiveEnergy_Import_Resettable_Varh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 580));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ReactiveEnergy_Export_Resettable_Varh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 582));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.CumulativeTotalReactivePower_Resettable_Varh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 584));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T1ActiveEnergy_Import_Resettable_Wh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 586));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T2ActiveEnergy_Import_Resettable_Wh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 588));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T3ActiveEnergy_Import_Resettable_Wh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 590));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T4ActiveEnergy_Import_Resettable_Wh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 592));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ActiveEnergy_Import_Resettable_kWh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 608));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ActiveEnergy_Export_Resettable_kWh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 610));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ReactiveEnergy_Import_Resettable_kVarh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 612));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ReactiveEnergy_Export_Resettable_kVarh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 614));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.CumulativeTotalReactivePower_Resettable_kVarh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 616));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T1ActiveEnergy_Import_Resettable_kWh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 618));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T2ActiveEnergy_Import_Resettable_kWh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 620));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T3ActiveEnergy_Import_Resettable_kWh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 622));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.T4ActiveEnergy_Import_Resettable_kWh)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 624));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ConversionValue_1000times)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 768));
            }
            else if (f.Name.Contains(KmMeasurementValuesResources.ConversionValue_0_001times)) {
                result.Add(new KmMeasurements(f.Name, f.Symbol, 770));
            }
        }

        return result;
    }

    /// <summary>
    /// Uses Contains for the two energy bodies, so "ActE" and the tariff bodies "T1ActE" to
    /// "T4ActE" all return true. ReactiveEnergy is tested separately because the match is
    /// case-sensitive and "ReactE" does not contain "ActE". CTRP and Conv need exact equality, and
    /// every other body, such as voltage or power, returns false.
    /// </summary>
    public static bool IsChangeCalculationTarget(IFeatures features) {
        return features.Symbol.Body.Contains(ActiveEnergy)
            || features.Symbol.Body.Contains(ReactiveEnergy)
            || features.Symbol.Body == CTRP
            || features.Symbol.Body == Conv;
    }

}
