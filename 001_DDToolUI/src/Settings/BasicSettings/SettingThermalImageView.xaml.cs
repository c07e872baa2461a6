/*
 * Dialog in which the user crops the sensor's background photo: the photo is shown with the
 * thermal image over it, a drag on the photo marks the part to keep, and OK saves that part as a
 * PNG file. CutoutOpticalImage and CutoutOpticalImagePath stay null when nothing was cropped.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DDTool.UI.Common.ExtensionMethods;

namespace DDTool.UI.Settings.BasicSettings
{
    public partial class SettingThermalImageView : Window
    {
        private Point dragStart;

        public BitmapSource? CutoutOpticalImage { get; private set; }

        public string CutoutOpticalImagePath { get; private set; } = string.Empty;

        /// <summary>The photo to crop, the photo shown now (empty when it is another file) and the thermal image.</summary>
        public SettingThermalImageView(string imagePath, string currentOpticalImagePath, ImageSource thermalImage)
        {
            InitializeComponent();
            photo.Source = ImageHelper.GetBitmapImage(imagePath);
            this.thermalImage.Source = thermalImage;
            Title = string.IsNullOrEmpty(currentOpticalImagePath) ? Path.GetFileName(imagePath) : Path.GetFileName(currentOpticalImagePath);
        }

        private void Photo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStart = e.GetPosition(photo);
            selection.Visibility = Visibility.Visible;
            SetSelection(dragStart);
        }

        private void Photo_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) SetSelection(e.GetPosition(photo));
        }

        private void SetSelection(Point end)
        {
            Canvas.SetLeft(selection, Math.Min(dragStart.X, end.X));
            Canvas.SetTop(selection, Math.Min(dragStart.Y, end.Y));
            selection.Width = Math.Abs(end.X - dragStart.X);
            selection.Height = Math.Abs(end.Y - dragStart.Y);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (photo.Source is BitmapSource source && selection.Visibility == Visibility.Visible && selection.Width > 0 && selection.Height > 0)
            {
                // The selection is in the shown size; the crop is in the photo's pixels.
                double scaleX = source.PixelWidth / photo.ActualWidth, scaleY = source.PixelHeight / photo.ActualHeight;
                var area = new Int32Rect((int)(Canvas.GetLeft(selection) * scaleX), (int)(Canvas.GetTop(selection) * scaleY),
                    (int)(selection.Width * scaleX), (int)(selection.Height * scaleY));
                area.Width = Math.Min(area.Width, source.PixelWidth - area.X);
                area.Height = Math.Min(area.Height, source.PixelHeight - area.Y);
                CutoutOpticalImage = new CroppedBitmap(source, area);
                CutoutOpticalImagePath = Path.Combine(Path.GetTempPath(), $"Cutout_{Guid.NewGuid():N}.png");
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(CutoutOpticalImage));
                using var stream = File.Create(CutoutOpticalImagePath);
                encoder.Save(stream);
            }
            DialogResult = true;
        }
    }
}
