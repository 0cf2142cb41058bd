/*
 * Writes Code128 or EAN-13 barcode images to a BMP file through ZXing.Net. Both public methods
 * share one writer routine, which reports success as a bool and sets the error text only on
 * failure.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using ZXing;
using ZXing.Common;

namespace SYNEVAN.FenraDex.BarCode
{
    /// <summary>
    /// 条形码图片（Code128、EAN-13），编码由 ZXing.Net 完成。
    /// </summary>
    public static class BarCodeUtility
    {
        public static bool CreateBarCode128AsFile(string barCode, string filePath, ref string errorMessage)
        {
            return CreateBarCodeAsFile(BarcodeFormat.CODE_128, barCode, filePath, ref errorMessage);
        }

        /// <summary>
        /// barCode 为 12 位（不含校验位）或 13 位数字
        /// </summary>
        public static bool CreateBarEan13AsFile(string barCode, string filePath, ref string errorMessage)
        {
            return CreateBarCodeAsFile(BarcodeFormat.EAN_13, barCode, filePath, ref errorMessage);
        }

        /// <summary>
        /// The writer throws on content the format rejects, such as letters in EAN-13. That case
        /// lands in the catch and returns false.
        /// </summary>
        private static bool CreateBarCodeAsFile(BarcodeFormat format, string barCode, string filePath, ref string errorMessage)
        {
            try
            {
                BarcodeWriter writer = new BarcodeWriter();
                writer.Format = format;
                // With PureBarcode false, the encoded text is printed under the bars. Margin adds
                // blank space around the image.
                writer.Options = new EncodingOptions { Height = 80, Margin = 10, PureBarcode = false };
                using (Bitmap image = writer.Write(barCode))
                {
                    // The image is always saved as a BMP, whatever extension filePath has. The
                    // using block disposes the bitmap after saving.
                    image.Save(filePath, ImageFormat.Bmp);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // errorMessage keeps its incoming value whenever the call succeeds.
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}
