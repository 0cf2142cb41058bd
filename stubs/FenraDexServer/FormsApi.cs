// Small working replacement of the product's document server: what the plug-in's dialogs read when they open (a catalog's
// whole subtree of catalogs and files, the CAD templates, a catalog's properties, a task's team, files by path pattern, print
// types and the print/match-plot flow settings, layer templates and their layers, file rename rules, a drawing's
// sub-drawings, the CAD standard dictionary) and the calls that keep those tables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class FormsApi
    {
        static Tbl Templates { get { return Store.T("cadtemplates"); } }
        static Tbl SubFiles { get { return Store.T("subfiles"); } }
        static Tbl RenameRules { get { return Store.T("renamerules"); } }
        static Tbl LayerTemps { get { return Store.T("layertemps"); } }
        static Tbl TempLayers { get { return Store.T("layertemplayers"); } }
        static readonly string[] SketchCols = { "DATAID", "FLOW_ID", "print_type", "IsPrintToSketch", "PrintSizeName", "PrintLocaleName", "p_DrawingLayer",
            "p_DrawingSingle", "p_FilterCheckArea", "FilterType", "WebServiceInfo", "ModuleName", "p_CADGuid", "RuleType" };
        static readonly string[] MatchCols = { "DataID", "FlowID", "IsCreateFlow", "CanEditCreateFlowOption", "CreateFlowChecked", "SopChecked", "MyNodeType",
            "ez_moduleid", "ez_formid", "biztype" };
        static readonly string[] TemplateCols = { "ID", "GUID", "FileName", "FileType", "UserName", "IsReviewed", "UpdateDate", "FileSize", "ExtraInfo", "Specialty", "PrjGuid" };

        public static void Register()
        {
            Api.On("GetDwgAllSubCatalogAndFile", SubCatalogsAndFiles);

            Api.On("GetCADTemplates", r => Api.Rows(Templates.Where(t => Store.Int(t["IsDeleted"]) == 0)
                .OrderBy(t => Store.Str(t["FileName"]), StringComparer.OrdinalIgnoreCase), TemplateCols));
            Api.On("AddCADTemplate", AddTemplate);
            Api.On("DeleteCADTemplate", r =>
            {
                JObject t = Templates.Where(x => Store.Int(x["IsDeleted"]) == 0).FirstOrDefault(x => Store.Same(x["ID"], r["templateID"]));
                if (t == null) return Api.Fail("模板不存在: " + r["templateID"]);
                t["IsDeleted"] = 1;
                t["DeleteUser"] = r["deleteUser"] ?? "";
                Templates.Save();
                return Api.Ok(1);
            });
            Api.On("GetCatalogIDAttributes", CatalogAttributes);
            Api.On("CDStateLogTaskTeamNodeUserGet", r =>
            {
                JObject team = Store.T("teams").Where(t => Store.Same(t["taskid"], r["TaskID"]) && Store.Same(t["Proj_id"], r["proj_id"])).FirstOrDefault();
                string[] ids = (team == null ? "" : Store.Str(team["TeamUsers"]) ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                return Api.Rows(ids.Select(id => Store.T("users").Find("UserID", id.Trim())).Where(u => u != null), new[] { "UserID", "UserName" });
            });
            // Catalog_FTP_path is a LIKE pattern on the file's path below the project, e.g. 设计工作区\建筑\%. The client joins a folder
            // path that ends with a separator to "\%", and under Mono its folder paths use '/': each run of separators is one '\'.
            Api.On("CDBIMFileGetListByName2", r =>
            {
                Regex like = Like(Regex.Replace(r["Catalog_FTP_path"] ?? "", @"[\\/]+", "\\"));
                return Api.Rows(FileApi.Live().Where(f => Store.Same(f["proj_id"], r["ProjectGuid"]) && like.IsMatch(FileApi.PathOf(f))
                    && (string.IsNullOrEmpty(r["Creator"]) || Store.Same(f["CreateUser"], r["Creator"])))
                    .OrderBy(f => Store.Str(f["FileName"]), StringComparer.OrdinalIgnoreCase).Select(FileApi.View), new[] { "FILE_ID", "FILE_NAME", "CATALOG_ID", "FILE_PATH" });
            });
            // Every print type; the dialogs drop ISDELETE=1 or keep FLAG=1 themselves.
            Api.On("getPrintType", r => Api.Rows(Store.T("printtypes").Rows.OrderBy(t => Store.Str(t["DATA_ID"])).Select(t => new JObject
            {
                ["GUID"] = t["GUID"], ["TYPENAME"] = t["Name"], ["PRINT_ID"] = t["ID"], ["PRINT_CAPTION"] = t["Name"], ["FLAG"] = t["Flag"], ["ISDELETE"] = t["IsDelete"],
                ["Cdt_PrintTypeCode"] = t["Code"], ["Cdt_PrintTypeName"] = t["Name"], ["Cdt_Unplotlayer"] = t["Unplotlayer"], ["bar_code_page"] = t["BarCodePage"], ["ISBARCODEPRINT"] = t["BarCodePage"], ["DATA_ID"] = t["DATA_ID"]
            }), new[] { "GUID", "TYPENAME", "PRINT_ID", "PRINT_CAPTION", "FLAG", "ISDELETE", "Cdt_PrintTypeCode", "Cdt_PrintTypeName", "Cdt_Unplotlayer", "bar_code_page", "ISBARCODEPRINT", "DATA_ID" }));
            Api.On("GetToSketchPrintSetFlow", r => Flow("SketchPrint", r["navGuid"], SketchCols));
            Api.On("GetToMatchPlotFlow", r => Flow("MatchPlot", r["MenuID"], MatchCols));

            // Layer templates (UCLayerTemplate): the panel sends the type-combo tag as TmpTypeID and its use type as UserID here,
            // the other way round from AddLayerTemp (@TmpTypeID = use type, @TmpTagID = tag).
            Api.On("LayerTempType", r => Api.Rows(LayerTemps.Where(t => Store.Same(t["TmpTagID"], r["TmpTypeID"]) && Store.Same(t["TmpTypeID"], r["UserID"]))
                .OrderBy(t => Store.Str(t["TempName"]), StringComparer.OrdinalIgnoreCase)
                .Select(t => new JObject { ["模板ID"] = t["ID"], ["模板名"] = t["TempName"], ["模板类型"] = t["TmpTypeID"], ["用户名"] = t["UserID"] }),
                new[] { "模板ID", "模板名", "模板类型", "用户名" }));
            Api.On("AddLayerTemp", AddLayerTemp);
            Api.On("AddLayerTemp1", r =>
            {
                if (LayerTemps.Find("ID", r["TmpID"]) == null) return Api.Fail("图层模板不存在: " + r["TmpID"]);
                TempLayers.Add(new JObject { ["TmpID"] = Store.Int(r["TmpID"]), ["Layer"] = r["Layer"] ?? "", ["IsOn"] = r.Int("IsOn", 0),
                    ["IsFrozen"] = r.Int("IsFrozen", 0), ["IsLocked"] = r.Int("IsLocked", 0), ["ACColor"] = r["ACColor"] ?? "", ["ObjType"] = r["ObjType"] ?? "" });
                TempLayers.Save();
                return Api.Ok(1);
            });
            Api.On("DelLayerTemp", r =>
            {
                int n = TempLayers.Rows.RemoveAll(l => Store.Same(l["TmpID"], r["TempID"]));
                TempLayers.Save();
                return Api.Ok(n);
            });
            Api.On("DeleteLayerTemp", r =>
            {
                int n = LayerTemps.Rows.RemoveAll(t => Store.Same(t["ID"], r["TempID"]));
                TempLayers.Rows.RemoveAll(l => Store.Same(l["TmpID"], r["TempID"]));
                LayerTemps.Save();
                TempLayers.Save();
                return Api.Ok(n);
            });
            Api.On("CurrLayers", r => Api.Rows(TempLayers.Where(l => Store.Same(l["TmpID"], r["TmpID"])).Select(l => new JObject
            {
                ["模板ID"] = l["TmpID"], ["构件类型"] = l["ObjType"], ["图层"] = l["Layer"], ["颜色"] = l["ACColor"], ["开"] = l["IsOn"], ["冻结"] = l["IsFrozen"], ["锁定"] = l["IsLocked"]
            }), new[] { "模板ID", "构件类型", "图层", "颜色", "开", "冻结", "锁定" }));
            // Sub-drawings of a drawing (subType 0 = xref, 1 = nested component), as the component job records them.
            Api.On("AddSubFileInfo", r =>
            {
                if (FileApi.Live().All(f => !Store.Same(f["ID"], r["fileid"])) || FileApi.Live().All(f => !Store.Same(f["ID"], r["subFileId"])))
                    return Api.Fail("文件不存在: " + r["fileid"] + "/" + r["subFileId"]);
                SubFiles.Rows.RemoveAll(x => Store.Same(x["FileID"], r["fileid"]) && Store.Same(x["SubFileID"], r["subFileId"]));
                SubFiles.Add(new JObject { ["FileID"] = r.Int("fileid"), ["SubFileID"] = r.Int("subFileId"), ["SubType"] = r.Int("subType", 0),
                    ["SubLevel"] = r.Int("subLevel", 0), ["SelExtents"] = r["selExtents"] ?? "", ["KeepXRefs"] = r.Int("keepXRefs", 0),
                    ["PurgeLayer"] = r.Int("purgeLayer", 0), ["KeepLayers"] = r["keepLayers"] ?? "", ["CreateTime"] = Store.Now() });
                SubFiles.Save();
                return Api.Ok(1);
            });
            Api.On("GetSubFiles", SubFilesOf);
            // The CAD standard dictionary (UCStandardDic): a folder per type, an entry per dictionary type, searched by name or code.
            Api.On("getCadStandardDic", r => Api.Rows(Store.T("cadstandarddic").Where(d => string.IsNullOrEmpty(Store.Str(d["CadVersion"])) || Store.Same(d["CadVersion"], r["cadVersion"]))
                .OrderBy(d => Store.Int(d["ID"])).Select(d => new JObject
                {
                    ["BCADSTANDARDDICID"] = d["ID"], ["BCADSTANDARDDICTYPE"] = d["Type"], ["BCADSTANDARDDICDICTYPE"] = d["DicType"], ["BCADSTANDARDDICDICCODE"] = d["DicCode"],
                    ["BCADSTANDARDDICDICNAME"] = d["DicName"], ["BCADSTANDARDDICDICDESC"] = d["DicDesc"]
                }), new[] { "BCADSTANDARDDICID", "BCADSTANDARDDICTYPE", "BCADSTANDARDDICDICTYPE", "BCADSTANDARDDICDICCODE", "BCADSTANDARDDICDICNAME", "BCADSTANDARDDICDICDESC" }));
            // File rename rules (FrmRNRuleList, FrmRenameFiles): rulettype 1 = system, 2 = custom; none sent = all. body is the rule items' JSON.
            Api.On("GetFileRenameRules", r => Api.Rows(RenameRules.Where(x => r.Int("rulettype", 0) <= 0 || Store.Int(x["RuleType"]) == r.Int("rulettype", 0))
                .OrderBy(x => Store.Int(x["SortNumber"])).ThenBy(x => Store.Int(x["ID"])).Select(x => new JObject
                {
                    ["规则编号"] = x["ID"], ["规则名称"] = x["Name"], ["规则类型"] = x["RuleType"], ["排序"] = x["SortNumber"], ["规则json"] = x["Body"]
                }), new[] { "规则编号", "规则名称", "规则类型", "排序", "规则json" }));
            Api.On("AddFileRenameRule", r =>
            {
                string name = (r["rulesname"] ?? "").Trim();
                if (name.Length == 0) return Api.Fail("规则名称不能为空");
                int id = RenameRules.NextId("ID");
                RenameRules.Add(new JObject { ["ID"] = id, ["Name"] = name, ["RuleType"] = r.Int("rulettype", 2), ["SortNumber"] = r.Int("sortnumber", id),
                    ["Body"] = r["body"] ?? "", ["UserID"] = r.UserID ?? "" });
                RenameRules.Save();
                return Api.Ok(id);
            });
            Api.On("UpdateFileRenameRule", r =>
            {
                JObject x = RenameRules.Find("ID", r["rulesid"]);
                if (x == null) return Api.Fail("规则不存在: " + r["rulesid"]);
                if (r["rulesname"] != null) x["Name"] = r["rulesname"].Trim();
                if (r["body"] != null) x["Body"] = r["body"];
                RenameRules.Save();
                return Api.Ok(1);
            });
            Api.On("DeleteFileRenameRule", r =>
            {
                int n = RenameRules.Rows.RemoveAll(x => Store.Same(x["ID"], r["rulesid"]));
                RenameRules.Save();
                return Api.Ok(n);
            });
            Api.On("SortFileRenameRules", r =>
            {
                string[] ids = (r["rules"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < ids.Length; i++)
                {
                    JObject x = RenameRules.Find("ID", ids[i].Trim());
                    if (x != null) x["SortNumber"] = i + 1;
                }
                RenameRules.Save();
                return Api.Ok(1);
            });
        }

        /// <summary>
        /// The catalog and every catalog below it and the files in them; the client reverses the tables of a DataSet, so the
        /// files go first (its Tables[1]) and the catalogs second (its Tables[0]). The tree builders read
        /// CATALOG_ID/P_ID/CATALOG_NAME and FILE_ID/CATALOG_ID/FILE_NAME/VERSION_NO/STATUS (1 = scrapped)/CHECKBY/
        /// checkin_version_no and keep the rows as the nodes' catalog and file rows; the phase copy reads
        /// ObjectId/ParentId/T_CatalogName and ObjectId/IsExtRef/FileRelativePath/IsLoaded/CatalogObjectID/CurrentVersion/FileUser.
        /// </summary>
        static Reply SubCatalogsAndFiles(Req r)
        {
            JObject root = CatalogApi.Find(r["catalogID"]);
            if (root == null) return Api.Fail("目录不存在: " + r["catalogID"]);
            List<JObject> cats = new List<JObject> { root };
            cats.AddRange(CatalogApi.Descendants(Store.Int(root["ID"])));
            HashSet<int> ids = new HashSet<int>(cats.Select(c => Store.Int(c["ID"])));
            JArray catRows = new JArray(), fileRows = new JArray();
            foreach (JObject c in cats)
            {
                JObject v = CatalogApi.View(c);
                int pid = Store.Int(c["P_ID"]);
                v["ObjectId"] = v["ID"];
                v["ParentId"] = pid == 0 ? JValue.CreateNull() : (JToken)pid;
                v["T_CatalogName"] = v["CatalogName"];
                catRows.Add(v);
            }
            Tbl xrefs = Store.T("xrefs");
            foreach (JObject f in FileApi.Live().Where(f => ids.Contains(Store.Int(f["CatalogID"]))))
            {
                JObject v = FileApi.View(f);
                string id = Store.Str(f["ID"]), locker = Store.Str(v["LockUser"]);
                v["STATUS"] = 0;
                v["CHECKBY"] = locker;
                v["checkin_version_no"] = v["VersionNo"];
                v["ObjectId"] = v["ID"];
                v["IsExtRef"] = xrefs.Rows.Any(x => Store.Same(x["XrefFileID"], id)) ? 1 : 0;
                v["FileRelativePath"] = FileApi.PathOf(f);
                v["IsLoaded"] = 0;
                v["CatalogObjectID"] = v["CatalogID"];
                v["CurrentVersion"] = v["VersionNo"];
                v["FileUser"] = locker;
                fileRows.Add(v);
            }
            return Reply.Json(new JObject { ["ok"] = true, ["results"] = new JObject { ["Table"] = fileRows, ["Table1"] = catRows } });
        }

        /// <summary>The catalog's properties as name/value rows for the property grid.</summary>
        static Reply CatalogAttributes(Req r)
        {
            JObject c = CatalogApi.Find(r["CurCatalogID"]);
            if (c == null) return Api.Fail("目录不存在: " + r["CurCatalogID"]);
            int id = Store.Int(c["ID"]);
            JObject creator = Store.T("users").Find("UserID", Store.Str(c["Creator"]));
            var props = new[]
            {
                new[] { "目录名称", Store.Str(c["CatalogName"]) }, new[] { "目录路径", CatalogApi.PathOf(c) },
                new[] { "创建人", creator != null ? Store.Str(creator["UserName"]) : Store.Str(c["Creator"]) },
                new[] { "创建时间", Store.Str(c["CreateTime"]) }, new[] { "修改时间", Store.Str(c["UpdateTime"]) },
                new[] { "子目录数", CatalogApi.Descendants(id).Count(x => Store.Int(x["P_ID"]) == id).ToString() },
                new[] { "文件数", FileApi.Live().Count(f => Store.Int(f["CatalogID"]) == id).ToString() }
            };
            return Api.Rows(props.Select(p => new JObject { ["属性"] = p[0], ["值"] = p[1] ?? "" }), new[] { "属性", "值" });
        }

        /// <summary>The flow setting of a kind for a menu (navigation guid), else the kind's general one (Menu empty).</summary>
        internal static Reply Flow(string kind, string menu, string[] cols)
        {
            List<JObject> rows = Store.T("flowsettings").Where(f => Store.Same(f["Kind"], kind)).ToList();
            List<JObject> mine = rows.Where(f => !string.IsNullOrEmpty(menu) && Store.Same(f["Menu"], menu)).ToList();
            return Api.Rows(mine.Count > 0 ? mine : rows.Where(f => string.IsNullOrEmpty(Store.Str(f["Menu"]))), cols);
        }

        /// <summary>A SQL LIKE pattern (% and _) as a whole-text match, ignoring case.</summary>
        static Regex Like(string pattern)
        {
            string rx = string.Concat(pattern.Select(ch => ch == '%' ? ".*" : ch == '_' ? "." : Regex.Escape(ch.ToString())));
            return new Regex("^" + rx + "$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// With @TempName and @UserID only: the ID of the user's template of that name, or null. With @TmpTypeID/@TmpTagID as
        /// well: a new template, its ID.
        /// </summary>
        static Reply AddLayerTemp(Req r)
        {
            string name = (r["TempName"] ?? "").Trim();
            if (r["TmpTagID"] == null)
            {
                JObject t = LayerTemps.Where(x => Store.Same(x["UserID"], r["UserID"]) && Store.Same(x["TempName"], name)).FirstOrDefault();
                return Api.Ok(t == null ? null : t["ID"]);
            }
            if (name.Length == 0) return Api.Fail("模板名称不能为空");
            int id = LayerTemps.NextId("ID");
            LayerTemps.Add(new JObject { ["ID"] = id, ["TempName"] = name, ["UserID"] = r["UserID"] ?? r.UserID, ["TmpTypeID"] = r.Int("TmpTypeID", 0),
                ["TmpTagID"] = r.Int("TmpTagID", 0), ["CreateTime"] = Store.Now() });
            LayerTemps.Save();
            return Api.Ok(id);
        }

        /// <summary>
        /// The recorded sub-drawings of a drawing that still exist. UpdateComponent reads the holder (user_id, user_name), filename,
        /// gc_dwg_file (path below the project folder), gc_blk_borders (the boundaries), gc_layers (the kept layers),
        /// gc_version and 是否清理文档.
        /// </summary>
        static Reply SubFilesOf(Req r)
        {
            Tbl users = Store.T("users");
            return Api.Rows(SubFiles.Where(x => Store.Same(x["FileID"], r["fileid"]) && Store.Same(x["SubType"], r["subType"])).Select(x =>
            {
                JObject f = FileApi.Live().FirstOrDefault(y => Store.Same(y["ID"], Store.Str(x["SubFileID"])));
                if (f == null) return null;
                JObject v = FileApi.View(f), holder = users.Find("UserID", Store.Str(v["LockUser"]));
                string path = FileApi.PathOf(f);
                return new JObject
                {
                    ["filename"] = f["FileName"], ["filepath"] = path, ["user_id"] = v["LockUser"], ["user_name"] = holder == null ? "" : holder["UserName"],
                    ["gc_dwg_file"] = path, ["gc_blk_borders"] = x["SelExtents"], ["gc_layers"] = x["KeepLayers"],
                    ["gc_version"] = v["VersionNo"], ["是否清理文档"] = Store.Int(x["PurgeLayer"]) == 1 ? "是" : "否", ["file_id"] = f["ID"]
                };
            }).Where(o => o != null), new[] { "filename", "filepath", "user_id", "user_name", "gc_dwg_file", "gc_blk_borders", "gc_layers", "gc_version", "是否清理文档", "file_id" });
        }

        /// <summary>A template is a stored file (affixid) under a name; FrmFile offers those of the new file's type.</summary>
        static Reply AddTemplate(Req r)
        {
            string name = (r["templateName"] ?? "").Trim(), affix = r["affixid"] ?? "";
            if (name.Length == 0) return Api.Fail("模板名称不能为空");
            if (affix.Length == 0) return Api.Fail("模板文件不能为空");
            JObject sys = TransferApi.SysFile(affix);
            int id = Templates.NextId("ID");
            Templates.Add(new JObject
            {
                ["ID"] = id, ["GUID"] = affix, ["FileName"] = name, ["FileType"] = System.IO.Path.GetExtension(name),
                ["UserName"] = r["uploadUser"] ?? "", ["IsReviewed"] = "0", ["UpdateDate"] = Store.Now(),
                ["FileSize"] = sys == null ? "" : Store.Str(sys["sys_filesize"]), ["ExtraInfo"] = r["remarks"] ?? "",
                ["Specialty"] = r["Specialty"] ?? "", ["PrjGuid"] = r["PrjGuid"] ?? "", ["IsDeleted"] = 0, ["DeleteUser"] = ""
            });
            Templates.Save();
            return Api.Ok(id);
        }
    }
}
