// Small working replacement of the product's document server: the review-point dictionaries of Check/CheckService.asmx
// (disciplines, sheet categories = plates, check types, check items): lists, add/edit/delete/sort and new item codes; the review
// points' rounds (GetCurrSubmitID, CheckECheckSubmitStatus over the points of data model 1501826481221) and their log.
// Each list answers under every column name that its readers in the plug-in use.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class CheckApi
    {
        static Tbl Items { get { return Store.T("echeck_items"); } }

        /// <summary>Plates as CheckService (DicID/DicName), UCCheckItems (PlateID/Name), FrmCheckItems (Plate_ID/Plate_Name) and FrmUpdateItem (ItemID/Name) read them.</summary>
        static readonly string[] PlateCols = { "DicID", "DicName", "SortNum", "PlateID", "Plate_ID", "ItemID", "Plate_Name", "Name" };
        /// <summary>Types as FrmCheckItems (Type_ID/Type_Name) and FrmUpdateItem (ItemID/Name) read them.</summary>
        static readonly string[] TypeCols = { "DicID", "DicName", "SortNum", "Type_ID", "ItemID", "Type_Name", "Name" };
        /// <summary>Items as the local filter (SpecID, PlateID, ErrorText, ECheckCode), UCCheckItems (ItemID, ItemName, OrderNum, PlateName) and FrmCheckItems (Check_*, Type_ID, Plate_ID) read them.</summary>
        static readonly string[] ItemCols = { "ID", "SpecID", "TypeID", "PlateID", "ECheckCode", "ErrorText", "SortNum", "UserID",
            "ItemID", "Check_ID", "ItemCode", "Check_Code", "ItemName", "Check_Text", "OrderNum", "Type_ID", "Plate_ID", "PlateName" };

        public static void Register()
        {
            Api.On("GetSpecList", r => Api.Rows(Store.T("echeck_specs").Rows, Api.Cols(Store.T("echeck_specs"))));
            Api.On("GetPlateList", r => Api.Rows(Dic("echeck_plates").Rows.OrderBy(d => Store.Int(d["SortNum"])).Select(DicView), PlateCols));
            Api.On("GetTypeList", r => Api.Rows(Dic("echeck_types").Rows.OrderBy(d => Store.Int(d["SortNum"])).Select(DicView), TypeCols));
            Api.On("AddPlateItem", r => AddDic("echeck_plates", r));
            Api.On("AddTypeItem", r => AddDic("echeck_types", r));
            Api.On("UpdatePlateItem", r => UpdateDic("echeck_plates", r));
            Api.On("UpdateTypeItem", r => UpdateDic("echeck_types", r));
            Api.On("DeletePlateItem", r => DeleteDic("echeck_plates", r));
            Api.On("DeleteTypeItem", r => DeleteDic("echeck_types", r));
            Api.On("SortPlateItems", r => Sort(Dic("echeck_plates"), "DicID", r["Ids"]));
            Api.On("SortTypeItems", r => Sort(Dic("echeck_types"), "DicID", r["Ids"]));

            Api.On("GetECheckItems", r =>
            {
                int spec = r.Int("_specid"), plate = r.Int("_plateid");
                string key = r["_searchkey"], user = r["_userid"];
                return Api.Rows(Items.Where(i => (spec <= 0 || Store.Int(i["SpecID"]) == spec)
                    && (plate <= 0 || Store.Int(i["PlateID"]) == 0 || Store.Int(i["PlateID"]) == plate)
                    && (string.IsNullOrEmpty(key) || (Store.Str(i["ErrorText"]) + " " + Store.Str(i["ECheckCode"])).IndexOf(key.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                    && Store.Same(i["UserID"], user ?? "")).OrderBy(i => Store.Int(i["SortNum"])).Select(ItemView), ItemCols);
            });
            Api.On("GetECheckItem", r => Api.Rows(Items.Where(i => Store.Int(i["ID"]) == r.Int("_checkitemid")).Select(ItemView), ItemCols));
            Api.On("AddECheckItem", r =>
            {
                JObject i = Items.Add(new JObject { ["ID"] = Items.NextId("ID"), ["UserID"] = r["_userid"] ?? "", ["SortNum"] = r.Int("_sortnum", 0) });
                Fill(i, r);
                Items.Save();
                return Api.Ok(i["ID"]);
            });
            Api.On("UpdateECheckItem", r =>
            {
                JObject i = Items.Find("ID", r.Int("_id"));
                if (i == null) return Api.Fail("审查条目不存在: " + r["_id"]);
                Fill(i, r);
                Items.Save();
                return Api.Ok(1);
            });
            Api.On("DeleteECheckItem", r =>
            {
                Items.Rows.RemoveAll(i => Store.Int(i["ID"]) == r.Int("_id"));
                Items.Save();
                return Api.Ok(1);
            });
            Api.On("SortECheckItems", r => Sort(Items, "ID", r["Ids"]));
            // The next free number of the discipline's code, e.g. JZ-003 after JZ-002.
            Api.On("NewECheckCode", r =>
            {
                string prefix = (r["_speccode"] ?? "") + "-";
                int last = Items.Where(i => Store.Str(i["ECheckCode"]) != null && Store.Str(i["ECheckCode"]).StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    .Select(i => Store.Int(Store.Str(i["ECheckCode"]).Substring(prefix.Length))).DefaultIfEmpty(0).Max();
                return Api.Ok(prefix + (last + 1).ToString("000"));
            });
            RegisterPoints();
        }

        static Tbl Points { get { return Store.T("echeck_points"); } }
        static Tbl Submits { get { return Store.T("echeck_submits"); } }

        static void RegisterPoints()
        {
            // The checker's open round on this version of the file (none yet: an empty table, the client then stores no SubmitId).
            Api.On("GetCurrSubmitID", r => Api.RowsT(Submits.Where(s => Store.Same(s["CheckFileID"], r["CheckFileID"]) && Store.Same(s["CheckFileName"], r["CheckFileName"])
                && Store.Same(s["SubmitLayer"], r["CheckLayer"]) && Store.Same(s["CheckVersionNo"], r["CheckVersionNo"]) && Store.Same(s["workitemId"], r["workitemId"])
                && Store.Int(s["VerifyStatus"]) == 0).OrderByDescending(s => Store.Int(s["Id"])), Api.Cols(Submits)));
            // A round counts its live points; it is answered (ModifyStatus 1) once the designer has answered every one of them.
            Api.On("CheckECheckSubmitStatus", r =>
            {
                JObject s = Submits.Find("Id", r["SubmitId"]);
                if (s == null) return Api.Ok(0);
                JObject[] points = Points.Where(p => Store.Same(p["SubmitId"], r["SubmitId"]) && Store.Int(p["IsDelete"]) == 0).ToArray();
                s["PointCount"] = points.Length;
                s["ModifyStatus"] = points.Length > 0 && points.All(p => Store.Int(p["yzBIM_ProofStatus"]) > 0) ? 1 : 0;
                Submits.Save();
                return Api.Ok(1);
            });
            // The user's main discipline: the one whose chargers list the user, else none.
            Api.On("DataService.GetUserMainSpec", r => Api.Ok(Store.Str(Store.T("echeck_specs").Where(sp => (Store.Str(sp["ChargerIDs"]) ?? "").Split(',')
                .Contains(r["userid"] ?? "")).Select(sp => sp["SpecName"]).FirstOrDefault()) ?? ""));
            Api.On("AddECheckLog", r =>
            {
                Tbl logs = Store.T("echeck_logs");
                logs.Add(new JObject { ["ID"] = logs.NextId("ID"), ["CheckFileID"] = r.Int("CheckFileID", 0), ["LinkFileName"] = r["LinkFileName"] ?? "",
                    ["LinkBlockName"] = r["LinkBlockName"] ?? "", ["LogText"] = r["LogText"] ?? "", ["LogType"] = r["LogType"] ?? "", ["UserID"] = r.UserID, ["LogTime"] = Store.Now() });
                logs.Save();
                return Api.Ok(true);
            });
        }

        static Tbl Dic(string name) { return Store.T(name); }

        static JObject DicView(JObject d)
        {
            JToken id = d["DicID"], name = d["DicName"];
            return new JObject
            {
                ["DicID"] = id, ["DicName"] = name, ["SortNum"] = d["SortNum"], ["PlateID"] = id, ["Plate_ID"] = id, ["Type_ID"] = id, ["ItemID"] = id,
                ["Plate_Name"] = name, ["Type_Name"] = name, ["Name"] = name
            };
        }

        static JObject ItemView(JObject i)
        {
            JObject v = (JObject)i.DeepClone();
            JObject plate = Store.T("echeck_plates").Find("DicID", Store.Int(i["PlateID"]));
            v["ItemID"] = v["Check_ID"] = i["ID"];
            v["ItemCode"] = v["Check_Code"] = i["ECheckCode"];
            v["ItemName"] = v["Check_Text"] = i["ErrorText"];
            v["OrderNum"] = i["SortNum"];
            v["Type_ID"] = i["TypeID"];
            v["Plate_ID"] = i["PlateID"];
            v["PlateName"] = plate == null ? "" : plate["DicName"];
            return v;
        }

        /// <summary>An item's fields from the `datatable` row; an item sent without a plate belongs to none (0).</summary>
        static void Fill(JObject i, Req r)
        {
            i["SpecID"] = r.Int("_specid", 0);
            i["TypeID"] = r.Int("_typeid", 0);
            i["PlateID"] = Math.Max(0, r.Int("_plateid", 0));
            i["ECheckCode"] = r["_code"] ?? "";
            i["ErrorText"] = r["_text"] ?? "";
        }

        static Reply AddDic(string table, Req r)
        {
            Tbl t = Dic(table);
            if (string.IsNullOrEmpty(r["DicName"])) return Api.Fail("名称不能为空");
            t.Add(new JObject { ["DicID"] = t.NextId("DicID"), ["DicName"] = r["DicName"], ["SortNum"] = t.Rows.Select(d => Store.Int(d["SortNum"])).DefaultIfEmpty(0).Max() + 1 });
            t.Save();
            return Api.Ok(true);
        }

        static Reply UpdateDic(string table, Req r)
        {
            Tbl t = Dic(table);
            JObject d = t.Find("DicID", r["DicID"]);
            if (d == null) return Api.Fail("字典项不存在: " + r["DicID"]);
            d["DicName"] = r["DicName"];
            t.Save();
            return Api.Ok(true);
        }

        static Reply DeleteDic(string table, Req r)
        {
            Tbl t = Dic(table);
            t.Rows.RemoveAll(d => Store.Same(d["DicID"], r["DicID"]));
            t.Save();
            return Api.Ok(true);
        }

        /// <summary>Ids in their new order ("7,3,9") get SortNum 1, 2, 3.</summary>
        static Reply Sort(Tbl t, string idCol, string ids)
        {
            int n = 0;
            foreach (string id in (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                JObject row = t.Find(idCol, id.Trim());
                if (row != null) row["SortNum"] = ++n;
            }
            t.Save();
            return Api.Ok(1);
        }
    }
}
