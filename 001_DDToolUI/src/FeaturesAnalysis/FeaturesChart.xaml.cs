/*
 * A WPF user control that plots a list of doubles as a ScottPlot signal, using the item index as
 * x, with optional alarm threshold lines and a horizontal line that follows the mouse. Changing
 * ItemsSource, HiddenItemsSource, IsFromMachineConditionData or either alarm level rebuilds the
 * whole plot through RedrawAll. RedrawAll clears the plot, then adds the data, the mouse line and
 * the alarm lines, and finally sets the y range. The y range covers both ItemsSource and
 * HiddenItemsSource plus 10% padding, and its unpadded bounds, kept in yMin and yMax, also clamp
 * the mouse line. The mouse line's y value is formatted into ToolTipText, which raises
 * PropertyChanged for bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DDTool.UI.FeaturesAnalysis
{
    /// <summary>
    /// signal chart control for features
    /// </summary>
    public partial class FeaturesChart : UserControl, INotifyPropertyChanged
    {
        #region color RGB
        /// <summary>
        /// The hex strings are ARGB with alpha first, so the first entry is fully transparent; all
        /// entries are System.Drawing colors because the ScottPlot calls below take that type.
        /// </summary>
        private readonly static Color transparent = System.Drawing.ColorTranslator.FromHtml("#00000000");
        private readonly static Color graphColor1_White = System.Drawing.ColorTranslator.FromHtml("#FFE3E4E6");
        private readonly static Color graphColor2_Gray = System.Drawing.ColorTranslator.FromHtml("#FFA7ABB2");
        private readonly static Color graphBack_DarkGray = System.Drawing.ColorTranslator.FromHtml("#FF262729");
        /// <summary>
        /// Yellow marks the lower alarm level line and red the higher one.
        /// </summary>
        private readonly static Color negativeYellow = System.Drawing.ColorTranslator.FromHtml("#FFFEEC34");
        private readonly static Color negativeRed = System.Drawing.ColorTranslator.FromHtml("#FFFC3856");
        private readonly static Color selectedBlue = System.Drawing.ColorTranslator.FromHtml("#FF73B9FC");
        #endregion

        #region ItemsSource
        /// <summary>
        /// hidden item source, single chart for partial signal data
        /// </summary>
        public static readonly DependencyProperty HiddenItemsSourceProperty = DependencyProperty.Register(nameof(HiddenItemsSource),
            typeof(List<double>), typeof(FeaturesChart), new PropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// features values data
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource),
            typeof(List<double>), typeof(FeaturesChart), new PropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// hidden item source, single chart for partial signal data
        /// </summary>
        public List<double> HiddenItemsSource
        {
            // Never plotted; it only widens the y range in SetAxisLimits and must be non-empty for
            // the mouse line to track the cursor.
            get => (List<double>)GetValue(HiddenItemsSourceProperty);
            set => SetValue(HiddenItemsSourceProperty, value);
        }

        /// <summary>
        /// features values data
        /// </summary>
        public List<double> ItemsSource
        {
            // Only assigning a different list runs OnItemsSourceChanged; editing the current list
            // in place is not seen until some other property triggers a redraw.
            get => (List<double>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// global signal data changed handler
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Shared change callback for HiddenItemsSource, ItemsSource and
            // IsFromMachineConditionData.
            if (!(obj is FeaturesChart ctrl))
                return;

            // Reads ItemsSource whichever of the three properties changed, so a hidden-data change
            // with empty ItemsSource just clears the plot.
            var featureValues = ctrl.ItemsSource;
            if (featureValues == null || featureValues.Any() == false)
                ctrl.wpfPlot.Plot.Clear();
            else
                ctrl.RedrawAll(featureValues);

            // Nothing is shown until Refresh renders the plot again.
            ctrl.wpfPlot.Refresh();
        }
        #endregion

        #region LowerAlarmLevel

        /// <summary>
        /// LowerAlarmLevel dependency property
        /// </summary>
        public static readonly DependencyProperty LowerAlarmLevelProperty = DependencyProperty.Register(nameof(LowerAlarmLevel),
            typeof(double), typeof(FeaturesChart), new PropertyMetadata(double.NaN, OnLowerAlarmLevelChanged));

        /// <summary>
        /// LowerAlarmLevel
        /// </summary>
        public double LowerAlarmLevel
        {
            get => (double)GetValue(LowerAlarmLevelProperty);
            set => SetValue(LowerAlarmLevelProperty, value);
        }

        /// <summary>
        /// yellow alarm level changed event
        /// </summary>
        private static void OnLowerAlarmLevelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Without data there is nothing to redraw; DrawAlarmLevelLines reads the level
            // properties directly, so the new value still appears on the next redraw.
            if (!(obj is FeaturesChart ctrl) || !(ctrl.ItemsSource is List<double> featureValues) || featureValues.Count == 0)
                return;

            ctrl.RedrawAll(featureValues);
            ctrl.wpfPlot.Refresh();
        }

        #endregion

        #region HigherAlarmLevel
        /// <summary>
        /// HigherAlarmLevel dependency property
        /// </summary>
        public static readonly DependencyProperty HigherAlarmLevelProperty = DependencyProperty.Register(nameof(HigherAlarmLevel),
            typeof(double), typeof(FeaturesChart), new PropertyMetadata(double.NaN, OnHigherAlarmLevelPropertyChanged));

        /// <summary>
        /// HigherAlarmLevel
        /// </summary>
        public double HigherAlarmLevel
        {
            get => (double)GetValue(HigherAlarmLevelProperty);
            set => SetValue(HigherAlarmLevelProperty, value);
        }

        /// <summary>
        /// higher alarm level changed event
        /// </summary>
        private static void OnHigherAlarmLevelPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Same guard as the lower level: the new value is picked up by the next redraw if
            // there is no data now.
            if (!(obj is FeaturesChart ctrl) || !(ctrl.ItemsSource is List<double> featureValues) || featureValues.Count == 0)
                return;

            ctrl.RedrawAll(featureValues);
            ctrl.wpfPlot.Refresh();
        }

        #endregion

        #region IsHighlight
        /// <summary>
        /// IsHighlight dependency property
        /// </summary>
        public static readonly DependencyProperty IsHighlightProperty = DependencyProperty.Register(nameof(IsHighlight),
            typeof(bool), typeof(FeaturesChart), new PropertyMetadata(false));

        /// <summary>
        /// highlight if true
        /// </summary>
        public bool IsHighlight
        {
            // Has no change callback; the white or gray color is read only in DrawData, so
            // toggling this alone does not repaint.
            get => (bool)GetValue(IsHighlightProperty);
            set => SetValue(IsHighlightProperty, value);
        }
        #endregion

        #region DecimalPlace
        /// <summary>
        /// DecimalPlace dependency property
        /// </summary>
        public static readonly DependencyProperty DecimalPlaceProperty = DependencyProperty.Register(nameof(DecimalPlace),
            typeof(int), typeof(FeaturesChart), new PropertyMetadata(0));

        /// <summary>
        /// number of decimal places of the shown value
        /// </summary>
        public int DecimalPlace
        {
            // Used only as the precision of the "N" format in the tooltip, e.g. 2 turns 3.14159
            // into "3.14".
            get => (int)GetValue(DecimalPlaceProperty);
            set => SetValue(DecimalPlaceProperty, value);
        }
        #endregion

        #region ToolTipText
        /// <summary>
        /// IsMouseLineVisible below is a plain property read during RedrawAll, so it must be set
        /// before data arrives for the mouse line to be created.
        /// </summary>
        private string toolTipText = string.Empty;

        /// <summary>
        /// show value of mouse line
        /// </summary>
        public bool IsMouseLineVisible { get; set; }

        /// <summary>
        /// show value
        /// </summary>
        public string ToolTipText
        {
            get => toolTipText;
            set
            {
                toolTipText = value;
                // Raised on every assignment, even when the text is unchanged.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ToolTipText)));
            }
        }
        #endregion

        #region IsFromMachineConditionData
        /// <summary>
        /// IsFromMachineConditionData dependency property
        /// </summary>
        public static readonly DependencyProperty IsFromMachineConditionDataProperty = DependencyProperty.Register(nameof(IsFromMachineConditionData),
            typeof(bool), typeof(FeaturesChart), new PropertyMetadata(true, OnItemsSourceChanged));

        /// <summary>
        /// IsFromMachineConditionData
        /// </summary>
        public bool IsFromMachineConditionData
        {
            // Defaults to true and shares OnItemsSourceChanged, so switching it redraws between
            // the full signal and the min/max-lines view.
            get => (bool)GetValue(IsFromMachineConditionDataProperty);
            set => SetValue(IsFromMachineConditionDataProperty, value);
        }

        #endregion
        /// <summary>
        /// signal plot of all features data
        /// </summary>
        private ScottPlot.Plottable.SignalPlotXY featuresSignalPlot;

        /// <summary>
        /// mouse y line
        /// </summary>
        private ScottPlot.Plottable.HLine mouseLine;

        /// <summary>
        /// min value of global signal data
        /// </summary>
        private double yMin;

        /// <summary>
        /// max value of global signal data
        /// </summary>
        private double yMax;

        /// <summary>
        /// Data changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public FeaturesChart()
        {
            // InitializeComponent creates wpfPlot from the XAML and must run before the chart is
            // configured.
            InitializeComponent();
            InitializeChart(this.wpfPlot);
            wpfPlot.Refresh();
        }

        #region private method
        /// <summary>
        /// initialize chart control configuration
        /// </summary>
        /// <param name="plt"></param>
        private void InitializeChart(ScottPlot.WpfPlot plt)
        {
            plt.Configuration.DoubleClickBenchmark = false; // disable double-click benchmark
            // Zoom and pan are disabled so the user cannot move away from the y limits that
            // SetAxisLimits sets on each redraw.
            plt.Configuration.MiddleClickDragZoom = false;
            plt.Configuration.ScrollWheelZoom = false;
            plt.Configuration.Pan = false;
            plt.Configuration.RightClickDragZoom = false;
            plt.RightClicked -= new RoutedEventHandler(plt.DefaultRightClickEvent); // Right click default menu

            plt.Plot.YAxis.MajorGrid(false);
            plt.Plot.YAxis.MinorGrid(false);
            plt.Plot.XAxis.MajorGrid(false);
            plt.Plot.XAxis.MinorGrid(false);

            // Frameless drops axes and margins; Style then makes the figure background transparent
            // and the data area dark gray.
            plt.Plot.Frameless(true);
            plt.Plot.Style(transparent, graphBack_DarkGray, null, null, null, null);
        }

        /// <summary>
        /// redraw all plot data
        /// </summary>
        private void RedrawAll(List<double> itemsSource)
        {
            // Clear removes every plottable, so each element is added again in a fixed order and
            // the axis limits are applied last.
            wpfPlot.Plot.Clear();
            DrawData();
            DrawMouseLine();
            DrawAlarmLevelLines();

            SetAxisLimits();
        }

        /// <summary>
        /// draw data
        /// </summary>
        private void DrawData()
        {
            // X values are 0, 1, 2, ... n-1, one per feature value, which keeps the xs ascending
            // as a SignalXY plot needs.
            var index = Enumerable.Range(0, ItemsSource.Count).Select(i => i * 1.0).ToArray();
            var yValues = ItemsSource.ToArray();

            // The color is decided at draw time from IsHighlight.
            var color = IsHighlight ? graphColor1_White : graphColor2_Gray;

            if (IsFromMachineConditionData)
                featuresSignalPlot = wpfPlot.Plot.AddSignalXY(index, yValues, color);
            else
            {
                // The signal is still added but invisible, so featuresSignalPlot is non-null for
                // the mouse handler while only the min and max lines show.
                featuresSignalPlot = wpfPlot.Plot.AddSignalXY(index, yValues, transparent);

                // For [2, 7, 4] this draws horizontal lines at 2 and 7.
                wpfPlot.Plot.AddHorizontalLine(ItemsSource.Min(), color, 1.0f);
                wpfPlot.Plot.AddHorizontalLine(ItemsSource.Max(), color, 1.0f);
            }
        }

        /// <summary>
        /// draw mouse line
        /// </summary>
        private void DrawMouseLine()
        {
            // The line is created hidden at y = 0 and shown only while the mouse is over the plot;
            // when this flag is false no new line is added.
            if (IsMouseLineVisible)
            {
                mouseLine = wpfPlot.Plot.AddHorizontalLine(0, selectedBlue);
                mouseLine.IsVisible = false;
            }
        }

        /// <summary>
        /// Draw alarm level lines
        /// </summary>
        private void DrawAlarmLevelLines()
        {
            // Both levels start as NaN, so lines appear only once both are set.
            if (double.IsNaN(LowerAlarmLevel) || double.IsNaN(HigherAlarmLevel))
                return;

            DrawHorizontalLine(true, negativeYellow);
            DrawHorizontalLine(false, negativeRed);
        }

        /// <summary>
        /// draw alarm level lines
        /// </summary>
        private void DrawHorizontalLine(bool isLowerLevel, Color color)
        {
            // The flag picks which level to draw: true uses LowerAlarmLevel, false uses
            // HigherAlarmLevel.
            var y = LowerAlarmLevel;

            if (isLowerLevel == false)
                y = HigherAlarmLevel;

            var line = wpfPlot.Plot.AddHorizontalLine(y, color);
            // Hides the value label that a horizontal line would otherwise show on the axis.
            line.PositionLabel = false;
        }

        /// <summary>
        /// Set axis limits
        /// </summary>
        private void SetAxisLimits()
        {
            // With either list empty the y limits and the stored yMin/yMax stay as they were.
            if (ItemsSource == null || ItemsSource.Any() == false || HiddenItemsSource == null || HiddenItemsSource.Any() == false)
                return;

            // Despite the variable names, yMin becomes the smaller minimum of the two lists and
            // yMax the larger maximum.
            var maxY = ItemsSource.Min();
            var hiddenMaxY = HiddenItemsSource.Min();
            yMin = maxY;
            if (maxY > hiddenMaxY) yMin = hiddenMaxY;

            var minY = ItemsSource.Max();
            var hiddenMinY = HiddenItemsSource.Max();
            yMax = minY;
            if (minY < hiddenMinY) yMax = hiddenMinY;

            // The y range is padded by 10% of its span on each side; with ItemsSource [2, 5] and
            // hidden [1, 4], yMin = 1, yMax = 5, delta = 4, giving limits 0.6 to 5.4; x limits are
            // not passed.
            var delta = Math.Abs(yMax - yMin);
            wpfPlot.Plot.SetAxisLimits(yMin: yMin - delta * 0.1, yMax: yMax + delta * 0.1);
        }

        private void WpfPlot_MouseEnter(object sender, MouseEventArgs e)
        {
            // The mouse line exists only if IsMouseLineVisible was true at the last redraw.
            if (mouseLine == null)
                return;

            mouseLine.IsVisible = true;
            wpfPlot.Refresh();
        }

        /// <summary>
        /// Hides the mouse line again when the pointer leaves the plot.
        /// </summary>
        private void WpfPlot_MouseLeave(object sender, MouseEventArgs e)
        {
            if (mouseLine == null)
                return;

            mouseLine.IsVisible = false;
            wpfPlot.Refresh();
        }

        private void wpfPlot_MouseMove(object sender, MouseEventArgs e)
        {
            // Both lists must hold data, because yMin and yMax, used for clamping below, are set
            // only when they do.
            if (featuresSignalPlot == null || mouseLine == null || ItemsSource == null || ItemsSource.Any() == false ||
                HiddenItemsSource == null || HiddenItemsSource.Any() == false)
                return;

            if (IsMouseLineVisible == false)
                return;

            // Converts the pixel position to plot units, so y is in the same units as the feature
            // values.
            var mouseCoordinates = wpfPlot.GetMouseCoordinates();

            // Clamps to the unpadded data range; with yMin = 1 and yMax = 5, a cursor at 7 puts
            // the line at 5.
            if (mouseCoordinates.y < yMin)
                mouseLine.Y = yMin;
            else if (mouseCoordinates.y > yMax)
                mouseLine.Y = yMax;
            else
                mouseLine.Y = mouseCoordinates.y;

            wpfPlot.Refresh();
            // The "N" format applies the current culture's group separators, so with DecimalPlace
            // 2, 1234.5 shows as "1,234.50" under en-US.
            ToolTipText = mouseLine.Y.ToString($"N{DecimalPlace}");
        }
        #endregion
    }
}
