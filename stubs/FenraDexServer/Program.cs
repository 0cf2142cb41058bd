// Small working replacement of the product's document server: the program. It listens on 127.0.0.1:<port>
// (HttpListener), answers the plug-in's handlers (bimsystem/*.ashx, FileService.asmx, Check/CheckService.asmx,
// Service/DiskService.asmx, the org portal's C#/YZServiceHelper.ashx) and EZBlobService's sign-in, and keeps
// its tables and files in <datafolder>.  Start: mono FenraDexServer.exe <port> <datafolder>
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace FenraDexServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 8765;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: FenraDexServer.exe <port> <datafolder>");
                return 2;
            }
            string dataDir = args.Length > 1 ? args[1] : "FenraDexData";
            string seedDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FenraDexServer.seed");
            Store.Open(dataDir, seedDir);
            Api.Register();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("FenraDexServer listening on http://127.0.0.1:" + port + "/ , data in " + Store.Dir);
            while (listener.IsListening)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
            return 0;
        }

        static void Serve(HttpListenerContext ctx)
        {
            Reply reply;
            string what = ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath;
            try
            {
                Req req = Req.Read(ctx.Request);
                what += " m=" + req.M;
                lock (Store.Sync)
                {
                    reply = Api.Dispatch(req);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(what + ": " + ex);
                reply = Api.Fail("服务器错误: " + ex.Message);
            }
            Console.WriteLine(what + " -> " + reply.Status);
            try
            {
                reply.Write(ctx.Response);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(what + ": " + ex.Message);
            }
        }
    }
}
