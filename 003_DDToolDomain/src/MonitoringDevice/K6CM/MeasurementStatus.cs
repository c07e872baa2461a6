/*
 * Base for measurement statuses, each flag being a fixed bit of the status word held by
 * StatusBase. The present, maximum and minimum values each have an unmeasured bit and an
 * input-error bit, and bits 12 and 13 carry the warning and critical alarm results. HasError and
 * GetErrorText summarize only the input-error bits.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K6CM;

[DataContract(Namespace = "")]
public abstract class MeasurementStatus : StatusBase
{
    internal MeasurementStatus(short status)
        : base(status) { }

    public bool PresentValueUnmeasuredState
        => StatusBits.Get(0);

    public bool PresentValueInputError
        => StatusBits.Get(1);

    public bool MaximumValueUnmeasuredState
        => StatusBits.Get(4);

    public bool MaximumValueInputError
        => StatusBits.Get(5);

    public bool MinimumValueUnmeasuredState
        => StatusBits.Get(8);

    public bool MinimumValueInputError
        => StatusBits.Get(9);

    public bool IndividualAlarmResultWarning
        => StatusBits.Get(12);

    public bool IndividualAlarmResultCritical
        => StatusBits.Get(13);

    /// <summary>
    /// Since the class is abstract, this constructor can only be reached from a derived
    /// constructor. The subclasses shown call base(0) and set the bits themselves instead.
    /// </summary>
    public MeasurementStatus(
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
    /// Checks only the input-error bits 1, 5 and 9; unmeasured states and alarm results never make
    /// this true.
    /// </summary>
    public bool HasError()
    {
        return PresentValueInputError || MaximumValueInputError || MinimumValueInputError;
    }

    /// <summary>
    /// Returns the Occurrence text when HasError is true and an empty string otherwise, without
    /// naming which value failed.
    /// </summary>
    public string GetErrorText()
    {
        var ret = string.Empty;
        if (HasError())
        {
            ret = Resources.Occurrence;
        }
        return ret;
    }

    /// <summary>
    /// Generic labels in getter order. Subclasses hide this with their own lists, so which list a
    /// caller gets depends on the type named in the call.
    /// </summary>
    public static IEnumerable<string> GetStatusDetailNames()
    {
        var statusDetailNames = new List<string>
        {
            Resources.PresentValueUnmeasuredState,
            Resources.PresentValueInputError,
            Resources.MaximumValueUnmeasuredState,
            Resources.MaximumValueInputError,
            Resources.MinimumValueUnmeasuredState,
            Resources.MinimumValueInputError,
            Resources.IndividualAlarmResultWarning,
            Resources.IndividualAlarmResultCritical,
        };

        return statusDetailNames;
    }
}
