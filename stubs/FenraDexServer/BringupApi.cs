// Small working replacement of the product's document server: the one-key bring-up's and the components' methods (a
// copy's disabled flag, the drawings handed to a workflow) over the stored tables.
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class BringupApi
    {
        public static void Register()
        {
            // A file's disabled flag (DataUtility.UpdateFileDisabled), the column that UpdateFileInfo writes as "disabled".
            Api.On("ModifyDwgStatus", r =>
            {
                JObject f = FileApi.Files.Find("ID", r["fileid"]);
                if (f == null) return Api.Fail("文件不存在: " + r["fileid"]);
                FileApi.Files.Set(f, "disabled", Store.Int(r["disabled"]));
                FileApi.Files.Save();
                return Api.Ok(1);
            });
            // Whether a data model stands in table datamodels (DataService.ExistsDataModel): "1" or "0".
            Api.On("ExistsPermModel", r => Api.Ok(Store.T("datamodels").Find("DataID", r["dataId"]) == null ? "0" : "1"));
            // A drawing handed to a workflow's data entity (DataUtility.AddWfProcessFiles): a row of wfprocessfiles, not yet
            // in a running task; its id.
            Api.On("AddWfProcessFiles", r =>
            {
                Tbl t = Store.T("wfprocessfiles");
                JObject p = t.Add(new JObject
                {
                    ["ID"] = t.NextId("ID"), ["LinkFileID"] = r["linkfileid"], ["DATA_ID"] = r["dataEntity"], ["VersionNo"] = r["linkfileversionno"],
                    ["FileAbstract"] = r["linkfileabstract"], ["zip_affix_id"] = r["zipaffixid"], ["AffixID"] = r["zipaffixid"],
                    ["PltAffixID"] = r["pltaffixid"], ["FileName"] = r["filename"], ["FILE_STATE"] = "", ["SendUser"] = r["userid"], ["SendTime"] = Store.Now()
                });
                t.Save();
                return Api.Ok(p["ID"]);
            });
        }
    }
}
