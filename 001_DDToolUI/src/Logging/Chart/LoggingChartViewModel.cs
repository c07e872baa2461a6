/*
 * Holds the state the logging charts bind to: the logging flag, the device model, two feature
 * series and two status series. Each series is a nested item that carries its view-area dates,
 * timestamps and values. Callers refill the items in place and then call UpdateFeaturesCharts or
 * UpdateStatusChart. Those methods raise notifications on both items, then flip a toggle whose
 * change serves as the redraw signal. StatusChart, for example, redraws only when its
 * DataUpdateToggle changes. The Set...DefaultValues methods swap in fresh items instead of
 * clearing fields, so every collection goes back to null.
 */
using DDTool.Infrastructure.Utilities;
using DDTool.Domain.Analysis;
using DDTool.Domain.MonitoringDevice;

namespace DDTool.UI.Logging.Chart
{
    /// <summary>
    /// Every setter routes through SetProperty from the PropertyChangeNotifier base. The nested
    /// item classes share that base, so an item's own properties notify on the item, not on this
    /// view model.
    /// </summary>
    internal class LoggingChartViewModel : PropertyChangeNotifier
    {
        /// <summary>
        /// データロギング中かどうか
        /// </summary>
        public bool IsLogging
        {
            get { return isLogging; }
            set { SetProperty(ref isLogging, value); }
        }
        private bool isLogging = false;

        /// <summary>
        /// 機器モデル
        /// </summary>
        public Models? DeviceModel
        {
            get { return deviceModel; }
            set { SetProperty(ref deviceModel, value); }
        }
        /// <summary>
        /// Null until a caller assigns a model.
        /// </summary>
        private Models? deviceModel;

        /// <summary>
        /// FeaturesのX軸表示範囲更新トグル
        ///  表示範囲を変更する際は、Item Source は更新をかけずに表示範囲が更新されて、Fiduciary lineだけ正確に表示されない。
        /// </summary>
        public bool DataUpdateToggleForFeatures
        {
            get {return dataUpdateToggleForFeatures; }
            set { SetProperty(ref dataUpdateToggleForFeatures, value); }
        }
        /// <summary>
        /// Only the change matters, not the value, so the starting value makes no difference.
        /// </summary>
        private bool dataUpdateToggleForFeatures = false;

        /// <summary>
        /// StatusのX軸表示範囲更新トグル
        /// </summary>
        public bool DataUpdateToggleForStatus
        {
            get { return dataUpdateToggleForStatus; }
            set { SetProperty(ref dataUpdateToggleForStatus, value); }
        }
        /// <summary>
        /// Uses the same flip-to-signal scheme as the features toggle, driven by UpdateStatusChart.
        /// </summary>
        private bool dataUpdateToggleForStatus = false;

        public FeaturesChartItem Features1
        {
            get { return features1; }
            set { SetProperty(ref features1, value); }
        }
        /// <summary>
        /// Starts as an empty item so bindings never meet a null Features1 before the first update;
        /// its TimeStamps and Values start null.
        /// </summary>
        private FeaturesChartItem features1 = new FeaturesChartItem();

        public FeaturesChartItem Features2
        {
            get { return features2; }
            set { SetProperty(ref features2, value); }
        }
        private FeaturesChartItem features2 = new FeaturesChartItem();

        /// <summary>
        /// Kept as text, separate from the item's numeric ValueChangeCalculationResult; nothing
        /// here derives one from the other.
        /// </summary>
        public string? Features1ChangedAmount
        {
            get { return features1ChangedAmount; }
            set { SetProperty(ref features1ChangedAmount, value); }
        }
        private string? features1ChangedAmount;

        public string? Features2ChangedAmount
        {
            get { return features2ChangedAmount; }
            set { SetProperty(ref features2ChangedAmount, value); }
        }
        private string? features2ChangedAmount;

        public StatusChartItem Status1
        {
            get { return status1; }
            set { SetProperty(ref status1, value); }
        }
        /// <summary>
        /// Starts as an empty item, like the feature items, so consumers can read its members
        /// without first checking the item for null.
        /// </summary>
        private StatusChartItem status1 = new StatusChartItem();

        public StatusChartItem Status2
        {
            get { return status2; }
            set { SetProperty(ref status2, value); }
        }
        private StatusChartItem status2 = new StatusChartItem();


        /// <summary>
        /// Replaces both items rather than resetting their fields, so each property raises a single
        /// change for the whole item. A reference a caller kept to an old item is detached from
        /// this view model afterwards.
        /// </summary>
        internal void SetFeaturesDefaultValues()
        {
            Features1 = new FeaturesChartItem();
            Features2 = new FeaturesChartItem();
        }

        /// <summary>
        /// Performs the same swap for the status items. With TimeStamps and Values back to null, a
        /// StatusChart fed from them draws no status lines.
        /// </summary>
        internal void SetStatusDefaultValues()
        {
            Status1 = new StatusChartItem();
            Status2 = new StatusChartItem();
        }

        /// <summary>
        /// Signals that the feature data was refilled in place. The item notifications go out
        /// first, so bound values are current by the time the toggle flip marks the moment to
        /// redraw.
        /// </summary>
        internal void UpdateFeaturesCharts()
        {
            Features1.RaisePropertyChanged();
            Features2.RaisePropertyChanged();
            // Negating gives a different value on every call. Assigning true each time would count
            // as a change only on the first call, and a dependency property callback runs only
            // when the value actually changes.
            DataUpdateToggleForFeatures = !DataUpdateToggleForFeatures;
        }

        /// <summary>
        /// Status counterpart of UpdateFeaturesCharts, in the same order: item notifications first,
        /// then the toggle.
        /// </summary>
        internal void UpdateStatusChart()
        {
            Status1.RaisePropertyChanged();
            Status2.RaisePropertyChanged();
            DataUpdateToggleForStatus = !DataUpdateToggleForStatus;
        }

        /// <summary>
        /// Holds one feature series: its view window, display name, samples, optional alarm levels,
        /// units, decimal places and a value-change result. TimeStamps and Values are separate
        /// collections, and nothing here keeps their counts equal.
        /// </summary>
        internal class FeaturesChartItem : PropertyChangeNotifier
        {
            public DateTime FirstDateOfViewArea
            {
                get { return firstDateOfViewArea; }
                set { SetProperty(ref firstDateOfViewArea, value); }
            }
            /// <summary>
            /// The view-area dates bound the time window to show; both stay default(DateTime) until
            /// a caller sets them.
            /// </summary>
            private DateTime firstDateOfViewArea;

            public DateTime LastDateOfViewArea
            {
                get { return lastDateOfViewArea; }
                set { SetProperty(ref lastDateOfViewArea, value); }
            }
            private DateTime lastDateOfViewArea;

            public string? Name
            {
                get { return name; }
                set { SetProperty(ref name, value); }
            }
            private string? name;

            public Features? Features
            {
                get { return features; }
                set { SetProperty(ref features, value); }
            }
            private Features? features;

            public int DecimalPlace
            {
                get { return decimalPlace; }
                set { SetProperty(ref decimalPlace, value); }
            }
            private int decimalPlace;

            public ICollection<DateTime>? TimeStamps
            {
                get { return timeStamps; }
                set { SetProperty(ref timeStamps, value); }
            }
            private ICollection<DateTime>? timeStamps;

            public ICollection<double>? Values
            {
                get { return values; }
                set { SetProperty(ref values, value); }
            }
            private ICollection<double>? values;

            /// <summary>
            /// Null means no alarm level on that side; the lower and upper levels are independent
            /// of each other.
            /// </summary>
            public double? LowerAlarmLevel
            {
                get { return lowerAlarmLevel; }
                set { SetProperty(ref lowerAlarmLevel, value); }
            }
            private double? lowerAlarmLevel;

            public double? HigherAlarmLevel
            {
                get { return higherAlarmLevel; }
                set { SetProperty(ref higherAlarmLevel, value); }
            }
            private double? higherAlarmLevel;

            public string? Units
            {
                get { return units; }
                set { SetProperty(ref units, value); }
            }
            private string? units;

            /// <summary>
            /// This class only stores the flag next to the result; it never computes
            /// ValueChangeCalculationResult itself.
            /// </summary>
            public bool ValueChangeCalculationEnabled
            {
                get { return valueChangeCalculationEnabled; }
                set { SetProperty(ref valueChangeCalculationEnabled, value); }
            }
            private bool valueChangeCalculationEnabled;

            public double ValueChangeCalculationResult
            {
                get { return valueChangeCalculationResult; }
                set { SetProperty(ref valueChangeCalculationResult, value); }
            }
            private double valueChangeCalculationResult;
        }

        /// <summary>
        /// Holds one status series. StatusChart draws such data only when the values and timestamps
        /// are both non-empty and have equal Count.
        /// </summary>
        internal class StatusChartItem : PropertyChangeNotifier
        {
            public DateTime FirstDateOfViewArea
            {
                get { return firstDateOfViewArea; }
                set { SetProperty(ref firstDateOfViewArea, value); }
            }
            /// <summary>
            /// StatusChart skips its full-range helper line while either view-area date is still
            /// default(DateTime).
            /// </summary>
            private DateTime firstDateOfViewArea;

            public DateTime LastDateOfViewArea
            {
                get { return lastDateOfViewArea; }
                set { SetProperty(ref lastDateOfViewArea, value); }
            }
            private DateTime lastDateOfViewArea;

            public string? Name
            {
                get { return name; }
                set { SetProperty(ref name, value); }
            }
            private string? name;

            public ICollection<DateTime>? TimeStamps
            {
                get { return timeStamps; }
                set { SetProperty(ref timeStamps, value); }
            }
            private ICollection<DateTime>? timeStamps;

            public ICollection<int>? Values
            {
                get { return values; }
                set { SetProperty(ref values, value); }
            }
            /// <summary>
            /// Ints are converted to double when drawn. In StatusChart, levels 0 and 1 fill a band
            /// one unit high.
            /// </summary>
            private ICollection<int>? values;
        }
    }
}
