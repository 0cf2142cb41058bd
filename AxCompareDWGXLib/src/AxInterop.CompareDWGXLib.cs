/*
 * Hosts a COM control, identified by its class ID, as a control. Each property and method forwards
 * to the control's _DCompareDWGX interface, which is kept in ocx. AttachInterfaces fetches that
 * interface, and until it is set, every member throws InvalidActiveXStateException naming the
 * member and whether it was a get, a set or a method call. CreateSink connects an event
 * multicaster to the control's _DCompareDWGXEvents connection point and keeps the returned cookie,
 * which DetachSink later uses to disconnect. Exceptions raised while attaching, creating the sink
 * or disconnecting are caught and discarded.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AxHost = CompareDWGX.AxHost;
namespace AxCompareDWGXLib
{

    /// <summary>
    /// The class ID in this attribute and the string passed to the base constructor are the same
    /// value and are kept identical.
    /// </summary>
    [AxHost.ClsidAttribute("{712646d0-87e9-4f0c-9c5f-f86fe7f3d83a}")]
    [DesignTimeVisible(true)]
    public class AxCompareDWGX : AxHost
    {
    
        /// <summary>
        /// Stays null until AttachInterfaces casts the hosted object successfully, and every public
        /// member checks it before forwarding.
        /// </summary>
        private CompareDWGXLib._DCompareDWGX ocx = null;
    
        private AxCompareDWGXEventMulticaster eventMulticaster = null;
    
        /// <summary>
        /// Set only when CreateSink constructs the connection point cookie without an exception,
        /// and DetachSink disconnects through it.
        /// </summary>
        private ConnectionPointCookie cookie = null;

        public AxCompareDWGX() : 
                base("712646d0-87e9-4f0c-9c5f-f86fe7f3d83a")
        {
            // Registers AboutBox with the base class, and AboutBox throws if the control interface
            // has not been attached yet.
            SetAboutBoxDelegate(new AboutBoxDelegate(AboutBox));
        }
    
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispIdAttribute(1)]
        public virtual string FirstDWGFile
        {
            get {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("FirstDWGFile", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.FirstDWGFile;
            }
            set {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("FirstDWGFile", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.FirstDWGFile = value;
            }
        }
    
        [DispIdAttribute(2)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string SecondDWGFile
        {
            get {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("SecondDWGFile", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SecondDWGFile;
            }
            set {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("SecondDWGFile", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.SecondDWGFile = value;
            }
        }
    
        [DispIdAttribute(4)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short ShowToolbar
        {
            get {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ShowToolbar", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ShowToolbar;
            }
            set {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ShowToolbar", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ShowToolbar = value;
            }
        }
    
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispIdAttribute(6)]
        public virtual int CtlWidth
        {
            get {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("CtlWidth", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Width;
            }
            set {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("CtlWidth", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Width = value;
            }
        }
    
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispIdAttribute(7)]
        public virtual int Hight
        {
            get {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("Hight", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Hight;
            }
            set {
                if ((this.ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("Hight", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Hight = value;
            }
        }
    
        public virtual void AboutBox()
        {
            if ((this.ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.AboutBox();
        }
    
        public virtual void CompareDWGFiles(string strFirstDWG, string strSecondDWG)
        {
            if ((this.ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("CompareDWGFiles", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Both paths are passed through as given, and no null or file existence check happens
            // on this side.
            this.ocx.CompareDWGFiles(strFirstDWG, strSecondDWG);
        }
    
        public virtual void AddFontPath(string szFontPath)
        {
            if ((this.ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("AddFontPath", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The path is forwarded unchanged to the control.
            this.ocx.AddFontPath(szFontPath);
        }
        
        protected override void CreateSink()
        {
            try 
            {
                this.eventMulticaster = new AxCompareDWGXEventMulticaster(this);
                // Registers the multicaster as the sink for _DCompareDWGXEvents on ocx. If ocx is
                // null or the connection fails, the exception is swallowed, cookie stays null and
                // no events arrive.
                this.cookie = new AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(CompareDWGXLib._DCompareDWGXEvents));
            }
            catch (Exception )
            {
            }
        }
        
        protected override void DetachSink()
        {
            try 
            {
                // When sink creation failed, cookie is null and the resulting exception is caught
                // here as well, so detaching never throws.
                this.cookie.Disconnect();
            }
            catch (Exception )
            {
            }
        }
        
        protected override void AttachInterfaces()
        {
            try 
            {
                // If the hosted object does not implement _DCompareDWGX, the cast throws and the
                // exception is swallowed. That leaves ocx null, so later calls raise
                // InvalidActiveXStateException instead of failing here.
                this.ocx = ((CompareDWGXLib._DCompareDWGX)(this.GetOcx()));
            }
            catch (Exception )
            {
            }
        }
    }
    
    /// <summary>
    /// ClassInterfaceType.None means COM sees only the implemented _DCompareDWGXEvents interface,
    /// not a generated class interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxCompareDWGXEventMulticaster : CompareDWGXLib._DCompareDWGXEvents
    {
        /// <summary>
        /// The wrapper that created this sink, passed in by CreateSink.
        /// </summary>
        private AxCompareDWGX parent;
        
        public AxCompareDWGXEventMulticaster(AxCompareDWGX parent)
        {
            this.parent = parent;
        }
    }
}
