/*
 * Lets page JavaScript open a file dialog and upload the chosen files one by one through
 * FileServiceHelper, returning the combined outcome as a JSON string. Options arrive as a JSON
 * object; after a few control keys are removed, the rest of that dictionary is sent with every
 * file. Failed uploads are collected in a table and shown in an error form, and rows that end up
 * with upload info are merged with the successes. For multiselect, ProcMultiFilesResult gathers
 * per-file ids, names, key values and original-file tables into lists written into the last
 * successful result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xilium.CefGlue;
using FileTransfer;

namespace ezbrowser.JsExt
{
    public class ezbrowser_upload_files : BaseCommand
    {
        public override CefV8Value Execute(CefV8Value obj, CefV8Value[] arguments)
        {
            CefV8Value returnValue = null;
            string fileslist = null;
            string result_json = null;
            //参数
            fileslist = arguments[0].GetStringValue();
            // Every option below is optional; a missing key becomes an empty string, which turns
            // that option off.
            Dictionary<string, object> file_ps = JsonUtil.DeserializeObject<Dictionary<string, object>>(fileslist);
            string ext = file_ps.ContainsKey("filter") ? file_ps["filter"].ToString() : "";
            string callbkfuncid = file_ps.ContainsKey("callbkfunc_taskid") ? file_ps["callbkfunc_taskid"].ToString() : "";
            string multiselect = file_ps.ContainsKey("multiselect") ? file_ps["multiselect"].ToString() : "";
            string actiontext = file_ps.ContainsKey("actiontext") ? file_ps["actiontext"].ToString() : "";
            string diskpath = file_ps.ContainsKey("diskpath") ? file_ps["diskpath"].ToString() : "";
            // A start folder that is given but does not exist stops the command before any dialog
            // is shown, returning null to the script.
            if (!string.IsNullOrEmpty(diskpath))
            {
                if (!System.IO.Directory.Exists(diskpath))
                {
                    MessageBox.Show("指定的初始文件夹：\"" + diskpath + "\" 不存在！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return returnValue;
                }
            }

            // This call happens before the control keys are stripped from file_ps inside the
            // dialog code, so it still sees them.
            FileServiceHelper.ParseQueryString(callbkfuncid, file_ps, false);

            // Invoke blocks until the delegate finishes on the browser form's UI thread, so
            // result_json is already set when the check after it runs.
            FrmBrowser.Instance.Invoke(new MethodInvoker(delegate()
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    // These keys only steer the dialog; removing them leaves the dictionary that
                    // SubmitFile receives with each file, while filter and diskpath stay in it.
                    file_ps.Remove("callbkfunc");
                    file_ps.Remove("callbkfunc_taskid");
                    file_ps.Remove("multiselect");
                    file_ps.Remove("actiontext");
                    dialog.Title = actiontext;
                    // Only the exact lowercase text "true" enables multiple selection.
                    dialog.Multiselect = multiselect == "true";
                    if (file_ps.ContainsKey("callbackresult"))
                    {
                        file_ps.Remove("callbackresult");
                    }

                    if (!string.IsNullOrEmpty(ext) && ext.StartsWith("att_"))
                    {
                        // Example: ext "att_Doc_PDF" lowers to "att_doc_pdf", becomes
                        // "att;*.doc;*.pdf" after the underscore replacement, and the filter
                        // pattern ends as "*.doc;*.pdf".
                        dialog.Filter = "文件|" + ext.ToLower().Replace("_", ";*.").Replace("att;", "");
                    }
                    if (!string.IsNullOrEmpty(diskpath))
                    {
                        dialog.InitialDirectory = diskpath;
                    }
                    // If the dialog is cancelled, result_json stays null and the command returns
                    // null.
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        DataTable original_files = null;
                        List<string> fileids_all = new List<string>();
                        List<string> realnames_all = new List<string>();
                        List<string> keyvalues_all = new List<string>();
                        StringBuilder errmsgs = new StringBuilder();
                        Dictionary<string, object> one_upload_result = null;
                        Dictionary<string, object> success_result = null;
                        DataTable error_files = new DataTable();
                        string[] filenames = dialog.FileNames;
                        using (Progress progress = new Progress(filenames.Length, "正在上传"))
                        {
                            foreach (string filename in filenames)
                            {
                                string errmsg = null;
                                string realname = Path.GetFileName(filename);
                                // The shared dictionary gets the current file name before each
                                // upload, overwriting the previous one.
                                file_ps["realname"] = realname;
                                progress.SetDisplayText("正在上传：“" + realname + "”...");
                                progress.Next();
                                // A null result marks a failed upload, with the reason left in
                                // errmsg.
                                one_upload_result = FileServiceHelper.SubmitFile(filename, file_ps, out errmsg);
                                if (one_upload_result == null)
                                {
                                    // The failing file is recorded with the current options so the
                                    // error form can list it.
                                    Forms.FrmUpErrorFiles.AddUploadErrorFile(error_files, filename, file_ps);
                                    errmsgs.AppendLine(string.Format("文件：“{0}” 上传失败！失败原因：{1}", realname, errmsg));
                                }
                                else
                                {
                                    // success_result ends up holding the last successful upload,
                                    // which becomes the base of the response.
                                    success_result = one_upload_result;
                                    ProcMultiFilesResult(one_upload_result, fileids_all, realnames_all, keyvalues_all, ref original_files);
                                }
                            }
                        }
                        // The error form is modal; only after it closes are rows whose
                        // file_uploadinfo holds a dictionary merged like successful uploads.
                        if (error_files.Rows.Count > 0)
                        {
                            using (Forms.FrmUpErrorFiles frm = new Forms.FrmUpErrorFiles())
                            {
                                frm.ShowErrorFiles(error_files);
                                frm.ShowDialog();
                                foreach (DataRow dr in error_files.Rows)
                                {
                                    one_upload_result = dr["file_uploadinfo"] as Dictionary<string, object>;
                                    if (one_upload_result != null)
                                    {
                                        success_result = one_upload_result;
                                        ProcMultiFilesResult(one_upload_result, fileids_all, realnames_all, keyvalues_all, ref original_files);
                                    }
                                }
                            }
                        }
                        // With no success at all, a failure object with IsSuccess false and every
                        // collected error message is returned instead.
                        one_upload_result = success_result;
                        if (one_upload_result == null)
                        {
                            one_upload_result = new Dictionary<string, object>();
                            one_upload_result["IsSuccess"] = false;
                            one_upload_result["Message"] = errmsgs.ToString();
                        }
                        else if (dialog.Multiselect)
                        {
                            // In multiselect mode the collected lists replace the single-file
                            // arrays of the last result; e.g. uploads returning ids ["A"] and
                            // ["B"] yield file_ids ["A","B"]. Single-select returns the last
                            // result unchanged.
                            if (fileids_all.Count > 0)
                            {
                                one_upload_result["file_ids"] = fileids_all;
                            }
                            if (realnames_all.Count > 0)
                            {
                                one_upload_result["realnames"] = realnames_all;
                            }
                            if (original_files != null)
                            {
                                if (original_files.Rows.Count > 0)
                                {
                                    one_upload_result["original_files"] = original_files;
                                }
                            }
                            if (keyvalues_all != null && keyvalues_all.Count > 0)
                            {
                                one_upload_result["keyvalues_all"] = keyvalues_all;
                            }

                        }
                        // Serialization happens inside the delegate; result_json is only read
                        // after Invoke returns.
                        result_json = JsonUtil.SerializeObject(one_upload_result);
                    }
                }
            }));
            // An empty or null JSON string is reported to the script as null.
            if (!string.IsNullOrEmpty(result_json))
            {
                returnValue = CefV8Value.CreateString(result_json);
            }
            return returnValue;
        }
        /// <summary>
        /// 处理多文件返回结果
        /// </summary>
        /// <param name="one_upload_result"></param>
        /// <param name="fileids_all"></param>
        /// <param name="realnames_all"></param>
        /// <param name="keyvalues_all"></param>
        /// <param name="original_files"></param>
        void ProcMultiFilesResult(
            Dictionary<string, object> one_upload_result,
            List<string> fileids_all,
            List<string> realnames_all,
            List<string> keyvalues_all,
            ref DataTable original_files)
        {
            // A null result contributes nothing to the running lists.
            if (one_upload_result == null)
            {
                return;
            }
            // Only the first element of each per-file array is taken and added to the matching
            // running list.
            if (one_upload_result.ContainsKey("file_ids"))
            {
                JArray file_ids = one_upload_result["file_ids"] as JArray;
                if (file_ids.Count > 0)
                {
                    fileids_all.Add(file_ids[0].ToString());
                }
            }
            if (one_upload_result.ContainsKey("realnames"))
            {
                JArray realnames = one_upload_result["realnames"] as JArray;
                if (realnames.Count > 0)
                {
                    realnames_all.Add(realnames[0].ToString());
                }
            }
            if (one_upload_result.ContainsKey("keyvaluepair_ids"))
            {
                JArray keyvalues = one_upload_result["keyvaluepair_ids"] as JArray;
                if (keyvalues.Count > 0)
                {
                    keyvalues_all.Add(keyvalues[0].ToString());
                }
            }
            // original_files arrives as JSON text for a table; the first table becomes the
            // accumulator through the ref parameter and later ones are merged into it.
            if (one_upload_result.ContainsKey("original_files"))
            {
                string original_filestr = one_upload_result["original_files"].ToString();
                DataTable table = JsonUtil.DeserializeObject<DataTable>(original_filestr);
                if (original_files == null)
                {
                    original_files = table;
                }
                else
                {
                    original_files.Merge(table);
                }
            }
        }
    }
}
