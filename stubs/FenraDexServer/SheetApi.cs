// Small working replacement of the product's document server: the sheet drawings that its web pages prepare in the
// server's temp folder (temp/ in the data folder), which the plug-in fetches with FileService.asmx m=DownloadTempFile.
using System;
using System.IO;

namespace FenraDexServer
{
    static class SheetApi
    {
        public static void Register()
        {
            Api.On("FileService.asmx|DownloadTempFile", r =>
            {
                string dir = Path.Combine(Store.Dir, "temp") + Path.DirectorySeparatorChar;
                string path = Path.GetFullPath(Path.Combine(dir, r["tempFileName"] ?? ""));
                if (!path.StartsWith(dir, StringComparison.Ordinal) || !File.Exists(path)) return new Reply { Status = 404, Type = "application/octet-stream" };
                return Reply.FromFile(path);
            });
        }
    }
}
