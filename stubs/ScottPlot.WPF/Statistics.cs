// ScottPlot.WPF stand-in: the histogram the analysis screen shows and the maintenance log's fitted
// progress line, both computed for real from their values.
namespace ScottPlot.Statistics
{
    public static class Common
    {
        /// <summary>
        /// Counts the values in bins of binSize from min to max. Returns one count per bin and the bin
        /// edges, one more than the counts. A value equal to max falls in the last bin; values outside
        /// min..max are not counted. With density the counts become fractions of all values.
        /// </summary>
        public static (double[] counts, double[] binEdges) Histogram(double[] values, double min, double max, double binSize, bool density = false)
        {
            int binCount = Math.Max(1, (int)Math.Ceiling((max - min) / binSize - 1e-9));
            var binEdges = Enumerable.Range(0, binCount + 1).Select(i => min + i * binSize).ToArray();
            var counts = new double[binCount];
            foreach (var value in values)
            {
                if (value < min || value > max) continue;
                counts[Math.Min(binCount - 1, (int)((value - min) / binSize))]++;
            }
            if (density && values.Length > 0)
            {
                for (int i = 0; i < binCount; i++) counts[i] /= values.Length;
            }
            return (counts, binEdges);
        }
    }

    /// <summary>The least-squares line y = slope * x + offset through the points.</summary>
    public class LinearRegressionLine
    {
        public readonly double slope;
        public readonly double offset;

        public LinearRegressionLine(double[] xs, double[] ys)
        {
            double meanX = xs.Average(), meanY = ys.Average();
            slope = xs.Zip(ys, (x, y) => (x - meanX) * (y - meanY)).Sum() / xs.Sum(x => (x - meanX) * (x - meanX));
            offset = meanY - slope * meanX;
        }
    }
}
