/*
 * Plots a maintenance log's capture dates against its progress percentages and lets the pointer
 * select the entry nearest in X. Selecting an entry moves a vertical line and a two-layer marker
 * onto it and fills a Popup with the entry's date and memo. Every redraw goes through RedrawAll,
 * which clears the plot and re-adds the data, line, optional forecast and markers, so the stored
 * plottable fields always match the current plot. The dependency-property callbacks trigger these
 * redraws and then close the popup. wpfPlot_MouseMove keeps SelectedDateTimeIndex current, and
 * MemoText and the delete command both read it.
 */
using DDTool.Application.DigitalMaintenanceLog;
using ScottPlot;
using ScottPlot.Plottable;
using ScottPlot.Statistics;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DDTool.UI.DigitalMaintenanceLog
{
    /// <summary>
    /// ProgressChart.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressChart : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Main data series. wpfPlot_MouseMove calls GetPointNearestX on it to map the pointer to
        /// an entry index. It stays null until the first RedrawAll.
        /// </summary>
        ScatterPlot progressScatterPlot;

        /// <summary>
        /// A 22-pixel white marker sits under an 18-pixel blue one. The selected point therefore
        /// shows as a blue dot with a 2-pixel white rim, drawn over the 18-pixel data marker.
        /// </summary>
        MarkerPlot highlightedCoreMarkerPlot;
        MarkerPlot highlightedBackMarkerPlot;

        /// <summary>
        /// Vertical line through the selected point. It is re-created on every RedrawAll and moved
        /// by wpfPlot_MouseMove.
        /// </summary>
        VLine vLine;
        /// <summary>
        /// Backing field for ShowMemo, which the XAML binds to Popup.IsOpen.
        /// </summary>
        bool showMemo = false;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Canvas coordinates of the 10x10 Border that the popup is placed below.
        /// </summary>
        double toolTipPositionX = 0;
        double toolTipPositionY = 0;

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged, so the popup
        /// binding always re-reads it.
        /// </summary>
        public bool ShowMemo
        {
            get
            {
                return showMemo;
            }
            set
            {
                showMemo = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShowMemo"));
            }
        }
        public double ToolTipPositionX
        {
            get
            {
                return toolTipPositionX;
            }
            set
            {
                toolTipPositionX = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ToolTipPositionX"));
            }
        }
        public double ToolTipPositionY
        {
            get
            {
                return toolTipPositionY;
            }
            set
            {
                toolTipPositionY = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ToolTipPositionY"));
            }
        }

        /// <summary>
        /// Memo of the entry at SelectedDateTimeIndex. A null Source, null memo list or an index
        /// past the end all read as an empty string.
        /// </summary>
        public string MemoText
        {
            get => Source?.Memos?.ElementAtOrDefault(SelectedDateTimeIndex) ?? string.Empty;
            set
            {
                // Writes only when a non-null memo already sits at the index; otherwise the typed
                // text is not stored. Using RemoveAt then Insert at the same position keeps the
                // list length and every other memo's index unchanged.
                if (Source?.Memos.ElementAtOrDefault(SelectedDateTimeIndex) != null)
                {
                    Source?.Memos.RemoveAt(SelectedDateTimeIndex);
                    Source?.Memos.Insert(SelectedDateTimeIndex, value);
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MemoText"));
                }
            }
        }

        #region DependencyProperty
        /// <summary>
        /// The chart redraws when a different log object is assigned. Changes made inside the same
        /// object do not fire OnSourceChanged.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(DDTool.Application.DigitalMaintenanceLog.DigitalMaintenanceLog), typeof(ProgressChart), new PropertyMetadata(null, new PropertyChangedCallback(OnSourceChanged)));
        /// <summary>
        /// Runs with the selected index when the popup's delete button is pressed. The control
        /// itself removes nothing from Source.
        /// </summary>
        public static readonly DependencyProperty PopupDeleteButtonCommandProperty =
                                DependencyProperty.Register("PopupDeleteButtonCommand", typeof(ICommand), typeof(ProgressChart));

        public static readonly DependencyProperty PopupDeleteButtonTooltipProperty =
                                DependencyProperty.Register("PopupDeleteButtonTooltip", typeof(string), typeof(ProgressChart), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Index into the log's lists for the entry last under the pointer. wpfPlot_MouseMove
        /// writes it; MemoText and the delete button read it.
        /// </summary>
        public static readonly DependencyProperty SelectedDateTimeIndexProperty =
                        DependencyProperty.Register("SelectedDateTimeIndex", typeof(int), typeof(ProgressChart), new PropertyMetadata(0));

        public static readonly DependencyProperty ShowExpectationLineProperty =
            DependencyProperty.Register("ShowExpectationLine", typeof(bool), typeof(ProgressChart), new PropertyMetadata(false, new PropertyChangedCallback(OnShowExpectationLineChanged)));

        /// <summary>
        /// Text form of how many of the most recent entries feed the trend line.
        /// DrawExpectationLine parses it.
        /// </summary>
        public static readonly DependencyProperty RecentDataCountTextProperty =
            DependencyProperty.Register("RecentDataCountText", typeof(string), typeof(ProgressChart), new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnRecentDataCountTextChanged)));

        /// <summary>
        /// Output filled by DrawExpectationLine with the forecast date or "---". It is cleared when
        /// the trend line is switched off.
        /// </summary>
        public static readonly DependencyProperty ExpectedDateTextProperty =
            DependencyProperty.Register("ExpectedDateText", typeof(string), typeof(ProgressChart), new PropertyMetadata(string.Empty));
        /// <summary>
        /// The XAML collapses the memo box while this is true. Any change also closes the popup.
        /// </summary>
        public static readonly DependencyProperty HideMemoProperty =
            DependencyProperty.Register("HideMemo", typeof(bool), typeof(ProgressChart), new PropertyMetadata(false, new PropertyChangedCallback(OnHideMemoChanged)));
        #endregion

        #region Callback
        public DDTool.Application.DigitalMaintenanceLog.DigitalMaintenanceLog Source
        {
            get => (DDTool.Application.DigitalMaintenanceLog.DigitalMaintenanceLog)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        private static void OnSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ProgressChart control = obj as ProgressChart;
            DDTool.Application.DigitalMaintenanceLog.DigitalMaintenanceLog source = control?.Source;
            if (control == null || source == null)
            {
                return;
            }

            // With no capture dates the plot is only cleared and given the fixed 0–100 Y range, so
            // DrawData does not run on an empty list here.
            if (!source.CaptureDateTimes.Any())
            {
                // プロットクリア
                control.wpfPlot.Plot.Clear();
                control.wpfPlot.Plot.SetAxisLimitsY(0, 100, 0);
            }
            else
            {
                // プロット
                control.RedrawAll(source);
            }

            control.wpfPlot.Refresh();
            // The popup closes after any data change. SelectedDateTimeIndex keeps its value until
            // the next mouse move.
            control.ShowMemo = false;
        }

        public ICommand PopupDeleteButtonCommand
        {
            get => (ICommand)GetValue(PopupDeleteButtonCommandProperty);
            set => SetValue(PopupDeleteButtonCommandProperty, value);
        }

        public string PopupDeleteButtonTooltip
        {
            get => (string)GetValue(PopupDeleteButtonTooltipProperty);
            set => SetValue(PopupDeleteButtonTooltipProperty, value);
        }

        public int SelectedDateTimeIndex
        {
            get => (int)GetValue(SelectedDateTimeIndexProperty);
            set => SetValue(SelectedDateTimeIndexProperty, value);
        }

        public bool ShowExpectationLine
        {
            get { return (bool)GetValue(ShowExpectationLineProperty); }
            set { SetValue(ShowExpectationLineProperty, value); }
        }
        private static void OnShowExpectationLineChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ProgressChart control = obj as ProgressChart;
            DDTool.Application.DigitalMaintenanceLog.DigitalMaintenanceLog source = control?.Source;
            // Changes are ignored while RecentDataCountText is null or empty. In that case
            // toggling the line neither draws it nor clears ExpectedDateText.
            if (control == null || source == null || !source.CaptureDateTimes.Any() || control.RecentDataCountText == null || control.RecentDataCountText == string.Empty)
            {
                return;
            }

            control.RedrawAll(source);
            control.wpfPlot.Refresh();
            control.ShowMemo = false;

            // DrawExpectationLine leaves ExpectedDateText untouched when the line is off, so
            // switching the line off needs this explicit clear.
            if (!control.ShowExpectationLine)
            {
                control.ExpectedDateText = string.Empty;
            }
        }

        public string RecentDataCountText
        {
            get { return (string)GetValue(RecentDataCountTextProperty); }
            set { SetValue(RecentDataCountTextProperty, value); }
        }
        private static void OnRecentDataCountTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ProgressChart control = obj as ProgressChart;
            DDTool.Application.DigitalMaintenanceLog.DigitalMaintenanceLog source = control?.Source;
            // Redraws only when the trend line is on and the new text is non-empty. Any other edit
            // takes effect at the next redraw.
            if (control == null || source == null || !source.CaptureDateTimes.Any() || !control.ShowExpectationLine || control.RecentDataCountText == null || control.RecentDataCountText == string.Empty)
            {
                return;
            }

            control.RedrawAll(source);
            control.wpfPlot.Refresh();
            control.ShowMemo = false;
        }

        public string ExpectedDateText
        {
            get { return (string)GetValue(ExpectedDateTextProperty); }
            set { SetValue(ExpectedDateTextProperty, value); }
        }
        public bool HideMemo
        {
            get { return (bool)GetValue(HideMemoProperty); }
            set { SetValue(HideMemoProperty, value); }
        }
        private static void OnHideMemoChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ProgressChart control = obj as ProgressChart;
            if (control == null)
            {
                return;
            }
            // Closes the popup whenever HideMemo changes in either direction.
            control.ShowMemo = false;
        }
        #endregion

        #region Color
        /// <summary>
        /// Transparent also hides the tick marks and the figure background in InitializeChart.
        /// </summary>
        static readonly System.Drawing.Color transparent = System.Drawing.ColorTranslator.FromHtml("#00000000");
        static readonly System.Drawing.Color graphColor1_White = System.Drawing.ColorTranslator.FromHtml("#FFE3E4E6");
        static readonly System.Drawing.Color graphGridLine_Gray = System.Drawing.ColorTranslator.FromHtml("#FF505053");
        static readonly System.Drawing.Color graphBack_DarkGray = System.Drawing.ColorTranslator.FromHtml("#FF262729");
        static readonly System.Drawing.Color frameGray = System.Drawing.ColorTranslator.FromHtml("#FF949495");
        static readonly System.Drawing.Color selectedBlue = System.Drawing.ColorTranslator.FromHtml("#FF73B9FC");
        static readonly System.Drawing.Color graphLegendDark = System.Drawing.ColorTranslator.FromHtml("#FF5F646B");
        #endregion

        public ProgressChart()
        {
            InitializeComponent();
            InitializeChart(wpfPlot);

            // プロット
            wpfPlot.Refresh();
        }

        /// <summary>
        /// Turns off every built-in zoom, pan and benchmark gesture and detaches the default
        /// right-click handler. As a result, the axis limits set in DrawData stay fixed and mouse
        /// input only selects points.
        /// </summary>
        void InitializeChart(WpfPlot plt)
        {
            // ダブルクリックでのベンチマーク表示を無効
            plt.Configuration.DoubleClickBenchmark = false;
            // 範囲選択ズーム
            plt.Configuration.MiddleClickDragZoom = false;
            // マウスホイールズーム
            plt.Configuration.ScrollWheelZoom = false;
            // マウスの左ドラッグで移動を無効
            plt.Configuration.Pan = false;
            // 右ドラッグズーム
            plt.Configuration.RightClickDragZoom = false;

            plt.RightClicked -= plt.DefaultRightClickEvent;

            // 軸線を非表示
            plt.Plot.YAxis.Line(false);
            plt.Plot.YAxis2.Line(false);

            /// Y軸の設定
            // 目盛線を引く
            plt.Plot.YAxis.MajorGrid(true, lineWidth: 0.1f);
            plt.Plot.YAxis.MinorGrid(false);
            // 目盛線の出る方向
            plt.Plot.YAxis.TickMarkDirection(false);
            // 目盛線の色
            plt.Plot.YAxis.TickMarkColor(transparent);
            // ラベルのフォーマット
            plt.Plot.YAxis.TickLabelFormat(d => d.ToString("N0") ?? "");
            // ラベルのスタイル
            plt.Plot.YAxis.TickLabelStyle(color: frameGray, fontName: "mairyo ui", fontSize: 20);

            /// X軸の設定
            // 軸線を非表示
            plt.Plot.XAxis.Line(false);
            plt.Plot.XAxis2.Line(false);
            // 目盛線を引く
            plt.Plot.XAxis.MajorGrid(true, lineWidth: 0.1f);
            plt.Plot.XAxis.MinorGrid(false);
            // 目盛線の出る方向
            plt.Plot.XAxis.TickMarkDirection(false);
            // 目盛線の色
            plt.Plot.XAxis.TickMarkColor(transparent);
            // ラベルのフォーマット
            plt.Plot.XAxis.TickLabelFormat("MM/dd", true);
            // ラベルのスタイル
            plt.Plot.XAxis.TickLabelStyle(color: frameGray, fontName: "mairyo ui", fontSize: 20);
            // 枠のスタイル
            plt.Plot.Style(figureBackground: transparent,
                           dataBackground: graphBack_DarkGray,
                           grid: graphGridLine_Gray,
                           axisLabel: graphColor1_White);
        }

        /// <summary>
        /// Clear removes every plottable, including the vertical line and the markers, so they are
        /// re-created here and their fields rebound. ScottPlot draws plottables in the order they
        /// were added, so the markers end up on top.
        /// </summary>
        void RedrawAll(DDTool.Application.DigitalMaintenanceLog.DigitalMaintenanceLog source)
        {
            wpfPlot.Plot.Clear();

            // データのプロット
            DrawData(source);

            // AddVerticalLine
            DrawVLine();

            // 期待線の描画
            DrawExpectationLine(source);

            // AddPoint
            DrawPoints();
        }

        /// <summary>
        /// X values are OLE Automation date numbers, which the date-formatted X ticks read.
        /// Progress values are scaled by 100 to fit the fixed 0–100 Y range. X limits run from one
        /// day before the first capture to one day after the last.
        /// </summary>
        void DrawData(DDTool.Application.DigitalMaintenanceLog.DigitalMaintenanceLog source)
        {
            double[] xValues = source.CaptureDateTimes.Select(d => d.ToOADate()).ToArray();
            double[] yValues = source.Progresses.Select(p => (double)p * 100).ToArray();
            progressScatterPlot = wpfPlot.Plot.AddScatter(xValues, yValues, color: graphColor1_White, lineWidth: 3, markerSize: 18, label: null, markerShape: MarkerShape.filledCircle, lineStyle: LineStyle.Solid);

            var margin = TimeSpan.FromDays(1);
            // 余白
            wpfPlot.Plot.SetAxisLimitsX((source.CaptureDateTimes.FirstOrDefault() - margin).ToOADate(), (source.CaptureDateTimes.LastOrDefault() + margin).ToOADate(), 0);
            // 描画範囲
            wpfPlot.Plot.SetAxisLimitsY(0, 100, 0);
        }

        void DrawVLine()
        {
            vLine = wpfPlot.Plot.AddVerticalLine(0, color: graphColor1_White, lineWidth: 1, style: LineStyle.Solid);
        }

        void DrawExpectationLine(DDTool.Application.DigitalMaintenanceLog.DigitalMaintenanceLog source)
        {
            // At least three entries are needed for a forecast. With fewer, ExpectedDateText keeps
            // whatever value it had.
            if (!ShowExpectationLine || source.CaptureDateTimes.Count <= 2)
            {
                return;
            }

            int targetCount;
            // The count comes from the text and is capped at the number of entries. For example,
            // "5" with 12 entries uses the last 5, "20" with 12 uses all 12, and "0", a negative
            // number or non-numeric text uses all entries.
            if (int.TryParse(RecentDataCountText, out int recentDataCount) && recentDataCount > 0)
            {
                targetCount = Math.Min(recentDataCount, source.CaptureDateTimes.Count);
            }
            else
            {
                targetCount = source.CaptureDateTimes.Count;
            }

            double[] xValues = source.CaptureDateTimes.TakeLast(targetCount).Select(x => x.ToOADate()).ToArray();
            double[] yValues = source.Progresses.TakeLast(targetCount).Select(y => y * 100).ToArray();
            var lr = new LinearRegressionLine(xValues, yValues);
            // finalX is where the fitted line reaches 100. For example, entries at OA dates 45000,
            // 45001 and 45002 with progress 20, 40 and 60 give slope 20 and offset -899980, so
            // finalX = (100 + 899980) / 20 = 45004, two days after the last entry. A zero slope
            // makes finalX infinite or NaN, which the next check rejects.
            double finalX = (100 - lr.offset) / lr.slope;

            // 期待線をセット
            // 日付変換がオーバーフローしないように値をチェック
            if (IsValidOADate(finalX) && IsWithinOneThousandDays(finalX, source.CaptureDateTimes.LastOrDefault()))
            {
                // The line runs from the first date in the window (index Count - targetCount) to
                // finalX. Both Y values are read off the regression, so the line ends exactly at
                // 100.
                double[] displayXs = { source.CaptureDateTimes.ElementAt(source.CaptureDateTimes.Count - targetCount).ToOADate(), finalX };
                double[] displayYs = { lr.slope * displayXs[0] + lr.offset, lr.slope * displayXs[1] + lr.offset, };
                wpfPlot.Plot.AddScatter(displayXs, displayYs, color: selectedBlue, lineWidth: 2, markerSize: 0, label: null, markerShape: MarkerShape.filledCircle, lineStyle: LineStyle.Solid);

                ExpectedDateText = DateTime.FromOADate(displayXs[1]).ToShortDateString();
            }
            else
            {
                // Shown whenever no forecast date within range can be drawn.
                ExpectedDateText = "---";
            }
        }

        /// <summary>
        /// Both markers start at the origin and are moved onto the selected point by
        /// wpfPlot_MouseMove.
        /// </summary>
        void DrawPoints()
        {
            // ハイライトするデータの大枠
            highlightedBackMarkerPlot = wpfPlot.Plot.AddPoint(0, 0, color: graphColor1_White, size: 22, shape: MarkerShape.filledCircle);
            // 本体
            highlightedCoreMarkerPlot = wpfPlot.Plot.AddPoint(0, 0, color: selectedBlue, size: 18, shape: MarkerShape.filledCircle);
        }

        static bool IsValidOADate(double oaDateTime)
        {
            return oaDateTime >= -657435.0 && oaDateTime <= 2958465.99999999;
        }

        /// <summary>
        /// oaDateTime は fromDateTime から 1000日以内
        /// </summary>
        /// <param name="oaDateTime"></param>
        /// <param name="fromDateTime"></param>
        /// <returns></returns>
        static bool IsWithinOneThousandDays(double oaDateTime, DateTime fromDateTime)
        {
            DateTime toDateTime = DateTime.FromOADate(oaDateTime);
            // The date must be strictly after fromDateTime and at most exactly 1000 days later.
            return toDateTime > fromDateTime && toDateTime <= fromDateTime + TimeSpan.FromDays(1000);
        }

        private void wpfPlot_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Skips all work until RedrawAll has created the plottables.
            if (progressScatterPlot == null || vLine == null || highlightedBackMarkerPlot == null || highlightedCoreMarkerPlot == null)
            {
                return;
            }

            (double mouseCoordX, double mouseCoordY) = wpfPlot.GetMouseCoordinates();
            (double pointX, double pointY, int pointIndex) = progressScatterPlot.GetPointNearestX(mouseCoordX);

            // While the popup is open the selection is frozen, so the memo being edited stays tied
            // to the same entry.
            if (!ShowMemo)
            {
                SelectedDateTimeIndex = pointIndex;
                vLine.X = pointX;
                highlightedBackMarkerPlot.X = pointX;
                highlightedBackMarkerPlot.Y = pointY;
                highlightedCoreMarkerPlot.X = pointX;
                highlightedCoreMarkerPlot.Y = pointY;

                DateTime? selectedDateTime = Source?.CaptureDateTimes.ElementAtOrDefault(pointIndex);
                if (selectedDateTime.HasValue)
                {
                    selectedDateTimeText.Text = $"{((DateTime)selectedDateTime).ToShortDateString()}  {((DateTime)selectedDateTime).ToShortTimeString()}";
                    // Makes the memo TextBox re-read MemoText for the newly selected index.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MemoText"));
                }

                wpfPlot.Refresh();
            }

            // Popupの位置補正
            var placement = wpfPlot.Plot.GetPixel(pointX, pointY);
            // ドラッグ中なら位置を更新しない
            if (isDragging)
            {
                return;
            }

            // Subtracting 5 centres the 10x10 Border on the point, so the popup placed below it
            // opens just under the point. This update also runs while the memo is open, but not
            // during a drag.
            ToolTipPositionX = placement.Item1 - 5;
            ToolTipPositionY = placement.Item2 - 5;
        }

        private void wpfPlot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only an empty capture list forces the popup shut. Otherwise each click toggles it
            // for the entry selected by the last mouse move.
            if (Source?.CaptureDateTimes.Count == 0)
            {
                // データがないときはなにもしない
                ShowMemo = false;
                return;
            }

            ShowMemo = !ShowMemo;
        }

        private void PopupDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless a command is bound and reports it can run. The popup is closed
            // before the command receives SelectedDateTimeIndex.
            if (PopupDeleteButtonCommand == null || !PopupDeleteButtonCommand.CanExecute(0))
            {
                return;
            }

            ShowMemo = false;
            PopupDeleteButtonCommand?.Execute(SelectedDateTimeIndex);
        }

        /// <summary>
        /// Set while the left button is held on the popup's grid; while it is set,
        /// wpfPlot_MouseMove stops moving the anchor. It is cleared on button release or when the
        /// mouse leaves the grid.
        /// </summary>
        private bool isDragging; // ドラッグ中かどうかを追跡するフィールド
        private Point dragOffset; // ドラッグのオフセットを追跡するフィールド
        private Window parentWindow;

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = sender as UIElement;
            if (element != null)
            {
                isDragging = true;
                // Records the press point relative to the popup grid.
                dragOffset = e.GetPosition((IInputElement)element);
            }
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // ドラッグ終了
            isDragging = false;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDragging)
            {
                var element = sender as UIElement;
                if (element != null)
                {
                    Point currentPosition = e.GetPosition((IInputElement)element);

                    // Popupの位置を再計算させる
                    var vOffset = popup.VerticalOffset;
                    // Setting VerticalOffset to a different value and back makes the Popup
                    // recompute its placement against the Border, leaving the net offset
                    // unchanged.
                    popup.VerticalOffset = vOffset + 1;
                    popup.VerticalOffset = vOffset;

                    dragOffset = e.GetPosition((IInputElement)element);
                }
            }
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // マウスがグリッドを離れたらドラッグを終了
            isDragging = false;
        }

        private void root_Loaded(object sender, RoutedEventArgs e)
        {
            RegisterParentEvent();
        }

        private void root_Unloaded(object sender, RoutedEventArgs e)
        {
            UnregisterParentEvent();
        }

        private void RegisterParentEvent()
        {
            // A Popup is shown in its own window and does not follow the host window. Moving or
            // resizing the host therefore closes it through OnWindowChanged.
            parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
            {
                parentWindow.LocationChanged += OnWindowChanged;
                parentWindow.SizeChanged += OnWindowChanged;
            }
        }

        private void UnregisterParentEvent()
        {
            if (parentWindow != null)
            {
                parentWindow.LocationChanged -= OnWindowChanged;
                parentWindow.SizeChanged -= OnWindowChanged;
            }
            // Keeping parentWindow lets Unloaded detach from the same window it attached to. The
            // next Loaded looks the window up again.
            parentWindow = null;
        }

        private void OnWindowChanged(object sender, EventArgs e)
        {
            ShowMemo = false;
        }
    }
}
