using System.Runtime.Serialization;

using DDTool.Domain.Analysis;
using DDTool.Domain.MonitoringDevice.K7GE;

namespace DDTool.Domain.MonitoringDevice
{
    /// <summary>
    /// Logging of monitoring data
    /// </summary>
    [DataContract]
    [KnownType(typeof(LoggingParameter))]
    [KnownType(typeof(K7ge))]
    public class LoggingParameter
    {
        /// <summary>
        /// Monitoring Values
        /// </summary>
        [DataMember]
        public Features Features { get; private set; }

        /// <summary>
        /// Get monitoring data
        /// </summary>
        public List<double> Values { get; set; } = new List<double>();

        /// <summary>
        /// Decimal point position of logging data
        /// </summary>
        [DataMember]
        public int DecimalPlace { get; set; }

        /// <summary>
        /// Sequential timestamp index
        /// </summary>
        public List<int> TimeStampIndexes { get; set; } = new List<int>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="features">Monitoring Values</param>
        public LoggingParameter(Features features)
        {
            this.Features = features;
        }
    }
}
