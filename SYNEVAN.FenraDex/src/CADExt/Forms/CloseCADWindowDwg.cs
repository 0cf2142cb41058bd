/*
 * Keeps a process-wide list of drawing file paths; every read and write locks the list itself, so
 * calls from different threads do not interleave.
 */
using System;
using System.Collections.Generic;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    /// <summary>
    /// 打印时由程序打开、用完需关闭的图纸
    /// </summary>
    public static class CloseCADWindowDwg
    {
        private static readonly List<string> s_Files = new List<string>();

        public static bool Contains(string dwgFilePath)
        {
            lock (s_Files)
            {
                // Case-insensitive ordinal match, so "C:\A.dwg" and "c:\a.dwg" count as the same
                // file.
                return s_Files.Exists(f => string.Equals(f, dwgFilePath, StringComparison.OrdinalIgnoreCase));
            }
        }

        public static void Add(string dwgFilePath)
        {
            lock (s_Files)
            {
                // Duplicates are not checked, so the same path can be stored more than once.
                s_Files.Add(dwgFilePath);
            }
        }
    }
}
