/*
 * Pulls the stored preview out of a DWG file: GetDwgImage follows the header's pointer to the
 * image directory and returns the first BMP or PNG entry, and a BMP first passes through
 * ReadBitmap to get a file header. Any failure, such as a missing file or a truncated directory,
 * is logged and gives null.
 */
using System;
using System.IO;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 读取 DWG 文件中保存的预览图
    /// </summary>
    public class ViewPic
    {
        private const int c_ImageTypeBmp = 2;
        private const int c_ImageTypePng = 6;

        /// <summary>
        /// 预览图的文件内容（BMP 或 PNG）；文件没有预览图或不是 DWG（R2000 起的格式）时返回 null
        /// </summary>
        public byte[] GetDwgImage(string dwgFilePath)
        {
            try
            {
                // FileShare.ReadWrite lets the file be read while another program has it open for
                // writing.
                using (FileStream fs = new FileStream(dwgFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    // 文件头 0x0D 处为预览图区的起始位置，该区以 16 字节的标记开始，
                    // 其后为区大小、图片个数，以及每张图片的类型、起始位置、大小。
                    if (fs.Length < 0x11) return null;
                    fs.Position = 0x0D;
                    int imageSection = reader.ReadInt32();
                    // 21 bytes must follow the pointer: the 16-byte marker, the 4-byte size and
                    // the 1-byte count. The marker is skipped, not compared.
                    if (imageSection <= 0 || imageSection + 21 > fs.Length) return null;
                    fs.Position = imageSection + 16;
                    reader.ReadInt32();
                    int count = reader.ReadByte();
                    // Each entry is 9 bytes; entries of other types are passed over, and reading
                    // past the end of the file throws into the catch.
                    for (int i = 0; i < count; i++)
                    {
                        int type = reader.ReadByte();
                        int start = reader.ReadInt32();
                        int size = reader.ReadInt32();
                        // The long cast stops the sum from wrapping: start 2,000,000,000 plus size
                        // 500,000,000 would overflow an int to a negative number and pass the
                        // check.
                        if (size <= 0 || start <= 0 || start + (long)size > fs.Length) continue;
                        if (type == c_ImageTypeBmp)
                        {
                            return ReadBitmap(fs, reader, start, size);
                        }
                        if (type == c_ImageTypePng)
                        {
                            fs.Position = start;
                            return reader.ReadBytes(size);
                        }
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// 文件中的 BMP 没有文件头（BITMAPFILEHEADER），补上后即为 BMP 文件
        /// </summary>
        private static byte[] ReadBitmap(FileStream fs, BinaryReader reader, int start, int size)
        {
            fs.Position = start;
            byte[] dib = reader.ReadBytes(size);
            int headerSize = BitConverter.ToInt32(dib, 0);
            int bitCount = BitConverter.ToInt16(dib, 14);
            int colorsUsed = BitConverter.ToInt32(dib, 32);
            // At 8 bits or fewer, a zero count means 2^bits colors of 4 bytes each: 8 bits gives
            // 1024 bytes, so with a 40-byte header the pixels start at 14 + 40 + 1024 = 1078. 24
            // bits with a count of 0 gives 54.
            int paletteSize = (bitCount <= 8 ? (colorsUsed == 0 ? 1 << bitCount : colorsUsed) : colorsUsed) * 4;
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(ms))
            {
                // 0x4D42 written little-endian gives the bytes B and M, followed by the file size,
                // four reserved zero bytes and the pixel offset.
                writer.Write((ushort)0x4D42);
                writer.Write(14 + dib.Length);
                writer.Write(0);
                writer.Write(14 + headerSize + paletteSize);
                writer.Write(dib);
                return ms.ToArray();
            }
        }
    }
}
