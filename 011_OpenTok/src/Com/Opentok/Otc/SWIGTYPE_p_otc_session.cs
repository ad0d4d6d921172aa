/*
 * Wraps a Java object of the registered class for managed code, reaching it over JNI through a
 * member cache shared by the whole type. Constructors either adopt an existing Java reference or
 * create a new Java object and bind it to this peer in a start, bind, finish order. One static
 * method, SwigRelease, hands a peer to a Java static method and returns its long result.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Opentok.Otc
{
    [Register("com/opentok/otc/SWIGTYPE_p_otc_session", DoNotGenerateAcw = true)]
    public class SWIGTYPE_p_otc_session : Java.Lang.Object
    {
        /// <summary>
        /// One cache per type, shared by all instances; each signature string used below is looked
        /// up against the Java class given here.
        /// </summary>
        private static readonly JniPeerMembers _members = new XAPeerMembers("com/opentok/otc/SWIGTYPE_p_otc_session", typeof(SWIGTYPE_p_otc_session));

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

        protected SWIGTYPE_p_otc_session(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [Register(".ctor", "()V", "")]
        protected unsafe SWIGTYPE_p_otc_session()
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            JniObjectReference instance = _members.InstanceMethods.StartCreateInstance("()V", GetType(), null);
            SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance("()V", this, null);
        }

        [Register(".ctor", "(JZ)V", "")]
        protected unsafe SWIGTYPE_p_otc_session(long cPtr, bool cMemoryOwn)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // Creation is skipped when a handle already exists, so a bound peer never gets a
            // second Java object.
            if (Handle != IntPtr.Zero)
                return;

            // Two slots, filled in the (JZ)V order of long then boolean.
            JniArgumentValue* args = stackalloc JniArgumentValue[2];
            args[0] = new JniArgumentValue(cPtr);
            args[1] = new JniArgumentValue(cMemoryOwn);
            JniObjectReference instance = _members.InstanceMethods.StartCreateInstance("(JZ)V", GetType(), args);
            SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance("(JZ)V", this, args);
        }

        /// <summary>
        /// Binds to the Java static method registered as a, which takes the peer and returns a
        /// long.
        /// </summary>
        [Register("a", "(Lcom/opentok/otc/SWIGTYPE_p_otc_session;)J", "")]
        protected static unsafe long SwigRelease(SWIGTYPE_p_otc_session p)
        {
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue((object)p == null ? IntPtr.Zero : p.Handle);
                return _members.StaticMethods.InvokeInt64Method("a.(Lcom/opentok/otc/SWIGTYPE_p_otc_session;)J", args);
            }
            finally
            {
                // Keeps p reachable so its Java reference is not released before the call
                // finishes.
                GC.KeepAlive(p);
            }
        }
    }
}
