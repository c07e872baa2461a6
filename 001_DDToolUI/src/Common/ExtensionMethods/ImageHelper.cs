/*
 * Loads an image file into a WPF BitmapImage. It decodes the file with System.Drawing, re-encodes
 * it as BMP in memory, then loads that memory stream. Any failure returns null.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace DDTool.UI.Common.ExtensionMethods
{
    public static class ImageHelper
    {
        public static BitmapImage? GetBitmapImage(string filePath)
        {
            try
            {
                using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                using var bitmap = new Bitmap(stream);
                using var memStream = new MemoryStream();
                bitmap.Save(memStream, ImageFormat.Bmp);
                var bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                // OnLoad makes EndInit read the whole stream, so the image stays usable after the
                // memory and file streams are disposed on return.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                memStream.Seek(0, SeekOrigin.Begin);
                bitmapimage.StreamSource = memStream;
                bitmapimage.EndInit();
                return bitmapimage;
            }
            catch (Exception)
            {

            }
            return null;
        }
    }
}
