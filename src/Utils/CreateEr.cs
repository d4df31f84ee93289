/*
 * Turns a string into a QR code image for WPF. QRCoder builds a GDI+ bitmap, which is converted to
 * an ImageSource through a GDI bitmap handle that is freed afterwards.
 */
using QRCoder;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PeltaVio.Utils
{
    /// <summary>
    /// 创建二维码工具类
    /// </summary>
    class CreateEr
    {
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 直接显示
        /// </summary>
        /// <param name="url"></param>
        public static System.Windows.Media.ImageSource Create(string url)
        {
            QRCoder.QRCodeGenerator qrGenerator = new QRCodeGenerator();
            // Uses error correction level Q, with UTF-8 forcing and the BOM turned off.
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q, false, false, QRCodeGenerator.EciMode.Default, -1);
            QRCode qrCode = new QRCode(qrCodeData);

            // Draws 100 pixels per module, black on white, with the quiet zone. No centre icon is
            // passed, so the icon size and border arguments 15 and 6 have no effect.
            System.Drawing.Bitmap qrCodeImage = qrCode.GetGraphic(100, System.Drawing.Color.Black, System.Drawing.Color.White, null, 15, 6, true);
            // GetHbitmap allocates a GDI object that the garbage collector does not track;
            // DeleteObject below releases it.
            IntPtr hBitmap = qrCodeImage.GetHbitmap();
            System.Windows.Media.ImageSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // The image source holds its own copy of the pixels.
            DeleteObject(hBitmap);
            qrCodeImage.Dispose();
            return bitmapSource;
        }

    }
}
