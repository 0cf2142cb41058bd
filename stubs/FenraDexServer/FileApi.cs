// Small working replacement of the product's document server: drawing files in the catalogs (file rows
// under the several column names the client reads, add/rename/delete through UpdateFileInfo, lock and unlock,
// versions and the latest version, the stored property info, the version rows for downloads) and the file and CAD logs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class FileApi
    {
        public static Tbl Files { get { return Store.T("files"); } }
        static Tbl Versions { get { return Store.T("versions"); } }

        static readonly string[] FileCols = { "ID", "FileID", "File_ID", "FILE_ID", "CatalogID", "Catalog_ID", "CATALOG_ID", "File_Name", "FILE_NAME",
            "FileName", "FILENAME", "VersionNo", "VERSION_NO", "Vers", "archversion", "AFFIXID", "AffixID", "FileAbstract", "FileSize", "FileType",
            "File_State", "Status", "Locker", "LockUser", "IsLocked", "AppVerifying", "DataTag", "UserID", "USER_ID", "User_ID", "CreatedBy", "createBy",
            "UpdateTime", "FileDate", "WorkID", "DrawType", "NDTaskID", "DOCUMENTTYPEID", "File_FullPath", "FILE_PATH", "SPEC_NAME", "FileCountInPage",
            "is_delete", "BarCode", "PlotAffixID", "eViewAffixID", "ViewPic", "PropertyInfo", "Description", "RollBackFlag", "proj_id",
            "CfType", "BIMAffixid", "SplitAffixID", "FileGuid", "LocalVersion", "ServerVersion", "LocalCatalogDir", "SaveFileFolder", "filepath", "XrefDataID", "CheckDataID",
            "DWFormat", "PrjGuid", "file_id", "file_ver_no", "user_id", "receipt", "FileObjectId", "FileRelativePath", "FileVersionType", "FlowStepID", "FileProgressid", "filedataname" };
        static readonly string[] DataCols = FileCols.Concat(new[] { "_ERRORCOUNT", "ATTR_NAME", "ATTR_VALUE", "__DrawType", "__DrawRemark" }).ToArray();
        static readonly string[] VerCols = { "id", "UID_FILE", "FileID", "versionno", "VersionNo", "archversion", "affixid", "AffixID", "c_norName",
            "FileName", "FILENAME", "fileExt", "sys_filepath", "filehashId", "FileAbstract", "FileSize", "IsAdd", "svBackFlag", "FileStatus",
            "src_archinfoid", "src_versionno", "snapshotNo", "UserID", "UpdateTime", "Description", "_ID", "FILEPATH", "_STATE", "_pid", "basefullpath" };
        // The history window (GetFileHistoryVersion) shows the Chinese-named columns, sorts and downloads by 主版本号, shows the
        // focused version's 备注 and reads UID_FILE for the spool compare.
        static readonly string[] HistCols = { "UID_FILE", "主版本号", "文件名称", "修改日期", "上传人", "备注" };

        public static void Register()
        {
            Api.On("FileService.asmx|GetFileData2", r => Api.Rows(InCatalog(r["catalogID"]).Select(View), FileCols));
            Api.On("DataModelHandler.ashx|GetFileData2", r => Api.Rows(InCatalog(r["catalogID"])
                .Where(f => string.IsNullOrEmpty(r["userID"]) || Store.Same(f["CreateUser"], r["userID"])).Select(View), FileCols));
            Api.On("GetFileData", r => ByFile(r["fileID"], DataCols));
            Api.On("GetFileData3", r => ByFile(r["fileID"], FileCols));
            Api.On("GetFileData4", r => ByFile(r["fileID"], FileCols));
            Api.On("GetFileUpdateTime", r => ByFile(r["fileID"], new[] { "FileID", "UpdateTime" }));
            Api.On("GetFileData5", r => Api.Rows(Files.Where(f => (r.Flag("includeDisabled") || Store.Int(f["Status"]) == 1)
                && Store.Same(f["proj_id"], r["prjguid"]) && Same(PathOf(f), r["fullpath"])).Select(f =>
                {
                    // GetFileRow's readers: its project path (CheckLockFileChanged) and a component's locker (UpdateComponent).
                    JObject v = View(f);
                    v["LocalPath"] = v["File_FullPath"];
                    v["gc_user_id"] = v["LockUser"];
                    return v;
                }), FileCols.Concat(new[] { "LocalPath", "gc_user_id" }).ToArray()));
            Api.On("GetFileData6", r => Api.Rows(Live().Where(f => Store.Same(f["proj_id"], r["prjguid"])
                && PathOf(f).StartsWith((r["fullPathPrefix"] ?? "").Trim('\\'), StringComparison.OrdinalIgnoreCase)).Select(View), FileCols));
            Api.On("GetProcessFileDataSet", r => Api.Rows(Files.Where(f => (r.Flag("IncludeDeleted") || Store.Int(f["Status"]) == 1)
                && Store.Same(f["proj_id"], r["PrjGuid"]) && (Same(PathOf(f), r["FullPath"]) || InPath(PathOf(f), r["FullPath"]))).Select(View), new[] { "CatalogID", "FileID", "VersionNo", "FileAbstract" }));
            Api.On("getFileFullPath", r => { JObject f = Find(r["fileID"]); return f == null ? Api.Fail("文件不存在: " + r["fileID"]) : Api.Ok(PathOf(f)); });
            Api.On("CDBIMFileGetName", r => { JObject f = Find(r["File_id"]); return Api.Ok(f == null ? null : f["FileName"]); });
            Api.On("CDBIMFileGetIDByFullName", r =>
            {
                JObject f = Live().FirstOrDefault(x => Store.Same(x["proj_id"], r["project_guid"]) && Same(PathOf(x), r["full_name"]));
                return Api.Ok(f == null ? null : f["ID"]);
            });
            Api.On("CDBIMFileExitsCount", r => Api.Ok(InCatalog(r["Catalog_id"]).Count(f => Store.Same(f["FileName"], r["File_name"]))));
            Api.On("FileService.ExistsFileName", r => Api.Ok(Files.Rows.Count(f => (r.Flag("includeDeleted") || Store.Int(f["Status"]) == 1)
                && Store.Same(f["CatalogID"], r["catalogId"]) && Store.Same(f["FileName"], r["fileName"]))));
            Api.On("CDBIMGetFileIDListByCatalogID", r => Api.Rows(InCatalog(r["catalog_id"]).Select(View), new[] { "File_ID" }));
            Api.On("CDBIMFileGetAllAffixID", r => Api.Rows(AllVersions(Find(r["file_id"])), new[] { "FileID", "VersionNo", "AffixID" }));
            Api.On("GetCadFileAffixid", r => ByFile(r["FileID"], FileCols));

            Api.On("EnterpriseServices.AddFile2", AddFile);
            Api.On("CDBIMFileUpdateName", Rename);
            Api.On("UpdateFileInfo", Update);
            Api.On("GetFileLockInfo", r => Api.Rows(Live().Where(f => Store.Same(f["ID"], r["fileid"]) && Locked(f)).Select(f => new JObject
            {
                ["FileIdentifying"] = f["FileName"], ["ILockref"] = "1", ["LockerName"] = f["LockUser"], ["LockUser"] = f["LockUser"],
                ["DesignRevision"] = Store.Int(f["VersionNo"])
            }), new[] { "FileIdentifying", "ILockref", "LockerName", "LockUser", "DesignRevision" }));

            Api.On("SaveVersionFromCadFile", SaveVersion);
            Api.On("GetLatestVersionNo", r =>
            {
                JObject f = Files.Find("ID", r["fileID"]);
                return Api.Ok(f == null || (!r.Flag("includeDeleted") && Store.Int(f["Status"]) != 1) ? -1 : Store.Int(f["VersionNo"]));
            });
            Api.On("GetFileAbstractByFileIDNew", r => ByFile(r["fileid"], new[] { "VersionNo", "CatalogID", "RollBackFlag", "FileID", "FileAbstract" }));
            Api.On("GetPropertyInfo", r => { JObject f = Find(r["FILE_ID"]); return Api.Ok(f == null ? null : f["PropertyInfo"]); });
            Api.On("GetRoleBackFlag", r => { JObject f = Find(r["fileid"]); return Api.Ok(f == null ? -1 : Store.Int(f["RollBackFlag"])); });
            Api.On("CheckLatestIsUploading", r => Api.Ok(0));
            Api.On("GetFileHistoryVersion", r => Api.Rows(AllVersions(Find(r["fileid"])).OrderByDescending(v => Store.Int(v["versionno"])), HistCols));
            Api.On("GetFileHistoryVersion2", r => Api.Rows(AllVersions(Find(r["fileid"])).OrderByDescending(v => Store.Int(v["versionno"])), VerCols));
            // archinfoid is the file, archversion a version number.
            Api.On("GetFileInfos", r => Api.Rows(AllVersions(Find(r["archinfoid"])).Where(v => Store.Same(v["filehashId"], r["fileabstract"]))
                .Select(v => new JObject { ["archversion"] = v["versionno"], ["c_norName"] = "", ["AddProFileVersion"] = "False" }),
                new[] { "archversion", "c_norName", "AddProFileVersion" }));
            Api.On("FileService.asmx|GetFileInfo", r =>
            {
                int from = r.Int("exArchversion", -1), to = r.Int("archversion", -1);
                List<JObject> all = AllVersions(Find(r["archinfoid"]));
                if (to < 0 && all.Count > 0) to = all.Max(v => Store.Int(v["versionno"]));
                return Api.Rows(all.Where(v => Store.Int(v["versionno"]) > from && Store.Int(v["versionno"]) <= to), VerCols);
            });
            Api.On("GetFileId", r => Api.Ok(AllVersions(Find(r["archinfoid"])).Where(v => Store.Same(v["versionno"], r["archversion"])).Select(v => v["id"]).FirstOrDefault()));
            Api.On("InvockAddPostedFileInfo", r => Api.Ok(AllVersions(Find(r["archinfoid"])).Where(v => Store.Same(v["versionno"], r["eid"])).Select(v => v["affixid"]).FirstOrDefault()));

            Api.On("CDBIMFileLogInsert", r => Log("filelogs", new JObject { ["FileID"] = Store.Int(r["File_ID"]), ["proj_id"] = r["Proj_id"] ?? "",
                ["Worktype"] = r["Worktype"] ?? "", ["Fullname"] = r["Fullname"] ?? "", ["UserID"] = r["User_Id"] ?? r.UserID }, false));
            Api.On("AddFileOpreteLog", r => Log("filelogs", new JObject { ["FileID"] = Store.Int(r["configmajorid"]), ["proj_id"] = r["BIMProjid"] ?? "",
                ["Worktype"] = r["operatetype"] ?? "", ["Fullname"] = "", ["UserID"] = r.UserID }, false));
            Api.On("AddCadLog", r => Log("cadlogs", new JObject { ["UserID"] = r["UserID"] ?? r.UserID, ["Action"] = r["Action"] ?? "", ["proj_id"] = r["BIMProjid"] ?? "" }, true));
            Api.On("AddCadLogRefFile", r => Log("cadlogfiles", new JObject { ["LogID"] = Store.Int(r["LogID"]), ["FileID"] = Store.Int(r["FileID"]) }, false));
            Api.On("GetLatestFileLogs", r =>
            {
                DateTime since;
                bool hasSince = DateTime.TryParse(r["logtime"], out since);
                Tbl t = Store.T("cadlogs");
                return Api.Rows(t.Where(l => (string.IsNullOrEmpty(r["action"]) || Store.Same(l["Action"], r["action"]))
                    && (!hasSince || DateTime.Parse(Store.Str(l["LogTime"])) > since)), Api.Cols(t));
            });
        }

        public static IEnumerable<JObject> Live() { return Files.Where(f => Store.Int(f["Status"]) == 1); }

        static JObject Find(string id) { return id == null ? null : Live().FirstOrDefault(f => Store.Same(f["ID"], id)); }

        static IEnumerable<JObject> InCatalog(string catalogID)
        {
            return Live().Where(f => Store.Same(f["CatalogID"], catalogID)).OrderBy(f => Store.Str(f["FileName"]), StringComparer.OrdinalIgnoreCase);
        }

        static bool Same(string a, string b) { return string.Equals((a ?? "").Trim('\\'), (b ?? "").Trim('\\'), StringComparison.OrdinalIgnoreCase); }

        /// <summary>A local full path (the client sends one unless its second character is '\') ending in the file's project path.</summary>
        static bool InPath(string path, string full) { return (full ?? "").EndsWith("\\" + path, StringComparison.OrdinalIgnoreCase); }

        static bool Locked(JObject f) { string u = Store.Str(f["LockUser"]); return !string.IsNullOrEmpty(u) && u != "0"; }

        /// <summary>The file's path below the project: its catalog's path and its name.</summary>
        public static string PathOf(JObject f)
        {
            JObject c = CatalogApi.Catalogs.Find("ID", Store.Int(f["CatalogID"]));
            return (c == null ? "" : CatalogApi.PathOf(c) + "\\") + Store.Str(f["FileName"]);
        }

        static Reply ByFile(string id, string[] cols)
        {
            JObject f = Find(id);
            return Api.Rows(f == null ? new JObject[0] : new[] { View(f) }, cols);
        }

        /// <summary>One file row with every name the client reads it under.</summary>
        public static JObject View(JObject f)
        {
            int id = Store.Int(f["ID"]), cat = Store.Int(f["CatalogID"]), ver = Store.Int(f["VersionNo"]);
            string name = Store.Str(f["FileName"]), affix = Store.Str(f["AffixID"]) ?? "", lockUser = Locked(f) ? Store.Str(f["LockUser"]) : "";
            string user = Store.Str(f["CreateUser"]) ?? "", path = PathOf(f);
            // A checked-out file (File_State 1) is held by its locker, else by its creator.
            string holder = lockUser.Length > 0 ? lockUser : user;
            JObject v = new JObject
            {
                ["ID"] = id, ["FileID"] = id, ["File_ID"] = id, ["FILE_ID"] = id, ["CatalogID"] = cat, ["Catalog_ID"] = cat, ["CATALOG_ID"] = cat,
                ["File_Name"] = name, ["FILE_NAME"] = name, ["FileName"] = name, ["FILENAME"] = name,
                ["VersionNo"] = ver, ["VERSION_NO"] = ver, ["Vers"] = ver, ["archversion"] = ver, ["AFFIXID"] = affix, ["AffixID"] = affix,
                ["FileAbstract"] = Store.Str(f["FileAbstract"]) ?? "", ["FileSize"] = Store.Str(f["FileSize"]) ?? "", ["FileType"] = Store.Str(f["FileType"]) ?? "",
                ["File_State"] = lockUser.Length > 0 ? 1 : 0, ["Status"] = Store.Int(f["Status"]), ["Locker"] = lockUser, ["LockUser"] = lockUser, ["IsLocked"] = lockUser.Length > 0 ? 1 : 0,
                ["AppVerifying"] = Store.Str(f["AppVerifying"]) ?? "0", ["DataTag"] = Store.Str(f["DataTag"]) ?? "",
                ["UserID"] = user, ["USER_ID"] = user, ["User_ID"] = holder, ["CreatedBy"] = user, ["createBy"] = user,
                ["UpdateTime"] = f["UpdateTime"], ["FileDate"] = f["UpdateTime"], ["WorkID"] = id, ["DrawType"] = Store.Str(f["DrawType"]) ?? "",
                ["NDTaskID"] = "", ["DOCUMENTTYPEID"] = "", ["File_FullPath"] = path, ["FILE_PATH"] = path, ["SPEC_NAME"] = "", ["FileCountInPage"] = 1,
                ["is_delete"] = Store.Int(f["Status"]) == 1 ? 0 : 1, ["BarCode"] = Store.Str(f["BarCode"]) ?? "", ["PlotAffixID"] = Store.Str(f["PlotAffixID"]) ?? "",
                ["eViewAffixID"] = Store.Str(f["eViewAffixID"]) ?? "", ["ViewPic"] = Store.Str(f["ViewPic"]) ?? "", ["PropertyInfo"] = Store.Str(f["PropertyInfo"]) ?? "",
                ["Description"] = Store.Str(f["Description"]) ?? "", ["RollBackFlag"] = Store.Int(f["RollBackFlag"]), ["proj_id"] = Store.Str(f["proj_id"]), ["PrjGuid"] = Store.Str(f["proj_id"]),
                ["CfType"] = Store.Int(f["CfType"]), ["BIMAffixid"] = "", ["SplitAffixID"] = "",
                ["FileGuid"] = id, ["LocalVersion"] = ver, ["ServerVersion"] = ver, ["LocalCatalogDir"] = user, ["SaveFileFolder"] = path,
                ["filepath"] = path, ["XrefDataID"] = Store.Int(f["XrefDataID"]), ["CheckDataID"] = f["CheckDataID"], ["file_id"] = id, ["file_ver_no"] = ver, ["user_id"] = holder, ["FileObjectId"] = id, ["FileRelativePath"] = path, ["FileVersionType"] = Store.Str(f["DrawType"]) ?? "",
                ["_ERRORCOUNT"] = 0, ["ATTR_NAME"] = "", ["ATTR_VALUE"] = "", ["__DrawType"] = Store.Str(f["DrawType"]) ?? "", ["__DrawRemark"] = "",
                ["DWFormat"] = name != null && name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? "0" : "",
                // Outside a flow the review-point submission (OnlineCheck) takes the file's check name and version from these.
                ["FlowStepID"] = name, ["FileProgressid"] = ver,
                // The drawing's ids as the frame properties' request sends them (@fileids, DwgProperties.cs:264).
                ["filedataname"] = id
            };
            return v;
        }

        /// <summary>The saved versions of a file and its current one, as version rows.</summary>
        static List<JObject> AllVersions(JObject f)
        {
            List<JObject> list = new List<JObject>();
            if (f == null) return list;
            int cur = Store.Int(f["VersionNo"]);
            foreach (JObject v in Versions.Where(v => Store.Same(v["FileID"], Store.Str(f["ID"])) && Store.Int(v["VersionNo"]) != cur)) list.Add(VersionRow(f, v));
            list.Add(VersionRow(f, f));
            return list;
        }

        static JObject VersionRow(JObject f, JObject v)
        {
            int ver = Store.Int(v["VersionNo"]);
            string affix = Store.Str(v["AffixID"]) ?? "", name = Store.Str(v["FileName"]) ?? Store.Str(f["FileName"]), user = Store.Str(v["UploadUser"] ?? v["UserID"]) ?? "";
            JObject sys = TransferApi.SysFile(affix), uploader = Store.T("users").Find("UserID", user);
            string md5 = sys != null ? Store.Str(sys["filehashId"]) : Store.Str(v["FileAbstract"]) ?? "";
            return new JObject
            {
                ["id"] = ver, ["UID_FILE"] = ver, ["FileID"] = Store.Int(f["ID"]), ["versionno"] = ver, ["VersionNo"] = ver, ["archversion"] = ver,
                ["affixid"] = affix, ["AffixID"] = affix, ["c_norName"] = name, ["FileName"] = name, ["FILENAME"] = name,
                ["fileExt"] = Path.GetExtension(name ?? ""), ["sys_filepath"] = sys != null ? Store.Str(sys["filepath"]) : "",
                ["filehashId"] = md5, ["FileAbstract"] = md5, ["FileSize"] = Store.Str(v["FileSize"]) ?? "",
                ["IsAdd"] = false, ["svBackFlag"] = "0", ["FileStatus"] = "0", ["src_archinfoid"] = "", ["src_versionno"] = "", ["snapshotNo"] = 0, ["basefullpath"] = "",
                ["UserID"] = user, ["UpdateTime"] = v["UpdateTime"], ["Description"] = Store.Str(v["Description"]) ?? "",
                ["_ID"] = ver, ["FILEPATH"] = PathOf(f), ["_STATE"] = 0, ["_pid"] = Store.Int(f["ID"]),
                ["主版本号"] = ver, ["文件名称"] = name, ["修改日期"] = v["UpdateTime"], ["备注"] = Store.Str(v["Description"]) ?? "",
                ["上传人"] = uploader != null ? Store.Str(uploader["UserName"]) : user
            };
        }

        static Reply AddFile(Req r)
        {
            JObject cat = CatalogApi.Find(r["CatalogID"]);
            string name = (r["FileName"] ?? "").Trim();
            if (cat == null) return Api.Fail("目录不存在: " + r["CatalogID"]);
            if (name.Length == 0) return Api.Fail("文件名称不能为空");
            int id = r.Int("FileID", 0);
            if (id > 0 && Files.Find("ID", id) != null) return Api.Fail("文件编号已存在: " + id);
            if (InCatalog(r["CatalogID"]).Any(f => Store.Same(f["FileName"], name))) return Api.Fail("文件已存在: " + name);
            if (id <= 0) id = Files.NextId("ID");
            string affix = r["ThumbAffixID"] ?? "";
            JObject sys = TransferApi.SysFile(affix);
            string user = r["CreateUser"] ?? r.UserID;
            Files.Add(new JObject
            {
                ["ID"] = id, ["CatalogID"] = Store.Int(cat["ID"]), ["proj_id"] = cat["proj_id"], ["FileName"] = name, ["FileType"] = r["FileType"] ?? Path.GetExtension(name),
                ["VersionNo"] = 0, ["AffixID"] = affix, ["FileAbstract"] = r["LayerState"] ?? (sys == null ? "" : Store.Str(sys["filehashId"])),
                ["FileSize"] = sys == null ? "" : Store.Str(sys["sys_filesize"]), ["Status"] = 1, ["AppVerifying"] = "0", ["LockUser"] = "", ["DataTag"] = "",
                ["CreateUser"] = user, ["ModifyUser"] = r["ModifyUser"] ?? user, ["UploadUser"] = r["UploadUser"] ?? user,
                ["CreateTime"] = Store.Now(), ["UpdateTime"] = Store.Now(), ["BarCode"] = r["BarCode"] ?? "", ["PlotAffixID"] = r["PlotAffixID"] ?? "",
                ["eViewAffixID"] = r["EviewAffixID"] ?? "", ["ViewPic"] = r["ViewThumbData"] ?? "", ["PropertyInfo"] = r["FileProperty"] ?? "",
                ["Description"] = "", ["DrawType"] = "", ["BizGuid"] = r["BizGuid"] ?? "", ["RollBackFlag"] = 0
            });
            Files.Save();
            return Api.Ok(id);
        }

        static Reply Rename(Req r)
        {
            JObject f = Find(r["File_id"]);
            string name = (r["File_name"] ?? "").Trim();
            if (f == null) return Api.Fail("文件不存在: " + r["File_id"]);
            if (name.Length == 0) return Api.Fail("文件名称不能为空");
            if (InCatalog(Store.Str(f["CatalogID"])).Any(x => x != f && Store.Same(x["FileName"], name))) return Api.Fail("文件已存在: " + name);
            f["FileName"] = name;
            f["UpdateTime"] = Store.Now();
            Files.Save();
            return Api.Ok(1);
        }

        /// <summary>Writes the sent columns into the file row named by fileid (or File_id; ToFileID: a copy linked to its From* file): lock, unlock, delete (Status 0), new version.</summary>
        static Reply Update(Req r)
        {
            if (r.Dt == null) return Api.Fail("UpdateFileInfo 缺少参数");
            string id = r.Get("fileid", "File_id", "ToFileID");
            JObject f = id == null ? null : Files.Find("ID", id);
            if (f == null) return Api.Fail("文件不存在: " + id);
            foreach (JProperty p in r.Dt.Properties())
            {
                string col = p.Name.TrimStart('@');
                if (string.Equals(col, "fileid", StringComparison.OrdinalIgnoreCase) || string.Equals(col, "File_id", StringComparison.OrdinalIgnoreCase) || col == "ToFileID") continue;
                // The importer's lock (SetImportFileLocker) names the lock user "locker".
                if (string.Equals(col, "locker", StringComparison.OrdinalIgnoreCase)) col = "LockUser";
                Files.Set(f, col, p.Value);
            }
            f["UpdateTime"] = Store.Now();
            Files.Save();
            return Api.Ok(1);
        }

        /// <summary>Keeps the file's current version in the history, before the row moves on to the next one.</summary>
        static Reply SaveVersion(Req r)
        {
            JObject f = Find(r["fileid"]);
            if (f == null) return Api.Fail("文件不存在: " + r["fileid"]);
            int ver = Store.Int(f["VersionNo"]);
            Versions.Rows.RemoveAll(v => Store.Same(v["FileID"], Store.Str(f["ID"])) && Store.Int(v["VersionNo"]) == ver);
            Versions.Add(new JObject
            {
                ["FileID"] = f["ID"], ["VersionNo"] = ver, ["AffixID"] = f["AffixID"], ["FileName"] = f["FileName"], ["FileAbstract"] = f["FileAbstract"],
                ["FileSize"] = f["FileSize"], ["UploadUser"] = f["UploadUser"], ["UpdateTime"] = f["UpdateTime"], ["Description"] = f["Description"]
            });
            Versions.Save();
            return Api.Ok(1);
        }

        static Reply Log(string table, JObject row, bool returnId)
        {
            Tbl t = Store.T(table);
            string idCol = returnId ? "LogID" : "ID";
            int id = t.NextId(idCol);
            row[idCol] = id;
            row["LogTime"] = Store.Now();
            t.Add(row);
            t.Save();
            return returnId ? Api.Rows(new[] { row }, new[] { "LogID" }) : Api.Ok(id);
        }
    }
}
