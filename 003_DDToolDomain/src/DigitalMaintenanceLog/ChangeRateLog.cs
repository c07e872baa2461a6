/*
 * Holds the change-rate findings for one Features value and whether they are significant, in a
 * form ready for data-contract serialization.
 */
using DDTool.Domain.Analysis;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DDTool.Domain.DigitalMaintenanceLog;

[DataContract(Namespace = "")]
public class ChangeRateLog
{
	/// <summary>
	/// This property has no DataMember, so a data-contract serializer leaves ChangeRates out and it
	/// comes back empty.
	/// </summary>
	public List<double> ChangeRates { get; set; } = new();

	[DataMember]
	public List<bool> IsUnexpectedlyChangedOnProgress { get; private set; } = new();

	[DataMember]
	public List<bool> IsUnexpectedlyChangedOnAverage { get; private set; } = new();

	[DataMember]
	public Features Features { get; private set; }

	[DataMember]
	public bool IsSignificant { get; private set; }

	public ChangeRateLog(Features features, bool isSignificant)
	{
		Features = features;
		IsSignificant = isSignificant;
	}
}
