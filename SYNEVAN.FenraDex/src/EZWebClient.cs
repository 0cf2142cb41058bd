/*
 * Wraps WebClient's download, upload and open-stream calls so that each one first tries the
 * inherited WebClient transfer and, if that throws, repeats the same request through NetipcService
 * with this client's Headers. Every instance shares the one static s_ConnecPoint. It starts as
 * CAD, and Fallback switches it to Netipc after the first successful retry. After that, every call
 * on any instance skips WebClient and goes straight to NetipcService. The public overloads funnel
 * into one Uri-based method per operation, filling in "POST" where no method is given.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// These methods hide WebClient's non-virtual methods of the same signatures rather than
    /// overriding them. The fallback therefore happens only when the call is made through an
    /// EZWebClient-typed reference; through a WebClient-typed reference the base method runs
    /// directly.
    /// </summary>
    public class EZWebClient : WebClient
    {
       
        /// <summary>
        /// Records which transport the client uses: CAD is the inherited WebClient path, Netipc the
        /// NetipcService path.
        /// </summary>
        public enum ConnecPoint 
        { 
            CAD,
            Netipc
        }
   
        /// <summary>
        /// Being static, one value governs all instances, and it defaults to CAD as the first
        /// member. The methods here write CAD only when the value is not already Netipc, so once
        /// Fallback sets Netipc, none of them moves it back.
        /// </summary>
        public static ConnecPoint s_ConnecPoint;
        /// <summary>
        /// Called from a catch block with the WebClient failure and a delegate that repeats the
        /// request through NetipcService. It returns normally only when that delegate ran without
        /// throwing, which is what lets callers read the result the delegate stored.
        /// </summary>
        private void Fallback(Exception ex, MethodInvoker netipcMethod)
        {
            SYNEVAN.FenraDex.Log.Write(ex);
            SYNEVAN.FenraDex.Log.Write2("WebClient->Fallback->ex");

            // With no Netipc service there is nothing to retry with, so the original failure
            // propagates to the caller.
            if (!NetipcService.ExistsNetipc)
            {
                throw ex;
            }

            Log.Write2("WebClient->Fallback->try Netipc Process");

            try
            {
                netipcMethod();
                // This is set only after the retry succeeded, so a failed retry leaves the client
                // on CAD and the next call tries WebClient again. Example: a CAD download throws,
                // the Netipc download succeeds and the field becomes Netipc; a later UploadString
                // on another instance then goes straight to doUploadString.
                s_ConnecPoint = ConnecPoint.Netipc;
                Log.Write2("WebClient->Fallback->Netipc Process->took effect");
                return;
            }
            catch (Exception ex2)
            {
                Log.Write2("WebClient->Fallback->try Netipc Process->has fallback too while failed");
                Log.Write(ex2);

                // The caller receives the WebClient exception, not the Netipc one, which only
                // reaches the log.
                throw ex;
            }
        }

        /// <summary>
        /// new Uri rejects a malformed or null address here, before either transport is tried.
        /// </summary>
        public void DownloadFile(string address, string fileName)
        {
            this.DownloadFile(new Uri(address), fileName);
        }

        public void DownloadFile(Uri address, string fileName)
        {
            if ("1".Equals("0"))
                return;

            //when calling Netipc, do not try CAD internal dll
            if(s_ConnecPoint == ConnecPoint.Netipc)
            {
                // In Netipc mode there is no try/catch, so a Netipc failure goes straight to the
                // caller with no further fallback.
                NetipcService netipcSer = NetipcService.TryCreateNetipcService();
                netipcSer.doDownloadFile(Headers, address, fileName);
                return;
            }

            //try CAD internal dll
            try
            {
                // If the base call below throws and the retry succeeds, Fallback overwrites this
                // with Netipc.
                s_ConnecPoint = ConnecPoint.CAD;
                base.DownloadFile(address, fileName);
            }
            catch (Exception ex)
            {
                Fallback(ex, delegate
                {
                    NetipcService netipcSer = NetipcService.TryCreateNetipcService();
                    netipcSer.doDownloadFile(Headers, address, fileName);
                });
            }
        }

        /// <summary>
        /// Overloads without a method argument default to POST.
        /// </summary>
        public byte[] UploadData(string address, byte[] data)
        {
            return this.UploadData(new Uri(address), "POST", data);
        }

        public byte[] UploadData(Uri address, byte[] data)
        {
            return this.UploadData(address, "POST", data);
        }

        public byte[] UploadData(string address, string method, byte[] data)
        {
            return this.UploadData(new Uri(address), method, data);
        }

        public byte[] UploadData(Uri address, string method, byte[] data)
        {
            //when calling Netipc, do not try CAD internal dll
            if (s_ConnecPoint == ConnecPoint.Netipc)
            {
                NetipcService netipcSer = NetipcService.TryCreateNetipcService();
                return netipcSer.doUploadData(Headers, address, method, data);

            }

            //try CAD internal dll
            try
            {
                s_ConnecPoint = ConnecPoint.CAD;
                return base.UploadData(address, method, data);
            }
            catch (Exception ex)
            {
                // The delegate runs synchronously inside Fallback and assigns this captured local,
                // so its value is ready when Fallback returns.
                byte[] rtn = null;
                Fallback(ex, delegate
                {
                    NetipcService netipcSer = NetipcService.TryCreateNetipcService();
                    rtn = netipcSer.doUploadData(Headers, address, method, data);
                });
                // This line is reached only when Fallback returned normally, which means the
                // delegate has assigned rtn.
                return rtn;
            }
        }

        public byte[] UploadFile(string address, string fileName)
        {
            return this.UploadFile(new Uri(address), "POST", fileName);
        }

        public byte[] UploadFile(Uri address, string fileName)
        {
            return this.UploadFile(address, "POST", fileName);
        }

        public byte[] UploadFile(string address, string method, string fileName)
        {
            return this.UploadFile(new Uri(address), method, fileName);
        }

        public byte[] UploadFile(Uri address, string method, string fileName)
        {
            //when calling Netipc, do not try CAD internal dll
            if (s_ConnecPoint == ConnecPoint.Netipc)
            {
                NetipcService netipcSer = NetipcService.TryCreateNetipcService();
                return netipcSer.doUploadFile(Headers, address, method, fileName);
            }

            //try CAD internal dll
            try
            {
                s_ConnecPoint = ConnecPoint.CAD;
                return base.UploadFile(address, method, fileName);
            }
            catch (Exception ex)
            {
                byte[] rtn = null;
                Fallback(ex, delegate
                {
                    NetipcService netipcSer = NetipcService.TryCreateNetipcService();
                    rtn = netipcSer.doUploadFile(Headers, address, method, fileName);
                });
                return rtn;
            }
        }

        public byte[] UploadValues(string address, NameValueCollection data)
        {
            return this.UploadValues(new Uri(address), "POST", data);
        }

        public byte[] UploadValues(Uri address, NameValueCollection data)
        {
            return this.UploadValues(address, "POST", data);
        }

        public byte[] UploadValues(string address, string method, NameValueCollection data)
        {
            return this.UploadValues(new Uri(address), method, data);
        }

        public byte[] UploadValues(Uri address, string method, NameValueCollection data)
        {
            //when calling Netipc, do not try CAD internal dll
            if (s_ConnecPoint == ConnecPoint.Netipc)
            {
                NetipcService netipcSer = NetipcService.TryCreateNetipcService();
                return netipcSer.doUploadValues(Headers, address, method, data);
            }

            //try CAD internal dll
            try
            {
                s_ConnecPoint = ConnecPoint.CAD;
                return base.UploadValues(address, method, data);
            }
            catch (Exception ex)
            {
                byte[] rtn = null;
                Fallback(ex, delegate
                {
                    NetipcService netipcSer = NetipcService.TryCreateNetipcService();
                    rtn = netipcSer.doUploadValues(Headers, address, method, data);
                });
                return rtn;
            }            
        }

        public string UploadString(string address, string data)
        {
            return this.UploadString(new Uri(address), "POST", data);
        }

        public string UploadString(Uri address, string data)
        {
            return this.UploadString(address, "POST", data);
        }

        public string UploadString(string address, string method, string data)
        {
            return this.UploadString(new Uri(address), method, data);
        }

        public string UploadString(Uri address, string method, string data)
        {
            //when calling Netipc, do not try CAD internal dll
            if (s_ConnecPoint == ConnecPoint.Netipc)
            {
                NetipcService netipcSer = NetipcService.TryCreateNetipcService();
                return netipcSer.doUploadString(Headers, address, method, data);
            }

            //try CAD internal dll
            try
            {
                s_ConnecPoint = ConnecPoint.CAD;
                return base.UploadString(address, method, data);
            }
            catch (Exception ex)
            {
                string rtn = null;
                Fallback(ex, delegate
                {
                    NetipcService netipcSer = NetipcService.TryCreateNetipcService();
                    rtn = netipcSer.doUploadString(Headers, address, method, data);
                   
                });
                return rtn;
            }
        }

        public Stream OpenWrite(string address)
        {
            return this.OpenWrite(new Uri(address), "POST");
        }

        public Stream OpenWrite(Uri address)
        {
            return this.OpenWrite(address, "POST");
        }

        public Stream OpenWrite(string address, string method)
        {
            return this.OpenWrite(new Uri(address), method);
        }

        public Stream OpenWrite(Uri address, string method)
        {
            //when calling Netipc, do not try CAD internal dll
            if (s_ConnecPoint == ConnecPoint.Netipc)
            {
                NetipcService netipcSer = NetipcService.TryCreateNetipcService();
                return netipcSer.doOpenWrite(Headers, address, method);
            }

            //try CAD internal dll
            try
            {
                s_ConnecPoint = ConnecPoint.CAD;
                // Only opening the stream is covered by the fallback; failures while writing to
                // the returned stream reach the caller directly.
                return base.OpenWrite(address, method);
            }
            catch (Exception ex)
            {
                Stream rtn = null;
                Fallback(ex, delegate
                {
                    NetipcService netipcSer = NetipcService.TryCreateNetipcService();
                    rtn = netipcSer.doOpenWrite(Headers, address, method);
                });
                return rtn;
            }
        }

        public Stream OpenRead(string address)
        {
            return this.OpenRead(new Uri(address));
        }

        public Stream OpenRead(Uri address)
        {
            //when calling Netipc, do not try CAD internal dll
            if (s_ConnecPoint == ConnecPoint.Netipc)
            {
                NetipcService netipcSer = NetipcService.TryCreateNetipcService();
                return netipcSer.doOpenRead(Headers, address);
            }

            //try CAD internal dll
            try
            {
                s_ConnecPoint = ConnecPoint.CAD;
                // As with OpenWrite, only the open step can fall back, not later reads from the
                // stream.
                return base.OpenRead(address);
            }
            catch (Exception ex)
            {
                Stream rtn = null;
                Fallback(ex, delegate
                {
                    NetipcService netipcSer = NetipcService.TryCreateNetipcService();
                    rtn = netipcSer.doOpenRead(Headers, address);

                });
                return rtn;
            }
 
        }
    }
}
