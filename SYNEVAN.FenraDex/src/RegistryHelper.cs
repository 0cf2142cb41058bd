/*
 * Opens a registry key through the native RegOpenKeyEx call and wraps the raw handle in a
 * Microsoft.Win32.RegistryKey using reflection. The caller can choose the 32-bit or 64-bit
 * registry view. The native handle becomes a SafeRegistryHandle built through its non-public
 * constructor. That handle is then passed to RegistryKey's non-public constructor, so callers get
 * an ordinary RegistryKey object.
 */
using System;
using System.Reflection;
using SysReg = Microsoft.Win32.RegistryKey;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Principal;

namespace SYNEVAN.FenraDex
{
    public static class RegistryHelper
    {
        /// <summary>
        /// Windows access-mask bits passed as samDesired. The two WOW64 flags pick which registry
        /// view is opened.
        /// </summary>
        public const int KEY_QUERY_VALUE = 0x0001;
        public const int KEY_ENUMERATE_SUB_KEYS = 0x0008;
        public const int KEY_WOW64_32KEY = 0x0200;
        public const int KEY_WOW64_64KEY = 0x0100;

        /// <summary>
        /// HKEY_CLASSES_ROOT预定义的根主
        /// </summary>
        public static UIntPtr HKEY_CLASSES_ROOT = (UIntPtr)0x80000000u;
        /// <summary>
        /// HKEY_CURRENT_USER预定义的根主
        /// </summary>
        public static UIntPtr HKEY_CURRENT_USER = (UIntPtr)0x80000001u;
        /// <summary>
        /// HKEY_USERS预定义的根主
        /// </summary>
        public static UIntPtr HKEY_USERS = (UIntPtr)0x80000003u;
        /// <summary>
        /// HKEY_CURRENT_CONFIG预定义的根主
        /// </summary>
        public static UIntPtr HKEY_CURRENT_CONFIG = (UIntPtr)0x80000005u;
        /// <summary>
        /// HKEY_LOCAL_MACHINE预定义的根主
        /// </summary>
        public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);

        /// <summary>
        /// 支持windowsXP
        /// </summary>
        /// <param name="hKey"></param>
        /// <param name="subKey"></param>
        /// <param name="ulOptions"></param>
        /// <param name="samDesired"></param>
        /// <param name="hkResult"></param>
        /// <returns></returns>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, uint ulOptions, int samDesired, out IntPtr hkResult);

        /// <summary>
        /// Builds a SafeRegistryHandle from the raw handle through its non-public (IntPtr, bool)
        /// constructor. Passing true makes the wrapper own the handle and close it when the wrapper
        /// is released.
        /// </summary>
        private static SafeHandle GetSafeHandle(IntPtr intptr) {
            Assembly ox86 = typeof(SafeHandle).Assembly;
            Type tow = ox86.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");
            SafeHandle newHandler = (SafeHandle)Activator.CreateInstance(
                tow,
                 BindingFlags.NonPublic | BindingFlags.Instance,
                null,
                   new object[] { intptr, true },
                null);
            return newHandler;
        }

        /// <summary>
        /// Looks up RegistryKey's non-public instance field "hkey" by name. The result is null if
        /// the runtime has no such field.
        /// </summary>
        private static FieldInfo GetFieldInfo() {
            Type type = typeof(SysReg);
            FieldInfo value = type.GetField("hkey", BindingFlags.NonPublic | BindingFlags.Instance);
            return value;
        }

        /// <summary>
        /// ath="Software\\Microsoft\\Windows NT\\CurrentVersion";//实例化一个RegistryKey
        /// </summary>
        /// <param name="rootKey"></param>
        /// <param name="strKey"></param>
        /// <param name="bit">指定64位系统</param>
        /// <returns></returns>
        public static SysReg OpenRegistryKey(UIntPtr rootKey,string strKey,Bit bit) {
            // c#中提供了两种读取注册表的方法，第一种是直接调用注册表操作类(Microsoft.Win32.RegistryKey)
            //里面提供的方法对注册表进行操作，这个方法使用起来简单，好理解。另外一个方法就是调用Windows Api,
            //这种方法使用起来比较麻烦些，要掌握Windows api，知道其中每个参数的个数、个数，返回值的意义。

            //-------------------------------------获取设置对应位系统监视项----------------------------
            var property = GetFieldInfo();
            var intptr = IntPtr.Zero;
            // Asks only for query and enumerate rights plus one view flag. For example, X64 gives
            // 0x0008|0x0001|0x0100 = 0x0109, and X86 gives 0x0209.
            int samDesired = KEY_ENUMERATE_SUB_KEYS | KEY_QUERY_VALUE | (bit == Bit.X64 ? KEY_WOW64_64KEY : KEY_WOW64_32KEY);//打开注册表项对读（KEY_QUERY_VALUE）、枚举子项（KEY_READ）

            var result = RegOpenKeyEx(rootKey, strKey, 0, samDesired, out intptr);

            // A non-zero result is a Win32 error code, for example when the key is missing or
            // access is denied. The method then returns null instead of throwing.
            if (result != 0) {
                return null;
            }

            SafeHandle regHandle = GetSafeHandle(intptr);

            // The returned RegistryKey holds the owned handle, so disposing the key releases the
            // native handle.
            SysReg Key = (SysReg)Activator.CreateInstance(
                    typeof(SysReg),
                     BindingFlags.NonPublic | BindingFlags.Instance,
                    null,
                       new object[]{regHandle,true },
                    null);

            return Key;
        }

        /// <summary>
        /// Selects the registry view: X64 maps to KEY_WOW64_64KEY, and any other value maps to
        /// KEY_WOW64_32KEY.
        /// </summary>
        public enum Bit
        {
            X86 = 0,
            X64 = 1,
        }
    }
}
