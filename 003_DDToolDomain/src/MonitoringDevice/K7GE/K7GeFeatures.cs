/*
 * Defines a logging feature with an integer id and builds the list of per-channel measurement
 * value features. The static id counter is reset after each build, so every list starts at id 0.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.Properties;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.K7GE
{
    [DataContract]
    [KnownType(typeof(K7geFeatures))]
    [KnownType(typeof(Features))]
    public class K7geFeatures : Features
    {
        public K7geFeatures(string name, FeatureSymbol symbol, int id) : base(name, symbol)
        {
            Id = id;
        }
        [DataMember]
        public int Id { get; private set; }
    }
    public static class K7geFeaturesSource
    {
        /// <summary>
        /// Shared counter that advances by 2 for each feature and returns to 0 once a list is
        /// complete.
        /// </summary>
        internal static int idFeatures = 0;
        public const string CH = "Measurement";
        public static List<K7geFeatures> GetAllLoggingFeatures(int maxFeatures)
        {
            List<K7geFeatures> allFeatures = new List<K7geFeatures>();
            for (int pos = 1; pos <= maxFeatures; pos++)
            {
                // For example, pos 3 gives the name "CH3 " followed by the MeasurementValue
                // resource text, a symbol carrying 3, and id 4.
                allFeatures.Add(new K7geFeatures("CH" + pos.ToString() + " " + Resources.MeasurementValue, new FeatureSymbol(CH, string.Empty, string.Empty, pos), idFeatures));
                idFeatures = idFeatures + 2;
            }
            // Resetting here makes a second call return the same ids as the first.
            idFeatures = 0;
            return allFeatures;
        }
    }
}
