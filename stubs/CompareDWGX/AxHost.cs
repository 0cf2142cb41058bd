// Stand-in for the ActiveX host of WinForms (System.Windows.Forms.AxHost), which Mono does not implement
// (creating its window throws NotSupportedException). Instead of a COM object it creates the managed control
// of this assembly whose Guid is the CLSID it is given (CompareDWGXControl, the stand-in for compare.ocx),
// shows it as a child filling the host, and gives the wrapper (AxCompareDWGXLib.AxCompareDWGX) the members
// of AxHost that it calls.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CompareDWGX
{
    public abstract class AxHost : Control, ISupportInitialize
    {
        private readonly Guid clsid;

        private Control ocx;

        private AboutBoxDelegate aboutDelegate;

        private bool initializing;

        protected AxHost(string clsid)
        {
            this.clsid = new Guid(clsid);
        }

        protected delegate void AboutBoxDelegate();

        protected void SetAboutBoxDelegate(AboutBoxDelegate d)
        {
            aboutDelegate = d;
        }

        /// <summary>
        /// The hosted control, or null before it is created.
        /// </summary>
        protected object GetOcx()
        {
            return ocx;
        }

        protected virtual void AttachInterfaces()
        {
        }

        protected virtual void CreateSink()
        {
        }

        protected virtual void DetachSink()
        {
        }

        void ISupportInitialize.BeginInit()
        {
            initializing = true;
        }

        void ISupportInitialize.EndInit()
        {
            initializing = false;
            if (Parent != null)
            {
                CreateOcx();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!initializing)
            {
                CreateOcx();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && ocx != null)
            {
                DetachSink();
                ocx = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the control registered under the CLSID, as AxHost does once it has a parent.
        /// </summary>
        private void CreateOcx()
        {
            if (ocx != null)
            {
                return;
            }
            Type type = Array.Find(typeof(AxHost).Assembly.GetTypes(),
                t => t.GUID == clsid && typeof(Control).IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null)
            {
                // REGDB_E_CLASSNOTREG, as COM reports an unregistered control.
                throw new COMException("Class not registered: {" + clsid + "}", unchecked((int)0x80040154));
            }
            ocx = (Control)Activator.CreateInstance(type);
            ocx.Dock = DockStyle.Fill;
            Controls.Add(ocx);
            AttachInterfaces();
            CreateSink();
        }

        [AttributeUsage(AttributeTargets.Class, Inherited = false)]
        public sealed class ClsidAttribute : Attribute
        {
            private readonly string val;

            public ClsidAttribute(string clsid)
            {
                val = clsid;
            }

            public string Value
            {
                get { return val; }
            }
        }

        public enum ActiveXInvokeKind
        {
            MethodInvoke,
            PropertyGet,
            PropertySet
        }

        public class InvalidActiveXStateException : Exception
        {
            public InvalidActiveXStateException(string name, ActiveXInvokeKind kind)
                : base(string.Format("{0} of '{1}' failed: the ActiveX control has not been created.", kind, name))
            {
            }
        }

        /// <summary>
        /// Connects an event sink to the hosted control; the control fires no events, so the cookie only
        /// holds the pair until Disconnect.
        /// </summary>
        public class ConnectionPointCookie
        {
            private object source;

            private object sink;

            public ConnectionPointCookie(object source, object sink, Type eventInterface)
            {
                if (source == null || !eventInterface.IsInstanceOfType(sink))
                {
                    throw new InvalidCastException("The sink does not implement " + eventInterface.FullName + ".");
                }
                this.source = source;
                this.sink = sink;
            }

            public void Disconnect()
            {
                source = null;
                sink = null;
            }
        }
    }
}
