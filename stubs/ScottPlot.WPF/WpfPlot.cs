// ScottPlot.WPF stand-in: the charts' control is not served by the package registry, so this plain
// replacement holds only what the program's charts call. WpfPlot keeps a Plot with its plottables, its
// axes and their limits, converts between pixels and coordinates and raises the events the charts
// subscribe to; it draws nothing. Written from the program's calls, not from the library.
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ScottPlot.Plottable;

namespace ScottPlot
{
    public enum LineStyle { None, Solid }

    public enum MarkerShape { filledCircle }

    public struct AxisLimits
    {
        public double XMin, XMax, YMin, YMax;

        public AxisLimits(double xMin, double xMax, double yMin, double yMax)
        {
            XMin = xMin; XMax = xMax; YMin = yMin; YMax = yMax;
        }
    }

    public class AxisDimensions
    {
        public double Min { get; internal set; } = -10;
        public double Max { get; internal set; } = 10;
    }

    /// <summary>An axis: its limits and its look, which the stand-in does not draw.</summary>
    public class Axis
    {
        public AxisDimensions Dims { get; } = new();

        /// <summary>
        /// Every style method of Axis has an empty body in this stub, so layout, grid, tick and
        /// label settings are accepted and dropped. In ScottPlot they change how the axis is drawn.
        /// </summary>
        public void Layout(float? padding = null, float? size = null, float? maximumSize = null) { }
        public void Line(bool? visible = null) { }
        public void MajorGrid(bool? enable = null, Color? color = null, float? lineWidth = null, LineStyle? lineStyle = null) { }
        public void MinorGrid(bool? enable = null, Color? color = null, float? lineWidth = null, LineStyle? lineStyle = null, bool? logScale = null) { }
        public void TickLabelFormat(string format, bool dateTimeFormat) { }
        public void TickLabelFormat(Func<double, string> tickFormatter) { }
        public void TickLabelStyle(Color? color = null, string? fontName = null, float? fontSize = null, bool? bold = null) { }
        public void TickMarkColor(Color color) { }
        public void TickMarkDirection(bool outward) { }
        public void Ticks(bool enable) { }
    }

    public class Plot
    {
        private readonly List<IPlottable> plottables = new();

        public Axis XAxis { get; } = new();
        public Axis XAxis2 { get; } = new();
        public Axis YAxis { get; } = new();
        public Axis YAxis2 { get; } = new();

        /// <summary>Size of the data area in pixels, set by the control when it is laid out.</summary>
        public float Width { get; set; } = 800;
        public float Height { get; set; } = 600;

        private Axis X(int index) => index == 0 ? XAxis : XAxis2;
        private Axis Y(int index) => index == 0 ? YAxis : YAxis2;

        private T Add<T>(T plottable) where T : IPlottable
        {
            plottables.Add(plottable);
            return plottable;
        }

        public void Clear() => plottables.Clear();
        public void Remove(IPlottable plottable) => plottables.Remove(plottable);
        public IPlottable[] GetPlottables() => plottables.ToArray();

        /// <summary>
        /// A null color gives black here and in every Add method below. ScottPlot instead takes the
        /// next color of the plot's palette.
        /// </summary>
        public SignalPlotXY AddSignalXY(double[] xs, double[] ys, Color? color = null, string? label = null)
            => Add(new SignalPlotXY(xs, ys) { Color = color ?? Color.Black, Label = label });

        public ScatterPlot AddScatter(double[] xs, double[] ys, Color? color = null, float lineWidth = 1, float markerSize = 5,
            string? label = null, MarkerShape markerShape = MarkerShape.filledCircle, LineStyle lineStyle = LineStyle.Solid)
            => Add(new ScatterPlot(xs, ys) { Color = color ?? Color.Black, LineWidth = lineWidth, MarkerSize = markerSize, Label = label, MarkerShape = markerShape, LineStyle = lineStyle });

        public MarkerPlot AddPoint(double x, double y, Color? color = null, float size = 5, MarkerShape shape = MarkerShape.filledCircle)
            => Add(new MarkerPlot { X = x, Y = y, Color = color ?? Color.Black, MarkerSize = size, MarkerShape = shape });

        public HLine AddHorizontalLine(double y, Color? color = null, float width = 1, LineStyle style = LineStyle.Solid)
            => Add(new HLine { Y = y, Color = color ?? Color.Black, LineWidth = width, LineStyle = style });

        public VLine AddVerticalLine(double x, Color? color = null, float lineWidth = 1, LineStyle style = LineStyle.Solid)
            => Add(new VLine { X = x, Color = color ?? Color.Black, LineWidth = lineWidth, LineStyle = style });

        public HSpan AddHorizontalSpan(double x1, double x2, Color? color = null)
            => Add(new HSpan { X1 = x1, X2 = x2, Color = color ?? Color.Black });

        public VSpan AddVerticalSpan(double y1, double y2, Color? color = null)
            => Add(new VSpan { Y1 = y1, Y2 = y2, Color = color ?? Color.Black });

        public BarPlot AddBar(double[] values, double[] positions) => Add(new BarPlot(values, positions));

        public AxisLimits GetAxisLimits(int xAxisIndex = 0, int yAxisIndex = 0)
            => new(X(xAxisIndex).Dims.Min, X(xAxisIndex).Dims.Max, Y(yAxisIndex).Dims.Min, Y(yAxisIndex).Dims.Max);

        public void SetAxisLimits(double? xMin = null, double? xMax = null, double? yMin = null, double? yMax = null, int xAxisIndex = 0, int yAxisIndex = 0)
        {
            SetAxisLimitsX(xMin ?? X(xAxisIndex).Dims.Min, xMax ?? X(xAxisIndex).Dims.Max, xAxisIndex);
            SetAxisLimitsY(yMin ?? Y(yAxisIndex).Dims.Min, yMax ?? Y(yAxisIndex).Dims.Max, yAxisIndex);
        }

        public void SetAxisLimits(AxisLimits limits, int xAxisIndex = 0, int yAxisIndex = 0)
            => SetAxisLimits(limits.XMin, limits.XMax, limits.YMin, limits.YMax, xAxisIndex, yAxisIndex);

        public void SetAxisLimitsX(double xMin, double xMax, int xAxisIndex = 0)
        {
            X(xAxisIndex).Dims.Min = xMin;
            X(xAxisIndex).Dims.Max = xMax;
        }

        public void SetAxisLimitsY(double yMin, double yMax, int yAxisIndex = 0)
        {
            Y(yAxisIndex).Dims.Min = yMin;
            Y(yAxisIndex).Dims.Max = yMax;
        }

        /// <summary>Fits the first X axis to the visible plottables and each Y axis to those on it, with a margin on each side.</summary>
        public void AxisAuto(double horizontalMargin = .05, double verticalMargin = .1)
        {
            var xs = plottables.Where(p => p.IsVisible).Select(p => p.GetAxisLimits()).ToList();
            // Only the first X axis is fitted in this stub. ScottPlot's AxisAuto, given no axis
            // index, fits the second X axis too.
            Fit(XAxis, xs.Select(l => l.XMin).Concat(xs.Select(l => l.XMax)), horizontalMargin);
            foreach (var index in new[] { 0, 1 })
            {
                var ys = plottables.Where(p => p.IsVisible && p.YAxisIndex == index).Select(p => p.GetAxisLimits()).ToList();
                Fit(Y(index), ys.Select(l => l.YMin).Concat(ys.Select(l => l.YMax)), verticalMargin);
            }
        }

        private static void Fit(Axis axis, IEnumerable<double> values, double margin)
        {
            var known = values.Where(v => !double.IsNaN(v)).ToList();
            if (known.Count == 0) return;
            double min = known.Min(), max = known.Max();
            double span = max - min == 0 ? Math.Max(Math.Abs(min), 1) : max - min;
            axis.Dims.Min = min - span * margin;
            axis.Dims.Max = max + span * margin;
        }

        /// <summary>Pixel position, from the data area's top left corner, of a point on the first axes.</summary>
        public (float X, float Y) GetPixel(double x, double y)
            => ((float)((x - XAxis.Dims.Min) / (XAxis.Dims.Max - XAxis.Dims.Min) * Width),
                (float)((YAxis.Dims.Max - y) / (YAxis.Dims.Max - YAxis.Dims.Min) * Height));

        internal (double X, double Y) GetCoordinate(float xPixel, float yPixel)
            => (XAxis.Dims.Min + xPixel / Width * (XAxis.Dims.Max - XAxis.Dims.Min),
                YAxis.Dims.Max - yPixel / Height * (YAxis.Dims.Max - YAxis.Dims.Min));

        /// <summary>
        /// The Style and Frameless methods do nothing in this stub. ScottPlot changes the figure
        /// and data area colors and the frame.
        /// </summary>
        public void Style(Color? figureBackground = null, Color? dataBackground = null, Color? grid = null, Color? tick = null, Color? axisLabel = null, Color? titleLabel = null) { }
        public void Style(Color dataBackground, Color figureBackground) { }
        public void Frameless(bool enable = true) { }
    }

    public class Configuration
    {
        /// <summary>
        /// Of these flags only AxesChangedEventEnabled is read in this stub, by Render. The mouse
        /// flags change nothing here, while in ScottPlot they turn panning, zooming and the
        /// benchmark display on or off.
        /// </summary>
        public bool Pan { get; set; } = true;
        public bool ScrollWheelZoom { get; set; } = true;
        public bool RightClickDragZoom { get; set; } = true;
        public bool MiddleClickDragZoom { get; set; } = true;
        public bool DoubleClickBenchmark { get; set; } = true;
        public bool AxesChangedEventEnabled { get; set; } = true;
    }

    public class WpfPlot : UserControl
    {
        private System.Windows.Point mousePosition;
        private AxisLimits renderedLimits;

        public Plot Plot { get; } = new();
        public Configuration Configuration { get; } = new();

        public event RoutedEventHandler? RightClicked;
        public event EventHandler? AxesChanged;

        public WpfPlot()
        {
            Background = System.Windows.Media.Brushes.Transparent;
            RightClicked += DefaultRightClickEvent;
            SizeChanged += (s, e) => { Plot.Width = (float)ActualWidth; Plot.Height = (float)ActualHeight; };
            MouseMove += (s, e) => mousePosition = e.GetPosition(this);
            MouseRightButtonUp += (s, e) => RightClicked?.Invoke(this, e);
        }

        /// <summary>The library's own context menu; the stand-in has none.</summary>
        public void DefaultRightClickEvent(object? sender, RoutedEventArgs e) { }

        public (double x, double y) GetMouseCoordinates() => Plot.GetCoordinate((float)mousePosition.X, (float)mousePosition.Y);

        public void Refresh() => Render();

        /// <summary>Draws nothing; raises AxesChanged when the first axes' limits moved since the last render.</summary>
        public void Render(bool lowQuality = false)
        {
            var limits = Plot.GetAxisLimits();
            if (limits.Equals(renderedLimits)) return;
            renderedLimits = limits;
            if (Configuration.AxesChangedEventEnabled) AxesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
