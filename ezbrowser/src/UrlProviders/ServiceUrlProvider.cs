/*
 * Fetches the web site address from WebService anew on every read, without caching it.
 */
using ezbrowser.Service;

namespace UrlProviders
{
    internal class ServiceUrlProvider
    {
        internal static string ServiceUrl
        {
            get
            {
                return WebService.GetWebSiteAddress() + "";
            }
        }
    }
}
