/*
 * Builds the loggable features for one K6PM sensor. Each K6pmSensorSource holds 51 K6pmFeatures:
 * three for the sensor itself and three for each of 16 segments. Each feature gets an Id from 1 to
 * 51 for the logging menu, and the two-digit sensor number goes into every feature's name and
 * symbol.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using DDTool.Domain.Analysis;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K6PM
{
    [DataContract]
    [KnownType(typeof(K6pmFeatures))]
    [KnownType(typeof(Features))]
    public class K6pmFeatures : Features
    {
        // ロギングのメニューに一覧を表示するために一意のIDを保持する
        [DataMember]
        public int Id { get; private set; }
        public K6pmFeatures(string name, FeatureSymbol symbol, int id) : base(name, symbol)
        {
            this.Id = id;
        }
    }

    [DataContract(Namespace = "")]
    public class K6pmSensorSource : IFeatures
    {
        /// <summary>
        /// Number of segments per sensor. The loop adds three features per segment, so 16 × 3 + 3 =
        /// 51 features.
        /// </summary>
        internal static int maxFeatures = 16;
        /// <summary>
        /// Running Id counter shared by all instances. Each feature passes the current value to
        /// both its symbol and its Id in that order, then the counter advances.
        /// </summary>
        internal static int idFeatures = 1;
        public string SensorID { get; set; }

        public int SensorIDInt { get; set; }
        public List<K6pmFeatures> ListFeature { get; set; }
        public string Name => this.SensorID;
        /// <summary>
        /// The symbol carries only the sensor number; for example, sensor 7 passes 7 as the last
        /// argument and empty strings elsewhere.
        /// </summary>
        public FeatureSymbol Symbol => new("", "", "", this.SensorIDInt);

        public K6pmSensorSource(int sensorNo)
        {
            this.SensorIDInt = sensorNo;
            // The number is padded to two digits after the localized label, so sensor 3 yields
            // "03".
            this.SensorID = $"{Resources.Sensor} {sensorNo.ToString("D2")}";

            //51 features
            this.ListFeature = this.GetAllLoggingFeatures();
        }

        public List<K6pmFeatures> GetAllLoggingFeatures()
        {
            var features = new List<K6pmFeatures> ();

            //1 センサの実温度(­­­°C)
            features.Add(new K6pmFeatures(string.Format(Resources.CurrentTemperature, this.SensorIDInt.ToString("D2")), new FeatureSymbol(this.SensorIDInt.ToString("D2"), string.Empty, string.Empty, idFeatures), idFeatures++));

            //2 センサの実温最大値(­­°C)
            features.Add(new K6pmFeatures(string.Format(Resources.MaxTemperature, this.SensorIDInt.ToString("D2")), new FeatureSymbol(this.SensorIDInt.ToString("D2"), string.Empty, string.Empty, idFeatures), idFeatures++));

            //3 センサの予測温度(­­°C)
            features.Add(new K6pmFeatures(string.Format(Resources.ArrivalPredictedTemperature, this.SensorIDInt.ToString("D2")), new FeatureSymbol(this.SensorIDInt.ToString("D2"), string.Empty, string.Empty, idFeatures), idFeatures++));

            //セグメント
            for (var segment = 1; segment <= maxFeatures; segment++)
            {
                // Segments are labeled from zero: loop value 1 gives "00" and 16 gives "15". The
                // symbol's third part uses the same zero-based index without padding.
                var segment2Digit = (segment - 1).ToString("D2");
                //セグメントNの実温度(­­°C)
                features.Add(new K6pmFeatures(string.Format(Resources.SegmentCurrentTemperature, this.SensorIDInt.ToString("D2"), segment2Digit), new FeatureSymbol(this.SensorIDInt.ToString("D2"), string.Empty, (segment - 1).ToString(), idFeatures), idFeatures++));

                //セグメントNの実温度最大値(­­°C)
                features.Add(new K6pmFeatures(string.Format(Resources.SegmentMaxTemperature, this.SensorIDInt.ToString("D2"), segment2Digit), new FeatureSymbol(this.SensorIDInt.ToString("D2"), string.Empty, (segment - 1).ToString(), idFeatures), idFeatures++));

                //セグメントNの予測温度(­­°C)
                features.Add(new K6pmFeatures(string.Format(Resources.SegmentArrivalPredictedTemperature, this.SensorIDInt.ToString("D2"), segment2Digit), new FeatureSymbol(this.SensorIDInt.ToString("D2"), string.Empty, (segment - 1).ToString(), idFeatures), idFeatures++));
            }
            // After 51 additions the counter stands at 52. Resetting it makes the next sensor's
            // list number from 1 again.
            idFeatures = 1;

            return features;
        }


    }
}
