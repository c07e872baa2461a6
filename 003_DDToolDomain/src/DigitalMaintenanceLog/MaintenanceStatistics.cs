/*
 * Holds a list of T values, their precomputed sum and a list of change-rate logs, ready for
 * data-contract serialization.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace DDTool.Domain.DigitalMaintenanceLog;

[DataContract(Namespace = "")]
public class MaintenanceStatistics
{
	public static readonly int MinimumExpectationDataCount = 3;

	[DataMember]
	public List<double> NormalToAbnormalTValues { get; private set; } = new();

	[DataMember]
	public double SumOfNormalToAbnormalTValues { get; private set; }

	[DataMember]
	public List<ChangeRateLog> ChangeRateLogs { get; private set; } = new();

	public MaintenanceStatistics(IEnumerable<double> tValues)
	{
		// The input is copied, so later changes to the source do not reach this list. The sum is
		// taken once here and is 0 for empty input.
		NormalToAbnormalTValues = new List<double>(tValues);
		SumOfNormalToAbnormalTValues = NormalToAbnormalTValues.Sum();
	}
}
