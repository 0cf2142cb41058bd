// Small working replacement of the product's document server: the title-block (图框/图签) templates that the insert-block
// window reads on DataModelHandler.ashx: FUNCODE_CADMENU_CADJTWORKFLOWDIC_SEL (the template tree), ..._CADJTTEMPLATE_SEL
// (one template; fileUrl = affixid of its CAD file, the newest stored file of its CADFileName, uploaded as a block template
// is), ..._CADJTTEMPLATEDETAIL_SEL (its attribute rows) and ..._CADJTTEMPLATEDETAILDEFAULTVALUE_SEL (its default values),
// over the tables cadjt_templates, cadjt_details and cadjt_defaults.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class BlockApi
    {
        static Tbl Templates { get { return Store.T("cadjt_templates"); } }
        static Tbl Details { get { return Store.T("cadjt_details"); } }
        static Tbl Defaults { get { return Store.T("cadjt_defaults"); } }

        static readonly string[] TreeCols = { "cateogry", "desingn_phase", "sysmlinecount", "spno", "title", "status" };
        static readonly string[] TemplateCols = { "templateID", "templateNumber", "templateName", "designMan", "ManagePercent", "fileUrl",
            "extents", "direction", "blockName", "displayVersion", "Required", "DicDataFilter" };
        static readonly string[] DefaultCols = { "PropertyEN", "PropertyName", "PropertyValue", "Required", "MapType", "DicDataFilter", "EditType", "DicDataID",
            "DicValueMember", "DicDisplayMember" };

        public static void Register()
        {
            Api.On("FUNCODE_CADMENU_CADJTWORKFLOWDIC_SEL", r => Api.Rows(Templates.Rows, TreeCols));
            Api.On("FUNCODE_CADMENU_CADJTTEMPLATE_SEL", r =>
            {
                JObject t = Templates.Find("templateID", r["templateID"]);
                if (t == null) return Api.Rows(new JObject[0], TemplateCols);
                JObject row = (JObject)t.DeepClone();
                row["fileUrl"] = Store.T("sysfiles").Where(s => Store.Same(s["c_norName"], t["CADFileName"]))
                    .OrderBy(s => Store.Str(s["CreateTime"])).Select(s => s["affixid"]).LastOrDefault() ?? "";
                return Api.Rows(new[] { row }, TemplateCols);
            });
            Api.On("FUNCODE_CADMENU_CADJTTEMPLATEDETAIL_SEL", r =>
            {
                // The value each row writes into the block (its ColumnName_ValueField) starts as the template's default value.
                JObject[] rows = Details.Where(d => Store.Same(d["templateID"], r["templateID"])).Select(d => (JObject)d.DeepClone()).ToArray();
                foreach (JObject d in rows)
                {
                    JObject def = Defaults.Where(v => Store.Same(v["templateID"], d["templateID"]) && Store.Same(v["PropertyEN"], d["PropertyEN"])).FirstOrDefault();
                    if (def != null && !string.IsNullOrEmpty(Store.Str(d["ColumnName_ValueField"]))) d[Store.Str(d["ColumnName_ValueField"])] = def["PropertyValue"];
                }
                return Api.Rows(rows, Api.Cols(Details).Where(c => c != "templateID").ToArray());
            });
            Api.On("FUNCODE_CADMENU_CADJTTEMPLATEDETAILDEFAULTVALUE_SEL", r => Api.Rows(Defaults.Where(d => Store.Same(d["templateID"], r["TemplateID"])
                && (string.IsNullOrEmpty(Store.Str(d["Proj_id"])) || Store.Same(d["Proj_id"], r["Proj_id"]))), DefaultCols));
        }
    }
}
