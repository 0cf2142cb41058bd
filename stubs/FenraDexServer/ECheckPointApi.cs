// Small working replacement of the product's document server: the review points of Check/CheckService.asmx over table
// echeck_points (fw_echeck_points): a drawing's check list (GetDwgCheckList), the points of review layers (GetECheckPoints), a layer's submission (AddECheckSubmit); and the whole queries (ReplaceWhere) that the
// review-point callers send for a data model's table (OpenDataView over fw_echeck_points, bim_echeckrecords).
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class ECheckPointApi
    {
        static Tbl Points { get { return Store.T("echeck_points"); } }

        public static void Register()
        {
            // The drawing's live review points, oldest first.
            Api.On("GetDwgCheckList", r => Api.Rows(Points.Where(p => Store.Same(p["CheckFileID"], r["FileID"]) && Store.Int(p["IsDelete"]) == 0)
                .OrderBy(p => Store.Str(p["AddTime"])), new[] { "id", "LinkBlockName", "text", "Check_UserName", "AddTime", "yzBIM_ProofStatus" }));
            Api.On("AddECheckSubmit", AddSubmit);
            // The live points on the given review layers of a checked file (a marker block is named after its layer, "<layer>_<n>"), as the
            // submission reads them: BlockName, its layer as Check_UserName, its answer as Status, its step as wf_node_name.
            Api.On("GetECheckPoints", r =>
            {
                string[] layers = (r["SubmitLayers"] ?? "").Split(',');
                return Api.Rows(Points.Where(p => Store.Same(p["CheckFileID"], r["CheckFileID"]) && Store.Same(p["CheckFileName"], r["CheckFileName"]) && Store.Int(p["IsDelete"]) == 0)
                    .Select(p => new { p, layer = layers.FirstOrDefault(l => l.Length > 0 && (Store.Str(p["LinkBlockName"]) ?? "").StartsWith(l + "_")) }).Where(x => x.layer != null)
                    .Select(x => new JObject { ["id"] = x.p["id"], ["BlockName"] = x.p["LinkBlockName"], ["Check_UserName"] = x.layer, ["Status"] = Store.Int(x.p["yzBIM_ProofStatus"]), ["wf_node_name"] = x.p["ActivityName"] }),
                    new[] { "id", "BlockName", "Check_UserName", "Status", "wf_node_name" });
            });
        }

        /// <summary>A checker's submission of one review layer (its drawing uploaded as SubmitAffixid): a new round that its named points join.</summary>
        static Reply AddSubmit(Req r)
        {
            Tbl submits = Store.T("echeck_submits");
            int id = submits.NextId("Id");
            string[] names = (r["ECheckNames"] ?? "").Split(',');
            JObject[] points = Points.Where(p => Store.Same(p["CheckFileID"], r["CheckFileID"]) && Store.Int(p["IsDelete"]) == 0 && names.Contains(Store.Str(p["LinkBlockName"]))).ToArray();
            foreach (JObject p in points) p["SubmitId"] = id;
            submits.Add(new JObject { ["Id"] = id, ["CheckFileID"] = r.Int("CheckFileID", 0), ["CheckFileName"] = r["CheckFileName"] ?? "", ["CheckVersionNo"] = r.Int("CheckVersionNo", 0),
                ["workitemId"] = r.Int("workitemId", -1), ["SubmitLayer"] = r["SubmitLayer"] ?? "", ["SubmitUserID"] = r.UserID, ["SubmitUserName"] = Store.Str(r.User["UserName"]),
                ["SubmitTime"] = Store.Now(), ["SubmitRemark"] = r["SubmitRemark"] ?? "", ["SubmitAffixid"] = r["SubmitAffixid"] ?? "", ["ECheckNames"] = r["ECheckNames"] ?? "",
                ["PointCount"] = points.Length, ["ModifyStatus"] = 0, ["VerifyStatus"] = 0 });
            Points.Save();
            submits.Save();
            return Api.Ok(true);
        }

        /// <summary>
        /// The condition of a whole query over the model's table ("select * from T where C order by O", or C alone): its order replaces the
        /// model's; "T." before a column is dropped; a sub-select over a table that the server keeps no model of finds nothing.
        /// </summary>
        internal static string Where(JObject model, string sql, ref string order, out string modelWhere)
        {
            modelWhere = "";
            string table = Regex.Escape(Store.Str(model["Model"]["TableName"]));
            Match m = Regex.Match(sql, @"^select\s+.+?\s+from\s+" + table + @"\s*(?:where\s+(.*?))?\s*(?:order\s+by\s+(.+))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (m.Success)
            {
                sql = m.Groups[1].Value;
                if (m.Groups[2].Success) order = m.Groups[2].Value;
            }
            sql = Regex.Replace(sql, @"\b" + table + @"\.", "", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\w+\s+in\s*\(\s*select\s+\w+\s+from\s+(\w+)[^()]*\)", x => DataModelApi.Model(x.Groups[1].Value) == null ? "1=0" : x.Value, RegexOptions.IgnoreCase);
        }
    }
}
