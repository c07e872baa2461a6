// ScottPlot.WPF stand-in: the plottables that the program's charts add to a Plot. Each holds its data
// and look and tells its axis limits; nothing is drawn.
using System.Drawing;

namespace ScottPlot.Plottable
{
    public interface IPlottable
    {
        bool IsVisible { get; set; }
        int YAxisIndex { get; set; }
        AxisLimits GetAxisLimits();
    }

    public abstract class PlottableBase : IPlottable
    {
        public bool IsVisible { get; set; } = true;
        public int YAxisIndex { get; set; }
        public Color Color { get; set; }
        public string? Label { get; set; }
        public abstract AxisLimits GetAxisLimits();
    }

    public class ScatterPlot : PlottableBase
    {
        public double[] Xs { get; }
        public double[] Ys { get; }
        public double LineWidth { get; set; } = 1;
        public float MarkerSize { get; set; } = 5;
        public MarkerShape MarkerShape { get; set; } = MarkerShape.filledCircle;
        public LineStyle LineStyle { get; set; } = LineStyle.Solid;
        public bool StepDisplay { get; set; }

        public ScatterPlot(double[] xs, double[] ys)
        {
            Xs = xs;
            Ys = ys;
        }

        public override AxisLimits GetAxisLimits() => Xs.Length == 0
            ? new(double.NaN, double.NaN, double.NaN, double.NaN)
            : new(Xs.Min(), Xs.Max(), Ys.Min(), Ys.Max());

        /// <summary>The point whose X is closest to x.</summary>
        public (double x, double y, int index) GetPointNearestX(double x)
        {
            int index = 0;
            for (int i = 1; i < Xs.Length; i++)
            {
                if (Math.Abs(Xs[i] - x) < Math.Abs(Xs[index] - x)) index = i;
            }
            return (Xs[index], Ys[index], index);
        }
    }

    /// <summary>A series whose Xs rise; kept apart from ScatterPlot because the charts name it.</summary>
    public class SignalPlotXY : ScatterPlot
    {
        /// <summary>
        /// In this stub SignalPlotXY is a ScatterPlot and takes Xs in any order. ScottPlot's
        /// SignalPlotXY derives from its signal plot classes, not from ScatterPlot, and rejects Xs
        /// that do not rise when it validates its data.
        /// </summary>
        public SignalPlotXY(double[] xs, double[] ys) : base(xs, ys) { }
    }

    public class MarkerPlot : PlottableBase
    {
        public double X { get; set; }
        public double Y { get; set; }
        public float MarkerSize { get; set; }
        public MarkerShape MarkerShape { get; set; }
        public override AxisLimits GetAxisLimits() => new(X, X, Y, Y);
    }

    public abstract class AxisLine : PlottableBase
    {
        public float LineWidth { get; set; } = 1;
        public LineStyle LineStyle { get; set; } = LineStyle.Solid;
        public bool PositionLabel { get; set; }
        public bool DragEnabled { get; set; }
#pragma warning disable CS0067 // raised by dragging, which the stand-in does not draw
        public event EventHandler? Dragged;
#pragma warning restore CS0067
    }

    public class HLine : AxisLine
    {
        public double Y { get; set; }
        public override AxisLimits GetAxisLimits() => new(double.NaN, double.NaN, Y, Y);
    }

    public class VLine : AxisLine
    {
        public double X { get; set; }
        public override AxisLimits GetAxisLimits() => new(X, X, double.NaN, double.NaN);
    }

    /// <summary>A band between two X values.</summary>
    public class HSpan : PlottableBase
    {
        public double X1 { get; set; }
        public double X2 { get; set; }
        public override AxisLimits GetAxisLimits() => new(Math.Min(X1, X2), Math.Max(X1, X2), double.NaN, double.NaN);
    }

    /// <summary>A band between two Y values.</summary>
    public class VSpan : PlottableBase
    {
        public double Y1 { get; set; }
        public double Y2 { get; set; }
        public LineStyle BorderLineStyle { get; set; } = LineStyle.Solid;
        public override AxisLimits GetAxisLimits() => new(double.NaN, double.NaN, Math.Min(Y1, Y2), Math.Max(Y1, Y2));
    }

    public class BarPlot : PlottableBase
    {
        public double[] Values { get; }
        public double[] Positions { get; }
        public double BarWidth { get; set; } = .8;
        public Color FillColor { get; set; }
        public float BorderLineWidth { get; set; } = 1;

        public BarPlot(double[] values, double[] positions)
        {
            Values = values;
            Positions = positions;
        }

        public override AxisLimits GetAxisLimits() => Values.Length == 0
            ? new(double.NaN, double.NaN, double.NaN, double.NaN)
            : new(Positions.Min(), Positions.Max() + BarWidth, Math.Min(0, Values.Min()), Math.Max(0, Values.Max()));
    }
}
