/*
 * Wraps CEF task posting so that a parameterless delegate can run on a named CEF thread, and adds
 * guards that throw when the caller is not on the UI or renderer thread. The BindAction helpers
 * capture arguments in a closure and return a VoidCallback. PostOnThread wraps that callback in a
 * DelegateTask and hands it to CefRuntime.PostTask, and CEF later calls Execute on the target
 * thread. MakeLong, LowPart and HighPart pack two 32-bit ints into one long and unpack them again.
 */
using System;
using System.Xml.Serialization;
using Xilium.CefGlue;
namespace CefGlueBridge
{
	internal static class CefThreadHelper
	{
		public static void PostOnThread(CefThreadId e, VoidCallback m)
		{
			// Queues the task and returns without waiting; the callback runs later on thread e.
			CefRuntime.PostTask(e, new DelegateTask(m));
		}

		public static void PostOnThreadAsync(CefThreadId e, VoidCallback m)
		{
			// Posts exactly as PostOnThread does, so the caller does not wait here either.
			CefRuntime.PostTask(e, new DelegateTask(m));
		}

		internal static void EnsureUiThread()
		{
			// Throws when called off the CEF UI thread, using the message that
			// DecodeResourceString gives for 5144.
			if (!CefRuntime.CurrentlyOn(CefThreadId.UI))
			{
				throw new InvalidOperationException(ProcessMemory.ProcessMemoryPatcher.DecodeResourceString(5144));
			}
		}

		internal static void EnsureRendererThread()
		{
			if (!CefRuntime.CurrentlyOn(CefThreadId.Renderer))
			{
				throw new InvalidOperationException(ProcessMemory.ProcessMemoryPatcher.DecodeResourceString(5240));
			}
		}

		public static VoidCallback BindAction<T>(Action<T> action, T arg) 
		{
			return new VoidCallback(delegate
			{
				action(arg);
			});
		}

		public static VoidCallback BindAction2<T1, T2>(Callback2<T1, T2> action, T1 arg1, T2 arg2) 
		{
			return new VoidCallback(delegate
			{
				action(arg1, arg2);
			});
		}

		public static VoidCallback BindAction3<T1, T2, T3>(Callback3<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3) 
		{
			return new VoidCallback(delegate
			{
				action(arg1, arg2, arg3);
			});
		}

		public static VoidCallback BindAction4<T1, T2, T3, T4>(Callback4<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4) 
		{
			return new VoidCallback(delegate
			{
				action(arg1, arg2, arg3, arg4);
			});
		}

		public static VoidCallback BindAction5<T1, T2, T3, T4, T5>(Callback5<T1, T2, T3, T4, T5> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5) 
		{
			return new VoidCallback(delegate
			{
				action(arg1, arg2, arg3, arg4, arg5);
			});
		}

		public static long MakeLong(int e, int m)
		{
			// The uint cast stops e from being sign-extended. For e = -1 and m = 1 the result is
			// 0x1_FFFFFFFF, so LowPart gives -1 and HighPart gives 1.
			return (uint)e | (long)m << 32;
		}

		public static int LowPart(long e)
		{
			return (int)e;
		}

		public static int HighPart(long e)
		{
			return (int)(e >> 32);
		}

		// Nested Types
		internal delegate void VoidCallback();
		internal delegate void Callback2<T1, T2>(T1 arg1, T2 arg2);
		internal delegate void Callback3<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);
		internal delegate void Callback4<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);
		internal delegate void Callback5<T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5);

		internal sealed class DelegateTask : CefTask
		{
			// Fields
				public VoidCallback Callback;

			// Methods
			public DelegateTask(VoidCallback e)
			{
				Callback = e;
			}

			protected override void Execute()
			{
				Callback();
				// Drops the delegate after its single run so the captured arguments can be
				// collected; if Callback throws, this line is skipped.
				Callback = null;
			}
		}
	}
}
