// Small working replacement of the product's document server: the session's background methods, i.e. the plug-in's
// upgrade (the files under upgrade/<ProductName>/ in the data folder, their download, the notes page named in the
// config, the upgrade log) and the usage monitor's records.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class SessionApi
    {
        public static void Register()
        {
            Api.On("GetUpgrateFileList", r =>
            {
                string dir = UpgradeDir(r["ProductName"]);
                if (!Directory.Exists(dir)) return Api.Ok(new JArray());
                return Api.Ok(new JArray(Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                    .Select(f => f.Substring(dir.Length + 1).Replace(Path.DirectorySeparatorChar, '\\'))));
            });
            Api.On("GetUpgrateFileData", r =>
            {
                string dir = UpgradeDir(r["ProductName"]);
                string path = Path.GetFullPath(Path.Combine(dir, (r["FileName"] ?? "").Replace('\\', Path.DirectorySeparatorChar)));
                if (!path.StartsWith(dir + Path.DirectorySeparatorChar) || !File.Exists(path))
                {
                    Reply missing = Api.Fail("升级文件不存在: " + r["FileName"]);
                    missing.Status = 404;
                    return missing;
                }
                return Reply.FromFile(path);
            });
            // The page that tells of a version's changes: the config row UPGRADE|<version>, none when it is not set.
            Api.On("DataService.GetUserShowUpgradeDataUrl", r => Api.Ok(Store.T("config")
                .Where(c => Store.Same(c["MODULE_NAME"], "UPGRADE") && Store.Same(c["PARAM_CODE"], r["bimVersion"])).Select(c => Store.Str(c["PARAM_VALUE"])).FirstOrDefault() ?? ""));
            Api.On("BIM.LogService.AddUpgradeLog", r => Add("upgradelogs", new JObject
            {
                ["UserID"] = r.UserID, ["hostname"] = r["hostname"] ?? "", ["cadname"] = r["cadname"] ?? "", ["currversion"] = r["currversion"] ?? "",
                ["newVersion"] = r["newVersion"] ?? "", ["logtext"] = r["logtext"] ?? ""
            }));
            Api.On("CenterRecord", r => Add("centerrecords", new JObject
            {
                ["UserID"] = r.UserID, ["AcadEXEName"] = r["AcadEXEName"] ?? "", ["Seconds"] = Store.Int(r["Seconds"]), ["LocalIp"] = r["LocalIp"] ?? "",
                ["ClientID"] = r["ClientID"] ?? "", ["FilePath"] = r["FilePath"] ?? "", ["Proj_id"] = r["Proj_id"] ?? ""
            }));
        }

        static string UpgradeDir(string product)
        {
            return Path.Combine(Store.Dir, "upgrade", Store.Safe(product));
        }

        static Reply Add(string table, JObject row)
        {
            Tbl t = Store.T(table);
            row["ID"] = t.NextId("ID");
            row["LogTime"] = Store.Now();
            t.Add(row);
            t.Save();
            return Api.Ok(true);
        }
    }
}
