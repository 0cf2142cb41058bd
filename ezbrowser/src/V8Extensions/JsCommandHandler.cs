/*
 * Exposes command classes to JavaScript. The static constructor scans the executing assembly for
 * types whose namespace starts with a decoded prefix and whose direct base is BaseCommand, and
 * collects their names for RenderProcessHandler to register. When script calls one of these
 * functions, Execute rebuilds the full type name from the prefix, a decoded separator and the
 * function name, then creates a fresh instance and returns its result.
 */
using System;
using System.Collections.Generic;
using Xilium.CefGlue;
using System.Reflection;
using ezbrowser.JsExt;
using System.Windows.Forms;
using System.Drawing;

namespace V8Extensions
{
    internal class JsCommandHandler : CefV8Handler
    {
        private static string commandNamespace;
		internal static List<string> CommandNames;

		static JsCommandHandler()
		{
			commandNamespace = ProcessMemory.ProcessMemoryPatcher.DecodeResourceString(5366);
			CommandNames = new List<string>();
			Type[] e = Assembly.GetExecutingAssembly().GetTypes();
			Type[] array = e;
			foreach (Type m in array)
			{
				try
				{
					if (m == null)
					{
						continue;
					}
					if (string.IsNullOrEmpty(m.Namespace) || string.IsNullOrEmpty(m.Name) || m.BaseType == null)
					{
						continue;
					}
					// Only direct subclasses qualify; a class deriving from another command is
					// skipped.
					if (m.Namespace.StartsWith(commandNamespace, StringComparison.OrdinalIgnoreCase) && m.BaseType == typeof(BaseCommand))
					{
						CommandNames.Add(m.Name);
					}
				}
				catch
				{
				}
			}
		}

		protected override bool Execute(string e, CefV8Value m, CefV8Value[] n, out CefV8Value x, out string y)
		{
			x = null;
			y = null;

			try
			{
				// Type.GetType without an assembly-qualified name searches the calling assembly
				// and mscorlib.
				Type @as = Type.GetType(commandNamespace + ProcessMemory.ProcessMemoryPatcher.DecodeResourceString(5400) + e);
				if (@as != null)
				{
					BaseCommand by = Activator.CreateInstance(@as) as BaseCommand;
					x = by.Execute(m, n);
				}
			}
			catch
			{
			}

			// Any failure is swallowed and no exception text is sent back to script.
			return true;
		}

		protected void CenterOnScreen(Form e)
		{
			int m;
			int n;
			Rectangle x = Screen.PrimaryScreen.WorkingArea;
			m = (x.Width - e.Width) / 2;
			// A 1920x1040 working area and an 800x600 form give (560, 220).
			n = (Screen.PrimaryScreen.WorkingArea.Height - e.Height) / 2;
			e.Location = new Point(m, n);
		}
	}
}
