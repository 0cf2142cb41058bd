// Small working replacement of the product's document server: the drawing tools' methods on DataModelHandler.ashx. The block
// template library of the make-block window (blocktemplates: GetAllBlockCorpName, GetAllBlockNames, GetBlockName,
// GetBlockTemplate, SaveBlockTemplateEx, DeleteDataBlockTemplate, CopyBlockTemplate, and the plug-in's block list com.bim.cad.getblocks; its parameter rows blocktemplateuses: GetUseTemplate,
// SaveBlockTemplateUse, DeleteBlockTemplateUse, and the plug-in's block properties com.bim.cad.render) and the server's fonts (sysfonts: GetServerSysFonts on SignService.asmx).
// The drawing directory's templates (dwgdirviews: ALIAS_D_COL_TER_CAD_VIEW; their specs dwgdirspecs: ..._SPEC) and the
// chosen drawings of a catalog (GetDrawings4EditFrameProperties over the files table). The report sheet's data model of a
// catalog (sheetfiletypes: GetNewSheetFileInfo).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class DrawingToolsApi
    {
        static Tbl Blocks { get { return Store.T("blocktemplates"); } }
        static Tbl Uses { get { return Store.T("blocktemplateuses"); } }

        /// <summary>The save's parameter names that the window reads back under another name.</summary>
        static readonly Dictionary<string, string> SavedAs = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
        {
            { "BlockTitle", "blockTitle" }, { "productcorp", "productCorp" }, { "productline", "productLine" }, { "producttype", "productType" },
            { "BlockName", "blockName" }, { "CADFileName", "fileName" }
        };

        public static void Register()
        {
            Api.On("ALIAS_D_COL_TER_CAD_VIEW", r => Api.Rows(Store.T("dwgdirviews").Rows, Api.Cols(Store.T("dwgdirviews"))));
            Api.On("ALIAS_D_COL_TER_CAD_VIEW_SPEC", r => Api.Rows(Store.T("dwgdirspecs").Where(v => Store.Same(v["VIEW_NAME"], r["VIEW_NAME"])), Api.Cols(Store.T("dwgdirspecs"))));
            Api.On("GetDrawings4EditFrameProperties", r =>
            {
                string[] ids = (r["allFiles"] ?? "").Split(',');
                return Api.Rows(Store.T("files").Where(f => Store.Same(f["CatalogID"], r["catalogid"]) && ids.Contains(Store.Str(f["ID"]))), Api.Cols(Store.T("files")));
            });
            Api.On("GetNewSheetFileInfo", r => Api.Rows(Store.T("sheetfiletypes").Where(t => Store.Same(t["CatalogID"], r["catalogid"])), new[] { "ObjectId" }));
            Api.On("GetServerSysFonts", r => Api.RowsT(Store.T("sysfonts").Rows, new[] { "fontDisplayName", "fontname" }));
            Api.On("GetAllBlockCorpName", r => Api.RowsT(Blocks.Rows.OrderBy(b => Store.Int(b["sortNum"])), Api.Cols(Blocks)));
            // The plug-in's block list: block_type is the template's product type (1–3: catalogue blocks).
            Api.On("com.bim.cad.getblocks", r => Api.RowsT(Blocks.Rows.Select(b => new JObject
            {
                ["block_name"] = b["blockName"], ["block_type"] = Store.Int(b["productType"]), ["block_note"] = b["blockTitle"], ["block_content"] = b["config"],
                ["blockName"] = b["blockName"], ["blockTitle"] = b["blockTitle"], ["ExtraKey"] = b["rownumber"]
            }), new[] { "block_name", "block_type", "block_note", "block_content", "blockName", "blockTitle", "ExtraKey" }));
            // The blocks' properties (com.bim.cad.render): a template's parameter rows, keyed as its block (ExtraKey).
            Api.On("com.bim.cad.render", r => Api.RowsT(Uses.Rows.Select(u => new JObject
            {
                ["ExtraKey"] = u["useBlockTemplateID"], ["RET_ATTR_NAME"] = u["useBlockName"], ["RET_ATTR_CAPTION"] = u["ctrlText"]
            }), new[] { "ExtraKey", "RET_ATTR_NAME", "RET_ATTR_CAPTION" }));
            Api.On("GetAllBlockNames", r => Api.RowsT(Blocks.Rows, new[] { "blockName", "blockTitle", "fileName" }));
            Api.On("GetBlockName", r =>
            {
                JObject b = Blocks.Find("blockName", r["block_name"]);
                return Api.Ok(b == null ? null : b["rownumber"]);
            });
            Api.On("GetBlockTemplate", r => Api.RowsT(Blocks.Where(b => Store.Same(b["rownumber"], r["rownumber"])).Select(b => new JObject(b) { ["spaceHeight"] = Space(b) }),
                Api.Cols(Blocks).Concat(new[] { "spaceHeight" }).ToArray()));
            // 生成加长块: the template copied under the new title and block name, with its parameter rows.
            Api.On("DataService.CopyBlockTemplate", r =>
            {
                JObject from = Blocks.Find("rownumber", r["templateid"]);
                if (from == null) return Api.Rows(new JObject[0], Api.Cols(Blocks));
                JObject copy = Blocks.Add(new JObject(from) { ["rownumber"] = Blocks.NextId("rownumber"), ["blockTitle"] = r["templateName"], ["blockName"] = r["blockName"] });
                foreach (JObject u in Uses.Where(u => Store.Same(u["useBlockTemplateID"], from["rownumber"])).ToList())
                    Uses.Add(new JObject(u) { ["useDefineID"] = Uses.NextId("useDefineID"), ["useBlockTemplateID"] = copy["rownumber"] });
                Blocks.Save();
                Uses.Save();
                return Api.Rows(new[] { copy }, Api.Cols(Blocks));
            });
            Api.On("SaveBlockTemplateEx", r => Api.Ok(Save(Blocks, "rownumber", r, r.Flag("forceUpdate"), SavedAs)));
            Api.On("DeleteDataBlockTemplate", r =>
            {
                Blocks.Rows.RemoveAll(b => Store.Same(b["rownumber"], r["templatenumber"]));
                Uses.Rows.RemoveAll(u => Store.Same(u["useBlockTemplateID"], r["templatenumber"]));
                Blocks.Save();
                Uses.Save();
                return Api.Ok();
            });
            Api.On("GetUseTemplate", r => Api.RowsT(Uses.Where(u => Store.Same(u["useBlockTemplateID"], r["TemplateID"])), Api.Cols(Uses)));
            Api.On("SaveBlockTemplateUse", r => Api.Ok(Save(Uses, "useDefineID", r, r.Flag("forceUpdate"), null)));
            Api.On("DeleteBlockTemplateUse", r =>
            {
                Uses.Rows.RemoveAll(u => Store.Same(u["useDefineID"], r["useDefineID"]));
                Uses.Save();
                return Api.Ok();
            });
        }

        /// <summary>A template's spacing area (the lengthening's source): the one its parameter rows define.</summary>
        static string Space(JObject b)
        {
            return Uses.Where(u => Store.Same(u["useBlockTemplateID"], b["rownumber"])).Select(u => Store.Str(u["spaceHeight"])).FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? "";
        }

        /// <summary>Inserts (new id) or updates the row of the `datatable` parameters; returns its id, 0 when the row to update is gone.</summary>
        static int Save(Tbl t, string key, Req r, bool insert, Dictionary<string, string> names)
        {
            JObject row = insert ? t.Add(new JObject { [key] = t.NextId(key) }) : t.Find(key, r[key]);
            if (row == null) return 0;
            foreach (JProperty p in r.Dt.Properties())
            {
                string name = p.Name.TrimStart('@').Replace("$!", "");
                if (string.Equals(name, key, System.StringComparison.OrdinalIgnoreCase)) continue;
                string col;
                t.Set(row, names != null && names.TryGetValue(name, out col) ? col : name, p.Value);
            }
            t.Save();
            return Store.Int(row[key]);
        }
    }
}
