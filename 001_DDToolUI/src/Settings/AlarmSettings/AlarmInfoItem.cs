/*
 * One cell of the K7DD alarm thresholds lists: a feature's alarm information, or an empty cell,
 * and whether it is chosen, and may be chosen, as a target of the merge of several abnormal
 * conditions' thresholds. AlarmInfoGroupe is one row: an abnormal condition's name (none for the
 * device's own list) and its cells.
 */
using System.Collections.ObjectModel;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Domain.AlarmSettings;
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.Settings.AlarmSettings
{
    internal class AlarmInfoItem : PropertyChangeNotifier
    {
        private bool isMargeTarget;
        private bool canBeMargeTarget;

        public AlarmInfo? AlarmInfo { get; }

        public bool IsMargeTarget
        {
            get => isMargeTarget;
            set => SetProperty(ref isMargeTarget, value);
        }

        public bool CanBeMargeTarget
        {
            get => canBeMargeTarget;
            set => SetProperty(ref canBeMargeTarget, value);
        }

        internal AlarmInfoItem() { }

        /// <summary>The callers pass the row index, 0; nothing reads it.</summary>
        internal AlarmInfoItem(AlarmInfo alarmInfo, int groupeIndex)
        {
            AlarmInfo = alarmInfo;
        }

        /// <summary>The adjusted thresholds of an analysis result, as alarm information.</summary>
        internal AlarmInfoItem(FeaturesAnalysisResult result)
        {
            var thresholds = result.AdjustedAlarmThresholds;
            AlarmInfo = new AlarmInfo(result.Features, result.DecimalPlace, result.AlarmClassification,
                thresholds.WarningLevel, thresholds.CriticalLevel, thresholds.Min, thresholds.Max);
        }
    }

    internal class AlarmInfoGroupe
    {
        public string? Name { get; }
        public ObservableCollection<AlarmInfoItem> AlarmInfoItems { get; } = [];

        internal AlarmInfoGroupe(string? name)
        {
            Name = name;
        }
    }
}
