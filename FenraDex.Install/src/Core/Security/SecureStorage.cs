// Hidden-string table of the installer: its encrypted strings are not in this tree, so nothing is decoded.
// Each call returns its resource key as text, which lets the code run without reaching the real names
// (registry roots, value names, file names), so no CAD product is found.
namespace Core.Security
{
    public static class SecureStorage
    {
        /// <summary>
        /// 取加密字符串资源：不解密，返回资源号本身
        /// </summary>
        public static string DecryptStringResource(int id)
        {
            return id.ToString();
        }
    }
}
