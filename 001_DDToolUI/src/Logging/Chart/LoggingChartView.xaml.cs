/*
 * Keeps the time (X) range of the two features charts and the status chart in step. All three
 * AxisLimitsChanged events feed one handler, which copies the new X limits onto every chart except
 * the one that raised the event.
 */
using ScottPlot;
using System.Windows;
using System.Windows.Controls;
using static DDTool.UI.Logging.Chart.LoggingChartViewModel;

namespace DDTool.UI.Logging.Chart
{
    /// <summary>
    /// LoggingChartView.xaml 的交互逻辑
    /// </summary>
    public partial class LoggingChartView : UserControl
    {
        public LoggingChartView()
        {
            InitializeComponent();
            featuresChart1.AxisLimitsChanged += OnAxisLimitsChanged;
            featuresChart2.AxisLimitsChanged += OnAxisLimitsChanged;
            statusChart.AxisLimitsChanged += OnAxisLimitsChanged;
        }

        private void OnAxisLimitsChanged(object? sender, AxisLimits e)
        {
            if (sender is null)
                return;

            // The sender is skipped so it does not reapply its own limits. The receivers apply the
            // limits without raising events, so the change does not bounce back.
            if (sender != featuresChart1)
                featuresChart1.SetAxisLimitsXWithoutEvent(e);
            if (sender != featuresChart2)
                featuresChart2.SetAxisLimitsXWithoutEvent(e);
            if (sender != statusChart)
                statusChart.SetAxisLimitsXWithoutEvent(e);

        }
    }
}
