/*
 * Runs a JavaScript string in another browser context, found by the numeric id in the second
 * argument, and hands the evaluation result back to the calling script.
 */
using System;
using System.Windows.Forms;
using Xilium.CefGlue;
using Newtonsoft.Json;
using V8Bridge;

namespace ezbrowser.JsExt
{
    public class ezbrowser_opener_eval : BaseCommand
    {
        public override CefV8Value Execute(CefV8Value obj, CefV8Value[] arguments)
        {
            CefV8Exception exception = null;
            CefV8Value returnValue = null;
            string code = arguments[0].GetStringValue();
            string openerid = arguments[1].GetStringValue();
            if (!string.IsNullOrEmpty(openerid))
            {
                // The id text goes through Convert.ToInt64, so it must be a decimal integer
                // string.
                CefV8Context openerContext = ContextLocator.GetContextById(Convert.ToInt64(openerid));
                if (openerContext != null)
                {
                    openerContext.TryEval(code, null, 0, out returnValue, out exception);
                }
            }
            // Null comes back when the id is empty, no context matches, or TryEval fails; the
            // exception TryEval reports is not passed on.
            return returnValue;
        }
    }
}
