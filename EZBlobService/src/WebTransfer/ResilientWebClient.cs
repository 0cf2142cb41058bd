using System;
using System.Collections.Specialized;
using System.Net;
using Diagnostics;
using EZBlobService.Service;

namespace WebTransfer
{
    /// <summary>
    /// Web client that posts directly first and, if that throws, retries through the Netipc helper
    /// process when it is installed. The caller sees the direct failure when both fail.
    /// </summary>
    internal class ResilientWebClient : WebClient
    {
        public byte[] PostValues(string url, NameValueCollection values)
        {
            Uri address = new Uri(url);
            try
            {
                return UploadValues(address, "POST", values);
            }
            catch (Exception ex)
            {
                Logger.Write(ex.ToString());
                // Without a helper process there is nothing to fall back to.
                if (!NetipcService.ExistsNetipc)
                {
                    throw;
                }
                try
                {
                    return NetipcService.ConnectService().doUploadValues(Headers, address, "POST", values);
                }
                catch (Exception ex2)
                {
                    Logger.Write(ex2.ToString());
                }
                throw;
            }
        }
    }
}
