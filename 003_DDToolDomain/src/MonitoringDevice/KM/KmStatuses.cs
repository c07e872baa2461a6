/*
 * Turns a list of KmStatus snapshots into a 0/1 series for one flag chosen by its localized name.
 * The name must equal one of the Resources strings from KmStatus.GetStatusDetailNames, and the
 * first matching branch picks the property read from each status.
 */
using DDTool.Domain.Properties;
using System.Collections.Generic;
using System.Linq;

namespace DDTool.Domain.MonitoringDevice.KM;

public class KmStatuses
{
    public List<KmStatus> Statuses { get; set; } = new List<KmStatus>();

    /// <summary>
    /// Returns one value per status in list order. For example, MemoryError false, true, true gives
    /// 0, 1, 1. The query is lazy, so it reflects Statuses when enumerated.
    /// </summary>
    public IEnumerable<int> GetValues(string statusDetailName)
    {
        // A null name gives an empty list without any resource comparison.
        if (statusDetailName == null)
        {
            return new List<int>();
        }

        if (statusDetailName == Resources.MemoryError)
        {
            return Statuses.Select(s => s.MemoryError ? 1 : 0);
        }

        if (statusDetailName == Resources.VrOpenPhaseWarning)
        {
            return Statuses.Select(s => s.VrOpenPhaseWarning ? 1 : 0);
        }

        if (statusDetailName == Resources.VsOpenPhaseWarning)
        {
            return Statuses.Select(s => s.VsOpenPhaseWarning ? 1 : 0);
        }

        if (statusDetailName == Resources.VtOpenPhaseWarning)
        {
            return Statuses.Select(s => s.VtOpenPhaseWarning ? 1 : 0);
        }

        if (statusDetailName == Resources.InputFrequencyWarning)
        {
            return Statuses.Select(s => s.InputFrequencyWarning ? 1 : 0);
        }

        if (statusDetailName == Resources.PhaseSequeceWarning)
        {
            return Statuses.Select(s => s.PhaseSequeceWarning ? 1 : 0);
        }

        if (statusDetailName == Resources.NegativeActivePowerWarning)
        {
            return Statuses.Select(s => s.NegativeActivePowerWarning ? 1 : 0);
        }

        if (statusDetailName == Resources.OperatingCondition_StoppingMeasurement)
        {
            // The stop-measurement name reads the OperatingCondition bit.
            return Statuses.Select(s => s.OperatingCondition ? 1 : 0);
        }

        if (statusDetailName == Resources.SettingMode)
        {
            return Statuses.Select(s => s.SettingMode ? 1 : 0);
        }

        if (statusDetailName == Resources.InternalCommunicationError)
        {
            return Statuses.Select(s => s.InternalCommunicationError ? 1 : 0);
        }

        if (statusDetailName == Resources.SettingLock)
        {
            return Statuses.Select(s => s.SettingLock ? 1 : 0);
        }

        // A name that matches no flag gives an empty list, not an error.
        return new List<int>();
    }
}
