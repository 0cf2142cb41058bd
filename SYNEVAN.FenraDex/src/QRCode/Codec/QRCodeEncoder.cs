/*
 * Turns text into a QR code bitmap through QRCoder: the constructor sets defaults, and Encode
 * reads the version and scale properties and returns a new bitmap that the caller must dispose.
 */
using System.Drawing;
using System.Text;
using QRCoder;

namespace SYNEVAN.FenraDex.QRCode.Codec
{
    /// <summary>
    /// 二维码编码器，编码与绘制由 QRCoder 完成。
    /// </summary>
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE
        {
            BYTE
        }

        public enum ERROR_CORRECTION
        {
            L
        }

        public ENCODE_MODE QRCodeEncodeMode { get; set; }
        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; }
        /// <summary>
        /// 每个模块的像素数
        /// </summary>
        public int QRCodeScale { get; set; }
        /// <summary>
        /// 二维码版本（1-40），决定容量
        /// </summary>
        public int QRCodeVersion { get; set; }

        /// <summary>
        /// Version 7 is a 45×45 module grid (17 + 4×7); with QRCoder's four-module quiet zone on
        /// each side and a scale of 4, the image is (45 + 8) × 4 = 212 pixels square.
        /// </summary>
        public QRCodeEncoder()
        {
            QRCodeEncodeMode = ENCODE_MODE.BYTE;
            QRCodeErrorCorrect = ERROR_CORRECTION.L;
            QRCodeScale = 4;
            QRCodeVersion = 7;
        }

        /// <summary>
        /// 按字节方式编码内容并绘制成图片
        /// </summary>
        public Bitmap Encode(string content, Encoding encoding)
        {
            // The level is passed as L directly, and ERROR_CORRECTION has only L, so this matches
            // QRCodeErrorCorrect. UTF-8 is forced only when the encoding is a UTF8Encoding.
            // QRCodeVersion is requested as a fixed version, so text too long for it makes QRCoder
            // throw instead of growing the code.
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.L, encoding is UTF8Encoding, false, QRCodeGenerator.EciMode.Default, QRCodeVersion))
            using (QRCoder.QRCode code = new QRCoder.QRCode(data))
            {
                // The using blocks dispose the generator, the data and the drawer; the bitmap from
                // GetGraphic is a separate object and is returned undisposed.
                return code.GetGraphic(QRCodeScale);
            }
        }
    }
}
