// Small working replacement of the product's document server: signatures and seals. The department/user tree of the
// upload window (GetDeptData, GetDeptUsers, over the departments' view and the users table), the users' uploaded
// signature and seal files (signfiles: UploadCadSignFile, GetUserSignData, GetNextFileNo, SetSignFileToDefault),
// the special uses (the disciplines), and the seal dictionary (seals).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class SignApi
    {
        static Tbl SignFiles { get { return Store.T("signfiles"); } }
        static Tbl Seals { get { return Store.T("seals"); } }
        static readonly string[] SignCols = { "ID", "Type", "IsDefault", "FileName", "CreateTime", "CreateUser", "CertFileName", "DocId", "SpecName" };
        /// <summary>The seal dictionary under the names that the window (its grid, uploads and save, DataUtility.SaveSealsDic) reads.</summary>
        static readonly string[] SealCols = { "SealCode", "SealFileName", "signaffixid", "UploadFile", "CertFile", "CertFileName", "CertPwd", "IsDefault", "userid", "cell_id", "purpose" };

        public static void Register()
        {
            Api.On("GetDeptData", r => Api.Rows(Store.T("dv_34f77447-2f9c-46f4-9082-952c2a13fb33").Rows.Select(d => new JObject
            {
                ["BC_CODE"] = d["row_guid"], ["BC_NAME"] = d["name"], ["BC_PARENT"] = string.IsNullOrEmpty(Store.Str(d["parent_id"])) ? "-1" : d["parent_id"]
            }), new[] { "BC_CODE", "BC_NAME", "BC_PARENT" }));
            Api.On("GetDeptUsers", r => Api.Rows(Store.T("users").Where(u => Store.Same(u["orguid"], r.User["orguid"])).Select(u => new JObject
            {
                ["XDESIGNUIUSER"] = u["account"], ["XDESIGNUIUNAME"] = u["UserName"], ["XDESIGNUIDEPARTID"] = u["DeptGuid"], ["XDESIGNUISORTID"] = u["UserID"]
            }), new[] { "XDESIGNUIUSER", "XDESIGNUIUNAME", "XDESIGNUIDEPARTID", "XDESIGNUISORTID" }));
            Api.On("GetSpecNames", r => Api.Rows(Store.T("echeck_specs").Rows.Select(s => new JObject { ["name"] = s["SpecName"] }), new[] { "name" }));
            Api.On("GetUserSignData", r => Api.Rows(SignFiles.Where(s => Store.Same(s["UserID"], r["userID"])).OrderBy(s => Store.Int(s["ID"])), SignCols));
            Api.On("GetNextFileNo", r => Api.Ok(SignFiles.Where(s => Store.Same(s["UserID"], r["userID"])).Select(s => Store.Int(s["FileNo"])).DefaultIfEmpty(0).Max()));
            Api.On("UploadCadSignFile", r =>
            {
                JObject file = TransferApi.SysFile(r["signFileID"]);
                if (file == null) return Api.Fail("签名文件未上传: " + r["signFileID"]);
                JObject cert = TransferApi.SysFile(r["certfileID"]);
                int id = SignFiles.NextId("ID");
                SignFiles.Add(new JObject
                {
                    ["ID"] = id, ["UserID"] = r["userID"], ["Type"] = r.Int("signtype", 1), ["IsDefault"] = "False", ["FileName"] = file["c_norName"],
                    ["DocId"] = r["signFileID"], ["FileNo"] = r.Int("fileno", 1), ["SpecName"] = r["specname"] ?? "", ["CertFileName"] = cert == null ? "" : cert["c_norName"],
                    ["CertAffixID"] = r["certfileID"] ?? "", ["CertPassword"] = r["certPassword"] ?? "", ["CreateTime"] = Store.Now(), ["CreateUser"] = r.User["UserName"]
                });
                SignFiles.Save();
                return Api.Ok(id);
            });
            Api.On("SetSignFileToDefault", r =>
            {
                // The chosen file becomes the default of its user, type and special use; the others of the same kind stop being it.
                JObject chosen = SignFiles.Find("ID", r["signID"]);
                if (chosen == null) return Api.Fail("签名文件不存在: " + r["signID"]);
                foreach (JObject s in SignFiles.Where(s => Store.Same(s["UserID"], r["userID"]) && Store.Same(s["Type"], chosen["Type"]) && Store.Same(s["SpecName"], chosen["SpecName"])))
                {
                    s["IsDefault"] = s == chosen ? "True" : "False";
                }
                SignFiles.Save();
                return Api.Ok(1);
            });

            Api.On("GetSealsDic", r => Api.Rows(Seals.Rows.Select(Seal), SealCols));
            Api.On("ExistSealDic", r => Api.Ok(Seals.Where(s => Store.Same(s["Sealid"], r["sealid"])).Count()));
            Api.On("CDExistsSealInsert", r => SaveSeal(r, new JObject()));
            Api.On("CDExistsSealUpdate", r => SaveSeal(r, Seals.Find("Sealid", r["Sealid"])));
            Api.On("CDExistsSealInsertCert", r => SaveCert(r, new JObject()));
            Api.On("CDExistsSealUpdateCert", r => SaveCert(r, Seals.Find("Sealid", r["Sealid"])));
            Api.On("GetSignCertConfig", r =>
            {
                JObject cfg = new JObject();
                foreach (JObject c in Store.T("config").Where(c => Store.Same(c["MODULE_NAME"], "SIGNCERT"))) cfg[Store.Str(c["PARAM_CODE"])] = Store.Str(c["PARAM_VALUE"]);
                return Reply.Json(new JObject { ["ok"] = true, ["results"] = JValue.CreateNull(), ["ResultCertContent"] = cfg.ToString(Newtonsoft.Json.Formatting.None) });
            });
            Api.On("DeleteSealDic", r => { Seals.Rows.RemoveAll(s => Store.Same(s["Sealid"], r["sealid"])); Seals.Save(); return Api.Ok(1); });
            Api.On("ExistSealInPropertyDic", r => Api.Ok(Seals.Where(s => Store.Same(s["CellID"], r["sealid"]) && !string.IsNullOrEmpty(Store.Str(s["CellID"]))).Count()));
            Api.On("InsertSealInPropertyDic", LinkSeal);
            Api.On("UpdateSealInPropertyDic", LinkSeal);
        }

        static JObject Seal(JObject s)
        {
            return new JObject
            {
                ["SealCode"] = s["Sealid"], ["SealFileName"] = s["Sealname"], ["signaffixid"] = s["Affixid"], ["UploadFile"] = FileName(s["Affixid"]),
                ["CertFile"] = s["Certaffixid"], ["CertFileName"] = FileName(s["Certaffixid"]), ["CertPwd"] = s["Certpwd"],
                ["IsDefault"] = Store.Int(s["Checkflag"]) == 1 ? (JToken)true : null, ["userid"] = s["User_id"], ["cell_id"] = s["CellID"], ["purpose"] = s["Purpose"]
            };
        }

        static Reply SaveSeal(Req r, JObject seal)
        {
            if (seal == null) return Api.Fail("印章不存在: " + r["Sealid"]);
            if (string.IsNullOrEmpty(r["Sealid"])) return Api.Fail("印章编号不能为空");
            foreach (string c in new[] { "Sealid", "Sealname", "Affixid", "Checkflag", "User_id", "Certaffixid", "Certpwd", "Purpose" })
            {
                Seals.Set(seal, c, r[c] ?? "");
            }
            if (!Seals.Rows.Contains(seal)) Seals.Add(seal);
            Seals.Save();
            return Api.Ok(1);
        }

        static string FileName(JToken affixid)
        {
            JObject file = TransferApi.SysFile(Store.Str(affixid));
            return file == null ? null : Store.Str(file["c_norName"]);
        }

        /// <summary>A seal's certificate (.pfx) stored alone; a seal that is not yet in the dictionary is added with it.</summary>
        static Reply SaveCert(Req r, JObject seal)
        {
            if (seal == null) return Api.Fail("印章不存在: " + r["Sealid"]);
            if (TransferApi.SysFile(r["Certaffixid"]) == null) return Api.Fail("证书文件未上传: " + r["Certaffixid"]);
            Seals.Set(seal, "Sealid", r["Sealid"]);
            Seals.Set(seal, "Certaffixid", r["Certaffixid"]);
            if (!Seals.Rows.Contains(seal)) Seals.Add(seal);
            Seals.Save();
            return Api.Ok(1);
        }

        /// <summary>The seal's link to the title-block cell that shows it (sealid = the cell, sealname = the seal).</summary>
        static Reply LinkSeal(Req r)
        {
            JObject seal = Seals.Find("Sealid", r["sealname"]);
            if (seal == null) return Api.Fail("印章不存在: " + r["sealname"]);
            Seals.Set(seal, "CellID", r["sealid"] ?? "");
            Seals.Save();
            return Api.Ok(1);
        }
    }
}
