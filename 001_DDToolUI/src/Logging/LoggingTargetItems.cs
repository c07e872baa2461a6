/*
 * The rows of the logging screen's target lists, each with the IsShown flag that puts it on a
 * chart: a feature (from the device's logging targets, an analysis result or an alarm setting), a
 * K6PM sensor with one feature row per measured value in ListSegment, and a device status.
 */
using DDTool.Application.FeaturesAnalysis;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.Logging
{
    internal enum NumberOfShownData
    {
        All,
    }

    internal abstract class LoggingTargetItem : PropertyChangeNotifier
    {
        private bool isShown;

        public bool IsShown
        {
            get => isShown;
            set => SetProperty(ref isShown, value);
        }
    }

    internal class LoggingTargetFeatureItem : LoggingTargetItem
    {
        public IFeatures Features { get; }

        public string Name => Features.Name;

        /// <summary>The alarm levels of an item built from an analysis result or an alarm setting.</summary>
        public AlarmThresholds? AlarmThresholds { get; }

        internal LoggingTargetFeatureItem(IFeatures features, AlarmThresholds? alarmThresholds = null)
        {
            Features = features;
            AlarmThresholds = alarmThresholds;
        }

        internal LoggingTargetFeatureItem(FeaturesAnalysisResult result) : this(result.Features, result.AdjustedAlarmThresholds) { }

        internal LoggingTargetFeatureItem(AlarmInfo alarmInfo) : this(alarmInfo.Features, alarmInfo.AlarmThresholds) { }
    }

    internal class LoggingTargetSensorItem : LoggingTargetItem
    {
        public string Name { get; }

        public List<LoggingTargetFeatureItem> ListSegment { get; }

        internal LoggingTargetSensorItem(K6pmSensorSource sensor)
        {
            Name = sensor.Name;
            ListSegment = sensor.ListFeature.Select(x => new LoggingTargetFeatureItem(x)).ToList();
        }
    }

    internal class LoggingTargetStatusItem : LoggingTargetItem
    {
        public string Name { get; }
        public string? Key { get; }
        public int ChannelIndex { get; }

        internal LoggingTargetStatusItem(string name)
        {
            Name = name;
        }

        internal LoggingTargetStatusItem(string name, string key, int channelIndex) : this(name)
        {
            Key = key;
            ChannelIndex = channelIndex;
        }
    }
}
