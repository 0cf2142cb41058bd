using System.Collections.Generic;
using Diagnostics;
using RemoteDataClient;

namespace BackgroundTasks
{
    /// <summary>
    /// 当前用户：刷新登录令牌
    /// </summary>
    internal class AppPaths
    {
        /// <summary>
        /// Asks the server for a new token in place of the current one (sent as eSignature) and keeps it.
        /// A refusal leaves the current token and is logged with the server's message.
        /// </summary>
        public void RefreshTokenId()
        {
            object result = DataServiceClient.QueryObjectByDict(EZBlobService.Properties.Settings.Default.ServiceUrl, "account.refreshtoken", null);
            // A refusal gives the whole reply dictionary, an empty reply false: neither is a token.
            string token = result as string;
            if (string.IsNullOrEmpty(token))
            {
                Dictionary<string, object> reply = result as Dictionary<string, object>;
                Logger.DebugInfo("刷新令牌失败：" + (reply != null && reply.ContainsKey("message") ? reply["message"] : null));
                return;
            }
            DataServiceClient.SetAuthToken(token);
        }
    }
}
