// Small working replacement of the product's document server: the project jobs' pages and lists: a catalog's planning
// page (DataService.GetPlanningData, table planning), the short address of a web page (UserAPI GetShortUrl2, table
// shorturls) and the user's DS notify list (UserAPI GetUserNotifies, table usernotifies).
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class ProjectApi
    {
        public static void Register()
        {
            // A JSON text of the catalog's planning row; none: an empty answer.
            Api.On("DataService.GetPlanningData", r =>
            {
                JObject p = Store.T("planning").Find("catalogId", r["catalogId"]);
                return Api.Ok(p == null ? "" : p.ToString(Formatting.None));
            });
            // The long address kept under a new code; the client opens <Url>/<short_url>, read beside ok (no results).
            Api.On("GetShortUrl2", r =>
            {
                if (string.IsNullOrEmpty(r["url"])) return Api.Fail("缺少参数 url");
                string code = Guid.NewGuid().ToString("N").Substring(0, 10);
                Tbl t = Store.T("shorturls");
                t.Add(new JObject { ["code"] = code, ["url"] = r["url"], ["UserID"] = r.User["UserID"], ["CreateTime"] = Store.Now() });
                t.Save();
                return Reply.Json(new JObject { ["ok"] = true, ["short_url"] = "s/" + code });
            });
            // The user's notifications of one state, newest first, narrowed by the search text, one page.
            Api.On("GetUserNotifies", r =>
            {
                Tbl t = Store.T("usernotifies");
                string text = r["searchText"] ?? "";
                int size = Store.Int(r["pageSize"], 100);
                var rows = t.Where(n => Store.Same(n["UserID"], r.User["UserID"]) && Store.Same(n["NotifyType"], r["userNotifyType"])
                    && (text.Length == 0 || (Store.Str(n["NTContext"]) ?? "").Contains(text)))
                    .OrderByDescending(n => Store.Str(n["NTCreateTime"])).Skip(Store.Int(r["pageindex"]) * size).Take(size);
                return Api.RowsT(rows, Api.Cols(t).Concat(new[] { "NoteAffixDataTable" }).ToArray());
            });
        }
    }
}
