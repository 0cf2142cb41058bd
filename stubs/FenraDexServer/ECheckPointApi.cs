// Small working replacement of the product's document server: the review points of Check/CheckService.asmx over table
// echeck_points (fw_echeck_points): a drawing's check list (GetDwgCheckList), the points of review layers (GetECheckPoints), a layer's submission (AddECheckSubmit), a file's submissions (GetECheckSubmits, GetECheckSubmits2), a work item's step (GetWfTask); and the whole queries (ReplaceWhere) that the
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
            // A file's submissions, newest first (the work item's only when Id is given; by the designer's/checker's status when given), as FrmESubmits
            // and the layer import read them (a submission copies no template: no SYSTEMID): the reviewer's layer and name, remark, time, the uploaded layer drawing (file_name) and the round (record_id).
            Api.On("GetECheckSubmits", r => Api.Rows(Store.T("echeck_submits").Where(s => Store.Same(s["CheckFileID"], r["WorkFileId"])
                && (r["Id"] == null || Store.Same(s["workitemId"], r["Id"])) && (r["ModifyStatus"] == null || Store.Same(s["ModifyStatus"], r["ModifyStatus"]))
                && (r["VerifyStatus"] == null || Store.Same(s["VerifyStatus"], r["VerifyStatus"]))).OrderByDescending(s => Store.Int(s["Id"])).Select(s => new JObject
                {
                    ["CheckHandoverId"] = s["Id"], ["DSFCheckHandoverId"] = s["Id"], ["record_id"] = s["Id"], ["Remark"] = s["SubmitLayer"], ["FullName"] = s["SubmitUserName"],
                    ["RequestInfo"] = s["SubmitRemark"], ["CheckContent"] = s["SubmitRemark"], ["PutForwardTime"] = s["SubmitTime"], ["ReceiptTime"] = s["SubmitTime"],
                    ["AnnotationStatus"] = s["ModifyStatus"], ["HonoraryStatus"] = s["VerifyStatus"], ["Colspec"] = "", ["Colaxis"] = 0,
                    ["file_name"] = s["SubmitAffixid"], ["Paper_System"] = s["SubmitUserName"], ["Check_UserName"] = s["SubmitUserName"], ["FA_ID"] = s["workitemId"], ["_sourcetablename"] = "", ["SYSTEMID"] = ""
                }), new[] { "CheckHandoverId", "DSFCheckHandoverId", "record_id", "Remark", "FullName", "RequestInfo", "CheckContent", "PutForwardTime", "ReceiptTime",
                    "AnnotationStatus", "HonoraryStatus", "Colspec", "Colaxis", "file_name", "Paper_System", "Check_UserName", "FA_ID", "_sourcetablename", "SYSTEMID" }));
            // The submissions on the given files (submitIds), as the layer import reads them: the file and the reviewer's layer.
            Api.On("GetECheckSubmits2", r => Api.Rows(Store.T("echeck_submits").Where(s => (r["submitIds"] ?? "").Split(',').Contains(Store.Str(s["CheckFileID"])))
                .Select(s => new JObject { ["Id"] = s["Id"], ["file_id"] = s["CheckFileID"], ["Check_UserName"] = s["SubmitLayer"] }), new[] { "Id", "file_id", "Check_UserName" }));
            // A work item's step (its process file's task; none outside a flow), for the colour of an imported review layer.
            Api.On("GetWfTask", r => Api.Rows(Store.T("wfprocessfiles").Where(p => Store.Same(p["workitemid"], r["TaskID"]))
                .Select(p => new JObject { ["ActivityID"] = p["TaskName"], ["ActivityName"] = p["TaskName"] }), new[] { "ActivityID", "ActivityName" }));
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
