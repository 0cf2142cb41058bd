// Small working replacement of the product's document server: the review points of Check/CheckService.asmx over table
// echeck_points (fw_echeck_points): a drawing's check list (GetDwgCheckList); and the whole queries (ReplaceWhere) that the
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
