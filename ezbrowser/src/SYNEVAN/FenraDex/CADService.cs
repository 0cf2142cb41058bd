using System;
using Xilium.CefGlue;
using Newtonsoft.Json;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 与CAD通讯的服务抽象类
    /// 编写了具备纸张查重和批量绘图的方法
    /// 当然需要解析字符串才知道如何查重
    /// </summary>
    public abstract class CADService : MarshalByRefObject
    {
        internal static string ServiceId;
        private static System.Runtime.Remoting.Channels.Ipc.IpcClientChannel clientChannel;
        static CADService()
        {
            if (clientChannel == null)
            {
                try
                {
                    clientChannel = new System.Runtime.Remoting.Channels.Ipc.IpcClientChannel();
                    System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(clientChannel, false);
                }
                catch (Exception) { }
            }
        }

        public override object InitializeLifetimeService()
        {
            return base.InitializeLifetimeService();
        }
        /// <summary>
        /// 指令通讯方式采用IPC通讯
        /// </summary>
        public static CADService CreateRemotingServie(string orguid)
        {

            Type oType = typeof(CADService);

            string sUrl = String.Format("ipc://{0}/{1}", ServiceId, oType.Name);
            // GetObject does not contact the server here, so a bad URL only shows up on the first
            // call; the as cast yields null if the proxy is not a CADService.
            return Activator.GetObject(oType, sUrl) as CADService;
        }

        /// <summary>
        /// 纸张布图结果字符串解析
        /// </summary>
        public abstract string CompareFile(string fileJSON);
        /// <summary>
        /// 纸张批量绘图方法
        /// </summary>
        public abstract void UploadSheetFile(string fileJSON);
    }
}
