/*
 * Per-device logging settings written with DataContract serialization: the trigger target, the
 * last selected logging file and the feature, sensor-axis and status indexes to show on the trend.
 * KnownType lists the feature types the serializer may meet, and all three lists start empty.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.MonitoringDevice.K7DD;
using System.Runtime.Serialization;

namespace DDTool.Application.Logging
{
	[DataContract(Namespace = "")]
	[KnownType(typeof(Features))]
	[KnownType(typeof(K7ddFeatures))]
	public class LoggingInfo
	{
		// データロギングのトリガーになるデータ
		[DataMember]
		public LoggingTargetTypes LoggingTargetType { get; set; }

		// 選択中の選択中のロギングファイル
		[DataMember]
		internal string? RecentLoggingFileName { get; set; }

		// トレンドに表示する特徴量一覧
		[DataMember]
		public List<int> ShownFeaturesIndexes { get; set; } = new List<int>();

		// トレンドに表示するセンサ一覧　Key:SensorId Value:SensorAxisId
		[DataMember]
		public List<KeyValuePair<int, int>> ShownSensorIndexs { get; set; } = new List<KeyValuePair<int, int>>();

		// トレンドに表示する状態一覧
		[DataMember]
		public List<int> ShownStatusesIndexes { get; set; } = new List<int>();
	}
}
