/*
 * Plots a recorded waveform against time in seconds and overlays where a level-based or
 * external-signal trigger would start measuring: pre-trigger delay sections in gray, measured
 * sections in blue, and a draggable green threshold line in ByLevel mode. Changing any bound
 * trigger setting raises a property-changed callback that rebuilds every overlay through RedrawAll
 * and refreshes the plot; plottables holds exactly the overlays to remove before the next rebuild.
 * RedrawAll finds the triggers itself and publishes the section start indexes, per-section counts
 * and the measured max/min through dependency properties. With IsForOtherFeatures set,
 * RedrawAllForOtherFeatures instead draws sections from index lists supplied from outside. While
 * IsProtected is set, dragging the threshold snaps the line back and reports the attempt once,
 * after the drag ends, through TriggerLevelDraggedOnProtected.
 */
using DDTool.Domain;
using DDTool.Domain.MonitoringDevice;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Timers;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using ScottPlot;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// TriggerChart.xaml の相互作用ロジック
    /// </summary>
    public partial class TriggerChart : UserControl
    {
        // 色. 
        private static readonly Color transparent = ColorTranslator.FromHtml("#00000000");
        private static readonly Color graphColor1_White = ColorTranslator.FromHtml("#FFE3E4E6");
        private static readonly Color graphGridLine_Gray = ColorTranslator.FromHtml("#FF505053");
        private static readonly Color graphBack_DarkGray = ColorTranslator.FromHtml("#FF262729");
        /// <summary>
        /// Used for the pre-trigger delay sections and for the tick label text.
        /// </summary>
        private static readonly Color frameGray = ColorTranslator.FromHtml("#FF949495");
        /// <summary>
        /// Used for every measured section scatter.
        /// </summary>
        private static readonly Color measuredBlue = ColorTranslator.FromHtml("#FF73B9FC");
        /// <summary>
        /// Used for the full waveform drawn underneath the sections.
        /// </summary>
        private static readonly Color graphLegendDark = ColorTranslator.FromHtml("#FF5F646B");
        /// <summary>
        /// Used only for the draggable threshold line.
        /// </summary>
        private static readonly Color triggerLevelGreen = ColorTranslator.FromHtml("#FF3EB200");
        // プロット. 
        private readonly List<ScottPlot.Plottable.IPlottable> plottables = new();
        /// <summary>
        /// Created on the first protected drag and set back to null once the drag ends, so a
        /// non-null value means a protected drag is still being tracked.
        /// </summary>
        private System.Timers.Timer? protectionResolveTimer;
        // 保護ロックされた閾値ラインをドラッグして, ロックの解除と変更がなされた場合の通知. 
        public event EventHandler? TriggerLevelDraggedOnProtected;
        // チャートの表示範囲の変更通知. 
        public event EventHandler<AxisLimits>? AxisLimitsChanged;
        // ScottPlot のチャート右クリック時のコンテキストメニュー表記言語切り替え用プロパティ. 
        public string ZoomToFitDataText { get; set; } = "Zoom to fit data";
        /// <summary>
        /// When true, RedrawAll hands off to RedrawAllForOtherFeatures, which draws from the bound
        /// index lists instead of detecting triggers, and changes to MeasuredIndexes or
        /// MeasuredCountsOnLevel start a redraw.
        /// </summary>
        public bool IsForOtherFeatures { get; set; } = false;
        // y 軸表示範囲テキストの小数点以下表示桁数. 
        public int DecimalPlace
        {
            // Read each time a y tick label or the max/min text is formatted, e.g. 2 gives "N2",
            // so 3.14159 shows as 3.14.
            get { return (int)GetValue(DecimalPlaceProperty); }
            set { SetValue(DecimalPlaceProperty, value); }
        }
        // 外部信号リスト. 
        public List<int> OuterTriggerSignal
        {
            // Each entry is compared with 0 and 1 as the external signal state for the sample at
            // the same index, so it must have as many entries as ItemsSource.
            get { return (List<int>)GetValue(OuterTriggerSignalProperty); }
            set { SetValue(OuterTriggerSignalProperty, value); }
        }
        // チャートプロットのデータ型. 
        public List<double> ItemsSource
        {
            get { return (List<double>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        /// <summary>
        /// An empty list clears the whole plot, and any other list rebuilds it; either way the axes
        /// are refitted to the data, so a new data set always starts fully in view.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var triggerChart = obj as TriggerChart;
            var itemsSource = triggerChart?.ItemsSource;
            if (triggerChart == null || itemsSource == null) return;
            if (!itemsSource.Any())
            {
                triggerChart.wpfPlot.Plot.Clear();
            }
            else
            {
                triggerChart.RedrawAll(itemsSource);
            }
            triggerChart.wpfPlot.Plot.AxisAuto();
            triggerChart.wpfPlot.Refresh();
        }
        // 測定周期[ms]. 
        public int SamplingInterval
        {
            // Milliseconds between samples; every x value is index * SamplingInterval / 1000
            // seconds, e.g. index 40 at 50 ms is 2.0 s.
            get { return (int)GetValue(SamplingIntervalProperty); }
            set { SetValue(SamplingIntervalProperty, value); }
        }
        // トリガモード. 
        public TriggerModes TriggerMode
        {
            get { return (TriggerModes)GetValue(TriggerModeProperty); }
            set { SetValue(TriggerModeProperty, value); }
        }
        private static void OnTriggerModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var triggerChart = obj as TriggerChart;
            var itemsSource = triggerChart?.ItemsSource;
            if (triggerChart == null || itemsSource == null || itemsSource.Count == 0) return;
            triggerChart.RedrawAll(itemsSource);
            triggerChart.wpfPlot.Refresh();
        }
        // トリガ分類. 
        public TriggerClassifications TriggerClassification
        {
            get
            {
                return (TriggerClassifications)GetValue(TriggerClassificationProperty);
            }
            set
            {
                SetValue(TriggerClassificationProperty, value);
            }
        }
        private static void OnTriggerClassificationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var triggerChart = obj as TriggerChart;
            var itemsSource = triggerChart?.ItemsSource;
            if (triggerChart == null || itemsSource == null || itemsSource.Count == 0) return;
            triggerChart.RedrawAll(itemsSource);
            triggerChart.wpfPlot.Refresh();
        }
        // 閾値[mm/s]. 
        public double TriggerLevel
        {
            get
            {
                return (double)GetValue(TriggerLevelProperty);
            }
            set
            {
                SetValue(TriggerLevelProperty, value);
            }
        }
        /// <summary>
        /// Also raised when a drag on the threshold line writes TriggerLevel, so this redraw is
        /// what moves the sections to the new level.
        /// </summary>
        private static void OnTriggerLevelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var triggerChart = obj as TriggerChart;
            var itemsSource = triggerChart?.ItemsSource;
            if (triggerChart == null || itemsSource == null || itemsSource.Count == 0) return;
            triggerChart.RedrawAll(itemsSource);
            triggerChart.wpfPlot.Refresh();
        }
        // 測定前遅延測定点数[個]. 
        public int DelayCount
        {
            get
            {
                return (int)GetValue(DelayCountProperty);
            }
            set
            {
                SetValue(DelayCountProperty, value);
            }
        }
        private static void OnDelayCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var triggerChart = obj as TriggerChart;
            var itemsSource = triggerChart?.ItemsSource;
            if (triggerChart == null || itemsSource == null || itemsSource.Count == 0) return;
            triggerChart.RedrawAll(itemsSource);
            triggerChart.wpfPlot.Refresh();
        }
        // 測定数[個]. 
        public int MeasureCount
        {
            get
            {
                return (int)GetValue(MeasureCountProperty);
            }
            set
            {
                SetValue(MeasureCountProperty, value);
            }
        }
        private static void OnMeasureCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var triggerChart = obj as TriggerChart;
            var itemsSource = triggerChart?.ItemsSource;
            if (triggerChart == null || itemsSource == null || itemsSource.Count == 0) return;
            triggerChart.RedrawAll(itemsSource);
            triggerChart.wpfPlot.Refresh();
        }
        // 閾値保持時ヒステリシス[mm/s]. 
        public double Hysteresis
        {
            get
            {
                return (double)GetValue(HysteresisProperty);
            }
            set
            {
                SetValue(HysteresisProperty, value);
            }
        }
        private static void OnHysteresisChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var triggerChart = obj as TriggerChart;
            var itemsSource = triggerChart?.ItemsSource;
            if (triggerChart == null || itemsSource == null || itemsSource.Count == 0) return;
            triggerChart.RedrawAll(itemsSource);
            triggerChart.wpfPlot.Refresh();
        }
        // 測定最大値. 
        public string MeasuredMax
        {
            get
            {
                return (string)GetValue(MeasuredMaxProperty);
            }
            set
            {
                SetValue(MeasuredMaxProperty, value);
            }
        }
        // 測定最小値. 
        public string MeasuredMin
        {
            get
            {
                return (string)GetValue(MeasuredMinProperty);
            }
            set
            {
                SetValue(MeasuredMinProperty, value);
            }
        }
        // トリガの直前に保持されるデータの先頭のインデックス. 
        public List<int> DelayedIndexes
        {
            get
            {
                return (List<int>)GetValue(DelayedIndexesProperty);
            }
            set
            {
                SetValue(DelayedIndexesProperty, value);
            }
        }
        // 測定区間の先頭のインデックス. 
        public List<int> MeasuredIndexes
        {
            get
            {
                return (List<int>)GetValue(MeasuredIndexesProperty);
            }
            set
            {
                SetValue(MeasuredIndexesProperty, value);
            }
        }
        /// <summary>
        /// Only acts in IsForOtherFeatures mode, so RedrawAll publishing a new list does not start
        /// a second redraw.
        /// </summary>
        private static void OnMeasuredIndexesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var triggerChart = obj as TriggerChart;
            var itemsSource = triggerChart?.ItemsSource;
            // In IsForOtherFeatures mode the index lists are the input to drawing, not its result,
            // so a new list has to redraw the sections.
            if (triggerChart == null || itemsSource == null || itemsSource.Count == 0 || !triggerChart.IsForOtherFeatures) return;
            triggerChart.RedrawAllForOtherFeatures(itemsSource);
            triggerChart.wpfPlot.Refresh();
        }
        // 閾値に対してトリガしたインデックスの数[個]. 
        public List<int> MeasuredCountsOnLevel
        {
            get
            {
                return (List<int>)GetValue(MeasuredCountsOnLevelProperty);
            }
            set
            {
                SetValue(MeasuredCountsOnLevelProperty, value);
            }
        }
        private static void OnMeasuredCountsOnLevelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var triggerChart = obj as TriggerChart;
            var itemsSource = triggerChart?.ItemsSource;
            if (triggerChart == null || itemsSource == null || itemsSource.Count == 0 || !triggerChart.IsForOtherFeatures) return;
            triggerChart.RedrawAllForOtherFeatures(itemsSource);
            triggerChart.wpfPlot.Refresh();
        }
        // 保護ロック状態. 
        public bool IsProtected
        {
            get
            {
                return (bool)GetValue(IsProtectedProperty);
            }
            set
            {
                SetValue(IsProtectedProperty, value);
            }
        }
        // チャートプロットのデータ型プロパティ. 
        public static readonly DependencyProperty DecimalPlaceProperty = DependencyProperty.Register("DecimalPlace", typeof(int), typeof(TriggerChart),
            new PropertyMetadata(0));
        /// <summary>
        /// Properties registered without a change callback (this one, DecimalPlace,
        /// SamplingInterval, the max/min texts, DelayedIndexes, IsProtected) take effect only at
        /// the next redraw started by another property.
        /// </summary>
        public static readonly DependencyProperty OuterTriggerSignalProperty = DependencyProperty.Register("OuterTriggerSignal", typeof(List<int>), typeof(TriggerChart),
            new PropertyMetadata(null));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(List<double>), typeof(TriggerChart),
            new PropertyMetadata(null, OnItemsSourceChanged));
        /// <summary>
        /// Sampling interval defaults to 50 ms when nothing is bound.
        /// </summary>
        public static readonly DependencyProperty SamplingIntervalProperty = DependencyProperty.Register("SamplingInterval", typeof(int), typeof(TriggerChart),
            new PropertyMetadata(50));
        public static readonly DependencyProperty TriggerModeProperty = DependencyProperty.Register("TriggerMode", typeof(TriggerModes), typeof(TriggerChart),
            new PropertyMetadata(TriggerModes.Inner, OnTriggerModeChanged));
        public static readonly DependencyProperty TriggerClassificationProperty = DependencyProperty.Register("TriggerClassification", typeof(TriggerClassifications), typeof(TriggerChart),
            new PropertyMetadata(TriggerClassifications.Rise, OnTriggerClassificationChanged));
        public static readonly DependencyProperty TriggerLevelProperty = DependencyProperty.Register("TriggerLevel", typeof(double), typeof(TriggerChart),
            new PropertyMetadata(0d, OnTriggerLevelChanged));
        public static readonly DependencyProperty DelayCountProperty = DependencyProperty.Register("DelayCount", typeof(int), typeof(TriggerChart),
            new PropertyMetadata(0, OnDelayCountChanged));
        public static readonly DependencyProperty MeasureCountProperty = DependencyProperty.Register("MeasureCount", typeof(int), typeof(TriggerChart),
            new PropertyMetadata(1, OnMeasureCountChanged));
        public static readonly DependencyProperty HysteresisProperty = DependencyProperty.Register("Hysteresis", typeof(double), typeof(TriggerChart),
            new PropertyMetadata(0d, OnHysteresisChanged));
        /// <summary>
        /// MeasuredMax and MeasuredMin are written by the redraw methods as outputs, formatted with
        /// DecimalPlace, and are empty when no measured section exists.
        /// </summary>
        public static readonly DependencyProperty MeasuredMaxProperty = DependencyProperty.Register("MeasuredMax", typeof(string), typeof(TriggerChart),
            new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty MeasuredMinProperty = DependencyProperty.Register("MeasuredMin", typeof(string), typeof(TriggerChart),
            new PropertyMetadata(string.Empty));
        /// <summary>
        /// DelayedIndexes, MeasuredIndexes and MeasuredCountsOnLevel are also outputs of RedrawAll,
        /// and inputs of RedrawAllForOtherFeatures.
        /// </summary>
        public static readonly DependencyProperty DelayedIndexesProperty = DependencyProperty.Register("DelayedIndexes", typeof(List<int>), typeof(TriggerChart),
            new PropertyMetadata(new List<int>()));
        public static readonly DependencyProperty MeasuredIndexesProperty = DependencyProperty.Register("MeasuredIndexes", typeof(List<int>), typeof(TriggerChart),
            new PropertyMetadata(new List<int>(), OnMeasuredIndexesChanged));
        public static readonly DependencyProperty MeasuredCountsOnLevelProperty = DependencyProperty.Register("MeasuredCountsOnLevel", typeof(List<int>), typeof(TriggerChart),
            new PropertyMetadata(new List<int>(), OnMeasuredCountsOnLevelChanged));
        /// <summary>
        /// Only read while the threshold line is being dragged.
        /// </summary>
        public static readonly DependencyProperty IsProtectedProperty = DependencyProperty.Register("IsProtected", typeof(bool), typeof(TriggerChart),
            new PropertyMetadata(false));
        /// <summary>
        /// 波形チャートコントロールのコンストラクタ. 
        /// </summary>
        public TriggerChart()
        {
            // The plot has to be set up before its first Refresh, so the styling is in place when
            // it is first drawn.
            InitializeComponent();
            InitializeChart(wpfPlot);
            wpfPlot.Refresh();
            wpfPlot.AxesChanged += (s, e) =>
            {
                // Passes the primary axes' current limits to listeners; a null ItemsSource also
                // passes the check, because a null Count does not equal 0.
                if(ItemsSource?.Count != 0) AxisLimitsChanged?.Invoke(this, wpfPlot.Plot.GetAxisLimits(0, 0));
            };
        }

        /// <summary>
        /// Applies x limits that come from outside without raising AxesChanged, so setting them
        /// does not send AxisLimitsChanged back out and echo the change.
        /// </summary>
        internal void SetAxisLimitsXWithoutEvent(AxisLimits newAxisLimits)
        {
            wpfPlot.Configuration.AxesChangedEventEnabled = false;
            wpfPlot.Plot.SetAxisLimitsX(newAxisLimits.XMin, newAxisLimits.XMax);
            // Rendered while the event is still off, since the render is what would raise
            // AxesChanged for the new limits.
            wpfPlot.Render(false);
            wpfPlot.Configuration.AxesChangedEventEnabled = true;
        }

        /// <summary>
        /// チャートを初期化する. 
        /// </summary>
        /// <param name="plt">プロットするチャートのコントロール</param>
        private void InitializeChart(ScottPlot.WpfPlot plt)
        {
            // 設定.
            plt.Configuration.DoubleClickBenchmark = false;
            // Zooming by middle-drag and wheel is off, so zoom changes come through left/right
            // dragging or the context menu.
            plt.Configuration.MiddleClickDragZoom = false;
            plt.Configuration.ScrollWheelZoom = false;
            // チャートでの右クリック時のコンテキストメニューの変更
            plt.RightClicked -= plt.DefaultRightClickEvent;
            // Replaces the default menu with a single fit-to-data item; the menu is built on each
            // click, so a change to ZoomToFitDataText shows on the next right-click.
            plt.RightClicked += (s, e) => {
                MenuItem item1 = new() { Header = ZoomToFitDataText };
                item1.Click += (d, f) => { 
                    plt.Plot.AxisAuto(); 
                    plt.Refresh(); 
                };
                ContextMenu menu = new();
                menu.Items.Add(item1);
                menu.IsOpen = true;
            };

            // 外観の設定. 
            plt.Plot.YAxis.Line(false);
            plt.Plot.YAxis2.Line(false);
            plt.Plot.YAxis.MajorGrid(true, lineWidth: 0.1f);
            plt.Plot.YAxis.MinorGrid(false);
            plt.Plot.YAxis.TickMarkDirection(false);
            plt.Plot.YAxis.TickMarkColor(transparent);
            // The lambda reads DecimalPlace each time a label is drawn, not once here.
            plt.Plot.YAxis.TickLabelFormat(d => d.ToString($"N{DecimalPlace}") ?? "");
            plt.Plot.YAxis.TickLabelStyle(color: frameGray, fontName: "mairyo ui", fontSize: 20, bold: null);

            plt.Plot.XAxis.Line(false);
            plt.Plot.XAxis2.Line(false);
            plt.Plot.XAxis.MajorGrid(true, lineWidth: 0.1f);
            plt.Plot.XAxis.MinorGrid(false);
            plt.Plot.XAxis.TickMarkDirection(false);
            plt.Plot.XAxis.TickMarkColor(transparent);
            // X ticks are seconds with two decimals, e.g. 1.5 shows as "1.50s".
            plt.Plot.XAxis.TickLabelFormat(d => d.ToString("N2") + "s");
            plt.Plot.XAxis.TickLabelStyle(color: frameGray, fontName: "mairyo ui", fontSize: 20, bold: null);

            // Fixed axis sizes keep the data area in the same place whatever the tick label
            // widths.
            plt.Plot.YAxis.Layout(0, 80, 80);
            plt.Plot.XAxis.Layout(0, 40, 40);
            plt.Plot.XAxis2.Layout(0, 10, 10);
            plt.Plot.Style(figureBackground: transparent, dataBackground: graphBack_DarkGray, grid: graphGridLine_Gray,
                axisLabel: graphColor1_White);
        }

        /// <summary>
        /// プロットを書き換える. 
        /// </summary>
        private void RedrawAll(List<double> itemsSource)
        {
            // IsForOtherFeatures hands the whole drawing to the variant that uses supplied
            // indexes.
            if (IsForOtherFeatures)
            {
                RedrawAllForOtherFeatures(itemsSource);
                return;
            }
            // 外部トリガ時, 外部信号リストがデータリストの要素数と異なる場合, 描画をしない. 
            if(TriggerMode == TriggerModes.Outer && (OuterTriggerSignal == null || OuterTriggerSignal.Count != itemsSource.Count)) return;
            // 自動トリガ時は描画をしない. 
            if (TriggerMode == TriggerModes.Continuous) return;
            // No previous overlays means nothing has been drawn yet, so the axes are fitted once
            // at the end; otherwise the user's current zoom is kept.
            bool isFirstRender = false;
            if (!plottables.Any())
            {
                isFirstRender = true;
            }
            // Taken before the overlays are removed and re-added, because adding a plottable can
            // change the limits.
            var axisLimits = wpfPlot.Plot.GetAxisLimits(0, 0);
            // Only overlays this control added are removed, so it does not depend on what else the
            // plot holds.
            foreach(var plottable in plottables)
            {
                wpfPlot.Plot.Remove(plottable);
            }
            plottables.Clear();
            // Set again on every redraw so the y labels follow the current DecimalPlace.
            wpfPlot.Plot.YAxis.TickLabelFormat(d => d.ToString($"N{DecimalPlace}") ?? "");
            // 座標データ. 未測定領域. 
            DrawNotMeasuredPlot(itemsSource);
            // 座標データ. 閾値ライン. 
            if (TriggerMode == TriggerModes.Inner) DrawTriggerLevelLine();

            var xAxisTimeLists_DelayedIndexes = new List<List<double>>();
            var yAxisOutputLists_DelayedIndexes = new List<List<double>>();
            var xAxisTimeLists_MeasuredIndexes = new List<List<double>>();
            var yAxisOutputLists_MeasuredIndexes = new List<List<double>>();
            var delayedIndexes = new List<int>();
            var measuredIndexes = new List<int>();
            var measuredCountsOnLevel = new List<int>();
            // Stays true unless the data already meets the Level condition at index 0; once false
            // it stays false for the whole pass, so no Level section then gets a pre-trigger
            // delay.
            bool isInitialized = true;
            // 座標データ. 測定範囲. 
            for (int i = 0; i < itemsSource.Count; i++)
            {
                // Each branch below skips index i unless a trigger starts there; a trigger jumps i
                // to the end of its section, so sections never overlap.
                if (TriggerMode == TriggerModes.Inner)
                {
                    if (TriggerClassification == TriggerClassifications.Rise)
                    {
                        // A rising trigger needs the previous sample below TriggerLevel and this
                        // one at or above it, with neither sample exactly 0; e.g. level 1.0 and
                        // samples 0.5 then 1.2 trigger at the 1.2.
                        if (i == 0 || i < 1 || itemsSource[i] == 0 || itemsSource[i-1] == 0 || !(i >= 1 && itemsSource[i] >= TriggerLevel && itemsSource[i - 1] < TriggerLevel)) continue;
                    }
                    else if (TriggerClassification == TriggerClassifications.Fall)
                    {
                        // A falling trigger is the mirror: the previous sample above TriggerLevel
                        // and this one at or below it, again with neither sample exactly 0.
                        if (i == 0 || i < 1 || itemsSource[i] == 0 || itemsSource[i - 1] == 0 || !(i >= 1 && itemsSource[i] <= TriggerLevel && itemsSource[i - 1] > TriggerLevel)) continue;
                    }
                    else if (TriggerClassification == TriggerClassifications.Level)
                    {
                        // Data that is already at or above the level at the first sample does not
                        // start a section at index 0.
                        if (i == 0 && itemsSource[i] >= TriggerLevel)
                        {
                            isInitialized = false;
                            continue;
                        }
                        else
                        {
                            // Any later sample at or above TriggerLevel starts a Level section.
                            if (i >= 1 && itemsSource[i] == 0 || itemsSource[i] < TriggerLevel) continue;
                        }
                    }
                }
                else if (TriggerMode == TriggerModes.Outer)
                {
                    if (TriggerClassification == TriggerClassifications.Rise)
                    {
                        // The external signal counts as rising where it goes from 0 to 1 between
                        // the previous and the current sample.
                        if(i == 0 || i < 1 || OuterTriggerSignal[i] != 1 || OuterTriggerSignal[i - 1] != 0) continue;
                    }
                    else if (TriggerClassification == TriggerClassifications.Fall)
                    {
                        if(i == 0 || i < 1 || OuterTriggerSignal[i] != 0 || OuterTriggerSignal[i - 1] != 1) continue;
                    }
                    else if (TriggerClassification == TriggerClassifications.Level)
                    {
                        // As in the level case, a signal already at 1 at the first sample does not
                        // start a section.
                        if (i == 0 && OuterTriggerSignal[i] == 1)
                        {
                            isInitialized = false;
                            continue;
                        }
                        else
                        {
                            if (OuterTriggerSignal[i] == 0) continue;
                        }
                    }
                }
                // トリガ前測定の座標モデルを生成し登録. 
                xAxisTimeLists_DelayedIndexes.Add(new List<double>());
                yAxisOutputLists_DelayedIndexes.Add(new List<double>());
                // index walks forward through the delay and ends at the first sample after it; the
                // measured section starts there, so with no delay it starts at the trigger sample
                // itself.
                var index = i;
                // トリガ前遅延を描く.
                if ((DelayCount != 0 && (TriggerClassification == TriggerClassifications.Rise || TriggerClassification == TriggerClassifications.Fall)) ||
                    (DelayCount != 0 && TriggerClassification == TriggerClassifications.Level && isInitialized))
                {
                    // e.g. trigger at 10 with DelayCount 3 draws samples 10 to 12 as delay, then
                    // adds 13 so the gray line meets the blue section that starts at 13.
                    delayedIndexes.Add(index);
                    for (; index < i + DelayCount; index++)
                    {
                        if (index >= itemsSource.Count) break;
                        xAxisTimeLists_DelayedIndexes.LastOrDefault()?.Add((double)index * SamplingInterval / 1000);
                        yAxisOutputLists_DelayedIndexes.LastOrDefault()?.Add(itemsSource[index]);
                    }
                    // 測定数が1以上の場合はトリガに使われた点も描く. 
                    if (MeasureCount != 0 && index < itemsSource.Count)
                    {
                        xAxisTimeLists_DelayedIndexes.LastOrDefault()?.Add((double)index * SamplingInterval / 1000);
                        yAxisOutputLists_DelayedIndexes.LastOrDefault()?.Add(itemsSource[index]);
                    }
                }
                // 測定範囲の座標モデルを生成し登録. 
                xAxisTimeLists_MeasuredIndexes.Add(new List<double>());
                yAxisOutputLists_MeasuredIndexes.Add(new List<double>());
                // startOfMeasure advances past every sample drawn, so after the section it points
                // at the first sample that is not part of it.
                int startOfMeasure = index;
                measuredIndexes.Add(startOfMeasure);
                int sumOfMeasuredCountOnLevel = 0;
                // A Level section has no fixed length; it lasts as long as the condition holds,
                // and sumOfMeasuredCountOnLevel records how many samples that was.
                if (TriggerClassification == TriggerClassifications.Level)
                {
                    // 測定後遅延を描く(トリガ入力から測定区間のデータを先に描く). 
                    if (TriggerMode == TriggerModes.Inner)
                    {
                        for (; startOfMeasure < itemsSource.Count; startOfMeasure++)
                        {
                            // The section ends on the first sample below TriggerLevel -
                            // Hysteresis, e.g. level 5 with hysteresis 1 keeps 5.2 and 4.5 and
                            // stops at 3.9.
                            if (itemsSource[startOfMeasure] < TriggerLevel - Hysteresis)
                            {
                                // A section that ended before taking any sample leaves empty
                                // lists, which are dropped here so they don't count toward
                                // max/min; its start index and zero count are still recorded.
                                if (!(xAxisTimeLists_MeasuredIndexes.LastOrDefault()?.Any() ?? true) ||
                                    !(yAxisOutputLists_MeasuredIndexes.LastOrDefault()?.Any() ?? true))
                                {
                                    xAxisTimeLists_MeasuredIndexes.RemoveAt(xAxisTimeLists_MeasuredIndexes.Count - 1);
                                    yAxisOutputLists_MeasuredIndexes.RemoveAt(yAxisOutputLists_MeasuredIndexes.Count - 1);
                                }
                                break;
                            }
                            xAxisTimeLists_MeasuredIndexes.LastOrDefault()?.Add((double)startOfMeasure * SamplingInterval / 1000);
                            yAxisOutputLists_MeasuredIndexes.LastOrDefault()?.Add(itemsSource[startOfMeasure]);
                            sumOfMeasuredCountOnLevel++;
                        }
                    }
                    else if (TriggerMode == TriggerModes.Outer)
                    {
                        for (; startOfMeasure < itemsSource.Count; startOfMeasure++)
                        {
                            // With the external signal, a Level section lasts until the signal
                            // returns to 0.
                            if (OuterTriggerSignal[startOfMeasure] == 0) break;
                            xAxisTimeLists_MeasuredIndexes.LastOrDefault()?.Add((double)startOfMeasure * SamplingInterval / 1000);
                            yAxisOutputLists_MeasuredIndexes.LastOrDefault()?.Add(itemsSource[startOfMeasure]);
                            sumOfMeasuredCountOnLevel++;
                        }
                    }
                }
                else
                {
                    // 測定範囲を描く. 
                    for (; startOfMeasure < index + MeasureCount; startOfMeasure++)
                    {
                        if (startOfMeasure >= itemsSource.Count) break;
                        xAxisTimeLists_MeasuredIndexes.LastOrDefault()?.Add((double)startOfMeasure * SamplingInterval / 1000);
                        yAxisOutputLists_MeasuredIndexes.LastOrDefault()?.Add(itemsSource[startOfMeasure]);
                    }
                }
                measuredCountsOnLevel.Add(sumOfMeasuredCountOnLevel);
                // The loop's increment then lands on the first sample after the section, so the
                // next trigger search starts after it.
                i = Math.Max(startOfMeasure, i + 1) - 1;
            }
            // New list instances are assigned so each assignment counts as a change for the bound
            // properties.
            DelayedIndexes = new List<int>(delayedIndexes);
            MeasuredIndexes = new List<int>(measuredIndexes);
            MeasuredCountsOnLevel = new List<int>(measuredCountsOnLevel);
            // Only non-empty sections become scatters, and each is remembered in plottables so the
            // next redraw can remove it.
            for (int i = 0; i < xAxisTimeLists_DelayedIndexes.Count; i++) { if(xAxisTimeLists_DelayedIndexes[i].Any()) plottables.Add(wpfPlot.Plot.AddScatter(xAxisTimeLists_DelayedIndexes[i].ToArray(), yAxisOutputLists_DelayedIndexes[i].ToArray(), frameGray, 2, 4)); }
            for (int i = 0; i < yAxisOutputLists_MeasuredIndexes.Count; i++) { if(xAxisTimeLists_MeasuredIndexes[i].Any()) plottables.Add(wpfPlot.Plot.AddScatter(xAxisTimeLists_MeasuredIndexes[i].ToArray(), yAxisOutputLists_MeasuredIndexes[i].ToArray(), measuredBlue, 2, 4)); }

            // Max and min are taken over all non-empty measured sections together; if every
            // section is empty, the previous texts are left as they were.
            if (yAxisOutputLists_MeasuredIndexes.Any())
            {
                var outputLists = yAxisOutputLists_MeasuredIndexes.Where(ys => ys.Any())?.Select(ys => ys.Max());
                var outputListsMin = yAxisOutputLists_MeasuredIndexes.Where(ys => ys.Any())?.Select(ys => ys.Min());
                if (outputLists?.Any() == true && outputListsMin?.Any() == true)
                {
                    MeasuredMax = outputLists.Max().ToString($"N{DecimalPlace}");
                    MeasuredMin = outputListsMin.Min().ToString($"N{DecimalPlace}");
                }
            }
            else
            {
                MeasuredMax = string.Empty;
                MeasuredMin = string.Empty;
            }
            if (isFirstRender)
            {
                wpfPlot.Plot.AxisAuto();
            }
            else
            {
                wpfPlot.Plot.SetAxisLimits(axisLimits);
            }
        }

        /// <summary>
        /// Draws sections from the bound DelayedIndexes, MeasuredIndexes and MeasuredCountsOnLevel
        /// instead of detecting triggers, keeping the same overlay bookkeeping and axis handling as
        /// RedrawAll.
        /// </summary>
        private void RedrawAllForOtherFeatures(List<double> itemsSource)
        {
            bool isFirstRender = false;
            if (!plottables.Any())
            {
                isFirstRender = true;
            }
            var axisLimits = wpfPlot.Plot.GetAxisLimits(0, 0);
            foreach (var plottable in plottables)
            {
                wpfPlot.Plot.Remove(plottable);
            }
            plottables.Clear();
            wpfPlot.Plot.YAxis.TickLabelFormat(d => d.ToString($"N{DecimalPlace}") ?? "");
            // 座標データ. 未測定領域. 
            DrawNotMeasuredPlot(itemsSource);
            // 座標データ.
            var xAxisTimeLists_MeasuredIndexes = new List<List<double>>();
            var yAxisOutputLists_MeasuredIndexes = new List<List<double>>();
            // Per-section lengths are used only when there is one count for every start index;
            // otherwise the fixed DelayCount and MeasureCount lengths below apply.
            if (TriggerClassification == TriggerClassifications.Level && MeasuredIndexes.Any() && MeasuredIndexes.Count == MeasuredCountsOnLevel.Count)
            {
                for (int i = 0; i < MeasuredIndexes.Count; i++)
                {
                    var startOfIndex = MeasuredIndexes[i];
                    var measureCount = MeasuredCountsOnLevel[i];
                    // Sections are cut at the end of the data, e.g. start 98 with count 5 on 100
                    // samples draws 2 samples.
                    if (startOfIndex > itemsSource.Count) continue;
                    if (startOfIndex + measureCount > itemsSource.Count) measureCount = itemsSource.Count - startOfIndex;
                    var xAxisTimeList = Enumerable.Range(startOfIndex, measureCount).Select(x => (double)x * SamplingInterval / 1000);
                    var yAxisOutputList = itemsSource.Skip(startOfIndex).Take(measureCount);
                    if (xAxisTimeList.Any())
                    {
                        plottables.Add(wpfPlot.Plot.AddScatter(xAxisTimeList.ToArray(), yAxisOutputList.ToArray(), measuredBlue, 2, 4));
                        xAxisTimeLists_MeasuredIndexes.Add(yAxisOutputList.ToList());
                    }
                }
            }
            else
            {
                foreach (var delayedIndex in DelayedIndexes)
                {
                    var measureCount = DelayCount;
                    // A start exactly at the end gives a count of 0, which the Any check below
                    // then skips.
                    if (delayedIndex > itemsSource.Count) continue;
                    if (delayedIndex + measureCount > itemsSource.Count)
                    {
                        measureCount = itemsSource.Count - delayedIndex;
                    }
                    else if (MeasuredIndexes.Any()) { measureCount++; }

                    var xAxisTimeList = Enumerable.Range(delayedIndex, measureCount).Select(x => (double)x * SamplingInterval / 1000);
                    var yAxisOutputList = itemsSource.Skip(delayedIndex).Take(measureCount);
                    if (xAxisTimeList.Any()) plottables.Add(wpfPlot.Plot.AddScatter(xAxisTimeList.ToArray(), yAxisOutputList.ToArray(), frameGray, 2, 4));
                }
                foreach (var measuredIndex in MeasuredIndexes)
                {
                    var measureCount = MeasureCount;
                    if (measuredIndex > itemsSource.Count) continue;
                    if (measuredIndex + measureCount > itemsSource.Count)
                    {
                        measureCount = itemsSource.Count - measuredIndex;
                    }
                    var xAxisTimeList = Enumerable.Range(measuredIndex, measureCount).Select(x => (double)x * SamplingInterval / 1000);
                    var yAxisOutputList = itemsSource.Skip(measuredIndex).Take(measureCount);
                    if (xAxisTimeList.Any())
                    {
                        plottables.Add(wpfPlot.Plot.AddScatter(xAxisTimeList.ToArray(), yAxisOutputList.ToArray(), measuredBlue, 2, 4));
                        xAxisTimeLists_MeasuredIndexes.Add(yAxisOutputList.ToList());
                    }
                }
            }
            if (xAxisTimeLists_MeasuredIndexes.Any())
            {
                var outputLists = xAxisTimeLists_MeasuredIndexes.Where(ys => ys.Any())?.Select(ys => ys.Max());
                var outputListsMin = xAxisTimeLists_MeasuredIndexes.Where(ys => ys.Any())?.Select(ys => ys.Min());
                if (outputLists?.Any() == true && outputListsMin?.Any() == true)
                {
                    MeasuredMax = outputLists.Max().ToString($"N{DecimalPlace}");
                    MeasuredMin = outputListsMin.Min().ToString($"N{DecimalPlace}");
                }
            }
            else
            {
                MeasuredMax = string.Empty;
                MeasuredMin = string.Empty;
            }
            if (isFirstRender)
            {
                wpfPlot.Plot.AxisAuto();
            }
            else
            {
                wpfPlot.Plot.SetAxisLimits(axisLimits);
            }
        }

        /// <summary>
        /// Adds the threshold line at TriggerLevel; every redraw adds a new one and removes the
        /// previous one through plottables.
        /// </summary>
        private void DrawTriggerLevelLine()
        {
            var triggerLevel = wpfPlot.Plot.AddHorizontalLine(TriggerLevel, triggerLevelGreen, 3);
            triggerLevel.PositionLabel = false;
            triggerLevel.DragEnabled = true;
            triggerLevel.Dragged += (s, e) =>
            {
                // Fires for each mouse move while the line is dragged.
                if (s is not ScottPlot.Plottable.HLine plt) return;
                if (IsProtected)
                {
                    // 保護ロックされている場合はチャートの ScottPlot上での見た目の座標をデータ上の座標に戻す. 
                    plt.Y = TriggerLevel;
                    // マウスドラッグ連続 移動量サンプリング時間. 
                    if (protectionResolveTimer == null)
                    {
                        // AutoReset off makes the timer fire once, 100 ms after the last restart,
                        // so a run of drag moves counts as one drag.
                        protectionResolveTimer = new System.Timers.Timer(100);
                        protectionResolveTimer.AutoReset = false;
                        // Elapsed runs off the UI thread, so reading mouse capture and raising the
                        // event both go through the Dispatcher.
                        protectionResolveTimer.Elapsed += (i, j) =>
                        {
                            // タイマー Elapsedイベント毎にマウスキャプチャ判定の継続判定. 
                            if (Dispatcher.Invoke(() => IsMouseCaptureWithin))
                            {
                                // 継続 ⇒ 再スタート. 
                                protectionResolveTimer.Stop();
                                protectionResolveTimer.Start();
                            }
                            else
                            { 
                                // 終了 ⇒ 解放. 
                                protectionResolveTimer.Stop();
                                protectionResolveTimer.Close();
                                protectionResolveTimer = null;
                                // チャートコントロールのあるユーザーコントロールの親ウィンドウに, 
                                // 閾値ラインをドラッグしたことを通知する. 
                                Dispatcher.Invoke(() =>
                                {
                                    // Raised once per locked drag, after the mouse is released,
                                    // not on each move.
                                    TriggerLevelDraggedOnProtected?.Invoke(this, EventArgs.Empty);
                                });
                            }
                        };
                    }
                    // ドラッグ開始 or 継続 ⇒ Stop = Start. 
                    protectionResolveTimer.Stop();
                    protectionResolveTimer.Start();
                    return;
                }
                // 閾値[mm/s] に上限と下限を設ける. 
                var currentLevel = plt.Y;
                // The level is bounded to ±32767 scaled by the decimal places, e.g. DecimalPlace 2
                // gives ±327.67.
                var limitOfTriggerLevel = 32767 * Math.Pow(0.1d, DecimalPlace);
                if (plt.Y > limitOfTriggerLevel)
                {
                    currentLevel = limitOfTriggerLevel;
                }
                else if (plt.Y < -limitOfTriggerLevel)
                {
                    currentLevel = -limitOfTriggerLevel;
                }
                // 閾値[mm/s] の計算. 
                TriggerLevel = Math.Round(currentLevel, DecimalPlace);
            };
            plottables.Add(triggerLevel);
        }

        /// <summary>
        /// Draws the whole data set as the background waveform so samples outside any section stay
        /// visible; the section scatters added later draw over it.
        /// </summary>
        private void DrawNotMeasuredPlot(List<double> itemsSource)
        {
            // x values in seconds from each sample's index and the sampling interval.
            double[] xAxisTimeList = Enumerable.Range(0, itemsSource.Count).Select(i => (double)i * SamplingInterval / 1000).ToArray();
            double[] yAxisOutputList = itemsSource.ToArray();
            plottables.Add(wpfPlot.Plot.AddScatter(xAxisTimeList, yAxisOutputList, graphLegendDark, 2, 4));
        }
    }
}
