/*
 * Draws a ScottPlot time-series chart in a WPF user control: each ItemsSource value is placed at
 * the timestamp chosen by the matching TimeStampIndexes entry, with optional horizontal
 * alarm-level lines. Any change to the five dependency properties clears the plot and redraws it
 * in a fixed order: a transparent timestamp span, then the alarm lines, then the data line. The
 * mouse wheel pans the X axis instead of zooming, and right-click offers a single zoom-to-fit
 * item. Axis changes are reported through AxisLimitsChanged, and SetAxisLimitsXWithoutEvent moves
 * the X range without raising that event.
 */
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using ScottPlot;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// FeaturesResistanceChart.xaml interaction logic
    /// </summary>
    public partial class FeaturesResistanceChart : UserControl
    {
        private static readonly System.Drawing.Color transparent = System.Drawing.ColorTranslator.FromHtml("#00000000");
        private static readonly System.Drawing.Color graphColor1_White = System.Drawing.ColorTranslator.FromHtml("#AAE3E4E6");
        private static readonly System.Drawing.Color graphGridLine_Gray = System.Drawing.ColorTranslator.FromHtml("#FF505053");
        private static readonly System.Drawing.Color graphBack_DarkGray = System.Drawing.ColorTranslator.FromHtml("#FF262729");
        private static readonly System.Drawing.Color frameGray = System.Drawing.ColorTranslator.FromHtml("#FF949495");
        private static readonly System.Drawing.Color negativeYellow = System.Drawing.ColorTranslator.FromHtml("#FFFFFF");
        private static readonly System.Drawing.Color negativeRed = System.Drawing.ColorTranslator.FromHtml("#FFFFFF");


        /// <summary>
        /// All five dependency properties share OnChartDataChanged, so each single assignment
        /// redraws the whole chart; intermediate states with mismatched counts, while properties
        /// are set one after another, are caught by the checks in DrawData.
        /// </summary>
        public static readonly DependencyProperty TimeStampIndexesProperty = DependencyProperty.Register(
            "TimeStampIndexes",
            typeof(object),
            typeof(FeaturesResistanceChart),
            new PropertyMetadata(null, OnChartDataChanged));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource",
            typeof(object),
            typeof(FeaturesResistanceChart),
            new PropertyMetadata(null, OnChartDataChanged));

        public static readonly DependencyProperty TimeStampsProperty = DependencyProperty.Register(
            "TimeStamps",
            typeof(object),
            typeof(FeaturesResistanceChart),
            new PropertyMetadata(null, OnChartDataChanged));

        public static readonly DependencyProperty LowerAlarmLevelProperty = DependencyProperty.Register(
            "LowerAlarmLevel",
            typeof(double?),
            typeof(FeaturesResistanceChart),
            new PropertyMetadata(null, OnChartDataChanged));

        public static readonly DependencyProperty HigherAlarmLevelProperty = DependencyProperty.Register(
            "HigherAlarmLevel",
            typeof(double?),
            typeof(FeaturesResistanceChart),
            new PropertyMetadata(null, OnChartDataChanged));


        /// <summary>
        /// Only its null state is read: it is set after the first successful data draw, so AxisAuto
        /// runs once and later redraws keep the current view.
        /// </summary>
        private AxisLimits? previousAxisLimits;

        /// <summary>
        /// Raised with the plot's current limits on each AxesChanged from the control, except
        /// during SetAxisLimitsXWithoutEvent.
        /// </summary>
        public event EventHandler<AxisLimits>? AxisLimitsChanged;

        public object TimeStampIndexes
        {
            get => GetValue(TimeStampIndexesProperty);
            set => SetValue(TimeStampIndexesProperty, value);
        }

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object TimeStamps
        {
            get => GetValue(TimeStampsProperty);
            set => SetValue(TimeStampsProperty, value);
        }

        private static void OnChartDataChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not FeaturesResistanceChart chart) return;

            chart.RedrawAll();
            chart.wpfPlot.Refresh();
        }

        public double? LowerAlarmLevel
        {
            get => (double?)GetValue(LowerAlarmLevelProperty);
            set => SetValue(LowerAlarmLevelProperty, value);
        }

        public double? HigherAlarmLevel
        {
            get => (double?)GetValue(HigherAlarmLevelProperty);
            set => SetValue(HigherAlarmLevelProperty, value);
        }

        /// example "Zoom to fit data"
        public string ZoomToFitDataText { get; set; } = "Zoom to fit data";


        public FeaturesResistanceChart()
        {
            InitializeComponent();
            InitializeChart(wpfPlot);
            wpfPlot.Refresh();

            wpfPlot.AxesChanged += (s, e) =>
            {
                AxisLimitsChanged?.Invoke(this, wpfPlot.Plot.GetAxisLimits());
            };
        }

        internal void SetAxisLimitsXWithoutEvent(AxisLimits newAxisLimits)
        {
            // Turning AxesChangedEventEnabled off around SetAxisLimitsX and Render keeps the
            // constructor's handler, and thus AxisLimitsChanged, from firing for this change; only
            // X is set, so the Y range stays as it is.
            wpfPlot.Configuration.AxesChangedEventEnabled = false;
            wpfPlot.Plot.SetAxisLimitsX(newAxisLimits.XMin, newAxisLimits.XMax);
            wpfPlot.Render();
            wpfPlot.Configuration.AxesChangedEventEnabled = true;
        }

        private void InitializeChart(WpfPlot plt)
        {
            plt.Configuration.DoubleClickBenchmark = false;
            plt.Configuration.MiddleClickDragZoom = false;
            // Scroll-wheel zoom is off; the wheel pans the X axis in WpfPlotPreviewMouseWheel
            // instead.
            plt.Configuration.ScrollWheelZoom = false;

            // The default context menu is replaced by one built anew on each right-click, so its
            // header reads ZoomToFitDataText at that moment and text set after construction is
            // still used.
            plt.RightClicked -= plt.DefaultRightClickEvent;
            plt.RightClicked += (s, e) =>
            {
                var zoomToFitDataMenuItem = new MenuItem()
                {
                    Header = ZoomToFitDataText,
                };
                zoomToFitDataMenuItem.Click += (d, f) =>
                {
                    plt.Plot.AxisAuto();
                    plt.Refresh();
                };
                var customContextMenu = new ContextMenu();
                customContextMenu.Items.Add(zoomToFitDataMenuItem);
                customContextMenu.IsOpen = true;
            };

            plt.Plot.YAxis.Line(false);
            plt.Plot.YAxis2.Line(false);
            plt.Plot.YAxis.MajorGrid(true, null, 0.1F);
            plt.Plot.YAxis.MinorGrid(false);
            plt.Plot.YAxis.TickMarkDirection(false);
            plt.Plot.YAxis.TickMarkColor(transparent);
            // One decimal with group separators, e.g. 1234.56 becomes "1,234.6" under an English
            // culture.
            plt.Plot.YAxis.TickLabelFormat(d => d.ToString("N1") ?? "");
            plt.Plot.YAxis.TickLabelStyle(frameGray, "mairyo ui", 20);

            plt.Plot.XAxis.Line(false);
            plt.Plot.XAxis2.Line(false);
            plt.Plot.XAxis.MajorGrid(true, null, 0.1F);
            plt.Plot.XAxis.MinorGrid(false);
            plt.Plot.XAxis.TickMarkDirection(false);
            plt.Plot.XAxis.TickMarkColor(transparent);
            // X values are OLE Automation dates; the format puts month/day above the time on two
            // lines.
            plt.Plot.XAxis.TickLabelFormat("MM/dd" + Environment.NewLine + "HH:mm:ss", true);
            plt.Plot.XAxis.TickLabelStyle(frameGray, "mairyo ui", 20);

            // Minimum and maximum sizes are equal, so each axis area has a fixed size that does
            // not grow with tick label width.
            plt.Plot.YAxis.Layout(0, 80, 80);
            plt.Plot.XAxis.Layout(0, 60, 60);
            plt.Plot.XAxis2.Layout(0, 10, 10);

            plt.Plot.Style(
                transparent,
                graphBack_DarkGray,
                graphGridLine_Gray,
                null,
                graphColor1_White);
        }

        private void RedrawAll(bool isSelectionUpdate = false)
        {
            // Clear removes every plottable, so each draw method adds its part from scratch;
            // adding the data line last draws it over the others.
            wpfPlot.Plot.Clear();

            DrawTimeStampDummyData();
            DrawAlarmLevelLines();
            DrawData(isSelectionUpdate);
        }

        private void DrawTimeStampDummyData()
        {
            // With no timestamps, a transparent point at the current time and value 0 gives the
            // axes something to fit.
            if (TimeStamps is not IEnumerable<DateTime> objs || !objs.Any())
            {
                wpfPlot.Plot.AddPoint(DateTime.Now.ToOADate(), 0.0, transparent, 5.0F, MarkerShape.filledCircle);
            }
            else
            {
                // A transparent two-point line from the first to the last timestamp makes the X
                // range cover every timestamp even when the data uses only some; on Y axis index 1
                // its zeros do not stretch the primary Y range.
                double[] datatimeValue = new double[] { objs.FirstOrDefault().ToOADate(), objs.LastOrDefault().ToOADate() };
                double[] datavalues = new double[2];
                wpfPlot.Plot.AddSignalXY(datatimeValue, datavalues, transparent).YAxisIndex = 1;
            }
        }

        private void DrawAlarmLevelLines()
        {
            DrawAlarmLowerLevelLines();
            DrawAlarmHigherLevelLines();
        }

        private void DrawAlarmLowerLevelLines()
        {
            // Null and NaN levels draw nothing; the higher level below follows the same rule.
            if (LowerAlarmLevel == null || double.IsNaN((double)LowerAlarmLevel)) return;

            DrawHorizontalLine(true, negativeYellow);
        }

        private void DrawAlarmHigherLevelLines()
        {
            if (HigherAlarmLevel == null || double.IsNaN((double)HigherAlarmLevel)) return;

            DrawHorizontalLine(false, negativeRed);
        }

        private void DrawHorizontalLine(bool isLowerLevel, System.Drawing.Color color)
        {
            var level = LowerAlarmLevel;
            if (!isLowerLevel) level = HigherAlarmLevel;

            if (level == null) return;
            var horizontalLine = wpfPlot.Plot.AddHorizontalLine((double)level, color: color);
            horizontalLine.PositionLabel = false;
        }

        private void DrawData(bool isSelectionUpdate = false)
        {
            // Any source that is missing or has the wrong element type leaves only the timestamp
            // span and alarm lines.
            if (TimeStamps == null ||
                TimeStamps is not IEnumerable<DateTime> timeStamps ||
                TimeStampIndexes is not IEnumerable<int> timeStampIndexes ||
                ItemsSource is not IEnumerable<double> itemSource)
            {
                return;
            }

            var timeStampCount = timeStamps.Count();
            var timeStampIndexesCount = timeStampIndexes.Count();
            var dataCount = itemSource.Count();

            // Every value needs exactly one index, and there must be at least as many timestamps
            // as values.
            if (timeStampCount < dataCount || timeStampIndexesCount != dataCount)
            {
                return;
            }

            var dotTimeStampsList = new List<double>();
            var valuesList = new List<double>();
            // Value i is placed at timestamps[timeStampIndexes[i]]; e.g. timestamps [t0, t1, t2],
            // indexes [0, 2] and values [1.5, 2.0] give points (t0, 1.5) and (t2, 2.0).
            for (int i = 0; i < dataCount; i++)
            {
                var elementIndex = timeStampIndexes.ElementAtOrDefault(i);
                // An index past the end of the timestamps clears everything already drawn, alarm
                // lines and timestamp span included, leaving the chart empty.
                if (elementIndex >= timeStampCount)
                {
                    wpfPlot.Plot.Clear();
                    return;
                }

                dotTimeStampsList.Add(timeStamps.ElementAtOrDefault(elementIndex).ToOADate());
                valuesList.Add(itemSource.ElementAtOrDefault(i));
            }

            // With zero values the data line is skipped; a zero-width transparent vertical span is
            // added only when both alarm levels are set.
            if (dotTimeStampsList.Count == 0 || dotTimeStampsList.Count != valuesList.Count)
            {
                if (LowerAlarmLevel is double && HigherAlarmLevel is double)
                {
                    wpfPlot.Plot.AddVerticalSpan(0.0, 0.0, color: transparent);
                }
                return;
            }

            var signalPlot = wpfPlot.Plot.AddSignalXY(dotTimeStampsList.ToArray(), valuesList.ToArray(), graphColor1_White);
            signalPlot.LineWidth = 2.0;
            signalPlot.MarkerSize = 8;
            

            if (previousAxisLimits == null)
            {
                wpfPlot.Plot.AxisAuto();
            }
            previousAxisLimits = wpfPlot.Plot.GetAxisLimits();
        }

        private void WpfPlotPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollAxisX(e.Delta);
            wpfPlot.Refresh();
            // Marking the preview event handled keeps the wheel event from going on to other
            // handlers.
            e.Handled = true;
        }

        private void ScrollAxisX(int amount)
        {
            // Panning needs at least one data value; an empty ItemsSource or one of another type
            // blocks it.
            if (ItemsSource == null ||
                ItemsSource is not IEnumerable<double> objs ||
                !objs.Any()) return;

            var axisLimits = wpfPlot.Plot.GetAxisLimits();

            var dataRange = axisLimits.XMax - axisLimits.XMin;
            // amount / 120 is integer division: a delta of 120 shifts both limits by 5% of the
            // visible width toward smaller X, -120 toward larger X, and any delta from -119 to 119
            // gives no shift. E.g. a width of 2.0 days and delta 240 moves both limits by 0.2
            // days.
            var amountInPixels = dataRange * 0.05 * (amount / 120);
            var newXMin = axisLimits.XMin - amountInPixels;
            var newXMax = axisLimits.XMax - amountInPixels;

            // The first plottable is the transparent span or point from DrawTimeStampDummyData;
            // the pan is refused when the new window would reach 5% of the current width past its
            // X range on either side.
            if (wpfPlot.Plot.GetPlottables().Any())
            {
                var minMaxTimestamp = wpfPlot.Plot.GetPlottables().FirstOrDefault()?.GetAxisLimits();
                if (minMaxTimestamp is AxisLimits limits &&
                    (newXMin <= limits.XMin - (dataRange * 0.05) || newXMax >= limits.XMax + (dataRange * 0.05)))
                {
                    return;
                }
            }

            wpfPlot.Plot.SetAxisLimitsX(newXMin, newXMax);
        }
    }
}
