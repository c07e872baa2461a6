/*
 * Maps a status label to a sequence of 1/0 values drawn from lists of status records. The records
 * are grouped into one list per category: main body, current, the two degradation levels,
 * acceleration, velocity, motor temperature, temperature gap, insulation resistance, I0r and I0c.
 * GetValues finds the list and the boolean flag named by the label, then projects each record of
 * that list to 1 when the flag is true and 0 when it is false. GetChannelExpression builds labels
 * of the form "CH<n> <name>". Most categories are matched by substring, so such a channel-prefixed
 * label still resolves. Main body flags need an exact match. A null label, or a label that nothing
 * matches, yields an empty sequence.
 */
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K6CM;

/// <summary>
/// Represents a collection of K6CM statuses, 
/// encapsulating various status categories such as main body, current, 
/// and degradation levels, along with methods to retrieve specific status values.
/// </summary>
public class K6cmStatuses
{
    /// <summary>
    /// Prefix for channel labels, joined to the channel number with no separator.
    /// GetChannelExpression("X", 3) first builds "CH" + 3 = "CH3", then joins it with SingleSpace
    /// and the name to give "CH3 X".
    /// </summary>
    private static readonly string channelText = "CH";
    /// <summary>
    /// Separator placed between the "CH&lt;n&gt;" token and the status detail name. Because of it,
    /// the name sits intact inside the label, and the Contains checks in GetValues can find it
    /// there.
    /// </summary>
    private static readonly string SingleSpace = " ";

    /// <summary>
    /// Gets or sets the collection of main body statuses.
    /// </summary>
    public List<MainBodyStatus> MainBodyStatuses { get; set; } = [];
    /// <summary>
    /// Gets or sets the list of current statuses for the K6CM.
    /// </summary>
    public List<CurrentStatus> CurrentStatuses { get; set; } = [];
    /// <summary>
    /// Gets or sets the list of degradation level 1 statuses for the K6CM.
    /// </summary>
    public List<DegradationLevel1Status> DegradationLevel1Statuses { get; set; } = [];
    /// <summary>
    /// Gets or sets the list of degradation level 2 statuses for the K6CM.
    /// </summary>
    public List<DegradationLevel2Status> DegradationLevel2Statuses { get; set; } = [];
    /// <summary>
    /// Gets or sets the list of acceleration statuses for the K6CM.
    /// </summary>
    public List<AccelerationStatus> AccelerationStatuses { get; set; } = [];
    /// <summary>
    /// Gets or sets the list of velocity statuses.
    /// </summary>
    public List<VelocityStatus> VelocityStatuses { get; set; } = [];
    /// <summary>
    /// Gets or sets the list of <see cref="MotorTemperatureStatus"/> objects representing the motor temperature statuses.
    /// </summary>
    public List<MotorTemperatureStatus> MotorTemperatureStatuses { get; set; } = [];
    /// <summary>
    /// Gets or sets the list of temperature gap statuses.
    /// </summary>
    public List<TemperatureGapStatus> TemperatureGapStatuses { get; set; } = [];
    /// <summary>
    /// Gets or sets the list of insulation resistance statuses.
    /// </summary>
    public List<InsulationResistanceStatus> InsulationResistanceStatuses { get; set; } = [];
    /// <summary>
    /// Gets or sets the list of I0r statuses for the K6CM.
    /// </summary>
    public List<I0rStatus> I0rStatuses { get; set; } = [];
    /// <summary>
    /// Gets or sets the list of I0c statuses.
    /// </summary>
    public List<I0cStatus> I0cStatuses { get; set; } = [];

    /// <summary>
    /// Retrieves a channel expression string by combining a predefined channel text with a specified channel number.
    /// </summary>
    public static string GetChannelExpression(string statusDetailName, int channelNumber)
        => String.Concat(channelText + channelNumber, SingleSpace, statusDetailName);

    /// <summary>
    /// Retrieves a sequence of integer values representing the state of a specific status detail name.
    /// </summary>
    /// <remarks>This method evaluates the provided status detail name and maps it to the corresponding
    /// status collection. The returned sequence contains binary values (1 or 0) indicating the state of the specified
    /// status.</remarks>
    public IEnumerable<int> GetValues(string statusDetailName)
    {
        // This guard must come first. The exact comparisons below would simply be false for null,
        // but the later statusDetailName.Contains calls would throw a NullReferenceException on a
        // null receiver.
        if (statusDetailName is null)
        {
            // A null label gets an empty sequence, never null. Callers can enumerate the result
            // without their own null check.
            return [];
        }

        // Main body flags are matched with ==, so the label must equal the resource text exactly.
        // A channel-prefixed label such as "CH1 " plus a main body name is not equal and will not
        // match here. It falls through to the substring checks below and, unless one of them
        // happens to hit, ends at the empty result.
        if (statusDetailName == Resources.MesCpuError)
        {
            // One value is produced per MainBodyStatus, in list order. For example, records whose
            // MesCpuError flags are true, false, true give 1, 0, 1. Select is deferred: the list
            // instance is captured now, but its flags are only read when the caller enumerates, so
            // later edits to that same list show up in the result.
            return MainBodyStatuses.Select(s => s.MesCpuError ? 1 : 0);
        }
        if (statusDetailName == Resources.MesCpuDataFlashError)
        {
            // Same projection as above, but over the MesCpuDataFlashError flag of each main body
            // record.
            return MainBodyStatuses.Select(s => s.MesCpuDataFlashError ? 1 : 0);
        }
        if (statusDetailName == Resources.MainCpuError)
        {
            // Main CPU error flag, with one 1/0 entry per main body record.
            return MainBodyStatuses.Select(s => s.MainCpuError ? 1 : 0);
        }
        if (statusDetailName == Resources.MainCpuDataFlashError)
        {
            return MainBodyStatuses.Select(s => s.MainCpuDataFlashError ? 1 : 0);
        }
        if (statusDetailName == Resources.RunningTimeStatus)
        {
            // An empty MainBodyStatuses list gives an empty sequence here, just as it does for
            // every other main body branch.
            return MainBodyStatuses.Select(s => s.RunningTimeStatus ? 1 : 0);
        }
        if (statusDetailName == Resources.MonitoringCondition)
        {
            return MainBodyStatuses.Select(s => s.MonitoringCondition ? 1 : 0);
        }
        if (statusDetailName == Resources.TriggerInput)
        {
            // Trigger input flag, projected record by record, with true giving 1 and false giving
            // 0.
            return MainBodyStatuses.Select(s => s.TriggerInput ? 1 : 0);
        }
        if (statusDetailName == Resources.Tr1)
        {
            // Tr1 through Tr3 are three separate flags, each with its own exact-match branch and
            // its own projection over the same main body list.
            return MainBodyStatuses.Select(s => s.Tr1 ? 1 : 0);
        }
        if (statusDetailName == Resources.Tr2)
        {
            return MainBodyStatuses.Select(s => s.Tr2 ? 1 : 0);
        }
        if (statusDetailName == Resources.Tr3)
        {
            return MainBodyStatuses.Select(s => s.Tr3 ? 1 : 0);
        }

        // From here on, matching uses Contains: the label only has to include the resource text,
        // which lets "CH<n> " prefixes pass. Order is significant because the first branch whose
        // text appears in the label wins. If one resource string were a substring of another, the
        // earlier check would take labels meant for the later one.
        if (statusDetailName.Contains(Resources.CI2_CurrentPreUn))
        {
            // The channel number inside the label plays no part in selection. Every record in
            // CurrentStatuses is mapped, whichever channel the label names. For example, records
            // with present-value-unmeasured flags false, true give 0, 1.
            return CurrentStatuses.Select(s => s.PresentValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_CurrentPreIn))
        {
            return CurrentStatuses.Select(s => s.PresentValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_CurrentMaxUn))
        {
            return CurrentStatuses.Select(s => s.MaximumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_CurrentMaxIn))
        {
            // Maximum value input error flag of the current records. Like each category group
            // here, current has branches for present, maximum and minimum (unmeasured state and
            // input error) plus warning and critical alarm results.
            return CurrentStatuses.Select(s => s.MaximumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_CurrentMinUn))
        {
            return CurrentStatuses.Select(s => s.MinimumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_CurrentMinIn))
        {
            return CurrentStatuses.Select(s => s.MinimumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_CurrentIndWa))
        {
            // The individual alarm result is split into two flags, warning and critical, each
            // reported as its own 0/1 sequence.
            return CurrentStatuses.Select(s => s.IndividualAlarmResultWarning ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_CurrentIndCr))
        {
            return CurrentStatuses.Select(s => s.IndividualAlarmResultCritical ? 1 : 0);
        }

        // Degradation level 1 repeats the eight-flag layout of the current group, over
        // DegradationLevel1Statuses.
        if (statusDetailName.Contains(Resources.CI2_Deg1PreUn))
        {
            return DegradationLevel1Statuses.Select(s => s.PresentValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_Deg1PreIn))
        {
            return DegradationLevel1Statuses.Select(s => s.PresentValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_Deg1MaxUn))
        {
            return DegradationLevel1Statuses.Select(s => s.MaximumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_Deg1MaxIn))
        {
            // Maximum value input error for degradation level 1, one value per record.
            return DegradationLevel1Statuses.Select(s => s.MaximumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_Deg1MinUn))
        {
            return DegradationLevel1Statuses.Select(s => s.MinimumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_Deg1MinIn))
        {
            return DegradationLevel1Statuses.Select(s => s.MinimumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_Deg1IndWa))
        {
            // Warning alarm result for degradation level 1; the critical flag follows in the next
            // branch.
            return DegradationLevel1Statuses.Select(s => s.IndividualAlarmResultWarning ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_Deg1IndCr))
        {
            return DegradationLevel1Statuses.Select(s => s.IndividualAlarmResultCritical ? 1 : 0);
        }

        // Degradation level 2 uses the same eight flags, over DegradationLevel2Statuses. Its
        // resource texts are checked only after every level 1 text has failed to match.
        if (statusDetailName.Contains(Resources.CI2_Deg2PreUn))
        {
            return DegradationLevel2Statuses.Select(s => s.PresentValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_Deg2PreIn))
        {
            return DegradationLevel2Statuses.Select(s => s.PresentValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_Deg2MaxUn))
        {
            return DegradationLevel2Statuses.Select(s => s.MaximumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_Deg2MaxIn))
        {
            // Maximum value input error for degradation level 2.
            return DegradationLevel2Statuses.Select(s => s.MaximumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_Deg2MinUn))
        {
            return DegradationLevel2Statuses.Select(s => s.MinimumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_Deg2MinIn))
        {
            return DegradationLevel2Statuses.Select(s => s.MinimumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_Deg2IndWa))
        {
            return DegradationLevel2Statuses.Select(s => s.IndividualAlarmResultWarning ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.CI2_Deg2IndCr))
        {
            // Critical alarm result for degradation level 2, the last of that group's eight
            // branches.
            return DegradationLevel2Statuses.Select(s => s.IndividualAlarmResultCritical ? 1 : 0);
        }

        // Acceleration group: the same eight flags, read from AccelerationStatuses.
        if (statusDetailName.Contains(Resources.VB_AccelerationPreUn))
        {
            return AccelerationStatuses.Select(s => s.PresentValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_AccelerationPreIn))
        {
            return AccelerationStatuses.Select(s => s.PresentValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_AccelerationMaxUn))
        {
            return AccelerationStatuses.Select(s => s.MaximumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_AccelerationMaxIn))
        {
            // Maximum value input error for acceleration records.
            return AccelerationStatuses.Select(s => s.MaximumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_AccelerationMinUn))
        {
            return AccelerationStatuses.Select(s => s.MinimumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_AccelerationMinIn))
        {
            return AccelerationStatuses.Select(s => s.MinimumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_AccelerationIndWa))
        {
            return AccelerationStatuses.Select(s => s.IndividualAlarmResultWarning ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_AccelerationIndCr))
        {
            // Critical alarm result for acceleration.
            return AccelerationStatuses.Select(s => s.IndividualAlarmResultCritical ? 1 : 0);
        }

        // Velocity group: the same eight flags, read from VelocityStatuses.
        if (statusDetailName.Contains(Resources.VB_VelocityPreUn))
        {
            return VelocityStatuses.Select(s => s.PresentValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_VelocityPreIn))
        {
            return VelocityStatuses.Select(s => s.PresentValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_VelocityMaxUn))
        {
            return VelocityStatuses.Select(s => s.MaximumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_VelocityMaxIn))
        {
            // Maximum value input error for velocity records.
            return VelocityStatuses.Select(s => s.MaximumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_VelocityMinUn))
        {
            return VelocityStatuses.Select(s => s.MinimumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_VelocityMinIn))
        {
            return VelocityStatuses.Select(s => s.MinimumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_VelocityIndWa))
        {
            return VelocityStatuses.Select(s => s.IndividualAlarmResultWarning ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_VelocityIndCr))
        {
            // Critical alarm result for velocity.
            return VelocityStatuses.Select(s => s.IndividualAlarmResultCritical ? 1 : 0);
        }

        // Motor temperature group: the same eight flags, read from MotorTemperatureStatuses.
        if (statusDetailName.Contains(Resources.VB_MotoTempPreUn))
        {
            return MotorTemperatureStatuses.Select(s => s.PresentValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_MotoTempPreIn))
        {
            return MotorTemperatureStatuses.Select(s => s.PresentValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_MotoTempMaxUn))
        {
            return MotorTemperatureStatuses.Select(s => s.MaximumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_MotoTempMaxIn))
        {
            // Maximum value input error for motor temperature records.
            return MotorTemperatureStatuses.Select(s => s.MaximumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_MotoTempMinUn))
        {
            return MotorTemperatureStatuses.Select(s => s.MinimumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_MotoTempMinIn))
        {
            return MotorTemperatureStatuses.Select(s => s.MinimumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_MotoTempIndWa))
        {
            return MotorTemperatureStatuses.Select(s => s.IndividualAlarmResultWarning ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_MotoTempIndCr))
        {
            // Critical alarm result for motor temperature.
            return MotorTemperatureStatuses.Select(s => s.IndividualAlarmResultCritical ? 1 : 0);
        }

        // Temperature gap group: the same eight flags, read from TemperatureGapStatuses.
        if (statusDetailName.Contains(Resources.VB_TempGapPreUn))
        {
            return TemperatureGapStatuses.Select(s => s.PresentValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_TempGapPreIn))
        {
            return TemperatureGapStatuses.Select(s => s.PresentValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_TempGapMaxUn))
        {
            return TemperatureGapStatuses.Select(s => s.MaximumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_TempGapMaxIn))
        {
            // Maximum value input error for temperature gap records.
            return TemperatureGapStatuses.Select(s => s.MaximumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_TempGapMinUn))
        {
            return TemperatureGapStatuses.Select(s => s.MinimumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_TempGapMinIn))
        {
            return TemperatureGapStatuses.Select(s => s.MinimumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_TempGapIndWa))
        {
            return TemperatureGapStatuses.Select(s => s.IndividualAlarmResultWarning ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.VB_TempGapIndCr))
        {
            // Critical alarm result for temperature gap.
            return TemperatureGapStatuses.Select(s => s.IndividualAlarmResultCritical ? 1 : 0);
        }

        // Insulation resistance group: the same eight flags, read from
        // InsulationResistanceStatuses and matched against the IS_InsulcationRes resource texts.
        if (statusDetailName.Contains(Resources.IS_InsulcationResPreUn))
        {
            return InsulationResistanceStatuses.Select(s => s.PresentValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.IS_InsulcationResPreIn))
        {
            return InsulationResistanceStatuses.Select(s => s.PresentValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.IS_InsulcationResMaxUn))
        {
            return InsulationResistanceStatuses.Select(s => s.MaximumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.IS_InsulcationResMaxIn))
        {
            // Maximum value input error for insulation resistance records.
            return InsulationResistanceStatuses.Select(s => s.MaximumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.IS_InsulcationResMinUn))
        {
            return InsulationResistanceStatuses.Select(s => s.MinimumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.IS_InsulcationResMinIn))
        {
            return InsulationResistanceStatuses.Select(s => s.MinimumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.IS_InsulcationResIndWa))
        {
            return InsulationResistanceStatuses.Select(s => s.IndividualAlarmResultWarning ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.IS_InsulcationResIndCr))
        {
            // Critical alarm result for insulation resistance, the last group here with warning
            // and critical branches.
            return InsulationResistanceStatuses.Select(s => s.IndividualAlarmResultCritical ? 1 : 0);
        }

        // The I0r group has only six branches, covering present, maximum and minimum values. There
        // are no warning or critical branches, so an alarm-result label for I0r is not resolved by
        // this group.
        if (statusDetailName.Contains(Resources.IS_I0rPreUn))
        {
            return I0rStatuses.Select(s => s.PresentValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.IS_I0rPreIn))
        {
            return I0rStatuses.Select(s => s.PresentValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.IS_I0rMaxUn))
        {
            return I0rStatuses.Select(s => s.MaximumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.IS_I0rMaxIn))
        {
            // Maximum value input error for I0r records.
            return I0rStatuses.Select(s => s.MaximumValueInputError ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.IS_I0rMinUn))
        {
            return I0rStatuses.Select(s => s.MinimumValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.IS_I0rMinIn))
        {
            // Minimum value input error, the last I0r branch.
            return I0rStatuses.Select(s => s.MinimumValueInputError ? 1 : 0);
        }

        // The I0c group checks only the two present-value flags. Labels for I0c maximum, minimum
        // or alarm states match nothing here and reach the final empty return.
        if (statusDetailName.Contains(Resources.IS_I0cPreUn))
        {
            return I0cStatuses.Select(s => s.PresentValueUnmeasuredState ? 1 : 0);
        }
        if (statusDetailName.Contains(Resources.IS_I0cPreIn))
        {
            // Present value input error for I0c, the final flag this method can resolve.
            return I0cStatuses.Select(s => s.PresentValueInputError ? 1 : 0);
        }

        // Any label not matched above yields an empty sequence, the same result as a null label. A
        // caller therefore cannot tell an unrecognised label apart from a recognised category
        // whose list has no records.
        return [];
    }
}
