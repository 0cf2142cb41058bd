/*
 * Keeps the frame-to-context map in ContextLocator in step with the renderer's V8 contexts. As
 * each context is created, it installs every name in JsCommandHandler.CommandNames as a global
 * JavaScript function, all backed by one shared handler instance.
 */
using System.Collections.Generic;
using Xilium.CefGlue;

namespace RenderHandlers
{
    internal class RenderProcessHandler : CefRenderProcessHandler
    {
		protected override void OnContextReleased(CefBrowser e, CefFrame m, CefV8Context n)
		{
			lock (V8Bridge.ContextLocator.SyncRoot)
			{
				V8Bridge.ContextLocator.Contexts.Remove(m.Identifier);
			}

			base.OnContextReleased(e, m, n);
		}

		protected override bool OnProcessMessageReceived(CefBrowser e, CefProcessId m, CefProcessMessage n)
		{
			return base.OnProcessMessageReceived(e, m, n);
		}

		protected override void OnContextCreated(CefBrowser e, CefFrame m, CefV8Context n)
		{
			lock (V8Bridge.ContextLocator.SyncRoot)
			{
				// Runs under the same lock as the lookups in ContextLocator, and overwrites any
				// earlier context for the same frame instead of throwing.
				V8Bridge.ContextLocator.Contexts[m.Identifier] = n;
			}

			CefV8Value x = n.GetGlobal();
			V8Extensions.JsCommandHandler y = new V8Extensions.JsCommandHandler();
			foreach (string @as in V8Extensions.JsCommandHandler.CommandNames)
			{
				CefV8Value by = CefV8Value.CreateFunction(@as, y);
				x.SetValue(@as, by, CefV8PropertyAttribute.None);
			}

			base.OnContextCreated(e, m, n);
		}
	}
}
