/*
 * CEF application object that creates one RenderProcessHandler in its constructor and returns it
 * whenever CEF asks for the render-process handler.
 */
using System.Xml.Serialization;
using Xilium.CefGlue;
using Xilium.CefGlue.YZ;

namespace Xilium.CefGlue.YZ
{
    public class YZApp : CefApp
    {
        private CefRenderProcessHandler renderProcessHandler;

        protected override CefRenderProcessHandler GetRenderProcessHandler()
        {
            return renderProcessHandler;
        }

        public YZApp()
        {
            renderProcessHandler = new RenderHandlers.RenderProcessHandler();
        }
    }
}
