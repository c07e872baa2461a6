/*
 * Plots a series of logged values against their timestamps with ScottPlot, draws lower and upper
 * alarm lines, and offers a two-point ruler whose difference is published as
 * ValueChangeCalculationResult. Values arrive through bound dependency properties. Flipping
 * DataUpdateToggle, or IsDataAdding becoming false, runs RedrawAll, which clears the plot and
 * rebuilds every plottable in a fixed order before placing the ruler again. Mouse moves, limits
 * pushed in from sibling charts through SetAxisLimitsXWithoutEvent, and redraws all go through
 * UpdateChangeCalculationPoints, which keeps the two vertical lines, the shaded span between them
 * and the overlay button positions in step. Axis changes made in this chart are raised through
 * AxisLimitsChanged so other charts can follow. The fields dataPlot, startPointVLine,
 * endPointVLine and hSpanForVLines are replaced on redraw and shared by all of these paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ScottPlot;
using ScottPlot.Plottable;

namespace DDTool.UI.Logging.Chart
{
    /// Interaction logic for FeaturesChart.xaml
    public partial class FeaturesChart : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed palette used by every plottable; transparent is what the placeholder series, the
        /// tick marks, the empty span and the figure background are drawn with.
        /// </summary>
        static readonly System.Drawing.Color transparent = System.Drawing.ColorTranslator.FromHtml("#00000000");
        static readonly System.Drawing.Color graphColor1_White = System.Drawing.ColorTranslator.FromHtml("#AAE3E4E6");
        static readonly System.Drawing.Color graphGridLine_Gray = System.Drawing.ColorTranslator.FromHtml("#FF505053");
        static readonly System.Drawing.Color graphBack_DarkGray = System.Drawing.ColorTranslator.FromHtml("#FF262729");
        static readonly System.Drawing.Color frameGray = System.Drawing.ColorTranslator.FromHtml("#FF949495");
        static readonly System.Drawing.Color negativeYellow = System.Drawing.ColorTranslator.FromHtml("#FFFEEC34");
        static readonly System.Drawing.Color negativeRed = System.Drawing.ColorTranslator.FromHtml("#FFFC3856");
        static readonly System.Drawing.Color selectedBlue = System.Drawing.ColorTranslator.FromHtml("#5573B9FC");

        /// Value change calculation line between plotted points.
        SignalPlotXY dataPlot;
        /// <summary>
        /// The two ruler lines and the span between them are created only by
        /// DrawChangeCalculationVLine and stay null until the ruler is first drawn;
        /// UpdateChangeCalculationPoints does nothing useful while any of them is null.
        /// </summary>
        VLine startPointVLine;
        VLine endPointVLine;
        HSpan hSpanForVLines;
        /// <summary>
        /// Pixel offsets bound to Canvas.Left of the overlay buttons, already shifted left by half
        /// the 10-pixel button width.
        /// </summary>
        double startPointPositionX;
        double endPointPositionX;
        /// <summary>
        /// A fixed point stops following the mouse; the button click handlers toggle these and
        /// every RedrawAll clears them.
        /// </summary>
        bool isStartPointFixed = false, isEndPointFixed = false;
        /// <summary>
        /// Drive the overlay buttons' Visibility and are true only while the matching line lies
        /// inside the visible x range.
        /// </summary>
        bool isStartPointOnDataArea = false, isEndPointOnDataArea = false;

        // INotifyPropertyChanged Interface Implementation.
        public event PropertyChangedEventHandler? PropertyChanged;

        /// AxisLimits changed in this control.
        /// It is not dependency property don't use binding. Use this event instead.
        /// now this property only use for synchornizing chart views.
        /// If you want more properties, create another property.
        public event EventHandler<AxisLimits>? AxisLimitsChanged;

        /// <summary>
        /// A null ItemsSource yields a null count, and the lifted comparison with 2 is then false.
        /// </summary>
        public bool HasSomeData => ItemsSource?.Count >= 2;// minimum data require 2 to show chart properly. (two data on the chart make sense)
        /// <summary>
        /// These setters raise PropertyChanged every time, even for an unchanged value, so the XAML
        /// bindings on root always read the latest position.
        /// </summary>
        public double StartPointPositionX
        {
            get => startPointPositionX;
            set
            {
                startPointPositionX = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StartPointPositionX)));
            }
        }
        public double EndPointPositionX
        {
            get => endPointPositionX;
            set
            {
                endPointPositionX = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EndPointPositionX)));
            }
        }
        /// <summary>
        /// Read by UpdateChangeCalculationPoints to decide which end of the ruler follows the
        /// mouse.
        /// </summary>
        public bool IsStartPointFixed
        {
            get => isStartPointFixed;
            set
            {
                isStartPointFixed = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsStartPointFixed)));
            }
        }
        public bool IsEndPointFixed
        {
            get => isEndPointFixed;
            set
            {
                isEndPointFixed = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEndPointFixed)));
            }
        }
        public bool IsStartPointOnDataArea
        {
            get => isStartPointOnDataArea;
            set
            {
                isStartPointOnDataArea = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsStartPointOnDataArea)));
            }
        }
        public bool IsEndPointOnDataArea
        {
            get => isEndPointOnDataArea;
            set
            {
                isEndPointOnDataArea = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEndPointOnDataArea)));
            }
        }

        /// Custom Dependency properties(Exposed Properties)

        /// First date of view area.
        public static readonly DependencyProperty FirstDateOfViewAreaProperty =
            DependencyProperty.Register("FirstDateOfViewArea", typeof(DateTime), typeof(FeaturesChart));

        /// <summary>
        /// Together with LastDateOfViewArea this sets the x extent of the placeholder series;
        /// changing it does not redraw by itself and takes effect on the next RedrawAll.
        /// </summary>
        public DateTime FirstDateOfViewArea
        {
            get { return (DateTime)GetValue(FirstDateOfViewAreaProperty); }
            set { SetValue(FirstDateOfViewAreaProperty, value); }
        }

        /// Last date of view area.
        public static readonly DependencyProperty LastDateOfViewAreaProperty =
            DependencyProperty.Register("LastDateOfViewArea", typeof(DateTime), typeof(FeaturesChart));

        public DateTime LastDateOfViewArea
        {
            get { return (DateTime)GetValue(LastDateOfViewAreaProperty); }
            set { SetValue(LastDateOfViewAreaProperty, value); }
        }

        /// x:boolean indicates data updates.
        /// it will be toggled whenever data changed in the OdmControl.
        public static readonly DependencyProperty DataUpdateToggleProperty =
            DependencyProperty.Register("DataUpdateToggle", typeof(bool), typeof(FeaturesChart),
                new PropertyMetadata(false, OnChartDataChanged));
        /// <summary>
        /// Only a change of value reaches the callback, so a caller flips it to request a redraw;
        /// setting the same value again does nothing.
        /// </summary>
        public bool DataUpdateToggle
        {
            get { return (bool)GetValue(DataUpdateToggleProperty); }
            set { SetValue(DataUpdateToggleProperty, value); }
        }
        private static void OnChartDataChanged(DependencyObject obj , DependencyPropertyChangedEventArgs e)
        {
            var chart = obj as FeaturesChart;
            if (chart == null) { return; }
            chart.RedrawAll();
            // Render explicitly, since RedrawAll only renders through the ruler update, which
            // returns early when the ruler is off or data is missing.
            chart.wpfPlot.Refresh();
        }


        /// Data column of MonitoringConfig for plotting chart.
        /// It does not include value will be interpreted as 0.
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(ICollection<double>), typeof(FeaturesChart));
        /// <summary>
        /// Must hold as many values as TimeStamps has entries, or DrawData plots nothing; assigning
        /// it has no callback, so it is drawn on the next redraw.
        /// </summary>
        public ICollection<double> ItemsSource
        {
            get { return (ICollection<double>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        /// Decimal place both for showing data text area and showing in Ticks of Y Axis
        public static readonly DependencyProperty DecimalPlaceProperty =
            DependencyProperty.Register("DecimalPlace", typeof(int), typeof(FeaturesChart), new PropertyMetadata(1));
        /// <summary>
        /// Read each time a Y tick label is formatted, as the precision of the N format; for
        /// example 2 turns 1234.5 into 1,234.50 under a culture that groups with commas.
        /// </summary>
        public int DecimalPlace
        {
            get { return (int)GetValue(DecimalPlaceProperty); }
            set { SetValue(DecimalPlaceProperty, value); }
        }

        /// Timestamps direct binding to the Odm corresponding column values
        public static readonly DependencyProperty TimeStampsProperty =
            DependencyProperty.Register("TimeStamps", typeof(ICollection<DateTime>), typeof(FeaturesChart));
        /// <summary>
        /// Converted to OLE Automation dates for the x axis; the ruler is only drawn when this is a
        /// List&lt;DateTime&gt;, because DrawChangeCalculationVLine indexes it from the end.
        /// </summary>
        public ICollection<DateTime> TimeStamps
        {
            get { return (ICollection<DateTime>)GetValue(TimeStampsProperty); }
            set { SetValue(TimeStampsProperty, value); }
        }

        /// Lower Alarm level direct binding to the Odm corresponding column values
        public static readonly DependencyProperty LowerAlarmLevelProperty =
            DependencyProperty.Register("LowerAlarmLevel", typeof(double?), typeof(FeaturesChart));
        /// <summary>
        /// Both levels must be non-null and not NaN for either alarm line to be drawn.
        /// </summary>
        public double? LowerAlarmLevel
        {
            get { return (double?)GetValue(LowerAlarmLevelProperty); }
            set { SetValue(LowerAlarmLevelProperty, value); }
        }

        /// Higher Alarm level direct binding to the Odm corresponding column values
        public static readonly DependencyProperty HigherAlarmLevelProperty =
            DependencyProperty.Register("HigherAlarmLevel", typeof(double?), typeof(FeaturesChart));
        public double? HigherAlarmLevel
        {
            get { return (double?)GetValue(HigherAlarmLevelProperty); }
            set { SetValue(HigherAlarmLevelProperty, value); }
        }

        /// Indicates is recording data on the device or not
        /// automatically disable ruler when adding data
        public static readonly DependencyProperty IsDataAddingProperty =
            DependencyProperty.Register("IsDataAdding", typeof(bool), typeof(FeaturesChart), new PropertyMetadata(false, OnIsDataAddingChanged));
        public bool IsDataAdding
        {
            get { return (bool)GetValue(IsDataAddingProperty); }
            set { SetValue(IsDataAddingProperty, value); }
        }
        /// <summary>
        /// Setting it to true triggers nothing here; the ruler is hidden at the next redraw or
        /// mouse move. Setting it to false rebuilds the plot so the ruler can return on the last
        /// two samples.
        /// </summary>
        private static void OnIsDataAddingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var chart = obj as FeaturesChart;
            if (chart == null) { return; }
            var newVal = e.NewValue;
            if (newVal is bool isDataAdding && isDataAdding == true) { return; }
            chart.RedrawAll();
            chart.wpfPlot.Refresh();
        }

        /// Toggle to enable/disable value change calculation
        public static readonly DependencyProperty ValueChangeCalculationEnabledProperty =
            DependencyProperty.Register("ValueChangeCalculationEnabled", typeof(bool), typeof(FeaturesChart), new PropertyMetadata(false));
        /// <summary>
        /// Toggling this does not redraw, so the ruler lines first appear after the next RedrawAll.
        /// </summary>
        public bool ValueChangeCalculationEnabled
        {
            get { return (bool)GetValue(ValueChangeCalculationEnabledProperty); }
            set { SetValue(ValueChangeCalculationEnabledProperty, value); }
        }
        /// Difference value of start and end point
        public static readonly DependencyProperty ValueChangeCalculationResultProperty =
            DependencyProperty.Register("ValueChangeCalculationResult", typeof(double), typeof(FeaturesChart), new PropertyMetadata(double.NaN));
        /// <summary>
        /// NaN whenever no ruler result is valid; otherwise the end sample's value minus the start
        /// sample's, for example 2.0 then 3.5 gives 1.5.
        /// </summary>
        public double ValueChangeCalculationResult
        {
            get { return (double)GetValue(ValueChangeCalculationResultProperty); }
            set { SetValue(ValueChangeCalculationResultProperty, value); }
        }

        /// Hardcoded Strings
        public string ZoomToFitDataText { get; set; } = "Zoom to fit data";

        public FeaturesChart()
        {
            InitializeComponent();
            InitializeChart(wpfPlot);
            wpfPlot.Refresh();
            // Raised on every axis change while this chart has mouse capture or has data bound;
            // SetAxisLimitsXWithoutEvent switches the event off so limits pushed from a sibling
            // are not broadcast again.
            wpfPlot.AxesChanged += delegate
            {
                // synchornizing with other charts.
                if (this.IsMouseCaptureWithin || (TimeStamps != null && ItemsSource != null))
                {
                    AxisLimitsChanged?.Invoke(this, wpfPlot.Plot.GetAxisLimits());
                }
            };
        }

        /// Set Axis Limits Without event process
        /// To remove tone of UI update events in the multiple FeaturesChart
        /// when new axis limits is set.
        /// You need to call this method and then process yourself with referenceing newAxisLimits by argument.
        internal void SetAxisLimitsXWithoutEvent(AxisLimits newAxisLimits)
        {
            // The event stays off until Render has finished, so the axis change caused by the
            // render raises nothing; the ruler is then placed again from its current line
            // positions without following the mouse.
            wpfPlot.Configuration.AxesChangedEventEnabled = false;
            wpfPlot.Plot.SetAxisLimitsX(newAxisLimits.XMin, newAxisLimits.XMax);
            wpfPlot.Render(false);
            wpfPlot.Configuration.AxesChangedEventEnabled = true;
            UpdateChangeCalculationPoints(includeMouseNearestPoint: false);
        }

        /// Initalize Propertiese of the chart.
        private void InitializeChart(WpfPlot plt)
        {
            // Default zoom gestures are off; the wheel is handled by WpfPlotPreviewMouseWheel as a
            // horizontal scroll instead.
            plt.Configuration.DoubleClickBenchmark = false;
            plt.Configuration.MiddleClickDragZoom = false;
            plt.Configuration.ScrollWheelZoom = false;

            // Replaces the default context menu with one holding only a zoom-to-fit item; the menu
            // and its handler are created anew on every right click.
            plt.RightClicked -= plt.DefaultRightClickEvent;
            plt.RightClicked += (s, e) =>
            {
                MenuItem zoomToFitSelection = new MenuItem() { Header = ZoomToFitDataText };
                RoutedEventHandler zoomToFitAction = (s, e) =>
                {
                    // Ignored until both data collections are bound.
                    if (TimeStamps == null || ItemsSource == null) { return; }
                    plt.Plot.AxisAuto();
                    plt.Refresh();
                };
                zoomToFitSelection.Click += zoomToFitAction;

                var contextMenu = new ContextMenu();
                contextMenu.Items.Add(zoomToFitSelection);

                contextMenu.IsOpen = true;
            };
            //drag lock until data exists with MouseLeftButton or MouseRightButton
            plt.PreviewMouseLeftButtonDown += MouseClickCancelIfNoData;
            plt.PreviewMouseRightButtonDown += MouseClickCancelIfNoData;

            plt.Plot.YAxis.Line(false);
            plt.Plot.YAxis2.Line(false);
            plt.Plot.YAxis.MajorGrid(enable: true, color: null, lineWidth: 0.1f, null);
            plt.Plot.YAxis.MinorGrid(enable: false, color: null, lineWidth: null, null, null);
            plt.Plot.YAxis.TickMarkDirection(false);
            plt.Plot.YAxis.TickMarkColor(transparent);

            // The format closure reads DecimalPlace each time, so a new precision shows on the
            // next render without rebuilding the axis.
            plt.Plot.YAxis.TickLabelFormat(d => d.ToString($"N{DecimalPlace}") ?? "");
            plt.Plot.YAxis.TickLabelStyle(frameGray, "mairyo ui", 20);

            plt.Plot.YAxis.Layout(0, 80, 80);

            plt.Plot.XAxis.Line(false);
            plt.Plot.XAxis2.Line(false);
            plt.Plot.XAxis.MajorGrid(enable: true, color: null, lineWidth: 0.1f, null);
            plt.Plot.XAxis.MinorGrid(enable: false, color: null, lineWidth: null, null, null);
            plt.Plot.XAxis.TickMarkDirection(false);
            plt.Plot.XAxis.TickMarkColor(transparent);
            // X tick labels and ticks are switched off, so no timestamps are printed under the
            // chart.
            plt.Plot.XAxis.TickLabelFormat("", true);
            plt.Plot.XAxis.Ticks(false);

            plt.Plot.Style(transparent, graphBack_DarkGray, graphGridLine_Gray, null, graphColor1_White);
        }

        /// MouseLeftButtonDown or MouseRightButtonDown do nothing if the data is null due to the restriction that disables 
        /// showing some elements in the chart this situation to prevent NullPointReference which crashes the program.
        private void MouseClickCancelIfNoData(object sender, MouseButtonEventArgs e)
        {
            if (TimeStamps == null || ItemsSource == null)
            {
                e.Handled = true; // always before click event will be terminimated if true
            }
        }

        /// Redraw all elements in the chart
        private void RedrawAll(bool isSelectionUpdate = false)
        {
            // Clear removes every plottable, so the calls below set the drawing order:
            // placeholder, alarm lines, data, then the ruler on top.
            wpfPlot.Plot.Clear();

            DrawTimeStampDummyData(); // dummy data to make timestamp healthy
            DrawAlarmLevelLines();
            DrawData(isSelectionUpdate);
            DrawChangeCalculationVLine();
            // Fixed states are reset because the ruler lines were just recreated on the last two
            // samples.
            IsStartPointFixed = false;
            IsEndPointFixed = false;

            // While recording, the overlay buttons are hidden and the result is cleared; otherwise
            // the ruler is placed from its line positions, which also renders the plot.
            if (IsDataAdding)
            {
                IsStartPointOnDataArea = false;
                IsEndPointOnDataArea = false;
                ValueChangeCalculationResult = double.NaN;
            }
            else
            {
                UpdateChangeCalculationPoints(includeMouseNearestPoint: false);
            }
        }
        /// Draw dummy data ranged from first point to last
        /// it prevent timestamp from infesible
        private void DrawTimeStampDummyData()
        {
            // default means the date is unset, and both ends are needed for the two-point series.
            if (FirstDateOfViewArea == default || LastDateOfViewArea == default)
            {
                return;
            }
            double[] xs = new double[] { FirstDateOfViewArea.ToOADate(), LastDateOfViewArea.ToOADate() };
            double[] ys = new double[] { 0, 0 };
            // Assigned to the secondary Y axis so its zero values do not pull the primary value
            // axis toward 0 while it still widens the x range.
            wpfPlot.Plot.AddSignalXY(xs, ys, color: transparent).YAxisIndex = 1;
        }
        /// Lines different in color by the below and above baseline
        private void DrawAlarmLevelLines()
        {
            // If either level is missing or NaN, neither line is drawn.
            if (LowerAlarmLevel is not double lowerAlarm || double.IsNaN(lowerAlarm)
                || HigherAlarmLevel is not double higherAlarm || double.IsNaN(higherAlarm))
            {
                return;
            }

            DrawHorizontalLine(isLowerLevel: true, negativeYellow);
            DrawHorizontalLine(isLowerLevel: false, negativeRed);
        }
        /// Draw alarm level as horizontal line 
        /// Is it lower? or higher?
        /// line's color
        private void DrawHorizontalLine(bool isLowerLevel, System.Drawing.Color color)
        {
            // Picks the level by flag; the null check repeats the one in DrawAlarmLevelLines for
            // any direct caller.
            double? alarmLevel = LowerAlarmLevel;
            if (!isLowerLevel) { alarmLevel = HigherAlarmLevel; }

            if (alarmLevel == null)
            {
                return;
            }

            var nHighThresholedLine = wpfPlot.Plot.AddHorizontalLine((double)alarmLevel, color, 1, LineStyle.Solid);

            // No value label is drawn for the line on the axis.
            nHighThresholedLine.PositionLabel = false;
        }
        /// Draw plotted line of data indicates measuring result values.
        private void DrawData(bool isSelectionUpdate = false)
        {
            // Unbound collections draw nothing and leave dataPlot null.
            dataPlot = null;
            if (TimeStamps == null || ItemsSource == null)
            {
                return;
            }

            // Sample i pairs TimeStamps[i] with ItemsSource[i], so the counts must match; for
            // example 10 timestamps and 9 values plot nothing.
            if (!TimeStamps.Any() || !ItemsSource.Any() || TimeStamps.Count != ItemsSource.Count)
            {
                //below below work as something like redraw blank chart as init chart
                if (LowerAlarmLevel is double && HigherAlarmLevel is double)
                {
                    wpfPlot.Plot.AddVerticalSpan(0, 0, color: transparent);
                }
                return;
            }
            // Timestamps become OLE Automation day numbers, so one day spans 1.0 on the x axis and
            // the data, placeholder and ruler share these units.
            double[] xs = TimeStamps.Select(x => x.ToOADate()).ToArray();
            double[] ys = ItemsSource.ToArray();
            // SignalPlotXY expects xs in ascending order, so TimeStamps must run oldest first; the
            // nearest-point lookups in the ruler code rely on the same order.
            dataPlot = wpfPlot.Plot.AddSignalXY(xs, ys, color: graphColor1_White);
            dataPlot.LineWidth = 2;
            dataPlot.MarkerSize = 8;

            // Refits the axes to the new data, so any scroll position is replaced on every redraw.
            wpfPlot.Plot.AxisAuto();
        }
        /// Auto refresh vlines exist in the valid data.
        private void DrawChangeCalculationVLine()
        {
            startPointVLine = null;
            endPointVLine = null;
            hSpanForVLines = null;
            // The ruler starts on the last two samples; with five samples it spans indexes 3 and
            // 4. The ^ indexing needs a List and at least two values.
            if (!IsDataAdding && ValueChangeCalculationEnabled == true && TimeStamps is List<DateTime> timeStampList && HasSomeData)
            {
                startPointVLine = wpfPlot.Plot.AddVerticalLine(timeStampList[^2].ToOADate(), color: graphColor1_White);
                endPointVLine = wpfPlot.Plot.AddVerticalLine(timeStampList[^1].ToOADate(), color: graphColor1_White);
                hSpanForVLines = wpfPlot.Plot.AddHorizontalSpan(startPointVLine.X, endPointVLine.X, color: selectedBlue);
            }
        }

        /// MouseWheelScroll evnet make chart scrolled on x axis
        private void WpfPlotPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollAxisX(e.Delta);
            wpfPlot.Refresh();
            // Marking the wheel as handled keeps it from reaching the plot's own handler or
            // scrolling a parent.
            e.Handled = true; // always before scroll event will be terminimated
        }
        /// Scroll on the x axis
        /// Used for Mouse Wheel Delta(5% by scroll value).
        private void ScrollAxisX(int amount)
        {
            // ICollection<double> is always an IEnumerable<double>, so the second test only checks
            // for an empty collection.
            if (ItemsSource == null || ItemsSource is IEnumerable<double> enumerableItems && enumerableItems.Any() == false)
            {
                return;
            }

            var axisLimits = wpfPlot.Plot.GetAxisLimits();
            var xSpan = axisLimits.XMax - axisLimits.XMin;

            // One wheel notch (delta 120) moves the view by 5% of its width; with a 20-day view,
            // delta +120 shifts it 1 day earlier and delta -240 shifts it 2 days later.
            var sizedAmount = xSpan * 0.05 * (amount / 120.0); // 120 mean one scroll(= mouse wheel's delta value)

            var xMin = axisLimits.XMin - sizedAmount;
            var xMax = axisLimits.XMax - sizedAmount;

            // Clamps against the limits of the first plottable, which is the placeholder series
            // when both view dates are set; a step that would go more than 5% of the current width
            // past either end is dropped whole, not shortened.
            if (wpfPlot.Plot.GetPlottables().Any() && wpfPlot.Plot.GetPlottables().FirstOrDefault()?.GetAxisLimits() is AxisLimits plotAxisLimits)
            {
                //xMin and xMax calculated with additional 5% width value as scroll clamping(scrolling restriction).
                //Here are two restriction values, first is of scroll, second is of mouse drag.
                if (xMin > plotAxisLimits.XMin - (xSpan * 0.05) && xMax < plotAxisLimits.XMax + (xSpan * 0.05))
                {
                    wpfPlot.Plot.SetAxisLimitsX(xMin, xMax);
                }
            }
            else
            {
                // With nothing plotted, scrolling is not restricted.
                wpfPlot.Plot.SetAxisLimitsX(xMin, xMax);
            }
        }

        /// Inner calculation triggers
        private void wpfPlot_MouseMove(object sender, MouseEventArgs e)
        {
            UpdateChangeCalculationPoints(includeMouseNearestPoint: true);
        }
        /// Update v lines to have result value
        private void UpdateChangeCalculationPoints(bool includeMouseNearestPoint)
        {
            // Any missing piece hides the overlay buttons and clears the result; the lines
            // themselves are left as they are.
            if (IsDataAdding || ValueChangeCalculationEnabled == false || !HasSomeData || dataPlot == null || startPointVLine == null || endPointVLine == null || hSpanForVLines == null)
            {
                IsStartPointOnDataArea = false;
                IsEndPointOnDataArea = false;
                ValueChangeCalculationResult = double.NaN;
                return;
            }

            // True when the data's bounding box lies wholly outside the view in x or in y; the
            // first and last xs are taken as the ends, relying on ascending order.
            bool isAxisOutOfPoints =
                dataPlot.Xs.First() > wpfPlot.Plot.XAxis.Dims.Max || dataPlot.Xs.Last() < wpfPlot.Plot.XAxis.Dims.Min ||
                dataPlot.Ys.Min() > wpfPlot.Plot.YAxis.Dims.Max || dataPlot.Ys.Max() < wpfPlot.Plot.YAxis.Dims.Min;
            if (isAxisOutOfPoints)
            {
                startPointVLine.IsVisible = false;
                endPointVLine.IsVisible = false;
                hSpanForVLines.IsVisible = false;
                IsStartPointOnDataArea = false;
                IsEndPointOnDataArea = false;
                ValueChangeCalculationResult = double.NaN;
                return;
            }
            else
            {
                startPointVLine.IsVisible = true;
                endPointVLine.IsVisible = true;
                hSpanForVLines.IsVisible = true;
            }

            // GetPointNearestX returns the x, y and index of the sample nearest the mouse's x.
            var mouseCoordinates = wpfPlot.GetMouseCoordinates();
            var (mouseNearestPointX, mouseNearestPointY, mouseNearestPointIndex)
                = dataPlot.GetPointNearestX(mouseCoordinates.x);

            // With both ends fixed nothing moves. With neither fixed, the end follows the mouse
            // and the start takes the sample before it; mouse nearest to index 4 gives 3 to 4,
            // nearest to index 0 gives 0 to 1.
            if (includeMouseNearestPoint)
            {
                if (IsStartPointFixed == false && IsEndPointFixed == false)
                {
                    if (mouseNearestPointIndex >= 1)
                    {
                        var previousIndex = mouseNearestPointIndex - 1;
                        double previousPointX = dataPlot.Xs[previousIndex];
                        startPointVLine.X = previousPointX;
                        endPointVLine.X = mouseNearestPointX;
                    }
                    else
                    {
                        startPointVLine.X = dataPlot.Xs[0];
                        endPointVLine.X = dataPlot.Xs[1];
                    }
                }
                else if (IsStartPointFixed == false && IsEndPointFixed == true)
                {
                    // The start follows the mouse but stays before the fixed end; with the end at
                    // index 5 and the mouse at 7 the start goes to 4. An end at index 0 puts the
                    // start there too, giving a result of 0.
                    var fixedEndPointIndex = dataPlot.GetPointNearestX(endPointVLine.X).Item3;
                    if (mouseNearestPointIndex >= fixedEndPointIndex)
                    {
                        if (fixedEndPointIndex == 0)
                        {
                            startPointVLine.X = dataPlot.Xs[0];
                        }
                        else
                        {
                            startPointVLine.X = dataPlot.Xs[fixedEndPointIndex - 1];
                        }
                    }
                    else
                    {
                        startPointVLine.X = mouseNearestPointX;
                    }
                }
                else if (IsStartPointFixed == true && IsEndPointFixed == false)
                {
                    // Mirror case: the end stays after the fixed start; with the start at 2 and
                    // the mouse at 1 the end goes to 3. A start on the last sample puts the end on
                    // it too.
                    var fixedStartPointIndex = dataPlot.GetPointNearestX(startPointVLine.X).Item3;
                    if (mouseNearestPointIndex <= fixedStartPointIndex)
                    {
                        if (fixedStartPointIndex == dataPlot.Xs.Length - 1)
                        {
                            endPointVLine.X = dataPlot.Xs[dataPlot.Xs.Length - 1];
                        }
                        else
                        {
                            endPointVLine.X = dataPlot.Xs[fixedStartPointIndex + 1];
                        }
                    }
                    else
                    {
                        endPointVLine.X = mouseNearestPointX;
                    }
                }
            }

            // The shaded span always covers the range between the two lines, and the refresh draws
            // both.
            hSpanForVLines.X1 = startPointVLine.X;
            hSpanForVLines.X2 = endPointVLine.X;
            wpfPlot.Refresh();

            // Pixel y is ignored; subtracting 5 centres the 10-pixel button on the line. Off-view
            // lines keep their last button position but are hidden.
            IsStartPointOnDataArea = startPointVLine.X >= wpfPlot.Plot.XAxis.Dims.Min && startPointVLine.X <= wpfPlot.Plot.XAxis.Dims.Max;
            if (isStartPointOnDataArea)
            {
                (float x, float y) = wpfPlot.Plot.GetPixel(startPointVLine.X, 0);
                StartPointPositionX = x - 5;
            }
            IsEndPointOnDataArea = endPointVLine.X >= wpfPlot.Plot.XAxis.Dims.Min && endPointVLine.X <= wpfPlot.Plot.XAxis.Dims.Max;
            if (isEndPointOnDataArea)
            {
                (float x, float y) = wpfPlot.Plot.GetPixel(endPointVLine.X, 0);
                EndPointPositionX = x - 5;
            }

            // Lines always sit on sample xs, so the nearest-point lookup maps each back to its
            // index; end minus start makes a drop negative.
            var endPointValue = dataPlot.GetPointNearestX(endPointVLine.X).Item3;
            var startPointValue = dataPlot.GetPointNearestX(startPointVLine.X).Item3;
            ValueChangeCalculationResult = dataPlot.Ys[endPointValue] - dataPlot.Ys[startPointValue];
        }

        private void startPoint_Click(object sender, RoutedEventArgs e)
        {
            // Once fixed, mouse moves no longer move this end until it is clicked again or the
            // chart redraws.
            IsStartPointFixed = !IsStartPointFixed;
        }

        private void endPoint_Click(object sender, RoutedEventArgs e)
        {
            IsEndPointFixed = !IsEndPointFixed;
        }
    }
}
