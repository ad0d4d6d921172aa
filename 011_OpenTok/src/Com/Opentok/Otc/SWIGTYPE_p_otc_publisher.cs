/*
 * Exposes a Java object of the registered class to managed code, calling into it only through JNI
 * with a static member cache that every instance shares. New peers are made around a reference
 * that already exists, or are created by starting the Java instance, binding its reference to this
 * object, then finishing construction. GetCPtr and SwigRelease are static pass-throughs: each
 * sends a peer, or a Java null for a null peer, to a Java static method and returns that method's
 * long.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Opentok.Otc
{
    [Register("com/opentok/otc/SWIGTYPE_p_otc_publisher", DoNotGenerateAcw = true)]
    public class SWIGTYPE_p_otc_publisher : Java.Lang.Object
    {
        private static readonly JniPeerMembers _members = new XAPeerMembers("com/opentok/otc/SWIGTYPE_p_otc_publisher", typeof(SWIGTYPE_p_otc_publisher));

        /// <summary>
        /// Raw handle of the Java class, for use elsewhere in the assembly.
        /// </summary>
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
        /// Wraps a reference handed in from outside; transfer tells the base class who owns it from
        /// here on.
        /// </summary>
        protected SWIGTYPE_p_otc_publisher(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [Register(".ctor", "()V", "")]
        protected unsafe SWIGTYPE_p_otc_publisher()
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            JniObjectReference instance = _members.InstanceMethods.StartCreateInstance("()V", GetType(), null);
            SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance("()V", this, null);
        }

        [Register(".ctor", "(JZ)V", "")]
        protected unsafe SWIGTYPE_p_otc_publisher(long cPtr, bool cMemoryOwn)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // An existing handle means the Java side is already bound to this peer, so the create
            // steps are skipped.
            if (Handle != IntPtr.Zero)
                return;

            JniArgumentValue* args = stackalloc JniArgumentValue[2];
            args[0] = new JniArgumentValue(cPtr);
            args[1] = new JniArgumentValue(cMemoryOwn);
            JniObjectReference instance = _members.InstanceMethods.StartCreateInstance("(JZ)V", GetType(), args);
            // SetHandle comes between the two create calls because FinishCreateInstance works on
            // this and needs its handle; TransferLocalRef passes ownership of the local reference
            // to the peer.
            SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance("(JZ)V", this, args);
        }

        [Register("getCPtr", "(Lcom/opentok/otc/SWIGTYPE_p_otc_publisher;)J", "")]
        protected static unsafe long GetCPtr(SWIGTYPE_p_otc_publisher obj)
        {
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue((object)obj == null ? IntPtr.Zero : obj.Handle);
                return _members.StaticMethods.InvokeInt64Method("getCPtr.(Lcom/opentok/otc/SWIGTYPE_p_otc_publisher;)J", args);
            }
            finally
            {
                GC.KeepAlive(obj);
            }
        }

        [Register("swigRelease", "(Lcom/opentok/otc/SWIGTYPE_p_otc_publisher;)J", "")]
        protected static unsafe long SwigRelease(SWIGTYPE_p_otc_publisher p)
        {
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue((object)p == null ? IntPtr.Zero : p.Handle);
                return _members.StaticMethods.InvokeInt64Method("swigRelease.(Lcom/opentok/otc/SWIGTYPE_p_otc_publisher;)J", args);
            }
            finally
            {
                // Holds p alive through the call so its Java reference stays valid for the whole
                // JNI invocation.
                GC.KeepAlive(p);
            }
        }
    }
}
