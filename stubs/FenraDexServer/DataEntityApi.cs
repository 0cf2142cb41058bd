// Small working replacement of the product's document server: one record of a data model on DataModelHandler.ashx
// (OpenDataEntity1 by its key, OpenDataEntity2 by its row_guid) and the model's table and key names (GetTableName, GetPrimaryKey),
// over the models of table datamodels (DataModelApi).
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
            Api.On("GetTableName", r => Name(r, "TableName"));
            Api.On("GetPrimaryKey", r => Name(r, "PrimaryKey"));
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
