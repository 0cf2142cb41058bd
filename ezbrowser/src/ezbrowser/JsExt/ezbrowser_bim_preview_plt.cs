/*
 * Handles a JavaScript call whose first argument is a JSON string with the keys
 * bim_plt_source_file_name and bim_plt_zlib_bs64data. The file part of the name becomes a file in
 * the system temp folder, FileServiceHelper.DownloadFileFromService is given the data and that
 * path, and the resulting file is opened with the application Windows associates with it. Problems
 * are reported with message boxes, and every return gives JavaScript true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Xilium.CefGlue;
using Newtonsoft.Json;
using System.IO;
using ezbrowser.JsExt;
using FileTransfer;

namespace ezbrowser.JsExt
{
    /// <summary>
    /// javascript扩展,此功能用于预览plt文件
    /// </summary>
    public class ezbrowser_bim_preview_plt : BaseCommand
    {
        public override CefV8Value Execute(CefV8Value obj, CefV8Value[] arguments)
        {
            string ps = arguments.Length > 0 ? arguments[0].GetStringValue() : null;
            if (!string.IsNullOrEmpty(ps))
            {
                Dictionary<string, string> paramObj = JsonUtil.DeserializeObject<Dictionary<string, string>>(ps);
                if (paramObj.ContainsKey("bim_plt_source_file_name") && paramObj.ContainsKey("bim_plt_zlib_bs64data"))
                {
                    string bim_plt_source_file_name = paramObj["bim_plt_source_file_name"];
                    string bim_plt_zlib_bs64data = paramObj["bim_plt_zlib_bs64data"];
                    string tempDir = Path.GetFullPath(Path.GetTempPath());
                    // GetFileName drops any directory parts; example: a name of C:\a\b.plt gives
                    // b.plt and a save path of <temp>\b.plt.
                    string fileName = Path.GetFileName(bim_plt_source_file_name ?? string.Empty);
                    string savePath = string.IsNullOrEmpty(fileName) ? null : Path.GetFullPath(Path.Combine(tempDir, fileName));
                    // The resolved path must sit directly in the temp folder, compared
                    // case-insensitively with trailing separators ignored; empty names and . or ..
                    // are refused.
                    if (savePath == null || fileName == "." || fileName == ".."
                        || !string.Equals(Path.GetDirectoryName(savePath).TrimEnd(Path.DirectorySeparatorChar),
                                          tempDir.TrimEnd(Path.DirectorySeparatorChar),
                                          StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBox.Show("打开文件失败");
                        return base.Execute(obj, arguments);
                    }
                    FileServiceHelper.DownloadFileFromService(bim_plt_zlib_bs64data, savePath);
                    FileInfo fi = new FileInfo(savePath);
                    // A missing or zero-length file is treated as a failed download.
                    if (fi.Exists && fi.Length > 0)
                    {
                        try
                        {
                            // Starting the file path itself lets Windows choose the program
                            // registered for its extension; any failure is reported as no
                            // application for that type.
                            System.Diagnostics.Process.Start(savePath);
                        }
                        catch (Exception)
                        {
                            System.Windows.Forms.MessageBox.Show("没有“" + Path.GetExtension(bim_plt_source_file_name) + "”类型的应用可以打开此类型文件(.plt)");
                        }
                    }
                    else
                    {
                        MessageBox.Show("打开文件失败");
                    }
                }
                else
                {
                    MessageBox.Show("参数不全,预览文件失败");
                }
            }

            // A missing or empty argument skips all work and still returns true.
            return base.Execute(obj, arguments);
        }

    }
}
