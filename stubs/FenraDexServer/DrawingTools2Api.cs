// Small working replacement of the product's document server: the drawing tools' methods (a drawing's xrefs, element
// prefixes and elements, a data model's primary key, the component flow, a copy's drawing type, the other specs) over the
// stored tables.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class DrawingTools2Api
    {
        public static void Register()
        {
            // The drawing's reference tree (DataUtility.GetXrefReferences): a row per link from table xrefs, the drawing's and
            // its references' in turn, with the referenced drawing's project path.
            Api.On("GetXRefs", r =>
            {
                var rows = new System.Collections.Generic.List<JObject>();
                var todo = new System.Collections.Generic.Queue<string>(new[] { r["fileid"] });
                var seen = new System.Collections.Generic.HashSet<string>();
                while (todo.Count > 0)
                {
                    string id = todo.Dequeue();
                    if (!seen.Add(id)) continue;
                    foreach (JObject x in Store.T("xrefs").Where(x => Store.Same(x["FileID"], id)))
                    {
                        JObject f = FileApi.Live().FirstOrDefault(y => Store.Same(y["ID"], Store.Str(x["XrefFileID"])));
                        if (f == null) continue;
                        rows.Add(new JObject { ["parentreffileid"] = Store.Int(id), ["xreffileid"] = f["ID"], ["refpath"] = FileApi.PathOf(f) });
                        todo.Enqueue(Store.Str(f["ID"]));
                    }
                }
                return Api.Rows(rows, new[] { "parentreffileid", "xreffileid", "refpath" });
            });

            // The org's element code prefixes and elements (DWAmount), and a data model's key column.
            Api.On("GetEpsBimElementPrefixs", r => OfOrg("epsbimprefixes", r));
            Api.On("GetEpsBimElements", r => OfOrg("epsbimelements", r));
            Api.On("GetPrimaryKey", r =>
            {
                JObject m = Store.T("datamodels").Find("DataID", r["dataId"]);
                return m == null ? Api.Fail("数据模型不存在: " + r["dataId"]) : Api.Ok(m["Model"]["PrimaryKey"]);
            });
            // The component flow of a menu (FrmSubmitComponent): table flowsettings, kind ComponentSet, as the other flows.
            Api.On("GetToComponentSetFlowAll", r => FormsApi.Flow("ComponentSet", r["MenuID"], new[] { "DataID", "FlowID", "IsCreateFlow",
                "CanEditCreateFlowOption", "CreateFlowChecked", "SopChecked", "MyNodeType", "ez_moduleid", "ez_formid", "biztype" }));
            // A submitted copy takes its source's drawing type.
            Api.On("CopyFileDrawType", r =>
            {
                JObject from = FileApi.Files.Find("ID", r["fromFileID"]), to = FileApi.Files.Find("ID", r["toFileID"]);
                if (from == null || to == null) return Api.Fail("文件不存在: " + (from == null ? r["fromFileID"] : r["toFileID"]));
                FileApi.Files.Set(to, "DrawType", from["DrawType"]);
                FileApi.Files.Save();
                return Api.Ok(true);
            });
            // The specs that a drawing hands its conditions to (FrmOneKeyBringup): every spec of echeck_specs but the
            // discipline of the drawing's catalog (the spec named in its catalog path), as the window's spec rows; a spec's
            // target folder (from_file_dataset_id) is its catalog in the drawing's area, file_ext empty (the name is made).
            // The bring-up with conditions (GetOrtherSpecs2) hands them to the same specs.
            foreach (string m in new[] { "GetOrtherSpecs", "GetOrtherSpecs2" }) Api.On(m, r =>
            {
                JObject c = CatalogApi.Find(r["catalogid"]);
                if (c == null) return Api.Fail("目录不存在: " + r["catalogid"]);
                string[] path = CatalogApi.PathOf(c).Split('\\');
                JObject root = CatalogApi.RootOf(c);
                Func<JToken, string> folder = n => CatalogApi.PathOf(CatalogApi.Descendants(Store.Int(root["ID"])).FirstOrDefault(x => Store.Same(x["CatalogName"], n)) ?? root);
                return Api.Rows(Store.T("echeck_specs").Where(sp => !path.Contains(Store.Str(sp["SpecName"]))).Select(sp => new JObject
                {
                    ["from_file_dataset_id"] = folder(sp["SpecName"]), ["file_ext"] = "", ["from_file_dataset_name"] = sp["SpecName"], ["from_file_filter_rule"] = sp["SpecCode"],
                    ["code"] = sp["SpecCode"], ["NAMEABBR"] = sp["SpecCode"], ["rule_id"] = "", ["rule_code"] = "", ["rule_desc"] = "",
                    ["base_suffix"] = "", ["entity_ids"] = "", ["csh_text"] = "", ["zip_affix_id"] = 0
                }), new[] { "from_file_dataset_id", "file_ext", "from_file_dataset_name", "from_file_filter_rule", "code", "NAMEABBR", "rule_id",
                    "rule_code", "rule_desc", "base_suffix", "entity_ids", "csh_text", "zip_affix_id" });
            });
        }

        static Reply OfOrg(string table, Req r)
        {
            Tbl t = Store.T(table);
            return Api.Rows(t.Where(x => Store.Same(x["orguid"], r["orguid"])), Api.Cols(t));
        }
    }
}
