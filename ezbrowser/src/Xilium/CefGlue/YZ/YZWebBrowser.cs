/*
 * WinForms CEF browser control that carries an opener identifier. When each frame starts loading,
 * it runs a script built from a decoded format string, the frame's identifier and that opener
 * identifier, and then does the base load-start handling.
 */
using System.Windows.Forms;
using Xilium.CefGlue.WindowsForms;
using Xilium.CefGlue;

namespace Xilium.CefGlue.YZ
{
    public class YZWebBrowser : CefWebBrowser
    {
        private string openerIdentifier;
        public string OpenerIdentifier
        {
            get { return openerIdentifier; }
            set { openerIdentifier = value; }
        }

        protected internal override void OnLoadStart(LoadStartEventArgs e)
        {
            // A null OpenerIdentifier is formatted as an empty string.
            e.Frame.ExecuteJavaScript(string.Format(ProcessMemory.ProcessMemoryPatcher.DecodeResourceString(5406), e.Frame.Identifier, OpenerIdentifier), null, 0);
            base.OnLoadStart(e);
        }

        public YZWebBrowser() 
        {
        }
    }
}
