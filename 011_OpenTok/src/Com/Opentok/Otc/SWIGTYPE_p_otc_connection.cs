/*
 * Stands in for a Java object of the registered class and forwards each operation to it over JNI,
 * using one member cache shared across the type. A Java.Lang.Object base holds the reference; the
 * constructors either take over one the runtime passes in or build a new Java object through a
 * start, bind and finish sequence. Two static helpers, GetCPtr and SwigRelease, pass a peer's
 * handle to matching Java static methods and return their long results unchanged.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Opentok.Otc
{
    [Register("com/opentok/otc/SWIGTYPE_p_otc_connection", DoNotGenerateAcw = true)]
    public class SWIGTYPE_p_otc_connection : Java.Lang.Object
    {
        /// <summary>
        /// Resolves the Java class by the path given here; the type argument ties the cache to this
        /// managed class.
        /// </summary>
        private static readonly JniPeerMembers _members = new XAPeerMembers("com/opentok/otc/SWIGTYPE_p_otc_connection", typeof(SWIGTYPE_p_otc_connection));

        internal static nint class_ref => _members.JniPeerType.PeerReference.Handle;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override JniPeerMembers JniPeerMembers => _members;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override nint ThresholdClass => _members.JniPeerType.PeerReference.Handle;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override Type ThresholdType => _members.ManagedPeerType;

        /// <summary>
        /// Used when a Java object already exists; no Java constructor runs here.
        /// </summary>
        protected SWIGTYPE_p_otc_connection(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [Register(".ctor", "()V", "")]
        protected unsafe SWIGTYPE_p_otc_connection()
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // When a handle is already set, the Java object exists and must not be created twice.
            if (Handle != IntPtr.Zero)
                return;

            JniObjectReference instance = _members.InstanceMethods.StartCreateInstance("()V", GetType(), null);
            SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance("()V", this, null);
        }

        [Register(".ctor", "(JZ)V", "")]
        protected unsafe SWIGTYPE_p_otc_connection(long cPtr, bool cMemoryOwn)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            // The two values are placed in the order the (JZ)V signature declares, long then
            // boolean.
            JniArgumentValue* args = stackalloc JniArgumentValue[2];
            args[0] = new JniArgumentValue(cPtr);
            args[1] = new JniArgumentValue(cMemoryOwn);
            JniObjectReference instance = _members.InstanceMethods.StartCreateInstance("(JZ)V", GetType(), args);
            SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance("(JZ)V", this, args);
        }

        [Register("getCPtr", "(Lcom/opentok/otc/SWIGTYPE_p_otc_connection;)J", "")]
        protected static unsafe long GetCPtr(SWIGTYPE_p_otc_connection obj)
        {
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                // A null argument becomes a zero handle, that is a Java null, rather than being
                // dereferenced.
                args[0] = new JniArgumentValue((object)obj == null ? IntPtr.Zero : obj.Handle);
                return _members.StaticMethods.InvokeInt64Method("getCPtr.(Lcom/opentok/otc/SWIGTYPE_p_otc_connection;)J", args);
            }
            finally
            {
                // Without this, obj could be collected during the JNI call and its Java reference
                // released while still in use.
                GC.KeepAlive(obj);
            }
        }

        [Register("swigRelease", "(Lcom/opentok/otc/SWIGTYPE_p_otc_connection;)J", "")]
        protected static unsafe long SwigRelease(SWIGTYPE_p_otc_connection p)
        {
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue((object)p == null ? IntPtr.Zero : p.Handle);
                return _members.StaticMethods.InvokeInt64Method("swigRelease.(Lcom/opentok/otc/SWIGTYPE_p_otc_connection;)J", args);
            }
            finally
            {
                GC.KeepAlive(p);
            }
        }
    }
}
