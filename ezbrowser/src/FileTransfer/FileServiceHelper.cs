/*
 * Uploads and downloads files for the browser through the site's FileService.asmx. SubmitFile
 * copies the caller's parameters and adds a fresh id, the size and the name. It sends them as
 * URL-encoded headers through SetWebClientHeader and reads the JSON reply. Then it asks
 * GetFileComputeFileAbstract for the server's MD5 of that id and compares it with
 * ComputeFileAbstract's local hash before reporting success. DownloadFileFromService turns
 * zlib-compressed Base64 text back into a file, and ParseQueryString merges query text into a
 * parameter table.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using ezbrowser;
using ezbrowser.Service;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace FileTransfer
{
    /// <summary>
    /// 网页文件上传、下载：上传按插件文件服务(FileService.asmx)的协议进行，
    /// 参数以请求头发送(m=UploadFile)，上传后以服务端的文件摘要校验
    /// </summary>
    public static class FileServiceHelper
    {
        /// <summary>
        /// 文件服务地址
        /// </summary>
        private static string FileServiceUrl
        {
            get
            {
                string url = WebService.GetWebSiteAddress();
                if (string.IsNullOrEmpty(url))
                {
                    throw new Exception("网站地址未设置(ezbrowser_init)");
                }
                // TrimEnd drops every trailing slash, so .../app and .../app/ both give
                // .../app/FileService.asmx; the address is read again on each access.
                return url.TrimEnd('/') + "/FileService.asmx";
            }
        }

        /// <summary>
        /// 把查询字符串(a=1&amp;b=2)中的参数加入参数表
        /// </summary>
        /// <param name="query">查询字符串</param>
        /// <param name="ps">参数表</param>
        /// <param name="overwrite">是否覆盖已有的参数</param>
        public static void ParseQueryString(string query, Dictionary<string, object> ps, bool overwrite)
        {
            if (string.IsNullOrEmpty(query))
            {
                return;
            }
            // Values come back decoded. A repeated name gives its values joined by commas (a=1&a=2
            // gives 1,2), and a part with no '=' has a null key, which is skipped below.
            NameValueCollection nvc = HttpUtility.ParseQueryString(query);
            foreach (string key in nvc.AllKeys)
            {
                if (key != null && (overwrite || !ps.ContainsKey(key)))
                {
                    ps[key] = nvc[key];
                }
            }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="filepath">本地文件</param>
        /// <param name="upload_ps">上传参数</param>
        /// <param name="errmsg">失败原因</param>
        /// <returns>上传结果(file_ids、realnames 及服务端返回的其他项)，失败时为 null</returns>
        public static Dictionary<string, object> SubmitFile(string filepath, Dictionary<string, object> upload_ps, out string errmsg)
        {
            errmsg = null;
            try
            {
                FileInfo fi = new FileInfo(filepath);
                string affixid = Guid.NewGuid().ToString();
                // Copying leaves the caller's table untouched; the entries set next replace
                // same-named ones from it, and affixid is used later to fetch the server's
                // checksum.
                Dictionary<string, object> ps = new Dictionary<string, object>(upload_ps);
                ps["affixid"] = affixid;
                ps["FileSize"] = fi.Length.ToString();
                ps["SrcFileName"] = fi.Name;

                string rst;
                using (WebClient webClient = new WebClient())
                {
                    SetWebClientHeader(webClient, "UploadFile", ps);
                    rst = Encoding.UTF8.GetString(webClient.UploadFile(FileServiceUrl, filepath));
                }
                Dictionary<string, object> result = null;
                // A reply that does not start with '{' leaves an empty table, so only the checksum
                // decides success.
                if (rst.TrimStart().StartsWith("{"))
                {
                    result = JsonUtil.DeserializeObject<Dictionary<string, object>>(rst);
                }
                if (result == null)
                {
                    result = new Dictionary<string, object>();
                }
                // Failure is Result false with IsMsg present, or IsSuccess false; errmsg takes Msg
                // or Message, and otherwise the raw reply.
                if (result.ContainsKey("Result") && result.ContainsKey("IsMsg") && !Convert.ToBoolean(result["Result"]))
                {
                    errmsg = result.ContainsKey("Msg") ? result["Msg"] + "" : rst;
                    return null;
                }
                if (result.ContainsKey("IsSuccess") && !Convert.ToBoolean(result["IsSuccess"]))
                {
                    errmsg = result.ContainsKey("Message") ? result["Message"] + "" : rst;
                    return null;
                }

                //上传后校验文件是否完整
                if (!string.Equals(GetFileComputeFileAbstract(affixid), ComputeFileAbstract(filepath)))
                {
                    errmsg = "文件上传校验失败";
                    return null;
                }
                result["IsSuccess"] = true;
                // When the server gave none, file_ids and realnames become one-element arrays of
                // the generated id and the file name.
                if (!result.ContainsKey("file_ids"))
                {
                    result["file_ids"] = new Newtonsoft.Json.Linq.JArray(affixid);
                }
                if (!result.ContainsKey("realnames"))
                {
                    result["realnames"] = new Newtonsoft.Json.Linq.JArray(fi.Name);
                }
                return result;
            }
            catch (Exception ex)
            {
                // Errors from the network, the file or a bad reply all end here.
                Log.Write(ex);
                errmsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// 把服务端提供的文件数据(zlib 压缩后 Base64 编码)保存为本地文件
        /// </summary>
        /// <param name="zlib_bs64data">zlib 压缩、Base64 编码的文件数据</param>
        /// <param name="savePath">保存路径</param>
        public static void DownloadFileFromService(string zlib_bs64data, string savePath)
        {
            // Bad Base64 throws before the file exists. File.Create replaces an existing file, so
            // an inflate error after it leaves partial output. Nothing is caught here.
            byte[] data = Convert.FromBase64String(zlib_bs64data);
            using (InflaterInputStream zlib = new InflaterInputStream(new MemoryStream(data)))
            using (FileStream fs = File.Create(savePath))
            {
                zlib.CopyTo(fs);
            }
        }

        /// <summary>
        /// 文件摘要：文件内容 MD5 的 Base64
        /// </summary>
        private static string ComputeFileAbstract(string filepath)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = File.OpenRead(filepath))
            {
                // The 16 bytes of an MD5 hash always give 24 Base64 characters ending in ==.
                return Convert.ToBase64String(md5.ComputeHash(fs));
            }
        }

        /// <summary>
        /// 服务端保存的文件摘要
        /// </summary>
        private static string GetFileComputeFileAbstract(string affixid)
        {
            NameValueCollection values = new NameValueCollection();
            foreach (KeyValuePair<string, string> kv in WebService.GetWebServiceActions())
            {
                if (!string.Equals(kv.Key, "url", StringComparison.OrdinalIgnoreCase))
                {
                    values[kv.Key] = kv.Value;
                }
            }
            // Because they are set after the loop, m and affixid replace any same-named web
            // service values.
            values["m"] = "GetFileComputeFileAbstract";
            values["affixid"] = affixid;
            using (WebClient webClient = new WebClient())
            {
                string rst = Encoding.UTF8.GetString(webClient.UploadValues(FileServiceUrl, values));
                Dictionary<string, object> reply = JsonUtil.DeserializeObject<Dictionary<string, object>>(rst);
                if (reply == null || !reply.ContainsKey("ok") || !Convert.ToBoolean(reply["ok"]))
                {
                    throw new Exception(reply != null && reply.ContainsKey("message") ? reply["message"] + "" : rst);
                }
                // Missing results gives null, which cannot equal a local hash, so the upload then
                // fails its check.
                return reply.ContainsKey("results") ? reply["results"] + "" : null;
            }
        }

        /// <summary>
        /// 请求头：方法名、版本、Web服务参数(网站地址除外)及上传参数(UrlEncode)
        /// </summary>
        private static void SetWebClientHeader(WebClient webClient, string method, Dictionary<string, object> ps)
        {
            webClient.Headers.Add("m", method);
            webClient.Headers.Add("ver", "1.0.0.0");
            // The indexer replaces, so a web service value or upload parameter named m or ver
            // overrides the values above, and upload parameters, set last, override web service
            // values.
            foreach (KeyValuePair<string, string> kv in WebService.GetWebServiceActions())
            {
                if (!string.Equals(kv.Key, "url", StringComparison.OrdinalIgnoreCase))
                {
                    webClient.Headers[kv.Key] = kv.Value;
                }
            }
            foreach (KeyValuePair<string, object> kv in ps)
            {
                if (kv.Value != null)
                {
                    // UTF-8 URL encoding keeps header values ASCII: 图.dwg becomes %e5%9b%be.dwg
                    // and a space becomes +. Null values are left out.
                    webClient.Headers[kv.Key] = HttpUtility.UrlEncode(kv.Value.ToString());
                }
            }
        }
    }
}
