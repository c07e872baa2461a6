/*
 * Draws two overlaid histograms on one ScottPlot chart: the full data set in gray and the
 * highlighted subset in a lighter color. Both are binned on a shared range and bin width, so their
 * bars line up. Every change to ItemsSource or to either alarm level runs RedrawAll. RedrawAll
 * removes the previously tracked bars and lines, bins both sets in DrawData, adds an optional
 * cursor line and the two alarm lines, then fits the axes from ranges and bar heights that
 * DrawData stored in fields. Mouse handlers show, move and hide the cursor line and publish its x
 * value through ToolTipText for binding.
 */
using ScottPlot;
using ScottPlot.Plottable;
using ScottPlot.Statistics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DDTool.UI.FeaturesAnalysis
{
    /// <summary>
    /// FeaturesHistogram.xaml の相互作用ロジック
    /// </summary>
    public partial class FeaturesHistogram : UserControl, INotifyPropertyChanged
    {
        #region Variable

        /// <summary>
        /// Cursor line created by DrawMouseLine; it stays null when IsMouseLineVisible was false at
        /// the last redraw, and the mouse handlers then do nothing.
        /// </summary>
        private VLine? mouseLine;
        /// <summary>
        /// Bars, cursor line and alarm lines added by the last redraw, kept so RedrawAll can remove exactly
        /// these from the plot.
        /// </summary>
        private readonly List<IPlottable> plottables = new();
        /// <summary>
        /// Number of bins spread across the combined data span; it also scales the padding used
        /// when every value is the same.
        /// </summary>
        private readonly int stepCount = 20;
        /// <summary>
        /// Range of ItemsSource (1) and HighlightItemsSource (2) from the last DrawData that got
        /// past its empty check; SetAxisLimits reads them afterwards.
        /// </summary>
        private double min1;
        private double max1;
        private double min2;
        private double max2;
        /// <summary>
        /// Combined range of both sets, written by DrawData and again by SetAxisLimits, and used to
        /// clamp the cursor line.
        /// </summary>
        private double xMin;
        private double xMax;
        /// <summary>
        /// Bin width shared by both histograms, so bars of the two sets cover the same intervals.
        /// </summary>
        private double accuracy;
        /// <summary>
        /// Tallest bar of each histogram, used to place the top of the y axis.
        /// </summary>
        private double prob1Max;
        private double prob2Max;

        #endregion

        #region マウスカーソルの位置
        private string toolTipText = string.Empty;
        /// <summary>
        /// グラフの値表示
        /// </summary>
        public string ToolTipText
        {
            get => toolTipText;
            set
            {
                toolTipText = value;
                // 更新通知を行う
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ToolTipText)));
            }
        }

        /// <summary>
        /// マウスカーソルの表示可否
        /// </summary>
        public bool IsMouseLineVisible { get; set; }

        // 更新通知
        public event PropertyChangedEventHandler? PropertyChanged;
        #endregion

        #region グラフの表示設定/色
        // グラフ背景の色
        private static readonly System.Drawing.Color transparent = System.Drawing.ColorTranslator.FromHtml("#00000000");
        private static readonly System.Drawing.Color graphColor1_White = System.Drawing.ColorTranslator.FromHtml("#BBE3E4E6");
        private static readonly System.Drawing.Color graphColor2_Gray = System.Drawing.ColorTranslator.FromHtml("#AAA7ABB2");
        private static readonly System.Drawing.Color graphBack_DarkGray = System.Drawing.ColorTranslator.FromHtml("#FF262729");
        private static readonly System.Drawing.Color negativeYellow = System.Drawing.ColorTranslator.FromHtml("#FFFEEC34");
        private static readonly System.Drawing.Color negativeRed = System.Drawing.ColorTranslator.FromHtml("#FFFC3856");
        private static readonly System.Drawing.Color selectedBlue = System.Drawing.ColorTranslator.FromHtml("#FF73B9FC");
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Number of decimals for the tooltip text, and the basis for the bin width when all values
        /// are zero; changing it does not trigger a redraw.
        /// </summary>
        public static readonly DependencyProperty DecimalPlaceProperty
            = DependencyProperty.Register(
                nameof(DecimalPlace),
                typeof(int),
                typeof(FeaturesHistogram),
                new PropertyMetadata(0));

        public int DecimalPlace
        {
            get => (int)GetValue(DecimalPlaceProperty);
            set => SetValue(DecimalPlaceProperty, value);
        }

        /// <summary>
        /// Has no change callback, so a new highlight list appears only when ItemsSource or an
        /// alarm level next changes; nothing is drawn while it is null or empty.
        /// </summary>
        public static readonly DependencyProperty HighlightItemsSourceProperty
            = DependencyProperty.Register(
                nameof(HighlightItemsSource),
                typeof(List<double>),
                typeof(FeaturesHistogram),
                new PropertyMetadata(null));

        public List<double> HighlightItemsSource
        {
            get => (List<double>)GetValue(HighlightItemsSourceProperty);
            set => SetValue(HighlightItemsSourceProperty, value);
        }

        /// <summary>
        /// WPF fires the callback when a different list is assigned, not when the current list is
        /// modified in place, so callers must assign a new list to redraw.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty
            = DependencyProperty.Register(
                nameof(ItemsSource),
                typeof(List<double>),
                typeof(FeaturesHistogram),
                new PropertyMetadata(null, OnItemsSourceChanged));

        public List<double> ItemsSource
        {
            get => (List<double>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        private static void OnItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // A null list leaves the chart untouched; an empty list clears the whole plot;
            // otherwise the full redraw runs, and both of the latter cases end with a refresh.
            var counterChart = obj as FeaturesHistogram;
            var items = counterChart?.ItemsSource;
            if (counterChart is null || items is null) { return; }
            if (items.Any() == false)
            {
                counterChart.wpfPlot.Plot.Clear();
            }
            else
            {
                counterChart.RedrawAll(items);
            }
            counterChart.wpfPlot.Refresh();
        }

        // LowerAlarmLevel property
        public static readonly DependencyProperty LowerAlarmLevelProperty
            = DependencyProperty.Register(
                nameof(LowerAlarmLevel),
                typeof(double),
                typeof(FeaturesHistogram),
                new PropertyMetadata(double.NaN, OnLowerAlarmLevelChanged));

        public double LowerAlarmLevel
        {
            get => (double)GetValue(LowerAlarmLevelProperty);
            set => SetValue(LowerAlarmLevelProperty, value);
        }

        /// <summary>
        /// Redraws only when data is present; with no data the new level is just stored and is
        /// drawn at the next ItemsSource change.
        /// </summary>
        private static void OnLowerAlarmLevelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var counterChart = obj as FeaturesHistogram;
            var items = counterChart?.ItemsSource;
            if (counterChart is null || items is null || items.Count is 0) { return; }
            counterChart.RedrawAll(items);
            counterChart.wpfPlot.Refresh();
        }

        // HigherAlarmLevel property
        public static readonly DependencyProperty HigherAlarmLevelProperty
            = DependencyProperty.Register(
                nameof(HigherAlarmLevel),
                typeof(double),
                typeof(FeaturesHistogram),
                new PropertyMetadata(double.NaN, OnHigherAlarmLevelPropertyChanged));

        public double HigherAlarmLevel
        {
            get => (double)GetValue(HigherAlarmLevelProperty);
            set => SetValue(HigherAlarmLevelProperty, value);
        }

        /// <summary>
        /// Same rule as the lower level: with no data the value waits for the next ItemsSource
        /// change.
        /// </summary>
        private static void OnHigherAlarmLevelPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var counterChart = obj as FeaturesHistogram;
            var items = counterChart?.ItemsSource;
            if (counterChart is null || items is null || items.Count is 0) { return; }
            counterChart.RedrawAll(items);
            counterChart.wpfPlot.Refresh();
        }
        #endregion

        #region Functions

        public FeaturesHistogram()
        {
            // The chart is configured before the first refresh, so the first render already uses
            // the settings from InitializeChart.
            InitializeComponent();
            InitializeChart(wpfPlot);
            this.wpfPlot.Refresh();
        }

        /// <summary>
        /// 初期値設定
        /// </summary>
        /// <param name="plt">Plot</param>
        private void InitializeChart(WpfPlot plt)
        {
            // Zoom, pan and the default right-click menu are switched off, so the axis limits
            // chosen by SetAxisLimits stay as set.
            plt.Configuration.DoubleClickBenchmark = false;
            plt.Configuration.MiddleClickDragZoom = false;
            plt.Configuration.ScrollWheelZoom = false;
            plt.Configuration.Pan = false;
            plt.Configuration.RightClickDragZoom = false;
            plt.RightClicked -= plt.DefaultRightClickEvent;
            plt.Plot.YAxis.MajorGrid(enable: false);
            plt.Plot.YAxis.MinorGrid(enable: false);
            plt.Plot.XAxis.MajorGrid(enable: false);
            plt.Plot.XAxis.MinorGrid(enable: false);
            plt.Plot.Frameless(true);
            plt.Plot.Style(transparent, figureBackground: graphBack_DarkGray);// グラフの背景色を透明、その他の背景色をグレー
        }

        /// <summary>
        /// グラフの再描画
        /// </summary>
        /// <param name="itemsSource"></param>
        private void RedrawAll(List<double> itemsSource)
        {
            foreach (var p in plottables)
            {
                wpfPlot.Plot.Remove(p); // 今書かれているグラフだけ消す
            }
            plottables.Clear();

            // Order matters: SetAxisLimits runs last because it reads the ranges and bar heights
            // that DrawData has just stored.
            DrawData();
            DrawMouseLine();
            DrawAlarmLevelLines();
            SetAxisLimits();
        }

        private void DrawData()
        {
            // Both sets must be non-empty; otherwise nothing is drawn and the range fields keep
            // their earlier values.
            if (ItemsSource is null || ItemsSource.Any() is false || HighlightItemsSource is null || HighlightItemsSource.Any() is false)
            {
                return;
            }

            if (ItemsSource.Any())
            {
                min1 = ItemsSource.Min();
                max1 = ItemsSource.Max();
            }
            if (HighlightItemsSource.Any())
            {
                min2 = HighlightItemsSource.Min();
                max2 = HighlightItemsSource.Max();
            }

            xMin = min1 < min2 ? min1 : min2;
            xMax = max1 > max2 ? max1 : max2;
            // Bin width is one twentieth of the span; full set 2..10 and subset 4..8 give span 8
            // and width 0.4. With zero span the magnitude is used instead, so all values 5 give
            // 0.25.
            accuracy = xMax - xMin == 0 ? Math.Abs(xMin) / stepCount : (xMax - xMin) / stepCount;

            // If everything is zero, the magnitude rule would give width 0, so the width becomes a
            // third of the smallest step at DecimalPlace; with 2 decimals that is 0.01 / 3.
            if (min1 == 0 && max1 == 0 && min2 == 0 && max2 == 0)
            {
                accuracy = Math.Pow(10, DecimalPlace * -1) / 3;
            }

            // The range reaches half a bin past each end; with 2..10 and width 0.4 it is
            // 1.8..10.2.
            double histMin = xMin - (accuracy * 0.5);
            double histMax = xMax + (accuracy * 0.5);

            // With one distinct value the range widens to ten bins on each side; 5 with width 0.25
            // gives 2.5..7.5.
            if (xMin == xMax)
            {
                histMin = xMin - (accuracy * (stepCount / 2.0));
                histMax = xMax + (accuracy * (stepCount / 2.0));
            }

            // Histogram returns heights plus bin edges, with one more edge than heights. Dropping
            // the last edge and shifting by half a bin leaves one bin center per height as bar positions. The heights are
            // normalized because the density flag is set.
            if (ItemsSource.Any())
            {
                (double[] histValue, double[] hist) = ScottPlot.Statistics.Common.Histogram(ItemsSource.ToArray(), histMin, histMax, accuracy, true);

                // 次の要素を取るために要素数を少なくする
                var hist2 = hist.Take(hist.Length - 1).Select(x => x + accuracy / 2).ToArray();

                // Bar width equals bin width so neighbouring bars touch; the full set is added
                // first, so the subset bars added later are drawn over it.
                var hip = wpfPlot.Plot.AddBar(histValue, hist2);
                hip.BarWidth = accuracy;
                hip.FillColor = graphColor2_Gray;
                hip.BorderLineWidth = 0;
                plottables.Add(hip);

                prob1Max = histValue.Max();
            }

            // Uses the same range and width as the full set, so each subset bar sits over the
            // matching full-set bar.
            if (HighlightItemsSource.Any())
            {
                (double[] hightValues, double[] hist2) = ScottPlot.Statistics.Common.Histogram(HighlightItemsSource.ToArray(), histMin, histMax, accuracy, true);

                // 次の要素を取るために要素数を少なくする
                var hist3 = hist2.Take(hist2.Length - 1).Select(x => x + accuracy / 2).ToArray();

                var hip = wpfPlot.Plot.AddBar(hightValues, hist3);
                hip.BarWidth = accuracy;
                hip.FillColor = graphColor1_White;
                hip.BorderLineWidth = 0;
                plottables.Add(hip);

                prob2Max = hightValues.Max();
            }
        }

        private void DrawMouseLine()
        {
            mouseLine = null;
            if (IsMouseLineVisible)
            {
                // The line starts hidden at x = 0; MouseEnter shows it and MouseMove positions it.
                mouseLine = wpfPlot.Plot.AddVerticalLine(0, color: selectedBlue, lineWidth: 1, style: LineStyle.Solid);// 出力グラフ色
                mouseLine.IsVisible = false;
                plottables.Add(mouseLine);
            }
        }

        private void DrawAlarmLevelLines()
        {
            // Both levels must be set; while either is still NaN, the default, neither line is
            // drawn.
            if (double.IsNaN(LowerAlarmLevel) || double.IsNaN(HigherAlarmLevel))
            {
                return;
            }

            // Lower level in yellow, upper in red; each is a vertical line at its level's x value
            // and is tracked for removal on the next redraw.
            DrawHorizontalLine(true, negativeYellow);
            DrawHorizontalLine(false, negativeRed);
        }

        private void DrawHorizontalLine(bool isLowerLevel, System.Drawing.Color color)
        {
            double value = LowerAlarmLevel;
            if (isLowerLevel is false)
            {
                value = HigherAlarmLevel;
            }

            var line = wpfPlot.Plot.AddVerticalLine(value, color, lineWidth: 1);
            line.PositionLabel = false;
            plottables.Add(line);

        }

        private void SetAxisLimits()
        {
            if (ItemsSource is null || ItemsSource.Any() is false || HighlightItemsSource is null || HighlightItemsSource.Any() is false)
            {
                return;
            }

            // 軸の範囲の決定
            xMin = min1;
            // Recomputes the combined range from the stored per-set ranges, then pads it by 10% of
            // the span on each side, so 2..10 becomes 1.2..10.8.
            if (min1 > min2)
            {
                xMin = min2;
            }

            xMax = max1;
            if (max1 < max2)
            {
                xMax = max2;
            }

            double ls = Math.Abs(xMax - xMin);
            var prob = prob1Max;
            if (prob1Max < prob2Max)
            {
                prob = prob2Max;
            }

            var ysMin = xMin - ls * 0.1;
            var ysMax = xMax + ls * 0.1;
            // A zero span would give no padding, so ten bin widths are added on each side
            // instead; 5 becomes 2.5..7.5.
            if (xMin == xMax)
            {
                ysMin = xMin - (accuracy * (this.stepCount / 2.0));
                ysMax = xMax + (accuracy * (this.stepCount / 2.0));
            }

            // The y axis runs from 0 to 10% above the taller histogram; the same limits are
            // applied to horizontal axis index 0 and index 1.
            wpfPlot.Plot.SetAxisLimits(ysMin, ysMax, 0, prob * 1.1, 0, 0);
            wpfPlot.Plot.SetAxisLimits(ysMin, ysMax, 0, prob * 1.1, 1, 0);
        }

        /// <summary>
        /// マウスがグラフに入ったら、マウスの位置から出てくる縦線を表示させる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WpfPlot_MouseEnter(object sender, MouseEventArgs e)
        {
            // Null when the last redraw ran with IsMouseLineVisible off, so there is no line to
            // show.
            if (mouseLine is null)
            {
                return;
            }

            mouseLine.IsVisible = true;// マウスの位置から出てくる縦線を表示させる
            wpfPlot.Refresh();
        }

        /// <summary>
        /// マウスがグラフから出たら、マウスの位置から出てくる縦線を非表示にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WpfPlot_MouseLeave(object sender, MouseEventArgs e)
        {
            if (mouseLine is null)
            {
                return;
            }

            mouseLine.IsVisible = false;// マウスの位置から出てくる縦線を非表示にする
            wpfPlot.Refresh();
        }

        /// <summary>
        /// マウスの位置から垂直線が出てくるようにして、ツールチップに値を表示する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wpfPlot_MouseMove(object sender, MouseEventArgs e)
        {
            // Stops unless both sets have data and a cursor line exists; the next check also
            // requires the line to be enabled.
            if (ItemsSource is null || HighlightItemsSource is null || mouseLine is null || ItemsSource is null
                ||ItemsSource.Any() is false || HighlightItemsSource is null || HighlightItemsSource.Any() is false)
            {
                return;
            }

            if (IsMouseLineVisible is false)
            {
                return;
            }

            // The cursor is held inside the combined data range; the zero offset puts it exactly
            // on the edge when the mouse is outside.
            var judgeValueMin = 0.0f;

            // XがHistogramの最小値、最大値を超えたとき、Xを最小値/最大値を入れたXにする。
            if (wpfPlot.GetMouseCoordinates().x < xMin)
            {
                mouseLine.X = xMin + judgeValueMin;
            }
            else if (wpfPlot.GetMouseCoordinates().x > xMax)
            {
                mouseLine.X = xMax - judgeValueMin;
            }
            else
            {
                mouseLine.X = wpfPlot.GetMouseCoordinates().x;
            }

            wpfPlot.Refresh();
            // Formats with DecimalPlace decimals and the current culture's group separators;
            // 1234.567 with 2 places gives 1,234.57 in an English culture.
            ToolTipText = mouseLine.X.ToString($"N{this.DecimalPlace}") ?? "";
        }
        #endregion
    }
}
