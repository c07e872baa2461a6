/*
 * Drives the view of a K6PM infrared sensor. It turns a 32×32 array of readings into a 351×351
 * colour heat map, shows a tooltip with the reading under the pointer, and relabels sixteen
 * segment-number properties for the sensor's mounting angle. The constructor resolves the K6pm
 * device through IProjectService and calls Initialize, which captures the calling thread's
 * dispatcher, builds a grey base bitmap and draws it. SetHeatValues then stores each new readings
 * array, redraws the bitmap in place on that dispatcher and applies the angle's label table. The
 * colour-scale setters and the rotate and auto-range commands act on the device's current
 * SensorInfo, and the redraw and tooltip share the readings array and the last pointer position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DDTool.Infrastructure.Utilities;
using DDTool.Application.Project;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.Common;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.Resources;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// K6PMの赤外線センサー画像の取得、表示、同状態の制御を実装するViewModel
    /// </summary>
    internal class ThermalImageViewModel : PropertyChangeNotifier
    {
        /// <summary>
        /// Resolved from the service container in the constructor and used there only, to look up
        /// the monitoring device by id.
        /// </summary>
        public readonly IProjectService projectService = null;

        /// <summary>
        /// Set once in the constructor, which throws before returning if the device is not a K6pm,
        /// so members read it without a null check; SensorInfo and the temperature unit both come
        /// from it.
        /// </summary>
        private readonly K6pm k6pm = null;

        /// <summary>
        /// Dispatcher of the thread that called Initialize; UpdateCurrentThImage invokes every
        /// redraw through it and skips the redraw while it is still null.
        /// </summary>
        private Dispatcher currentDispatch = null;

        private K6pmConstants.AngleKind angleKind = K6pmConstants.AngleKind.Angle0;

        /// <summary>
        /// Both sensor dimensions are 32; in the loops below verticalPixel bounds the column index
        /// and horizontalPixel the row index.
        /// </summary>
        private const int verticalPixel = 32;

        private const int horizontalPixel = 32;

        /// <summary>
        /// Each reading is drawn as a 10-pixel cell followed by a 1-pixel gap, an 11-pixel pitch;
        /// the last cell has no trailing gap, so cell 31 ends at pixel 350 of the 351-pixel side.
        /// </summary>
        private const int thImageWidthHeightPixel = 351; //32*11-1
        private const int thImageCellPixel = 10;
        private const int thImageGapPixel = 1;

        /// <summary>
        /// Last pointer position and displayed size passed to SetThImageToolTip, kept so a redraw
        /// can recompute a visible tooltip for fresh readings without a new mouse event.
        /// </summary>
        private Point currentMousPosition = new Point(0, 0);
        private double currentWidth = 0;
        private double currentHeight = 0;

        /// <summary>
        /// Label table for Angle0: each entry names a SegNoXX property and the text to show in it,
        /// and an empty string blanks that slot. Every angle table spreads the same twelve labels
        /// over sixteen slots; here the blank slots are 04, 05, 10 and 11.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> segNoTableAngle0 = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("SegNo00", "00"), new KeyValuePair<string, string>("SegNo01", "01"), new KeyValuePair<string, string>("SegNo02", "02"), new KeyValuePair<string, string>("SegNo03", "03"), new KeyValuePair<string, string>("SegNo04", string.Empty), new KeyValuePair<string, string>("SegNo05", string.Empty), new KeyValuePair<string, string>("SegNo06", "04"), new KeyValuePair<string, string>("SegNo07", "07"), new KeyValuePair<string, string>("SegNo08", "08"), new KeyValuePair<string, string>("SegNo09", "11"), new KeyValuePair<string, string>("SegNo10", string.Empty), new KeyValuePair<string, string>("SegNo11", string.Empty), new KeyValuePair<string, string>("SegNo12", "12"), new KeyValuePair<string, string>("SegNo13", "13"), new KeyValuePair<string, string>("SegNo14", "14"), new KeyValuePair<string, string>("SegNo15", "15") };

        /// <summary>
        /// Angle90 table; its blank slots are SegNo00, 03, 12 and 15.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> segNoTableAngle90 = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("SegNo00", string.Empty), new KeyValuePair<string, string>("SegNo01", "08"), new KeyValuePair<string, string>("SegNo02", "04"), new KeyValuePair<string, string>("SegNo03", string.Empty), new KeyValuePair<string, string>("SegNo04", "12"), new KeyValuePair<string, string>("SegNo05", "00"), new KeyValuePair<string, string>("SegNo06", "13"), new KeyValuePair<string, string>("SegNo07", "01"), new KeyValuePair<string, string>("SegNo08", "14"), new KeyValuePair<string, string>("SegNo09", "02"), new KeyValuePair<string, string>("SegNo10", "15"), new KeyValuePair<string, string>("SegNo11", "03"), new KeyValuePair<string, string>("SegNo12", string.Empty), new KeyValuePair<string, string>("SegNo13", "11"), new KeyValuePair<string, string>("SegNo14", "07"), new KeyValuePair<string, string>("SegNo15", string.Empty) };

        /// <summary>
        /// Angle180 lists the Angle0 values in reverse slot order.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> segNoTableAngle180 = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("SegNo00", "15"), new KeyValuePair<string, string>("SegNo01", "14"), new KeyValuePair<string, string>("SegNo02", "13"), new KeyValuePair<string, string>("SegNo03", "12"), new KeyValuePair<string, string>("SegNo04", string.Empty), new KeyValuePair<string, string>("SegNo05", string.Empty), new KeyValuePair<string, string>("SegNo06", "11"), new KeyValuePair<string, string>("SegNo07", "08"), new KeyValuePair<string, string>("SegNo08", "07"), new KeyValuePair<string, string>("SegNo09", "04"), new KeyValuePair<string, string>("SegNo10", string.Empty), new KeyValuePair<string, string>("SegNo11", string.Empty), new KeyValuePair<string, string>("SegNo12", "03"), new KeyValuePair<string, string>("SegNo13", "02"), new KeyValuePair<string, string>("SegNo14", "01"), new KeyValuePair<string, string>("SegNo15", "00") };

        /// <summary>
        /// Angle270 lists the Angle90 values in reverse slot order.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> segNoTableAngle270 = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("SegNo00", string.Empty), new KeyValuePair<string, string>("SegNo01", "07"), new KeyValuePair<string, string>("SegNo02", "11"), new KeyValuePair<string, string>("SegNo03", string.Empty), new KeyValuePair<string, string>("SegNo04", "03"), new KeyValuePair<string, string>("SegNo05", "15"), new KeyValuePair<string, string>("SegNo06", "02"), new KeyValuePair<string, string>("SegNo07", "14"), new KeyValuePair<string, string>("SegNo08", "01"), new KeyValuePair<string, string>("SegNo09", "13"), new KeyValuePair<string, string>("SegNo10", "00"), new KeyValuePair<string, string>("SegNo11", "12"), new KeyValuePair<string, string>("SegNo12", string.Empty), new KeyValuePair<string, string>("SegNo13", "04"), new KeyValuePair<string, string>("SegNo14", "08"), new KeyValuePair<string, string>("SegNo15", string.Empty) };

        /// <summary>
        /// Built in the constructor from the four tables above; Rotate looks up by AngleKind, so
        /// only these four angles have labels.
        /// </summary>
        private readonly Dictionary<K6pmConstants.AngleKind, List<KeyValuePair<string, string>>> segNoTableDic;

        /// <summary>
        /// 選択したK6PMのSensorInfo
        /// </summary>
        public SensorInfo SensorInfo => this.k6pm.CurrentSensorInfo;

        /// <summary>
        /// Viewに適応するK6PMの設置方向（適応先）
        /// </summary>
        public int AngleRotation => (int)SensorInfo.AngleKind;

        /// <summary>
        /// K6PMの設置方向
        /// </summary>
        public string AngleStr => SensorInfo.AngleStr;

        #region セグメント番号
        /// <summary>
        /// The sixteen SegNoXX properties are set by name through reflection in SetPropertyValue,
        /// so renaming any of them silently drops its label from Initialize and Rotate.
        /// </summary>
        private string segNo00 = string.Empty;
        public string SegNo00
        {
            get => this.segNo00;
            set => SetProperty<string>(ref this.segNo00, value);
        }

        private string segNo01 = string.Empty;
        public string SegNo01
        {
            get => this.segNo01;
            set => SetProperty<string>(ref this.segNo01, value);
        }

        private string segNo02 = string.Empty;
        public string SegNo02
        {
            get => this.segNo02;
            set => SetProperty<string>(ref this.segNo02, value);
        }

        private string segNo03 = string.Empty;
        public string SegNo03
        {
            get => this.segNo03;
            set => SetProperty<string>(ref this.segNo03, value);
        }

        private string segNo04 = string.Empty;
        public string SegNo04
        {
            get => this.segNo04;
            set => SetProperty<string>(ref this.segNo04, value);
        }

        private string segNo05 = string.Empty;
        public string SegNo05
        {
            get => this.segNo05;
            set => SetProperty<string>(ref this.segNo05, value);
        }

        private string segNo06 = string.Empty;
        public string SegNo06
        {
            get => this.segNo06;
            set => SetProperty<string>(ref this.segNo06, value);
        }

        private string segNo07 = string.Empty;
        public string SegNo07
        {
            get => this.segNo07;
            set => SetProperty<string>(ref this.segNo07, value);
        }

        private string segNo08 = string.Empty;
        public string SegNo08
        {
            get => this.segNo08;
            set => SetProperty<string>(ref this.segNo08, value);
        }

        private string segNo09 = string.Empty;
        public string SegNo09
        {
            get => this.segNo09;
            set => SetProperty<string>(ref this.segNo09, value);
        }

        private string segNo10 = string.Empty;
        public string SegNo10
        {
            get => this.segNo10;
            set => SetProperty<string>(ref this.segNo10, value);
        }

        private string segNo11 = string.Empty;
        public string SegNo11
        {
            get => this.segNo11;
            set => SetProperty<string>(ref this.segNo11, value);
        }

        private string segNo12 = string.Empty;
        public string SegNo12
        {
            get => this.segNo12;
            set => SetProperty<string>(ref this.segNo12, value);
        }

        private string segNo13 = string.Empty;
        public string SegNo13
        {
            get => this.segNo13;
            set => SetProperty<string>(ref this.segNo13, value);
        }

        private string segNo14 = string.Empty;
        public string SegNo14
        {
            get => this.segNo14;
            set => SetProperty<string>(ref this.segNo14, value);
        }

        private string segNo15 = string.Empty;
        public string SegNo15
        {
            get => this.segNo15;
            set => SetProperty<string>(ref this.segNo15, value);
        }
        #endregion

        /// <summary>
        /// カラーバー表題
        /// </summary>
        public string ColorScaleStr => string.Format(ResourceManagers.GetDomainString("ColorScale"), EnumDisplayTypeConverter.GetEnumDisplayAttributeValue(this.k6pm.CurrentTemperatureUnit));

        /// <summary>
        /// Fixed bounds of 0.0 and 999.9, independent of the sensor and of the temperature unit.
        /// </summary>
        public double ColorScaleMin => 0.0;

        public double ColorScaleMax => 999.9;

        /// <summary>
        /// カラーバー表示範囲
        /// </summary>
        public double ColorScaleLower
        {
            // Reads and writes go straight to the device's current SensorInfo, so the value
            // follows whichever sensor info the device exposes at that moment.
            get => SensorInfo.ColorScaleLower;
            set
            {
                // double.CompareTo treats NaN as equal to NaN, so assigning the current value
                // again, NaN included, neither notifies nor redraws.
                if (SensorInfo.ColorScaleLower.CompareTo(value) != 0)
                {
                    SensorInfo.ColorScaleLower = value;
                    RaisePropertyChanged();
                    // Redraws the heat map after the change; the redraw reads
                    // SensorInfo.ColorScaleInternalUpper and ColorScaleInternalLower rather than
                    // this property, so colours change only as far as those internal bounds do.
                    ChangeScale();
                }
            }
        }

        /// <summary>
        /// カラーバー表示範囲
        /// </summary>
        public double ColorScaleUpper
        {
            get => SensorInfo.ColorScaleUpper;
            set
            {
                // Same rule as ColorScaleLower: only a real change stores, notifies and redraws,
                // so setting both bounds, as the auto-range command does, can redraw twice.
                if (SensorInfo.ColorScaleUpper.CompareTo(value) != 0)
                {
                    SensorInfo.ColorScaleUpper = value;
                    RaisePropertyChanged();
                    ChangeScale();
                }
            }
        }

        /// <summary>
        /// 温度ヒートマップのToolTip制御設定
        /// </summary>
        private Visibility thImageToolTipVisibility = Visibility.Hidden;
        /// <summary>
        /// 温度ヒートマップのToolTip可視性
        /// </summary>
        public Visibility ThImageToolTipVisibility
        {
            get => this.thImageToolTipVisibility;
            set
            {
                if (value != this.thImageToolTipVisibility)
                {
                    SetProperty(ref this.thImageToolTipVisibility, value);
                }
            }
        }

        /// <summary>
        /// 温度ヒートマップのToolTipに表示する温度等
        /// </summary>
        private string thImageToolTipText = string.Empty;
        /// <summary>
        /// 温度ヒートマップのToolTipに表示する温度等
        /// </summary>
        public string ThImageToolTipText
        {
            get => this.thImageToolTipText;
            set
            {
                if (value != this.thImageToolTipText)
                {
                    SetProperty(ref this.thImageToolTipText, value);
                }
            }
        }

        /// <summary>
        /// 温度ヒートマップのToolTip位置X軸
        /// </summary>
        private double thImageToolTipPosL = double.NaN;
        /// <summary>
        /// 温度ヒートマップのToolTip位置X軸
        /// </summary>
        public double ThImageToolTipPosL
        {
            get => this.thImageToolTipPosL;
            set
            {
                if (value != this.thImageToolTipPosL)
                {
                    SetProperty(ref this.thImageToolTipPosL, value);
                }
            }
        }

        /// <summary>
        /// 温度ヒートマップのToolTip位置Y軸
        /// </summary>
        private double thImageToolTipPosT = double.NaN;
        /// <summary>
        /// 温度ヒートマップのToolTip位置Y軸
        /// </summary>
        public double ThImageToolTipPosT
        {
            get => this.thImageToolTipPosT;
            set
            {
                if (value != this.thImageToolTipPosT)
                {
                    SetProperty(ref this.thImageToolTipPosT, value);
                }
            }
        }

        /// <summary>
        /// 温度ヒートマップの回転制御画面の可視性
        /// </summary>
        private Visibility visibleRotate = Visibility.Collapsed;
        /// <summary>
        /// 温度ヒートマップの回転制御画面の可視性
        /// </summary>
        public Visibility VisibleRotate
        {
            get => this.visibleRotate;
            set
            {
                // Notifies on every set, even when the value is unchanged; IsOperationEnabled and
                // IsOverlayThermalImage behave the same way.
                this.visibleRotate = value;
                RaisePropertyChanged();
            }
        }

        private bool isOperationEnabled = false;
        /// <summary>
        /// オーバーレイ画像操作の有効性
        /// </summary>
        public bool IsOperationEnabled
        {
            get => this.isOperationEnabled;
            set
            {
                // False from Initialize until SetHeatValues delivers a readings array.
                this.isOperationEnabled = value;
                RaisePropertyChanged();
            }
        }

        public WriteableBitmap currentThImage = null;
        /// <summary>
        /// 温度ヒートマップ
        /// </summary>
        public WriteableBitmap CurrentThImage
        {
            get => this.currentThImage;
            set
            {
                // Compared by reference: UpdateCurrentThImage writes into the existing bitmap and
                // signals the view through AddDirtyRect, so only a new bitmap from
                // MakeBaseCurrentThImages raises a property change.
                if (!ReferenceEquals(value, this.currentThImage))
                {
                    SetProperty(ref this.currentThImage, value);
                    this.currentThImage = value;
                }
            }
        }

        /// <summary>
        /// オーバーレイ画像表示制御
        /// </summary>
        private bool isOverlayThermalImage = false;
        /// <summary>
        /// オーバーレイ画像表示制御
        /// </summary>
        public bool IsOverlayThermalImage
        {
            get => this.isOverlayThermalImage;
            set
            {
                this.isOverlayThermalImage = value;
                RaisePropertyChanged();
            }
        }

        private ImageSource currentOptImage = null;
        /// <summary>
        /// 環境画面
        /// </summary>
        public ImageSource CurrentOptImage
        {
            get => this.currentOptImage;
            set
            {
                if (!ReferenceEquals(value, this.currentOptImage))
                {
                    this.currentOptImage = value;
                    RaisePropertyChanged();
                }
            }
        }

        private string currentOptImagePath = string.Empty;
        /// <summary>
        /// 環境画面のパス
        /// </summary>
        public string CurrentOptImagePath
        {
            get => this.currentOptImagePath;
            set
            {
                if (value != this.currentOptImagePath)
                {
                    this.currentOptImagePath = value;
                    RaisePropertyChanged();
                }
            }
        }

        private double optImageOpacity = 0.4;
        /// <summary>
        /// オーバーレイ画像の透過率
        /// </summary>
        public double OptImageOpacity
        {
            get => this.optImageOpacity;
            set
            {
                if (value != this.optImageOpacity)
                {
                    this.optImageOpacity = value;
                    RaisePropertyChanged();
                }
            }
        }

        private DelegateCommand? rotateRightClickedCommand;
        /// <summary>
        /// 温度ヒートマップ回転右クリックの処理を行うインスタンス
        /// </summary>
        public DelegateCommand RotateRightClickedCommand
        {
            get
            {
                // Created on first read and then reused; its can-execute predicate always returns
                // true, as do those of the other two commands.
                this.rotateRightClickedCommand ??= new DelegateCommand(
                    () => this.OnRotateRightClickedCommand(),
                    () => true);
                return this.rotateRightClickedCommand;
            }
        }

        private DelegateCommand? rotateLeftClickedCommand;
        /// <summary>
        /// 温度ヒートマップ回転左クリックの処理を行うインスタンス
        /// </summary>
        public DelegateCommand RotateLeftClickedCommand
        {
            get
            {
                this.rotateLeftClickedCommand ??= new DelegateCommand(
                    () => this.OnRotateLeftClickedCommand(),
                    () => true);
                return this.rotateLeftClickedCommand;
            }
        }

        private DelegateCommand? autoRangeClickedCommand;
        /// <summary>
        /// カラーバー のレンジをデータから自動設定する処理を行うインスタンス
        /// </summary>
        public DelegateCommand AutoRangeClickedCommand
        {
            get
            {
                this.autoRangeClickedCommand ??= new DelegateCommand(
                    () => this.OnAutoRangeClickedCommand(),
                    () => true);
                return this.autoRangeClickedCommand;
            }
        }

        /// <summary>
        /// S12099の32×32画像分のセンサ値（理論温度K値*10）（画像左上から右方向→下方向に羅列）を保持
        /// 注：現在表示しているものと受信したものが異なるか否かを判定に使用する
        /// </summary>
        private short[] heatValues = new short[32 * 32];

        /// <summary>
        /// コンストラクタ
        /// </summary>
        internal ThermalImageViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId, bool isAlarmSetting)
        {
            // The rotate controls are collapsed when the instance serves the alarm setting and
            // visible otherwise.
            this.VisibleRotate = isAlarmSetting ? Visibility.Collapsed : Visibility.Visible;

            this.projectService = serviceContainer.GetItem<IProjectService>();

            // The device is looked up by id and must be a K6pm; a missing id and a different
            // device type both throw ArgumentNullException, so a constructed instance always has
            // k6pm set.
            _ = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice is K6pm
                ? this.k6pm = (K6pm)this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)!.MonitoringDevice
                : throw new ArgumentNullException();

            // Built before Initialize, although in this file only Rotate reads the dictionary.
            this.segNoTableDic = new Dictionary<K6pmConstants.AngleKind, List<KeyValuePair<string, string>>> {
                    {K6pmConstants.AngleKind.Angle0, this.segNoTableAngle0 },
                    {K6pmConstants.AngleKind.Angle90, this.segNoTableAngle90 },
                    {K6pmConstants.AngleKind.Angle180, this.segNoTableAngle180 },
                    {K6pmConstants.AngleKind.Angle270, this.segNoTableAngle270 }
            };
            // Runs last so that k6pm, read by UpdateCurrentThImage through SensorInfo, is already
            // assigned.
            Initialize();
        }

        public void Initialize()
        {
            // Blanks all sixteen labels; i.ToString("D2") pads to two digits, so i = 7 yields
            // SegNo07.
            for (int i = 0; i < 16; i++)
            {
                string segNo = string.Format("SegNo{0}", i.ToString("D2"));
                SetPropertyValue(segNo, string.Empty);
            }

            if (this.heatValues != null)
            {
                // Zeroes the array in place; because SetHeatValues keeps the caller's array by
                // reference, this also clears the array last passed in.
                Array.Clear(this.heatValues, 0, this.heatValues.Length);
            }

            // A WriteableBitmap belongs to the thread that creates it; the base bitmap is created
            // next on this same thread and every redraw is invoked onto this dispatcher, so the
            // view can use the bitmap only if Initialize runs on the view's thread.
            this.currentDispatch = Dispatcher.CurrentDispatcher;
            // Must follow the dispatcher capture: the base bitmap supplies the grey gaps, and the
            // redraw then paints all cells from the now-zeroed readings.
            MakeBaseCurrentThImages();
            UpdateCurrentThImage();
            // Operations stay disabled until SetHeatValues delivers readings.
            this.IsOperationEnabled = false;
        }

        /// <summary>
        /// グレーの空白イメージを生成してセットする
        /// </summary>
        private void MakeBaseCurrentThImages()
        {
            //イメージを準備
            var wb = new WriteableBitmap(thImageWidthHeightPixel, thImageWidthHeightPixel, 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null);

            //ピクセルを準備
            int arrSize = thImageWidthHeightPixel * thImageWidthHeightPixel * 4;
            // 351 × 351 pixels × 4 bytes = 492,804 bytes, four bytes per Pbgra32 pixel in blue,
            // green, red, alpha order.
            byte[] pixels = new byte[arrSize];

            //グレーで塗りつぶす（0xF0F0F0）
            for (int i = 0; i < arrSize; i += 4)
            {
                pixels[i + 0] = 0xF0;
                pixels[i + 1] = 0xF0;
                pixels[i + 2] = 0xF0;
                // Alpha 0xFF makes every pixel opaque, so premultiplied and plain colour values
                // are the same.
                pixels[i + 3] = 0xFF;
            }

            // Source row stride of 351 × 4 = 1,404 bytes with no padding.
            int stride = thImageWidthHeightPixel * 4;

            //ピクセルを適用する
            wb.WritePixels(new Int32Rect(0, 0, thImageWidthHeightPixel, thImageWidthHeightPixel), pixels, stride, 0, 0);

            //イメージを適用
            CurrentThImage = wb;
        }

        /// <summary>
        /// 最新の赤外線センサ値に合わせて、温度画像を更新する
        /// </summary>
        public unsafe void UpdateCurrentThImage()
        {
            // Without sensor info there are no colour bounds, so nothing is drawn.
            if (this.SensorInfo == null)
            {
                return;
            }

            // Invoke at Send priority runs synchronously, so the caller waits until the bitmap has
            // been redrawn.
            this.currentDispatch?.Invoke(() =>
            {
                // Lock gives exclusive write access to BackBuffer until the Unlock below; the
                // bitmap is written in place, not replaced.
                this.CurrentThImage.Lock();
                {
                    double currentHeatValue;

                    for (int rowNumber = 0; rowNumber < horizontalPixel; rowNumber++)
                    {
                        for (int colNumber = 0; colNumber < verticalPixel; colNumber++)
                        {
                            // A failing cell, such as an index past the end of a readings array
                            // shorter than 1,024, is skipped and keeps its previous colour, and
                            // the loop still reaches Unlock.
                            try
                            {
                                // Readings are row-major: row 2, column 3 is index 2 × 32 + 3 =
                                // 67.
                                currentHeatValue = this.heatValues[rowNumber * verticalPixel + colNumber];
                                // Negative readings are drawn as zero.
                                if (currentHeatValue < 0)
                                {
                                    currentHeatValue = 0;
                                }

                                // Temp2RGB takes the maximum before the minimum, hence Upper and
                                // then Lower.
                                var color = Temp2RGB(currentHeatValue, this.SensorInfo.ColorScaleInternalUpper, this.SensorInfo.ColorScaleInternalLower);
                                byte* pImage = (byte*)this.CurrentThImage.BackBuffer;
                                // Cells sit on an 11-pixel pitch, so row 2, column 3 starts at x =
                                // 33, y = 22, which is 22 × BackBufferStride plus 33 × 4 bytes;
                                // rows are addressed by the stride because the back buffer may be
                                // wider than 351 × 4 bytes.
                                byte* ptrCellTop = pImage + rowNumber * 11 * this.CurrentThImage.BackBufferStride + colNumber * 11 * 4;

                                for (int h = 0; h < thImageCellPixel; h++)
                                {
                                    for (int w = 0; w < thImageCellPixel; w++)
                                    {
                                        // Fills a 10 × 10 block: one loop index steps 4 bytes
                                        // along a pixel row and the other steps one stride down.
                                        // The 1-pixel gaps are never written and keep the grey
                                        // from MakeBaseCurrentThImages.
                                        ptrCellTop[h * 4 + w * this.CurrentThImage.BackBufferStride + 0] = color.B;
                                        ptrCellTop[h * 4 + w * this.CurrentThImage.BackBufferStride + 1] = color.G;
                                        ptrCellTop[h * 4 + w * this.CurrentThImage.BackBufferStride + 2] = color.R;
                                        ptrCellTop[h * 4 + w * this.CurrentThImage.BackBufferStride + 3] = 0xFF;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // 書き込めないセルは描画をスキップし、ロックはループ後に解除する
                            }
                        }
                    }
                }
                // Marks the whole bitmap dirty so the view re-renders it; without this the
                // in-place writes would not appear.
                this.CurrentThImage.AddDirtyRect(new Int32Rect(0, 0, this.CurrentThImage.PixelWidth, this.CurrentThImage.PixelHeight));
                this.CurrentThImage.Unlock();

                // A visible tooltip is recomputed from the stored pointer and size so its text
                // matches the new readings.
                if (this.ThImageToolTipVisibility == Visibility.Visible)
                {
                    SetThImageToolTip(currentMousPosition, currentWidth, currentHeight);
                }
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// 温度から色を描く変換する
        /// </summary>
        /// <param name="temp">温度</param>
        /// <param name="max">温度の最大値</param>
        /// <param name="min">温度の最小値</param>
        /// <returns>色</returns>
        private Color Temp2RGB(double temp, double max, double min)
        {
            short min2 = -1;
            double rYoko = 0;       // X方向
            int p1r = 255;
            int p1b = 255;
            int dr;
            int dg;
            int db;
            int r = 255;
            int g = 255;
            int b = 255;

            if (min2 != -1 && temp < min2)
            {
                return Color.FromRgb(0, 0, 0);
            }

            rYoko = 0;
            // rYoko is a hue position: 240 at or below min, 0 at or above max, linear in between.
            // The division runs only when min < temp < max, so equal bounds never divide by zero.
            // Example: min 20, max 40, temp 35 gives 240 − 15/20 × 240 = 60.
            if (temp - min <= 0)
            {
                rYoko = 240;
            }
            else if (max - temp <= 0)
            {
                rYoko = 0;
            }
            else
            {
                rYoko = 240 - (temp - min) / (max - min) * 240;
            }

            // The cast truncates rYoko before the multiplication, so a runs from 0 to 1,440 in
            // steps of 6; a / 360 picks a segment and n = a % 360 gives the position inside it.
            int a = (int)rYoko * 6;

            int n = a % 360;
            // With p1r and p1b both 255, db is always 0, dr falls from 255 toward 0 as n grows and
            // dg rises from 0 toward 255, all in integer arithmetic.
            db = p1r * (255 - p1b) / 255;
            dr = p1r * (255 - p1b * n / 360) / 255;
            if (dr > 255)
            {
                dr = 255;
            }

            dg = p1r * (255 - p1b * (360 - n) / 360) / 255;
            if (dg < 0)
            {
                dg = 0;
            }

            // Segments go from red through yellow, green and cyan to blue as a grows. Temp ≥ max
            // gives a = 0, red (255,0,0); a = 360 is yellow, 720 green, 1080 cyan; temp ≤ min
            // gives a = 1440, case 4 with n = 0, blue (0,0,255). Inside a segment, rYoko = 30
            // gives a = 180, n = 180 and dg = 255 − 127 = 128, so orange (255,128,0).
            switch (a / 360)
            {
                case 0:
                    {
                        r = p1r;
                        g = dg;
                        b = db;
                        break;
                    }
                case 1:
                    {
                        r = dr;
                        g = p1r;
                        b = db;
                        break;
                    }
                case 2:
                    {
                        r = db;
                        g = p1r;
                        b = dg;
                        break;
                    }
                case 3:
                    {
                        r = db;
                        g = dr;
                        b = p1r;
                        break;
                    }
                case 4:
                    {
                        r = dg;
                        g = db;
                        b = p1r;
                        break;
                    }
                case 5:
                    {
                        r = p1r;
                        g = db;
                        b = dr;
                        break;
                    }
            }

            return Color.FromRgb((byte)r, (byte)g, (byte)b);
        }

        /// <summary>
        /// ToolTip類を非表示にする
        /// </summary>
        public void HideThImageToolTip()
        {
            // Only the visibility changes; text and position keep their last values, and
            // UpdateCurrentThImage does not refresh a hidden tooltip.
            this.ThImageToolTipVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// 温度ヒートマップ画素にマウスオンしているセルに対してのみ、
        /// ToolTip(Text, Position, Visibility)を適切に設定する
        /// </summary>
        /// <param name="_mPos">温度イメージ画像内のマウス位置</param>
        public void SetThImageToolTip(Point _mPos, double _w, double _h)
        {
            // Stored before any early return so that UpdateCurrentThImage can replay the latest
            // pointer state.
            this.currentMousPosition = _mPos;
            this.currentWidth = _w;
            this.currentHeight = _h;

            if (this.heatValues == null)
            {
                return;
            }

            //UI要素サイズ比率読み込み
            double ratioW = _w / thImageWidthHeightPixel;
            // Scale from bitmap pixels to displayed size: an element 702 units wide gives ratioW =
            // 2.
            double ratioH = _h / thImageWidthHeightPixel;

            //マウス位置から算出する画素の初期値は0
            int col = 0;
            // Hit test: column c covers bitmap pixels strictly between 11c and 11c + 10, scaled by
            // the ratio, and rows are tested the same way once a column matches. With ratioW = 2,
            // X = 50 lies in (44, 64), column 2, while X = 43 falls in the gap after column 1 and
            // matches no column.
            int row = 0;

            //画素のカウントを行う
            for (col = 0; col < verticalPixel; col++)
            {
                //X軸の不正値検出
                if (_mPos.X > ((thImageCellPixel * col + col) * ratioW) && _mPos.X < ((thImageCellPixel * (col + 1) + col) * ratioW))
                {
                    //何もしない
                }
                else
                {
                    //次ループへ
                    continue;
                }

                //Y軸の値から算出
                for (row = 0; row < horizontalPixel; row++)
                {
                    //Y軸の不正値検出
                    if (_mPos.Y > ((thImageCellPixel * row + row) * ratioH) && _mPos.Y < ((thImageCellPixel * (row + 1) + row) * ratioH))
                    {
                        //何もしない
                        break;
                    }
                    else
                    {
                        //次ループへ
                        continue;
                    }
                }

                // Leaves the column loop at the first matching column whether or not a row
                // matched; an unmatched row leaves row at 32.
                break;
            }

            // Col or row at 32 means the pointer is outside the cells or on a gap line, so the
            // tooltip is hidden.
            if (col >= verticalPixel || row >= horizontalPixel)
            {
                ThImageToolTipVisibility = Visibility.Hidden;
                return;
            }

            ThImageToolTipVisibility = Visibility.Visible;

            //回転量によってはデータソース側も回転してしまうので、現在の温度イメージに合わせる
            double tmpPosX = _mPos.X;
            double tmpPosY = _mPos.Y;
            // The cell found from the untransformed pointer indexes the readings directly; only
            // the tooltip position is mapped through the angle. At 90 the point (x, y) becomes (w
            // − y, x), at 180 (w − x, h − y), at 270 (y, h − x); any other integer angle leaves it
            // unchanged.
            if (AngleRotation == 90)
            {
                tmpPosX = _w - _mPos.Y;
                tmpPosY = _mPos.X;
            }
            else if (AngleRotation == 180)
            {
                tmpPosX = _w - _mPos.X;
                tmpPosY = _h - _mPos.Y;
            }
            else if (AngleRotation == 270)
            {
                tmpPosX = _mPos.Y;
                tmpPosY = _h - _mPos.X;
            }

            //X軸を表示しやすいように位置調整する
            if (col == 30)
            {
                // Columns 30 and 31 are the two rightmost; their tooltip moves 10 and 20 units
                // left, while other columns use the mapped X as it is.
                ThImageToolTipPosL = tmpPosX - 10;
            }
            else if (col == 31)
            {
                ThImageToolTipPosL = tmpPosX - 20;
            }
            else
            {
                ThImageToolTipPosL = tmpPosX;
            }

            // The tooltip sits 20 units below the mapped pointer position.
            ThImageToolTipPosT = tmpPosY + 20;

            // Same row-major index as the drawing: column 5, row 1 reads index 37.
            var target = this.heatValues[col + row * 32];
            // Divides the stored reading by ten, so 2985 shows as 298.5.
            double currentHeatValue = double.Parse(target.ToString()) / 10.0F;
            // Formatted with the current culture's default number format.
            ThImageToolTipText = currentHeatValue.ToString();
        }

        /// <summary>
        /// カラーバーのレンジをデータから自動設定する。
        /// 温度値域の最小&最大を抽出し、カラーバーレンジに設定する
        /// </summary>
        private void OnAutoRangeClickedCommand()
        {
            // Divides by ten like the tooltip: readings from 2950 to 3100 set the range to 295.0
            // and 310.0. Lower is assigned before Upper, and each assignment redraws on its own if
            // its value changes.
            this.GetHeatValueMinMax(out short sensorMin, out short sensorMax);
            this.ColorScaleLower = sensorMin / 10.0;
            this.ColorScaleUpper = sensorMax / 10.0;
        }

        /// <summary>
        /// 保持する温度値域データから抽出した最低・最大値を返す
        /// </summary>
        /// <param name="min">温度値域(1,024個分)の温度最小値</param>
        /// <param name="max">温度値域(1,024個分)の温度最大値</param>
        public void GetHeatValueMinMax(out short min, out short max)
        {
            //初期値
            min = 0;
            // The fallback of 0 and 100 is returned only for a null or empty array; an all-zero
            // array yields 0 and 0.
            max = 100;

            if (this.heatValues == null || this.heatValues.Length == 0)
            {
                return;
            }

            //最小値、最大値を取得
            min = this.heatValues.Min();
            // Min and Max scan the whole array, whatever its length.
            max = this.heatValues.Max();
        }

        /// <summary>
        /// 呼び出し元からの指示（K6PMのクラスからのThermalイベント）を処理する
        /// </summary>
        /// <param name="values">温度値域(1,024個分)</param>
        public void SetHeatValues(short[] values)
        {
            // A null array is ignored, and the previous readings stay on screen.
            if (values == null)
            {
                return;
            }

            // The array is kept by reference, not copied, so later changes the caller makes to it
            // show up in the next redraw or tooltip.
            this.heatValues = values;

            // Redraw, then relabel for the current angle, then enable operations; only the drawing
            // is invoked on the captured dispatcher, and the relabelling runs on the calling
            // thread.
            UpdateCurrentThImage();
            Rotate(SensorInfo.AngleKind);
            this.IsOperationEnabled = true;
        }

        /// <summary>
        /// 赤外線温度センサ設置向（angleKind）から温度ヒートマップセグメント番号を算出
        /// 実際はリフレクションを利用した画面操作値の付け替え
        /// </summary>
        /// <param name="aKind">センサーの角度（DEG000/90/180/270）</param>
        public void Rotate(K6pmConstants.AngleKind aKind)
        {
            // Applies every entry of the angle's table, so all sixteen labels are rewritten on
            // each call; an AngleKind missing from segNoTableDic throws KeyNotFoundException.
            foreach (var item in this.segNoTableDic[aKind])
            {
                //画面を更新
                SetPropertyValue(item.Key, item.Value);
            }
        }

        /// <summary>
        /// 指定したプロパティに値をセットする
        /// </summary>
        /// <param name="name">プロパティ名</param>
        /// <param name="value">値</param>
        private void SetPropertyValue(string name, string value)
        {
            // nameに該当するPropertyを取得
            PropertyInfo? propInfo = GetType().GetProperty(name);
            // GetProperty finds only public properties with the exact name, so an unknown name is
            // silently ignored. Setting through PropertyInfo runs the normal setter, including its
            // SetProperty call, and Convert.ChangeType from string to string returns the value
            // unchanged.
            if (propInfo != null)
            {
                // 値を設定
                propInfo.SetValue(this, Convert.ChangeType(value, propInfo.PropertyType), null);
            }
        }

        /// <summary>
        /// カラーバー　の範囲変動に合わせて 温度ヒートマップ画像を更新する
        /// </summary>
        public void ChangeScale()
        {
            // Redraws every cell from the stored readings; both colour-bound setters call it.
            UpdateCurrentThImage();
        }

        /// <summary>
        /// 回転制御（左回転）用ボタンの操作処理
        /// </summary>
        private void OnRotateLeftClickedCommand()
        {
            // Changes the angle held by SensorInfo; the relabel must follow so that Rotate reads
            // the new AngleKind.
            SensorInfo.RotateAngle(false);
            // The bitmap is not redrawn here. Raising PropertyChanged with null tells bindings
            // that every property changed, so AngleRotation, AngleStr and the colour-scale values
            // are read again.
            Rotate(SensorInfo.AngleKind);

            //各項目のプロパティページにバインド用通知
            this.RaisePropertyChanged(null);
        }

        /// <summary>
        /// 回転制御（右回転）用ボタンの操作処理
        /// </summary>
        private void OnRotateRightClickedCommand()
        {
            // Same as the left command but passes true to RotateAngle, with the same order of
            // relabel and notification.
            SensorInfo.RotateAngle(true);
            Rotate(SensorInfo.AngleKind);

            //各項目のプロパティページにバインド用通知
            RaisePropertyChanged(null);
        }

    }
}
