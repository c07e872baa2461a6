/*
 * Exposes a device status word as named flags, each read from a fixed bit of the StatusBits held
 * by StatusBase. It can be built from separate flags, written into those same bits over a zero
 * start, or internally from a raw ushort word. Bits 7, 10, 11, 14 and 15 have no property. A
 * static list gives localized flag names in property order.
 */
using DDTool.Domain.Properties;
using System.Collections.Generic;

namespace DDTool.Domain.MonitoringDevice.KM;

public class KmStatus : StatusBase
{
	public bool MemoryError => StatusBits.Get(0);

	public bool VrOpenPhaseWarning => StatusBits.Get(1);

	public bool VsOpenPhaseWarning => StatusBits.Get(2);

	public bool VtOpenPhaseWarning => StatusBits.Get(3);

	public bool InputFrequencyWarning => StatusBits.Get(4);

	public bool PhaseSequeceWarning => StatusBits.Get(5);

	public bool NegativeActivePowerWarning => StatusBits.Get(6);

	public bool OperatingCondition => StatusBits.Get(8);

	public bool SettingMode => StatusBits.Get(9);

	public bool InternalCommunicationError => StatusBits.Get(12);

	public bool SettingLock => StatusBits.Get(13);

	/// <summary>
	/// Starts from status 0 and sets each flag, so any bit without a parameter stays clear.
	/// </summary>
	public KmStatus(
		bool memoryError,
		bool vrOpenPhaseWarning,
		bool vsOpenPhaseWarning,
		bool vtOpenPhaseWarning,
		bool inputFrequencyWarning,
		bool phaseSequeceWarning,
		bool negativeActivePowerWarning,
		bool operatingCondition,
		bool settingMode,
		bool internalCommunicationError,
		bool settingLock) : base(0)
	{
		StatusBits.Set(0, memoryError);
		StatusBits.Set(1, vrOpenPhaseWarning);
		StatusBits.Set(2, vsOpenPhaseWarning);
		StatusBits.Set(3, vtOpenPhaseWarning);
		StatusBits.Set(4, inputFrequencyWarning);
		StatusBits.Set(5, phaseSequeceWarning);
		StatusBits.Set(6, negativeActivePowerWarning);
		StatusBits.Set(8, operatingCondition);
		StatusBits.Set(9, settingMode);
		StatusBits.Set(12, internalCommunicationError);
		StatusBits.Set(13, settingLock);
	}

	internal KmStatus(ushort status) : base(status)
	{
	}

	/// <summary>
	/// Uses new to hide the base method, so it runs only when called through KmStatus.
	/// KmStatuses.GetValues compares against these strings, so they must match its branches.
	/// </summary>
	public new static IEnumerable<string> GetStatusDetailNames()
	{
		return new List<string>
		{
			Resources.MemoryError,
			Resources.VrOpenPhaseWarning,
			Resources.VsOpenPhaseWarning,
			Resources.VtOpenPhaseWarning,
			Resources.InputFrequencyWarning,
			Resources.PhaseSequeceWarning,
			Resources.NegativeActivePowerWarning,
			Resources.OperatingCondition_StoppingMeasurement,
			Resources.SettingMode,
			Resources.InternalCommunicationError,
			Resources.SettingLock
		};
	}
}
