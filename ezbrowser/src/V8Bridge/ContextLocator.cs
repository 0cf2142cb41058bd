/*
 * Shared registry mapping CEF frame identifiers to V8 contexts, filled and emptied by
 * RenderProcessHandler; reads here and writes there lock SyncRoot.
 */
using System.Collections.Generic;
using Xilium.CefGlue;

namespace V8Bridge
{
    internal static class ContextLocator
    {
        internal static Dictionary<long, CefV8Context> Contexts = new Dictionary<long, CefV8Context>();
		internal static object SyncRoot = new object();

		public static CefV8Context GetContextById(long e)
		{
			CefV8Context m = null;
			lock (SyncRoot)
			{
				// An unknown id returns null rather than throwing.
				if (Contexts.ContainsKey(e))
				{
					m = Contexts[e];
				}
			}

			return m;
		}

		public static CefV8Context GetContextByFrame(CefFrame e)
		{
			return GetContextById(e.Identifier);
		}

		public static CefFrame GetContextFrame(CefFrame e)
		{
			CefFrame m = e;
			CefV8Context n = GetContextByFrame(e);
			if (n != null)
			{
				// Falls back to the frame passed in when no context is registered for it.
				m = n.GetFrame();
			}

			return m;
		}
	}
}
