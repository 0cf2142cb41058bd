/*
 * Opens modules in external browser processes and keeps one process per module id, so opening a
 * module that is still running brings its window forward instead of starting another. openModule
 * looks up the module's data, builds a query string with the service URL, module id, token and
 * organization guid, and records the process returned by BIMHelper.ShowWebBrowser. A static lock
 * serializes all of it, including the launch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using SYNEVAN;

namespace SYNEVAN.FenraDex
{
    public class ModuleHelper
    {
        private static object _Lock;
        private static Dictionary<string, Process> _Modules;

        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        public static void openModule(string moduleid)
        {
            lock (_Lock)
            {
                // A module whose process has exited, or whose stored process is null, is launched
                // again and its entry overwritten. A null moduleid throws from ContainsKey before
                // the try.
                Process process = (_Modules.ContainsKey(moduleid) ? _Modules[moduleid] : null);
                if (process != null && !process.HasExited)
                {
                    SwitchToThisWindow(process.MainWindowHandle, true);
                }
                else
                {
                    try
                    {
                        System.Data.DataSet ds = DataUtility.GetModule(moduleid);
                        // Only the first row of the first table is used; an empty result tells the
                        // user to refresh the module list.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            System.Data.DataRow row = ds.Tables[0].Rows[0];
                            string uri = string.Format("?url={0}&moduleid={1}&userGuid={2}&orgGuid={3}", WebService.Url, moduleid, WebService.s_Token, WebService.s_Orguid);
                            process = BIMHelper.ShowWebBrowser(row["Displayname"].ToString(), uri);
                            _Modules[moduleid] = process;
                        }
                        else
                        {
                            BIMHelper.ShowMessage("模块不存在：" + moduleid + ",请刷新模块列表！");
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                        BIMHelper.ShowMessage("获取出错：" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive ordinal match against four type names; a null type throws
        /// NullReferenceException.
        /// </summary>
        public static bool IsWebModule(string type)
        {
            return type.Equals("web", StringComparison.OrdinalIgnoreCase) ||
                            type.Equals("distributive", StringComparison.OrdinalIgnoreCase) ||
                            type.Equals("webapidesigner", StringComparison.OrdinalIgnoreCase) ||
                            type.Equals("announcement", StringComparison.OrdinalIgnoreCase);
        }

        static ModuleHelper()
        {
            _Lock = new object();
            _Modules = new Dictionary<string, Process>();
        }
    }
}
