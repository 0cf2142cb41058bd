using System.Text;

using System.Drawing;
using System.Drawing.Imaging;
using SYNEVAN.FenraDex.QRCode.Codec;

namespace SYNEVAN.FenraDex.QRCode
{
    /// <summary>
    /// 二维码生成帮助类
    /// </summary>
    public static class QRCodeHelper
    {
        /// <summary>
        /// 生成二维码图片
        /// </summary>
        /// <param name="qrCodeContent">
        /// The QR code content.
        /// </param>
        /// <returns>
        /// The create QR code.
        /// </returns>
        public static Bitmap CreateQRCode(string qrCodeContent)
        {
            // Zero scale and version keep the encoder's own defaults, because values of zero or
            // less are not applied.
            return CreateQRCode(qrCodeContent, 0, 0);
        }


        /// <summary>
        /// 生成二维码图片
        /// </summary>
        /// <param name="qrCodeContent">
        /// The QR code content.
        /// </param>
        /// <param name="qrCodeScale">
        /// The QR code scale.
        /// </param>
        /// <param name="qrCodeVersion">
        /// The QR code version.
        /// </param>
        /// <returns>
        /// The create QR code.
        /// </returns>
        public static Bitmap CreateQRCode(string qrCodeContent, int qrCodeScale, int qrCodeVersion)
        {
            QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
            // Byte mode with UTF-8 lets any text, including Chinese, be encoded.
            qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;

            if (qrCodeScale > 0)
            {
                qrCodeEncoder.QRCodeScale = qrCodeScale;
            }

            if (qrCodeVersion > 0)
            {
                qrCodeEncoder.QRCodeVersion = qrCodeVersion;
            }

            // Level L gives the lowest redundancy, so a given version holds the most content at
            // the cost of less damage tolerance.
            qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.L;

            return qrCodeEncoder.Encode(qrCodeContent, Encoding.UTF8);
        }
    }

}
