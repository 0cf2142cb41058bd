/*
 * Lazily fetches the web site address from WebService and keeps it in a static field, so later
 * reads reuse the stored value. The two properties cache independently but fetch the same address.
 */
using ezbrowser.Service;

namespace UrlCaching
{
    internal class CachedUrls
    {
        private static string serviceUrl;
        private static string altServiceUrl;

        internal static string ServiceUrl
        {
            get
            {
                // A null or empty stored value triggers a fresh fetch on the next read.
                if (string.IsNullOrEmpty(serviceUrl))
                {
                    serviceUrl = WebService.GetWebSiteAddress() + "";
                }
                return serviceUrl;
            }
        }

        internal static string AltServiceUrl
        {
            get
            {
                if (string.IsNullOrEmpty(altServiceUrl))
                {
                    altServiceUrl = WebService.GetWebSiteAddress() + "";
                }
                return altServiceUrl;
            }
        }
    }
}
