/*
 * Keeps string settings as name, value and type rows in one in-memory DataTable that is loaded
 * from an XML file in the design directory, or from its backup copy. The static constructor loads
 * the table once. Reads filter rows by name and type under a shared lock. Writes add or update a
 * row and then rewrite the whole file. When BIMService.CanUseFile is true, both loading and
 * writing are skipped.
 */
using System;
using System.Linq;
using System.IO;
using System.Data;

namespace SYNEVAN.FenraDex
{
    public class BIMSetting
    {
        internal const string PROP_PRINTER = "PROP_PRINTER";

        /// <summary>
        /// 上次提交成果时的打印设置
        /// </summary>
        internal static class CustomSettingEntity
        {
            internal const string LastUploadSetting_CbResetIdName = "LastUploadSetting_CbResetIdName";
            internal const string LastUploadSetting_CbPrintRanges = "LastUploadSetting_CbPrintRanges";
            internal const string LastUploadSetting_CbStyleSheets = "LastUploadSetting_CbStyleSheets";
            internal const string LastUploadSetting_CbEndCate = "LastUploadSetting_CbEndCate";
            internal const string LastUploadSetting_CbIsZhaoTu = "LastUploadSetting_CbIsZhaoTu";
            internal const string LastUploadSetting_CbXuanZhuan = "LastUploadSetting_CbXuanZhuan";
            internal const string LastUploadSetting_CbPreviewPrinterName = "LastUploadSetting_CbPreviewPrinterName";
            internal const string LastUploadSetting_CbPreviewPrintRanges = "LastUploadSetting_CbPreviewPrintRanges";
            internal const string LastUploadSetting_CbPreviewStyleSheets = "LastUploadSetting_CbPreviewStyleSheets";
        }

        /// <summary>
        /// Full path of the settings file; path2 appends "_bak" to it, giving
        /// "YZACADPlus_Settings.xml_bak".
        /// </summary>
        static string path;
        static string path2;
        /// <summary>
        /// Shared table with name, value and type columns; every read and write of it takes
        /// lock_obj.
        /// </summary>
        static DataTable dt;
        static object lock_obj = new object();

        /// <summary>
        /// Runs once before the first use of any member, so the public methods work on the table
        /// loaded here.
        /// </summary>
        static BIMSetting()
        {
            path = Path.Combine(BIMHelper.DesignDirectory, "YZACADPlus_Settings.xml");
            path2 = path + "_bak";
            ReloadSettings();
        }

        static void ReloadSettings()
        {
            if (BIMService.CanUseFile) return;

            lock (lock_obj)
            {
                // Loading happens only while the table is unset, so a second call changes nothing.
                if (dt == null)
                {
                    FileInfo fi = new FileInfo(path);
                    // A missing or zero-length main file skips straight to the backup.
                    if (fi.Exists && fi.Length > 0)
                    {
                        try
                        {
                            dt = new DataTable();
                            dt.ReadXml(path);

                            // The backup is copied only after a parse that yields columns, so it always
                            // holds the last file that could be read.
                            if (dt.Columns.Count > 0) FileService.CopyFile(path, path2, true);
                        }
                        catch (Exception ex)
                        {
                            // Clearing the table after a failed parse sends the code to the backup
                            // below.
                            dt = null;
                            Log.Write(ex);
                            Log.Write2("YZACADPlus_Settings.xml配置文件已经损坏，已被替换为备份文件。");
                        }
                    }

                    // Covers both a failed parse and a file that parsed but produced no columns.
                    if (dt == null || (dt != null && dt.Columns.Count == 0))
                    {
                        dt = new DataTable();
                        FileInfo fi2 = new FileInfo(path2);
                        if (fi2.Exists && fi2.Length > 0)
                        {
                            try
                            {
                                dt.ReadXml(path2);
                            }
                            catch { }
                        }

                        // When neither file yields columns, an empty "config" table with three
                        // string columns is built, and the first SetSetting writes it to disk.
                        if (dt.Columns.Count == 0)
                        {
                            dt.TableName = "config";
                            dt.Columns.Add("name");
                            dt.Columns.Add("value");
                            dt.Columns.Add("type");
                        }
                    }
                }
            }
        }

        static void SaveSettings()
        {
            if (dt == null) return;

            // WriteSchema stores the column definitions with the data, so ReadXml can rebuild the
            // columns even when the file has no rows.
            dt.WriteXml(path, System.Data.XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Doubles single quotes for DataTable.Select literals, e.g. a'b becomes 'a''b'. A null
        /// stays null, and string.Format renders it as an empty literal.
        /// </summary>
        static string Escape(string s)
        {
            return s == null ? s : s.Replace("'", "''");
        }

        public static string GetSetting(string name)
        {
            return GetSetting(name, "setting");
        }

        /// <summary>
        /// Clone copies only the columns and ImportRow copies each matching row, so callers get a
        /// detached table whose edits never reach the stored settings.
        /// </summary>
        public static DataTable Get(string type)
        {
            lock (lock_obj)
            {
                DataTable dtn = dt.Clone();
                DataRow[] rows = dt.Select(string.Format("type='{0}'", Escape(type)));
                foreach (DataRow row in rows)
                {
                    dtn.ImportRow(row);
                }
                return dtn;
            }
        }

        public static string GetSetting(string name, string type)
        {
            lock (lock_obj)
            {
                if (string.IsNullOrEmpty(type)) return null;

                DataRow[] rows = dt.Select(string.Format("name='{0}' and type='{1}'", Escape(name), Escape(type)));
                // A missing setting gives null, which callers can tell apart from an empty value.
                if (rows.Length == 0) return null;

                object obj = rows[0]["value"];
                // Only the first matching row is used. A DBNull value turns into "" through
                // ToString.
                return obj == null ? "" : obj.ToString().Trim();
            }
        }

        /// <summary>
        /// Reverse lookup by value. The stored value is compared untrimmed, unlike GetSetting,
        /// which trims what it returns.
        /// </summary>
        public static string GetSettingName(string value, string type)
        {
            lock (lock_obj)
            {
                DataRow[] rows = dt.Select(string.Format("value='{0}' and type='{1}'", Escape(value), Escape(type)));
                if (rows.Length == 0) return null;

                object obj = rows[0]["name"];
                return obj == null ? "" : obj.ToString();
            }
        }

        public static void SetSetting(string name, string val)
        {
            SetSetting(name, "setting", val);
        }

        public static void SetSetting(string name, string type, string val)
        {
            if (BIMService.CanUseFile) return;

            lock (lock_obj)
            {
                DataRow[] rows = dt.Select(string.Format("name='{0}' and type='{1}'", Escape(name), Escape(type)));
                // Upsert: a new row when none matches, otherwise only the first match is updated.
                if (rows.Length == 0)
                {
                    DataRow row = dt.NewRow();
                    row["name"] = name;
                    row["value"] = val;
                    row["type"] = type;
                    dt.Rows.Add(row);
                }
                else
                {
                    rows[0]["value"] = val;
                }
                // Each change rewrites the file at once, inside the lock so two saves cannot
                // interleave.
                SaveSettings();
            }
        }

    }
}
