/*
 * Models the decoded status words of a K6CM device: MainBodyStatus covers the unit itself, and one
 * MeasurementStatus subclass covers each measured quantity of the CI2, VB and IS models. Each type
 * can be built from a raw status word through its internal constructor or from individual flags
 * through its public constructor. The flag constructor starts from a zero word and sets each flag
 * at a fixed position in StatusBits, and the getters read those same positions back. Each type
 * also supplies a static list of localized labels in getter order for displaying the flags, and
 * MainBodyStatus additionally turns its error flags into a message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K6CM;

/// <summary>
/// Status of the unit itself. Bits 0 to 3 are error flags, bits 8, 9 and 12 to 15 are state flags,
/// and bits 4 to 7, 10 and 11 have no getter here. The getters are computed and carry no
/// [DataMember], so the data contract serializer does not write them.
/// </summary>
[DataContract(Namespace = "")]
public class MainBodyStatus : StatusBase
{
    /// <summary>
    /// Takes the raw word as a ushort, while the measurement statuses take a short.
    /// </summary>
    internal MainBodyStatus(ushort status)
        : base(status) { }

    /// <summary>
    /// MES CPU異常
    /// </summary>
    public bool MesCpuError
        => StatusBits.Get(0);

    /// <summary>
    /// MES CPUデータFlash異常
    /// </summary>
    public bool MesCpuDataFlashError
        => StatusBits.Get(1);

    /// <summary>
    /// Main CPU異常 
    /// </summary>
    public bool MainCpuError
        => StatusBits.Get(2);

    /// <summary>
    /// Main CPUデータFlash異常
    /// </summary>
    public bool MainCpuDataFlashError
        => StatusBits.Get(3);

    /// <summary>
    /// 累積計時状態
    /// </summary>
    public bool RunningTimeStatus
        => StatusBits.Get(8);

    /// <summary>
    /// 監視条件
    /// </summary>
    public bool MonitoringCondition
        => StatusBits.Get(9);

    /// <summary>
    /// トリガ入力
    /// </summary>
    public bool TriggerInput
        => StatusBits.Get(12);

    /// <summary>
    /// TR1
    /// </summary>
    public bool Tr1
        => StatusBits.Get(13);

    /// <summary>
    /// TR2
    /// </summary>
    public bool Tr2
        => StatusBits.Get(14);

    /// <summary>
    /// TR3
    /// </summary>
    public bool Tr3
        => StatusBits.Get(15);

    /// <summary>
    /// Every bit not set below stays zero because the base starts from (short)0. For example,
    /// passing only mesCpuError = true and tr3 = true sets bits 0 and 15.
    /// </summary>
    public MainBodyStatus(
        bool mesCpuError,
        bool mesCpuDataFlashError,
        bool mainCpuError,
        bool mainCpuDataFlashError,
        bool runningTimeStatus,
        bool monitoringCondition,
        bool triggerInput,
        bool tr1,
        bool tr2,
        bool tr3)
        :base((short)0)
    {
        StatusBits.Set(0, mesCpuError);
        StatusBits.Set(1, mesCpuDataFlashError);
        StatusBits.Set(2, mainCpuError);
        StatusBits.Set(3, mainCpuDataFlashError);
        StatusBits.Set(8, runningTimeStatus);
        StatusBits.Set(9, monitoringCondition);
        StatusBits.Set(12, triggerInput);
        StatusBits.Set(13, tr1);
        StatusBits.Set(14, tr2);
        StatusBits.Set(15, tr3);
    }

    /// <summary>
    /// Builds a message from the four error flags only, checked in bit order 0 to 3. Each set flag
    /// adds its label, a space and the Occurrence text. For example, with MesCpuError and
    /// MainCpuError set, the result is the MesCpuError entry, a blank line, then the MainCpuError
    /// entry. With no error flag set, the result is an empty string.
    /// </summary>
    public string GetErrorText()
    {
        var ret = string.Empty;

        if (MesCpuError)
        {
            ret = $"{Resources.MesCpuError} {Resources.Occurrence}";
        }

        if (MesCpuDataFlashError)
        {
            // The two line breaks are added only when text already exists, so the message never
            // begins with blank lines.
            if (string.IsNullOrEmpty(ret) == false)
            {
                ret += Environment.NewLine + Environment.NewLine;
            }
            ret += $"{Resources.MesCpuDataFlashError} {Resources.Occurrence}";
        }

        if (MainCpuError)
        {
            if (string.IsNullOrEmpty(ret) == false)
            {
                ret += Environment.NewLine + Environment.NewLine;
            }
            ret += $"{Resources.MainCpuError} {Resources.Occurrence}";
        }

        if (MainCpuDataFlashError)
        {
            if (string.IsNullOrEmpty(ret) == false)
            {
                ret += Environment.NewLine + Environment.NewLine;
            }
            ret += $"{Resources.MainCpuDataFlashError} {Resources.Occurrence}";
        }

        return ret;
    }

    /// <summary>
    /// Returns a new list of ten labels whose positions follow the getters, not the bit numbers.
    /// Indexes 0 to 3 are bits 0 to 3, indexes 4 and 5 are bits 8 and 9, and indexes 6 to 9 are
    /// bits 12 to 15. A caller pairing labels with flags relies on this order staying in step with
    /// the getters.
    /// </summary>
    public static IEnumerable<string> GetStatusDetailNames()
    {
        var statusDetailNames = new List<string>
        {
            Resources.MesCpuError,
            Resources.MesCpuDataFlashError,
            Resources.MainCpuError,
            Resources.MainCpuDataFlashError,
            Resources.RunningTimeStatus,
            Resources.MonitoringCondition,
            Resources.TriggerInput,
            Resources.Tr1,
            Resources.Tr2,
            Resources.Tr3,
        };

        return statusDetailNames;
    }
}

/// <summary>
/// Uses the inherited MeasurementStatus bit layout unchanged and adds only its own CI2 current
/// labels.
/// </summary>
[DataContract(Namespace = "")]
public class CurrentStatus : MeasurementStatus
{
    internal CurrentStatus(short status)
        : base(status) { }

    /// <summary>
    /// Sets the same positions that the inherited getters read (bits 0, 1, 4, 5, 8, 9, 12 and 13),
    /// starting from a zero word. Moving a bit here alone would make a getter report a different
    /// flag than the one passed in.
    /// </summary>
    public CurrentStatus(
        bool presentValueUnmeasuredState,
        bool presentValueInputError,
        bool maximumValueUnmeasuredState,
        bool maximumValueInputError,
        bool minimumValueUnmeasuredState,
        bool minimumValueInputError,
        bool individualAlarmResultWarning,
        bool individualAlarmResultCritical)
        : base(0)
    {
        StatusBits.Set(0, presentValueUnmeasuredState);
        StatusBits.Set(1, presentValueInputError);
        StatusBits.Set(4, maximumValueUnmeasuredState);
        StatusBits.Set(5, maximumValueInputError);
        StatusBits.Set(8, minimumValueUnmeasuredState);
        StatusBits.Set(9, minimumValueInputError);
        StatusBits.Set(12, individualAlarmResultWarning);
        StatusBits.Set(13, individualAlarmResultCritical);
    }

    /// <summary>
    /// Declared with new, so it hides rather than overrides the base list. A call through
    /// CurrentStatus gets these CI2 labels, while a call through MeasurementStatus still gets the
    /// generic ones. Index i pairs with bits 0, 1, 4, 5, 8, 9, 12 and 13 in turn.
    /// </summary>
    public static new IEnumerable<string> GetStatusDetailNames()
    {
        var statusDetailNames = new List<string>
        {
            Resources.CI2_CurrentPreUn,
            Resources.CI2_CurrentPreIn,
            Resources.CI2_CurrentMaxUn,
            Resources.CI2_CurrentMaxIn,
            Resources.CI2_CurrentMinUn,
            Resources.CI2_CurrentMinIn,
            Resources.CI2_CurrentIndWa,
            Resources.CI2_CurrentIndCr,
        };

        return statusDetailNames;
    }
}

/// <summary>
/// Same layout and constructors as CurrentStatus; only the label set differs, using the CI2
/// degradation level 1 labels.
/// </summary>
[DataContract(Namespace = "")]
public class DegradationLevel1Status : MeasurementStatus
{
    internal DegradationLevel1Status(short status)
        : base(status) { }

    public DegradationLevel1Status(
        bool presentValueUnmeasuredState,
        bool presentValueInputError,
        bool maximumValueUnmeasuredState,
        bool maximumValueInputError,
        bool minimumValueUnmeasuredState,
        bool minimumValueInputError,
        bool individualAlarmResultWarning,
        bool individualAlarmResultCritical)
        : base(0)
    {
        StatusBits.Set(0, presentValueUnmeasuredState);
        StatusBits.Set(1, presentValueInputError);
        StatusBits.Set(4, maximumValueUnmeasuredState);
        StatusBits.Set(5, maximumValueInputError);
        StatusBits.Set(8, minimumValueUnmeasuredState);
        StatusBits.Set(9, minimumValueInputError);
        StatusBits.Set(12, individualAlarmResultWarning);
        StatusBits.Set(13, individualAlarmResultCritical);
    }

    public static new IEnumerable<string> GetStatusDetailNames()
    {
        var statusDetailNames = new List<string>
        {
            Resources.CI2_Deg1PreUn,
            Resources.CI2_Deg1PreIn,
            Resources.CI2_Deg1MaxUn,
            Resources.CI2_Deg1MaxIn,
            Resources.CI2_Deg1MinUn,
            Resources.CI2_Deg1MinIn,
            Resources.CI2_Deg1IndWa,
            Resources.CI2_Deg1IndCr,
        };

        return statusDetailNames;
    }
}

/// <summary>
/// Same layout as CurrentStatus, labelled with the CI2 degradation level 2 labels.
/// </summary>
[DataContract(Namespace = "")]
public class DegradationLevel2Status : MeasurementStatus
{
    internal DegradationLevel2Status(short status)
        : base(status) { }

    public DegradationLevel2Status(
        bool presentValueUnmeasuredState,
        bool presentValueInputError,
        bool maximumValueUnmeasuredState,
        bool maximumValueInputError,
        bool minimumValueUnmeasuredState,
        bool minimumValueInputError,
        bool individualAlarmResultWarning,
        bool individualAlarmResultCritical)
        : base(0)
    {
        StatusBits.Set(0, presentValueUnmeasuredState);
        StatusBits.Set(1, presentValueInputError);
        StatusBits.Set(4, maximumValueUnmeasuredState);
        StatusBits.Set(5, maximumValueInputError);
        StatusBits.Set(8, minimumValueUnmeasuredState);
        StatusBits.Set(9, minimumValueInputError);
        StatusBits.Set(12, individualAlarmResultWarning);
        StatusBits.Set(13, individualAlarmResultCritical);
    }

    public static new IEnumerable<string> GetStatusDetailNames()
    {
        var statusDetailNames = new List<string>
        {
            Resources.CI2_Deg2PreUn,
            Resources.CI2_Deg2PreIn,
            Resources.CI2_Deg2MaxUn,
            Resources.CI2_Deg2MaxIn,
            Resources.CI2_Deg2MinUn,
            Resources.CI2_Deg2MinIn,
            Resources.CI2_Deg2IndWa,
            Resources.CI2_Deg2IndCr,
        };

        return statusDetailNames;
    }
}

/// <summary>
/// First of the four VB statuses; all share the eight-flag layout and differ only in their label
/// lists.
/// </summary>
[DataContract(Namespace = "")]
public class AccelerationStatus : MeasurementStatus
{
    internal AccelerationStatus(short status)
        : base(status) { }

    public AccelerationStatus(
        bool presentValueUnmeasuredState,
        bool presentValueInputError,
        bool maximumValueUnmeasuredState,
        bool maximumValueInputError,
        bool minimumValueUnmeasuredState,
        bool minimumValueInputError,
        bool individualAlarmResultWarning,
        bool individualAlarmResultCritical)
        : base(0)
    {
        StatusBits.Set(0, presentValueUnmeasuredState);
        StatusBits.Set(1, presentValueInputError);
        StatusBits.Set(4, maximumValueUnmeasuredState);
        StatusBits.Set(5, maximumValueInputError);
        StatusBits.Set(8, minimumValueUnmeasuredState);
        StatusBits.Set(9, minimumValueInputError);
        StatusBits.Set(12, individualAlarmResultWarning);
        StatusBits.Set(13, individualAlarmResultCritical);
    }

    public static new IEnumerable<string> GetStatusDetailNames()
    {
        var statusDetailNames = new List<string>
        {
            Resources.VB_AccelerationPreUn,
            Resources.VB_AccelerationPreIn,
            Resources.VB_AccelerationMaxUn,
            Resources.VB_AccelerationMaxIn,
            Resources.VB_AccelerationMinUn,
            Resources.VB_AccelerationMinIn,
            Resources.VB_AccelerationIndWa,
            Resources.VB_AccelerationIndCr,
        };

        return statusDetailNames;
    }
}

[DataContract(Namespace = "")]
public class VelocityStatus : MeasurementStatus
{
    internal VelocityStatus(short status)
        : base(status) { }

    public VelocityStatus(
        bool presentValueUnmeasuredState,
        bool presentValueInputError,
        bool maximumValueUnmeasuredState,
        bool maximumValueInputError,
        bool minimumValueUnmeasuredState,
        bool minimumValueInputError,
        bool individualAlarmResultWarning,
        bool individualAlarmResultCritical)
        : base(0)
    {
        StatusBits.Set(0, presentValueUnmeasuredState);
        StatusBits.Set(1, presentValueInputError);
        StatusBits.Set(4, maximumValueUnmeasuredState);
        StatusBits.Set(5, maximumValueInputError);
        StatusBits.Set(8, minimumValueUnmeasuredState);
        StatusBits.Set(9, minimumValueInputError);
        StatusBits.Set(12, individualAlarmResultWarning);
        StatusBits.Set(13, individualAlarmResultCritical);
    }

    public static new IEnumerable<string> GetStatusDetailNames()
    {
        var statusDetailNames = new List<string>
        {
            Resources.VB_VelocityPreUn,
            Resources.VB_VelocityPreIn,
            Resources.VB_VelocityMaxUn,
            Resources.VB_VelocityMaxIn,
            Resources.VB_VelocityMinUn,
            Resources.VB_VelocityMinIn,
            Resources.VB_VelocityIndWa,
            Resources.VB_VelocityIndCr,
        };

        return statusDetailNames;
    }
}

/// <summary>
/// Same eight-flag layout as the other VB statuses, labelled with the VB_MotoTemp labels.
/// </summary>
[DataContract(Namespace = "")]
public class MotorTemperatureStatus : MeasurementStatus
{
    internal MotorTemperatureStatus(short status)
        : base(status) { }

    public MotorTemperatureStatus(
        bool presentValueUnmeasuredState,
        bool presentValueInputError,
        bool maximumValueUnmeasuredState,
        bool maximumValueInputError,
        bool minimumValueUnmeasuredState,
        bool minimumValueInputError,
        bool individualAlarmResultWarning,
        bool individualAlarmResultCritical)
        : base(0)
    {
        StatusBits.Set(0, presentValueUnmeasuredState);
        StatusBits.Set(1, presentValueInputError);
        StatusBits.Set(4, maximumValueUnmeasuredState);
        StatusBits.Set(5, maximumValueInputError);
        StatusBits.Set(8, minimumValueUnmeasuredState);
        StatusBits.Set(9, minimumValueInputError);
        StatusBits.Set(12, individualAlarmResultWarning);
        StatusBits.Set(13, individualAlarmResultCritical);
    }

    public static new IEnumerable<string> GetStatusDetailNames()
    {
        var statusDetailNames = new List<string>
        {
            Resources.VB_MotoTempPreUn,
            Resources.VB_MotoTempPreIn,
            Resources.VB_MotoTempMaxUn,
            Resources.VB_MotoTempMaxIn,
            Resources.VB_MotoTempMinUn,
            Resources.VB_MotoTempMinIn,
            Resources.VB_MotoTempIndWa,
            Resources.VB_MotoTempIndCr,
        };

        return statusDetailNames;
    }
}

/// <summary>
/// Same eight-flag layout, labelled with the VB temperature gap labels.
/// </summary>
[DataContract(Namespace = "")]
public class TemperatureGapStatus : MeasurementStatus
{
    internal TemperatureGapStatus(short status)
        : base(status) { }

    public TemperatureGapStatus(
        bool presentValueUnmeasuredState,
        bool presentValueInputError,
        bool maximumValueUnmeasuredState,
        bool maximumValueInputError,
        bool minimumValueUnmeasuredState,
        bool minimumValueInputError,
        bool individualAlarmResultWarning,
        bool individualAlarmResultCritical)
        : base(0)
    {
        StatusBits.Set(0, presentValueUnmeasuredState);
        StatusBits.Set(1, presentValueInputError);
        StatusBits.Set(4, maximumValueUnmeasuredState);
        StatusBits.Set(5, maximumValueInputError);
        StatusBits.Set(8, minimumValueUnmeasuredState);
        StatusBits.Set(9, minimumValueInputError);
        StatusBits.Set(12, individualAlarmResultWarning);
        StatusBits.Set(13, individualAlarmResultCritical);
    }

    public static new IEnumerable<string> GetStatusDetailNames()
    {
        var statusDetailNames = new List<string>
        {
            Resources.VB_TempGapPreUn,
            Resources.VB_TempGapPreIn,
            Resources.VB_TempGapMaxUn,
            Resources.VB_TempGapMaxIn,
            Resources.VB_TempGapMinUn,
            Resources.VB_TempGapMinIn,
            Resources.VB_TempGapIndWa,
            Resources.VB_TempGapIndCr,
        };

        return statusDetailNames;
    }
}

/// <summary>
/// IS status with the full eight-flag layout, including both alarm results.
/// </summary>
[DataContract(Namespace = "")]
public class InsulationResistanceStatus : MeasurementStatus
{
    internal InsulationResistanceStatus(short status)
        : base(status) { }

    public InsulationResistanceStatus(
        bool presentValueUnmeasuredState,
        bool presentValueInputError,
        bool maximumValueUnmeasuredState,
        bool maximumValueInputError,
        bool minimumValueUnmeasuredState,
        bool minimumValueInputError,
        bool individualAlarmResultWarning,
        bool individualAlarmResultCritical)
        : base(0)
    {
        StatusBits.Set(0, presentValueUnmeasuredState);
        StatusBits.Set(1, presentValueInputError);
        StatusBits.Set(4, maximumValueUnmeasuredState);
        StatusBits.Set(5, maximumValueInputError);
        StatusBits.Set(8, minimumValueUnmeasuredState);
        StatusBits.Set(9, minimumValueInputError);
        StatusBits.Set(12, individualAlarmResultWarning);
        StatusBits.Set(13, individualAlarmResultCritical);
    }

    public static new IEnumerable<string> GetStatusDetailNames()
    {
        var statusDetailNames = new List<string>
        {
            Resources.IS_InsulcationResPreUn,
            Resources.IS_InsulcationResPreIn,
            Resources.IS_InsulcationResMaxUn,
            Resources.IS_InsulcationResMaxIn,
            Resources.IS_InsulcationResMinUn,
            Resources.IS_InsulcationResMinIn,
            Resources.IS_InsulcationResIndWa,
            Resources.IS_InsulcationResIndCr,
        };

        return statusDetailNames;
    }
}

/// <summary>
/// The flag constructor takes no alarm flags, so bits 12 and 13 stay zero when it is used. The
/// inherited alarm getters still read those bits from a raw word given to the internal constructor.
/// </summary>
[DataContract(Namespace = "")]
public class I0rStatus : MeasurementStatus
{
    internal I0rStatus(short status)
        : base(status) { }

    public I0rStatus(bool presentValueUnmeasuredState,
        bool presentValueInputError,
        bool maximumValueUnmeasuredState,
        bool maximumValueInputError,
        bool minimumValueUnmeasuredState,
        bool minimumValueInputError)
        : base(0)
    {
        StatusBits.Set(0, presentValueUnmeasuredState);
        StatusBits.Set(1, presentValueInputError);
        StatusBits.Set(4, maximumValueUnmeasuredState);
        StatusBits.Set(5, maximumValueInputError);
        StatusBits.Set(8, minimumValueUnmeasuredState);
        StatusBits.Set(9, minimumValueInputError);
    }

    /// <summary>
    /// Six labels for bits 0, 1, 4, 5, 8 and 9; the inherited alarm getters have no label here.
    /// </summary>
    public static new IEnumerable<string> GetStatusDetailNames()
    {
        var statusDetailNames = new List<string>
        {
            Resources.IS_I0rPreUn,
            Resources.IS_I0rPreIn,
            Resources.IS_I0rMaxUn,
            Resources.IS_I0rMaxIn,
            Resources.IS_I0rMinUn,
            Resources.IS_I0rMinIn,
        };

        return statusDetailNames;
    }
}

/// <summary>
/// Only the present-value flags, bits 0 and 1, are set by the flag constructor and labelled. When
/// built from flags, the maximum and minimum bits stay zero, so the inherited HasError then depends
/// on bit 1 alone.
/// </summary>
[DataContract(Namespace = "")]
public class I0cStatus : MeasurementStatus
{
    internal I0cStatus(short status)
        : base(status) { }

    public I0cStatus(
        bool presentValueUnmeasuredState,
        bool presentValueInputError)
        : base(0)
    {
        StatusBits.Set(0, presentValueUnmeasuredState);
        StatusBits.Set(1, presentValueInputError);
    }

    /// <summary>
    /// Two labels, pairing with bits 0 and 1.
    /// </summary>
    public static new IEnumerable<string> GetStatusDetailNames()
    {
        var statusDetailNames = new List<string>
        {
            Resources.IS_I0cPreUn,
            Resources.IS_I0cPreIn,
        };

        return statusDetailNames;
    }
}
