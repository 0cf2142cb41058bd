// Small working replacement of the product's document server: one record of a data model on DataModelHandler.ashx
// (OpenDataEntity1 by its key, OpenDataEntity2 by its row_guid), a detail model's rows under a master row (OpenDataView1, by the
// master model's Details: DetailColumns holds the master's key), the model's table name (GetTableName), the detail's link to its master
// (GetForeignKey) and its title column (GetTitleField), over the models of table datamodels (DataModelApi); and the archive borrow requests of FrmArchBorrow2 (table archborrowflows).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class DataEntityApi
    {
        public static void Register()
        {
            Api.On("OpenDataEntity1", r => Entity(r, m => Store.Str(m["Model"]["PrimaryKey"]), r["keyValue"]));
            Api.On("OpenDataEntity2", r => Entity(r, m => "row_guid", r["row_guid"]));
            Api.On("OpenDataView1", r =>
            {
                JObject m = DataModelApi.Model(r["dataId"]), pm = DataModelApi.Model(r["pdataId"]);
                if (m == null || pm == null) return Api.Fail("数据模型不存在: " + r["dataId"] + " " + r["pdataId"]);
                JToken detail = (pm["Model"]["Details"] ?? new JArray()).FirstOrDefault(d => Store.Same(d["DataID"], r["dataId"]));
                if (detail == null) return Api.Fail("不是明细模型: " + r["dataId"]);
                Tbl t = Store.T(Store.Str(m["Table"]));
                return Api.Rows(t.Where(x => Store.Same(x[Store.Str(detail["DetailColumns"])], r["pkeyValue"])), Api.Cols(t));
            });
            Api.On("DataService.CreateArchBorrowFlow", r =>
            {
                Tbl flows = Store.T("archborrowflows");
                int id = flows.NextId("id");
                flows.Add(new JObject { ["id"] = id, ["dataid"] = r["dataid"], ["pdms_pfids"] = r["pdms_pfids"], ["eps_fileids"] = r["eps_fileids"], ["UserID"] = r.UserID, ["CreateTime"] = Store.Now() });
                flows.Save();
                return Api.Ok(id);
            });
            Api.On("GetTableName", r => Name(r, "TableName"));
            // A detail model's link to its master (the design tree's page nodes): the master's column and the detail's, from the master's Details.
            Api.On("GetForeignKey", r =>
            {
                JObject pm = DataModelApi.Model(r["pdataId"]);
                JToken detail = pm == null ? null : (pm["Model"]["Details"] ?? new JArray()).FirstOrDefault(d => Store.Same(d["DataID"], r["dataId"]));
                if (detail == null) return Api.Fail("不是明细模型: " + r["pdataId"] + " " + r["dataId"]);
                return Reply.Json(new JObject { ["ok"] = true, ["masterField"] = detail["MasterColumns"], ["detailField"] = detail["DetailColumns"] });
            });
            // The model's title column (its row's TitleField), or none.
            Api.On("GetTitleField", r =>
            {
                JObject m = DataModelApi.Model(r["dataId"]);
                return m == null ? Api.Fail("数据模型不存在: " + r["dataId"]) : Api.Ok(m["TitleField"]);
            });
        }

        static Reply Entity(Req r, System.Func<JObject, string> column, string value)
        {
            JObject m = DataModelApi.Model(r["dataId"]);
            if (m == null) return Api.Fail("数据模型不存在: " + r["dataId"]);
            Tbl t = Store.T(Store.Str(m["Table"]));
            return Api.Rows(t.Where(x => Store.Same(x[column(m)], value)), Api.Cols(t));
        }

        static Reply Name(Req r, string name)
        {
            JObject m = DataModelApi.Model(r["dataId"]);
            return m == null ? Api.Fail("数据模型不存在: " + r["dataId"]) : Api.Ok(m["Model"][name]);
        }
    }
}
