// Small working replacement of the product's document server: sign-in and tokens (account.* on
// DataModelHandler.ashx), the org portal's YZServiceHelper.ashx (GetUserOrg, DesignSocketSF) and the
// sign-in and token refresh that EZBlobService's DataServiceClient posts (eService/eSignature).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class AccountApi
    {
        static Tbl Users { get { return Store.T("users"); } }
        static Tbl Tokens { get { return Store.T("tokens"); } }
        static Tbl Orgs { get { return Store.T("orgs"); } }

        public static void Register()
        {
            Api.Open("account.login", Login);
            Api.On("account.removetoken", r => RemoveTokens(t => Store.Same(t["token"], r["token"])));
            Api.On("account.removeothertokens", r => RemoveTokens(t => Store.Same(t["UserID"], r.UserID)
                && !Store.Same(t["token"], r.Get("BIMToken", "BIMngoauth"))));
            Api.On("account.get_activetokens", r => Api.Rows(Tokens.Where(t => Store.Same(t["UserID"], r.UserID)
                && !Store.Same(t["token"], r.Get("BIMToken", "BIMngoauth"))), new[] { "Pc_Netname", "Pc_Process_Id", "CreateTime" }));
            Api.On("GetUserName", r => Api.Ok(Store.Str((Users.Find("UserID", r["userid"]) ?? new JObject())["UserName"])));
            Api.On("CheckIsSysAdmin", r => Api.Ok(Store.Int(r.User["isadmin"])));

            Api.Open("YZ|GetUserOrg", r => Reply.Text(string.Join(",", Users
                .Where(u => Store.Same(u["account"], r["phonenum"]) || Store.Same(u["phone"], r["phonenum"]))
                .Select(u => Store.Str(u["orguid"])).Distinct())));
            Api.Open("YZ|DesignSocketSF", OrgNets);

            Api.Open("EZ|account.login", EzLogin);
            Api.Open("EZ|account.refreshtoken", EzRefresh);
        }

        /// <summary>The user whose token this is, or null when the token is unknown.</summary>
        public static JObject UserOfToken(string token)
        {
            if (string.IsNullOrEmpty(token)) return null;
            JObject t = Tokens.Find("token", token);
            return t == null ? null : Users.Find("UserID", Store.Str(t["UserID"]));
        }

        /// <summary>Checks account and password (and the org when one is given); returns the user or the refusal.</summary>
        static JObject Check(string account, string pwd, string orguid, out string message)
        {
            message = null;
            JObject u = Users.Find("account", (account ?? "").Trim());
            if (u == null || Store.Str(u["pwd"]) != (pwd ?? ""))
            {
                message = "用户名或密码错误！";
                return null;
            }
            if (!string.IsNullOrEmpty(orguid) && !Store.Same(u["orguid"], orguid.Trim()))
            {
                message = "该用户不属于组织 " + orguid.Trim();
                return null;
            }
            return u;
        }

        static string NewToken(JObject u, string kind, Req r)
        {
            string token = Guid.NewGuid().ToString("N");
            Tokens.Add(new JObject
            {
                ["token"] = token, ["UserID"] = u["UserID"], ["kind"] = kind,
                ["Pc_Netname"] = r["Pc_Netname"] ?? "", ["Pc_Process_Id"] = r["Pc_Process_Id"] ?? "",
                ["Server_URL"] = r["Server_URL"] ?? "", ["CadName"] = r["CadName"] ?? "", ["CreateTime"] = Store.Now()
            });
            Tokens.Save();
            return token;
        }

        static Reply Login(Req r)
        {
            string message;
            JObject u = Check(r["account"], r["pwd"], r["orguid"], out message);
            if (u == null) return Api.Fail(message);
            JObject org = Orgs.Find("orguid", Store.Str(u["orguid"])) ?? new JObject();
            JObject row = new JObject
            {
                ["token"] = NewToken(u, "cad", r),
                ["AppID"] = u["AppID"],
                ["UserID"] = u["UserID"],
                ["UserName"] = u["UserName"],
                ["provider"] = org["provider"] ?? "sqlserver",
                ["hidediskarch"] = org["hidediskarch"] ?? "no",
                ["ez_teams"] = u["ez_teams"] ?? "[]",
                ["isBaseVersion"] = org["isBaseVersion"] ?? "0"
            };
            return Api.Ok(new JObject { ["Table"] = new JArray(row) });
        }

        static Reply RemoveTokens(Func<JObject, bool> which)
        {
            int n = Tokens.Rows.RemoveAll(t => which(t));
            Tokens.Save();
            return Api.Ok(n);
        }

        /// <summary>The org's four network entries, as JSON with string values.</summary>
        static Reply OrgNets(Req r)
        {
            JObject org = Orgs.Find("orguid", (r["orguid"] ?? "").Trim());
            if (org == null) return Reply.Text("error: 组织不存在 " + r["orguid"]);
            JObject o = new JObject();
            foreach (string k in new[] { "servicenet", "publicnet", "foreignnet", "linenet" }) o[k] = Store.Str(org[k]) ?? "";
            return Reply.Json(o);
        }

        /// <summary>EZBlobService sign-in: account and pwd as fields (or in eParams); the value is the new token.</summary>
        static Reply EzLogin(Req r)
        {
            JObject ps = EzParams(r);
            string message;
            JObject u = Check(r["account"] ?? Store.Str(ps["account"]), r["pwd"] ?? Store.Str(ps["pwd"]), r["orguid"] ?? Store.Str(ps["orguid"]), out message);
            return u == null ? Api.EzFail(message) : Api.EzOk(NewToken(u, "ez", r));
        }

        /// <summary>EZBlobService token refresh: the token in eSignature is replaced by a new one.</summary>
        static Reply EzRefresh(Req r)
        {
            string old = r["eSignature"];
            JObject u = UserOfToken(old);
            if (u == null) return Api.EzFail("会话连接超时，请重新登录");
            Tokens.Rows.RemoveAll(t => Store.Same(t["token"], old));
            return Api.EzOk(NewToken(u, "ez", r));
        }

        /// <summary>The one row of eParams (ParameterCollection's INPUT table), names without the $OUTPUT suffix.</summary>
        static JObject EzParams(Req r)
        {
            JObject o = new JObject();
            string text = r.Form.ContainsKey("eParams") ? r.Form["eParams"] : null;
            if (string.IsNullOrEmpty(text)) return o;
            JToken t = JToken.Parse(text);
            if (t is JObject && t.First is JProperty && ((JProperty)t.First).Value is JArray) t = ((JProperty)t.First).Value; // {"INPUT":[...]}
            JObject row = (t is JArray ? t.FirstOrDefault() : t) as JObject;
            if (row != null) foreach (JProperty p in row.Properties()) o[p.Name.Replace("$OUTPUT", "")] = p.Value;
            return o;
        }
    }
}
