/*
 * A serializable feature that adds an integer Id, set only through the constructor, to a name and
 * symbol.
 */
using DDTool.Domain.Analysis;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.KM;

[DataContract(Namespace = "")]
public class KmMeasurements : Features
{
	[DataMember] public int Id { get; private set; }

	public KmMeasurements(string name, FeatureSymbol symbol, int id) : base(name, symbol)
	{
		Id = id;
	}
}
