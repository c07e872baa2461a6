/*
 * Draws up to two on/off status series over time as step lines on a ScottPlot WpfPlot, each with a
 * shaded band behind it. Data arrives through dependency properties, but drawing happens only when
 * DataUpdateToggle changes. That callback clears the plot, adds a helper line across the view-area
 * dates, then draws the series and fixes the Y range. Axis changes are reported through
 * AxisLimitsChanged. SetAxisLimitsXWithoutEvent applies an X range that comes from elsewhere
 * without echoing it back.
 */
using ScottPlot;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Logging.Chart
{
	public partial class StatusChart : UserControl
	{
		/// <summary>
		/// Parsed once from ARGB hex text into static fields, so all instances share the same Color
		/// values.
		/// </summary>
		private static readonly Color transparent = ColorTranslator.FromHtml("#00000000");
		private static readonly Color graphColor1_White = ColorTranslator.FromHtml("#AAE3E4E6");
		private static readonly Color graphGridLine_Gray = ColorTranslator.FromHtml("#FF505053");
		private static readonly Color graphBack_DarkGray = ColorTranslator.FromHtml("#FF262729");
		private static readonly Color frameGray = ColorTranslator.FromHtml("#FF949495");
		private static readonly Color graphColor2 = ColorTranslator.FromHtml("#1AA7ABB2");

		#region Events
		/// <summary>
		/// Raised with the full limits (X and Y) after the plot's axes change, but only while
		/// ItemsSource1 and TimeStamps1 are set. The parent view applies only the X part to the
		/// other charts.
		/// </summary>
		public event EventHandler<AxisLimits>? AxisLimitsChanged;

		#endregion

		#region Dependency properties
		public static readonly DependencyProperty FirstDateOfViewAreaProperty
			= DependencyProperty.Register(
				nameof(FirstDateOfViewArea),
				typeof(DateTime),
				typeof(StatusChart),
				new PropertyMetadata(default(DateTime)));

		public DateTime FirstDateOfViewArea
		{
			get { return (DateTime)GetValue(FirstDateOfViewAreaProperty); }
			set { SetValue(FirstDateOfViewAreaProperty, value); }
		}
		public static readonly DependencyProperty LastDateOfViewAreaProperty
			= DependencyProperty.Register(
				nameof(LastDateOfViewArea),
				typeof(DateTime),
				typeof(StatusChart),
				new PropertyMetadata(default(DateTime)));

		public DateTime LastDateOfViewArea
		{
			get { return (DateTime)GetValue(LastDateOfViewAreaProperty); }
			set { SetValue(LastDateOfViewAreaProperty, value); }
		}

		/// <summary>
		/// This is the only property with a change callback. Setting the items, timestamps or
		/// view-area dates alone changes nothing on screen until DataUpdateToggle flips.
		/// </summary>
		public static readonly DependencyProperty DataUpdateToggleProperty
			= DependencyProperty.Register(
				nameof(DataUpdateToggle),
				typeof(bool),
				typeof(StatusChart),
				new PropertyMetadata(false, new(OnChartDataChanged)));

		public bool DataUpdateToggle
		{
			get { return (bool)GetValue(DataUpdateToggleProperty); }
			set { SetValue(DataUpdateToggleProperty, value); }
		}
		/// <summary>
		/// The toggle's new value is ignored; only the fact that it changed triggers a rebuild of
		/// every plottable followed by a render.
		/// </summary>
		private static void OnChartDataChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			if (obj is not StatusChart chart)
				return;

			chart.RedrawAll();
			chart.wpfPlot.Refresh();
		}

		/// <summary>
		/// An entry is drawn only when its Count equals the Count of TimeStamps1, paired by
		/// position.
		/// </summary>
		public static readonly DependencyProperty ItemsSource1Property
			= DependencyProperty.Register(
				nameof(ItemsSource1),
				typeof(ICollection<int>),
				typeof(StatusChart),
				new PropertyMetadata(null));

		public ICollection<int> ItemsSource1
		{
			get { return (ICollection<int>)GetValue(ItemsSource1Property); }
			set { SetValue(ItemsSource1Property, value); }
		}

		public static readonly DependencyProperty ItemsSource2Property
			= DependencyProperty.Register(
				nameof(ItemsSource2),
				typeof(ICollection<int>),
				typeof(StatusChart),
				new PropertyMetadata(null));


		public ICollection<int> ItemsSource2
		{
			get { return (ICollection<int>)GetValue(ItemsSource2Property); }
			set { SetValue(ItemsSource2Property, value); }
		}

		public static readonly DependencyProperty TimeStamps1Property
			= DependencyProperty.Register(
				nameof(TimeStamps1),
				typeof(ICollection<DateTime>),
				typeof(StatusChart),
				new PropertyMetadata(null));

		public ICollection<DateTime> TimeStamps1
		{
			get { return (ICollection<DateTime>)GetValue(TimeStamps1Property); }
			set { SetValue(TimeStamps1Property, value); }
		}

		public static readonly DependencyProperty TimeStamps2Property
			= DependencyProperty.Register(
				nameof(TimeStamps2),
				typeof(ICollection<DateTime>),
				typeof(StatusChart),
				new PropertyMetadata(null));

		public ICollection<DateTime> TimeStamps2
		{
			get { return (ICollection<DateTime>)GetValue(TimeStamps2Property); }
			set { SetValue(TimeStamps2Property, value); }
		}
		#endregion



		public StatusChart()
		{
			InitializeComponent();

			// The style is applied before the first Refresh, so even the empty plot renders with
			// the configured axes and colors.
			InitializeChart(wpfPlot);
			wpfPlot.Refresh();
			// This handler is the only place AxisLimitsChanged is raised.
			wpfPlot.AxesChanged += (s, e) =>
			{
				// Without a first series DrawStatusLines draws nothing at all, so there is no
				// range worth sharing.
				if (ItemsSource1 is null || TimeStamps1 is null)
					return;

				AxisLimitsChanged?.Invoke(this, wpfPlot.Plot.GetAxisLimits());

			};

		}

		/// <summary>
		/// The parent view calls this with limits raised by a sibling chart. The X limits are
		/// replaced, while Y stays as DrawStatusLines set it.
		/// </summary>
		internal void SetAxisLimitsXWithoutEvent(AxisLimits newAxisLimits)
		{
			// Turning the event off around both the change and the render keeps this chart from
			// raising AxisLimitsChanged for a range it was told to adopt. Raising it would bounce
			// the range back to the sender.
			wpfPlot.Configuration.AxesChangedEventEnabled = false;
			wpfPlot.Plot.SetAxisLimitsX(newAxisLimits.XMin, newAxisLimits.XMax);
			wpfPlot.Render(lowQuality: false);
			wpfPlot.Configuration.AxesChangedEventEnabled = true;
		}

		private void InitializeChart(WpfPlot plt)
		{
			plt.Configuration.DoubleClickBenchmark = false;
			plt.Configuration.MiddleClickDragZoom = false;
			plt.Configuration.ScrollWheelZoom = false;
			plt.Configuration.Pan = false;
			plt.Configuration.RightClickDragZoom = false;
			// Detaching DefaultRightClickEvent removes ScottPlot's built-in right-click menu
			// handler.
			plt.RightClicked -= plt.DefaultRightClickEvent;


			plt.Plot.YAxis.Line(false);
			plt.Plot.YAxis2.Line(false);

			plt.Plot.YAxis.MajorGrid(true, null, 0.1f);
			plt.Plot.YAxis.MinorGrid(false);
			plt.Plot.YAxis.TickMarkDirection(false);
			plt.Plot.YAxis.TickMarkColor(transparent);
			plt.Plot.YAxis.TickLabelStyle(transparent, "mairyo ui", 20);
			// Padding 0 with a minimum and maximum size of 80 gives the Y axis the same width
			// whatever its labels, so the left edge of the plot area does not shift.
			plt.Plot.YAxis.Layout(0, 80, 80);

			plt.Plot.XAxis.Line(false);
			plt.Plot.XAxis2.Line(false);
			plt.Plot.XAxis.MajorGrid(true, null, 0.1f);
			plt.Plot.XAxis.MinorGrid(false);
			plt.Plot.XAxis.TickMarkDirection(false);
			plt.Plot.XAxis.TickMarkColor(transparent);
			// Labels use two lines, month/day above the time; dateTimeFormat makes ScottPlot read
			// the X values as OADate days.
			plt.Plot.XAxis.TickLabelFormat("MM/dd" + Environment.NewLine + "HH:mm:ss", dateTimeFormat: true);
			plt.Plot.XAxis.TickLabelStyle(frameGray, "mairyo ui", 20);
			plt.Plot.XAxis.Layout(0, 50, 50);

			// Zero padding on the top axis leaves no margin above the plot area.
			plt.Plot.XAxis2.Layout(0);

			// modify the outer style of the plot
			plt.Plot.Style(transparent, graphBack_DarkGray, graphGridLine_Gray, axisLabel: graphColor1_White);
		}

		/// <summary>
		/// FPGAのセルの状況を線で描画するメソッド。
		/// </summary>
		private void RedrawAll(bool isSelectionUpdate = false)
		{
			// Clear drops every plottable from the previous pass, including bands and the helper
			// line, so repeated toggles never stack duplicates.
			wpfPlot.Plot.Clear();

			// The helper line is added first, before the status lines.
			DrawTimeStampDummyData();
			DrawStatusLines(isSelectionUpdate);
		}

		private void DrawTimeStampDummyData()
		{
			// timeSpanが長いとこれを入れないと有効な線が描画されないので、ダミー用にごく薄い線を最初に登録しておく
			if (FirstDateOfViewArea == default || LastDateOfViewArea == default)
				return;

			// OADate counts days as a double, the unit the date axis expects; a 12-hour window
			// spans 0.5.
			var dateXs = new double[2] { FirstDateOfViewArea.ToOADate(), LastDateOfViewArea.ToOADate() };
			var dateYs = new double[2] { 0, 0 };
			// Kept on the second Y axis (index 1), apart from the status lines on the first.
			wpfPlot.Plot.AddSignalXY(dateXs, dateYs, transparent).YAxisIndex = 1;
		}

		private void DrawStatusLines(bool isSelectionUpdate = false)
		{
			// The first series is required: if it is null, empty or mismatched in count, nothing
			// is drawn, even when the second series is valid.
			if (ItemsSource1 == null || TimeStamps1 == null ||
				ItemsSource1.Any() == false || TimeStamps1.Any() == false ||
				ItemsSource1.Count != TimeStamps1.Count)
				return;

			var xs1 = TimeStamps1.Select(t => t.ToOADate()).ToArray();
			if (ItemsSource2 == null || TimeStamps2 == null ||
				ItemsSource2.Any() == false || TimeStamps2.Any() == false ||
				ItemsSource2.Count != TimeStamps2.Count)
			{
				// Single-series layout: values are drawn as-is, and Y is fixed at -1 to 2, so
				// levels 0 and 1 have one unit of margin on each side.
				var ys1 = ItemsSource1.Select(y => (double)y).ToArray();
				DrawStatusLine(xs1, ys1, 0);
				wpfPlot.Plot.SetAxisLimitsY(-1, 2);

				return;
			}

			// Two-series layout: the first series is raised by 2, so 0 plots at 2 and 1 at 3,
			// above the second series, which stays at 0 and 1.
			var ys1_2 = ItemsSource1.Select(y => (double)y + 2).ToArray();

			DrawStatusLine(xs1, ys1_2, 1);

			var xs2 = TimeStamps2.Select(t => t.ToOADate()).ToArray();
			var ys2 = ItemsSource2.Select(y => (double)y + 0).ToArray();

			DrawStatusLine(xs2, ys2, 0);

			// The range -1 to 4 leaves one unit of margin below 0 and above 3.
			wpfPlot.Plot.SetAxisLimitsY(-1, 4);

		}

		private void DrawStatusLine(double[] xs, double[] ys, int offsetIndex)
		{
			// Empty input adds nothing, not even the background band.
			if (xs.Any() == false || ys is null || (ys is not null && ys.Length == 0))
				return;

			// The band spans offsetIndex*2 to offsetIndex*2+1 in Y: offset 0 covers 0 to 1, offset
			// 1 covers 2 to 3.
			var backArea = wpfPlot.Plot.AddVerticalSpan(offsetIndex * 2, offsetIndex * 2 + 1, color: graphColor2);
			backArea.BorderLineStyle = LineStyle.None;

			var scatter = wpfPlot.Plot.AddSignalXY(xs, ys, graphColor1_White);

			scatter.LineWidth = 2;
			scatter.MarkerSize = 8;
			// Step display holds each value flat until the next timestamp, so a status change
			// shows as a vertical jump at the sample where it was logged.
			scatter.StepDisplay = true;
		}
	}
}
