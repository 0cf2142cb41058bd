/*
 * Handles a JavaScript call whose first argument is a JSON string of string keys and values,
 * passing the resulting dictionary to Service.WebService.SetWebServiceAction. A missing or empty
 * argument changes nothing, and JavaScript gets true back either way.
 */
using System.Collections.Generic;
using Xilium.CefGlue;
using Newtonsoft.Json;
using ezbrowser.JsExt;

namespace ezbrowser.JsExt
{
    /// <summary>
    /// javascript扩展,此功能用于调用webservice接口
    /// </summary>
    public class ezbrowser_init : BaseCommand
    {
        public override CefV8Value Execute(CefV8Value obj, CefV8Value[] arguments)
        {
            string ps = arguments.Length > 0 ? arguments[0].GetStringValue() : null;
            if (!string.IsNullOrEmpty(ps))
            {
                Dictionary<string, string> paramObj = JsonUtil.DeserializeObject<Dictionary<string, string>>(ps);
                Service.WebService.SetWebServiceAction(paramObj);
            }

            return base.Execute(obj, arguments);
        }

    }
}
