// Small working replacement of the product's document server: file transfer on FileService.asmx (header
// m=UploadFile as multipart or as consecutive raw chunks, GET m=Download) and UserAPI.ashx (file_download,
// data_file_id_get, post_file), the stored-file records by affixid, size and Base64 MD5 for the client's check,
// and the file-server lookup (none is configured unless the fileservers table names one).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class TransferApi
    {
        static Tbl SysFiles { get { return Store.T("sysfiles"); } }
        static readonly string[] SysCols = { "affixid", "c_norName", "filepath", "filehashId", "sys_filesize", "c_fileExt", "affixname", "CreateTime", "file_name", "file_type", "file_size", "file_attribute" };

        public static void Register()
        {
            Api.On("FileService.asmx|UploadFile", Upload);
            Api.On("FileService.asmx|Download", Download);
            Api.On("UserAPI.ashx|file_download", Download);
            Api.On("FileExists", r => Api.Ok(Stored(r["affixid"]) ? new FileInfo(Store.BlobPath(r["affixid"])).Length : 0L));
            Api.On("GetFileComputeFileAbstract", r => Api.Ok(Stored(r["affixid"]) ? Md5(File.ReadAllBytes(Store.BlobPath(r["affixid"]))) : null));
            // The disk panel reads the record as file_name, file_type (no dot) and file_size; its borrow reads file_attribute (none stored).
            Api.On("GetSysFileInfo", r =>
            {
                JObject s = SysFile(r["affixid"]);
                return Api.Rows(s == null ? new JObject[0] : new[] { new JObject(s) { ["file_name"] = s["c_norName"], ["file_type"] = (Store.Str(s["c_fileExt"]) ?? "").TrimStart('.'), ["file_size"] = s["sys_filesize"] } }, SysCols);
            });
            Api.On("GetSysFilePath", r => Api.Ok(Field(r["affixid"], "filepath")));
            Api.On("GetFileName", r => Api.Ok(Field(r["affixid"], "c_norName")));
            Api.On("GetFileType", r => Api.Ok(Field(r["affixid"], "c_fileExt")));
            Api.On("GetFileTime", r => Api.Ok(Field(r["affixid"], "CreateTime")));
            Api.On("data_file_id_get", r => Api.Ok(SysFiles.Where(s => Store.Same(s["filehashId"], r["fileabstract"]) && Store.Same(s["c_norName"], r["filename"]))
                .Select(s => s["affixid"]).FirstOrDefault()));
            Api.On("post_file", PostFile);
            Api.On("GetFileServerID", r =>
            {
                JObject p = Store.T("projects").Find("PrjGuid", r["project_id"]);
                return Api.Ok(p == null ? -1 : Store.Int(p["fileserver"], -1));
            });
            Api.On("GetFileServerUrl", r => Api.Ok(Store.T("fileservers").Where(s => Store.Same(s["fileserver"], r["fileserver"]) && Store.Same(s["net_type"], r["net_type"]))
                .Select(s => Store.Str(s["url"])).FirstOrDefault() ?? ""));
        }

        /// <summary>The stored-file record of an affixid, or null.</summary>
        public static JObject SysFile(string affixid)
        {
            return string.IsNullOrEmpty(affixid) ? null : SysFiles.Find("affixid", affixid);
        }

        /// <summary>Whether the bytes of the affixid are kept here.</summary>
        static bool Stored(string affixid) { return SysFile(affixid) != null && File.Exists(Store.BlobPath(affixid)); }

        static string Field(string affixid, string col) { JObject s = SysFile(affixid); return s == null ? null : Store.Str(s[col]); }

        internal static string Md5(byte[] data) { using (MD5 md5 = MD5.Create()) return Convert.ToBase64String(md5.ComputeHash(data)); }

        /// <summary>The reply the client's upload reads: {"Result", "IsMsg", "Msg"}.</summary>
        static Reply UploadReply(bool ok, string msg)
        {
            return Reply.Json(new JObject { ["Result"] = ok, ["IsMsg"] = !ok, ["Msg"] = msg ?? "" });
        }

        static Reply Upload(Req r)
        {
            string affixid = r["affixid"];
            if (string.IsNullOrEmpty(affixid)) return UploadReply(false, "缺少 affixid");
            byte[] data;
            string chunkName = r.Headers["my-filename"];
            if (chunkName != null)
            {
                // Files over 30 MiB come as consecutive raw bodies my-file-seed = 0..my-file-count-1.
                int seed = r.Int("my-file-seed", -1), count = r.Int("my-file-count", -1);
                if (seed < 0 || count <= 0 || seed >= count) return UploadReply(false, "分段参数不正确");
                File.WriteAllBytes(Store.ChunkPath(chunkName + "." + seed), r.Body ?? new byte[0]);
                string[] parts = Enumerable.Range(0, count).Select(i => Store.ChunkPath(chunkName + "." + i)).ToArray();
                if (!parts.All(File.Exists)) return UploadReply(true, null);
                using (FileStream fs = File.Create(Store.BlobPath(affixid)))
                {
                    foreach (string p in parts)
                    {
                        byte[] b = File.ReadAllBytes(p);
                        fs.Write(b, 0, b.Length);
                    }
                }
                foreach (string p in parts) File.Delete(p);
                data = File.ReadAllBytes(Store.BlobPath(affixid));
            }
            else
            {
                data = r.FileBytes ?? r.Body ?? new byte[0];
                if (data.Length == 0) return UploadReply(false, "上传的文件为空");
                File.WriteAllBytes(Store.BlobPath(affixid), data);
            }
            string name = r["SrcFileName"] ?? r.FileName ?? chunkName ?? affixid;
            Register(affixid, name, r["sys_filepath"], data.LongLength, Md5(data), r.UserID);
            Posted(r, affixid, name);
            SysFiles.Save();
            return UploadReply(true, null);
        }

        internal static void Register(string affixid, string name, string sysPath, long size, string md5, string user)
        {
            SysFiles.Rows.RemoveAll(s => Store.Same(s["affixid"], affixid));
            SysFiles.Add(new JObject
            {
                ["affixid"] = affixid, ["c_norName"] = name, ["filepath"] = sysPath ?? "", ["filehashId"] = md5, ["sys_filesize"] = size,
                ["c_fileExt"] = Path.GetExtension(name), ["affixname"] = name, ["UploadUser"] = user ?? "", ["CreateTime"] = Store.Now()
            });
        }

        /// <summary>Records which data row (dataId/pkeyValue, fkField/fkValue) a stored file was posted for.</summary>
        static void Posted(Req r, string affixid, string name)
        {
            Tbl t = Store.T("postedfiles");
            t.Add(new JObject
            {
                ["ID"] = t.NextId("ID"), ["affixid"] = affixid, ["SrcFileName"] = name, ["sys_filepath"] = r["sys_filepath"] ?? "",
                ["dataId"] = r["dataId"] ?? "", ["pdataId"] = r["pdataId"] ?? "", ["pkeyValue"] = r["pkeyValue"] ?? "",
                ["fkField"] = r["fkField"] ?? "", ["fkValue"] = r["fkValue"] ?? "", ["UserID"] = r.UserID ?? "", ["CreateTime"] = Store.Now()
            });
            t.Save();
        }

        static Reply Download(Req r)
        {
            if (!Stored(r["affixid"])) return new Reply { Status = 404, Type = "application/octet-stream" };
            return Reply.FromFile(Store.BlobPath(r["affixid"]));
        }

        /// <summary>
        /// After a skipped upload (Fileid: the same file is already stored) or one to a file server (FILES), the
        /// client posts the file here so that it is recorded for its data row.
        /// </summary>
        static Reply PostFile(Req r)
        {
            if (!string.IsNullOrEmpty(r["Fileid"]))
            {
                if (!Stored(r["Fileid"])) return Api.Fail("文件不存在: " + r["Fileid"]);
                Posted(r, r["Fileid"], r["SrcFileName"] ?? Field(r["Fileid"], "c_norName"));
                return Api.Ok(1);
            }
            if (string.IsNullOrEmpty(r["FILES"])) return Api.Fail("post_file 缺少 Fileid 或 FILES");
            int n = 0;
            foreach (JObject f in JArray.Parse(r["FILES"]).Children<JObject>())
            {
                string affixid = Store.Str(f["affixid"]);
                if (string.IsNullOrEmpty(affixid)) continue;
                if (SysFiles.Find("affixid", affixid) == null)
                {
                    // Bytes that went to another file server: the record keeps what the client says of them.
                    long size;
                    long.TryParse(Store.Str(f["filepath"]), out size);
                    SysFiles.Add(new JObject
                    {
                        ["affixid"] = affixid, ["c_norName"] = Store.Str(f["c_norName"]) ?? "", ["filepath"] = r["sys_filepath"] ?? "",
                        ["filehashId"] = Store.Str(f["fileabstract"]) ?? "", ["sys_filesize"] = size, ["c_fileExt"] = Path.GetExtension(Store.Str(f["c_norName"]) ?? ""),
                        ["affixname"] = Store.Str(f["c_norName"]) ?? "", ["UploadUser"] = r.UserID ?? "", ["CreateTime"] = Store.Now(), ["fileserver"] = Store.Int(f["fileserver"], -1)
                    });
                }
                Posted(r, affixid, Store.Str(f["c_norName"]));
                n++;
            }
            SysFiles.Save();
            return Api.Ok(n);
        }
    }
}
