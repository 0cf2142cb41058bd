/*
 * Wraps a COM control that compares two DWG drawings. The coclass and its dispatch interface
 * forward each call to the native object by dispatch ID. The event provider takes the object's
 * connection point container, looks up one connection point by a fixed interface ID, and keeps a
 * list of sink helpers that each carry a cookie. Init must run before the connection point or the
 * sink list is used, because the constructor only stores the container.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CompareDWGXLib
{
    /// <summary>
    /// Hidden from type-library browsers and exposes no class interface, so callers see it only
    /// through the event interface it implements.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DCompareDWGXEvents_SinkHelper : _DCompareDWGXEvents
    {
        /// <summary>
        /// Starts at zero and is public, so code holding the helper can store and read its cookie.
        /// </summary>
        public int m_dwCookie;
        
        internal _DCompareDWGXEvents_SinkHelper()
        {
            m_dwCookie = 0;
        }
    }
    
    internal sealed partial class _DCompareDWGXEvents_EventProvider
        : _DCompareDWGXEvents_Event, IDisposable
    {
        /// <summary>
        /// Cast from the wrapped object in the constructor; Init later queries it for the
        /// connection point.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer
            m_ConnectionPointContainer;
        /// <summary>
        /// Holds the sink helpers; it stays null until Init creates it.
        /// </summary>
        private System.Collections.ArrayList 
            m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint
            m_ConnectionPoint;
        
        /// <summary>
        /// Looks up the connection point and starts an empty sink list. A failing lookup throws,
        /// which leaves both fields unset.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // Sixteen bytes that form the interface ID of the event source queried below.
            Guid tmp = new Guid(new byte[] { 236, 175, 169, 13, 214, 156, 125, 70, 
                141, 251, 87, 120, 245, 119, 194, 143 });
            m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pCP);
            m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)pCP;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Throws InvalidCastException when obj does not support IConnectionPointContainer.
        /// </summary>
        public _DCompareDWGXEvents_EventProvider(Object obj)
        {
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)obj;
        }
        
        /// <summary>
        /// Releases the connection point first, then suppresses finalization, so later cleanup does
        /// not repeat the release.
        /// </summary>
        public void Dispose()
        {
            ReleaseConnectionPoint();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// A COM import: creating it creates the registered native object, and the runtime supplies
    /// each extern member's body.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("712646D0-87E9-4F0C-9C5F-F86FE7F3D83A")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("CompareDWGXLib._DCompareDWGXEvents\0\0")]
    public class CompareDWGXClass : 
        _DCompareDWGX, 
        CompareDWGX, 
        _DCompareDWGXEvents_Event
    {
        /// <summary>
        /// Uses the standard OLE about-box dispatch ID rather than a control-specific one.
        /// </summary>
        [DispId(-552)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AboutBox();
        
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CompareDWGFiles([In, MarshalAs(UnmanagedType.BStr)] string strFirstDWG, [In, MarshalAs(UnmanagedType.BStr)] string strSecondDWG);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(5)]
        public virtual extern void AddFontPath([In, MarshalAs(UnmanagedType.BStr)] string szFontPath);

        [DispId(1)]
        public virtual extern string FirstDWGFile { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(2)]
        public virtual extern string SecondDWGFile { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(4)]
        public virtual extern short ShowToolbar { get; set; }

        [DispId(6)]
        public virtual extern int Width { get; set; }

        [DispId(7)]
        public virtual extern int Hight { get; set; }
    }

    /// <summary>
    /// Dispatch-only interface, so each member is reached through IDispatch by the DispId it
    /// carries.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("DC7B6179-6336-4845-A04F-90E1A8DAE4A7")]
    public interface _DCompareDWGX
    {
        [DispId(-552)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AboutBox();

        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void CompareDWGFiles([In, MarshalAs(UnmanagedType.BStr)] string strFirstDWG, [In, MarshalAs(UnmanagedType.BStr)] string strSecondDWG);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(5)]
        void AddFontPath([In, MarshalAs(UnmanagedType.BStr)] string szFontPath);

        [DispId(1)]
        string FirstDWGFile { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(2)]
        string SecondDWGFile { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(4)]
        short ShowToolbar { get; set; }

        [DispId(6)]
        int Width { get; set; }

        [DispId(7)]
        int Hight { get; set; }
    }
}
