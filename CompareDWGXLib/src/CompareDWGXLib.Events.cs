using System;
using System.Runtime.InteropServices;

namespace CompareDWGXLib
{
    /// <summary>
    /// The control's event dispinterface. The wrapper relays no events, so it declares none.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    [Guid("0DA9AFEC-9CD6-467D-8DFB-5778F577C28F")]
    public interface _DCompareDWGXEvents
    {
    }

    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComEventInterface(typeof(_DCompareDWGXEvents), typeof(_DCompareDWGXEvents_EventProvider))]
    public interface _DCompareDWGXEvents_Event
    {
    }

    /// <summary>
    /// The coclass interface: its Guid is that of the default interface _DCompareDWGX.
    /// </summary>
    [ComImport]
    [Guid("DC7B6179-6336-4845-A04F-90E1A8DAE4A7")]
    [CoClass(typeof(CompareDWGXClass))]
    public interface CompareDWGX : _DCompareDWGX, _DCompareDWGXEvents_Event
    {
    }

    internal sealed partial class _DCompareDWGXEvents_EventProvider
    {
        ~_DCompareDWGXEvents_EventProvider()
        {
            ReleaseConnectionPoint();
        }

        /// <summary>
        /// Unadvises every sink and releases the connection point that Init found.
        /// </summary>
        private void ReleaseConnectionPoint()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (_DCompareDWGXEvents_SinkHelper sink in m_aEventSinkHelpers)
                    {
                        m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
