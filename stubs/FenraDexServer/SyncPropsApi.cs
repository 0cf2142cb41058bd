// Small working replacement of the product's document server: the frame properties that 同步图纸属性 (DwgProperties.StartUpdate)
// writes into the ticked drawings, over the stored tables.
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class SyncPropsApi
    {
        public static void Register()
        {
            // getDwgUpdateFrameProperties (@catalogid, @fileids, @userID, @prjguid, @specName): one row with the question
            // (rstMessage), the drawings to update as <files><file dwgfile="project path"/></files> (dwgFile, the live files
            // named by @fileids) and the properties to write as DataSet XML (PropertiesXml, their project's name and code from
            // table projects). @prjguid is the menu's module (ProjectMenu.CurrentNavGuid), not the project.
            Api.On("getDwgUpdateFrameProperties", r =>
            {
                string[] ids = (r["fileids"] ?? "").Split(',');
                var files = FileApi.Live().Where(f => ids.Contains(Store.Str(f["ID"]))).ToList();
                JObject prj = files.Count == 0 ? null : Store.T("projects").Find("PrjGuid", Store.Str(files[0]["proj_id"]));
                if (files.Count == 0 || prj == null) return Api.Fail("文件不存在: " + r["fileids"]);
                var dwgFile = new XElement("files", files.Select(f => new XElement("file", new XAttribute("dwgfile", FileApi.PathOf(f)),
                    new XAttribute("drawingnumber", System.IO.Path.GetFileNameWithoutExtension(Store.Str(f["FileName"]))))));
                var props = new XElement("NewDataSet", new[] { new[] { "项目名称", Store.Str(prj["PrjName"]) }, new[] { "项目编号", Store.Str(prj["PrjCode"]) } }
                    .Select(p => new XElement("Table", new XElement("propertyname", p[0]), new XElement("value", p[1]))));
                return Api.Rows(new[] { new JObject
                {
                    ["rstMessage"] = string.Format("将以项目【{0}】的信息更新{1}张图纸的图框属性，是否继续？", prj["PrjName"], files.Count),
                    ["dwgFile"] = dwgFile.ToString(SaveOptions.DisableFormatting), ["PropertiesXml"] = props.ToString(SaveOptions.DisableFormatting)
                } }, new[] { "rstMessage", "dwgFile", "PropertiesXml" });
            });
        }
    }
}
