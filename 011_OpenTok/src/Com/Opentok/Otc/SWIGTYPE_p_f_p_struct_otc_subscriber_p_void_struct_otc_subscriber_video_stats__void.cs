/*
 * Represents a Java object of the registered class in managed code and reaches it only through JNI
 * calls made via a static member cache. Java.Lang.Object owns the underlying reference, while this
 * type supplies the class lookup, the construction steps and one static call. Construction either
 * wraps a reference handed in by the runtime or creates a Java object with no arguments or with a
 * long and a boolean. SwigRelease passes a peer to a Java static method and returns its long
 * result.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Opentok.Otc
{
    /// <summary>
    /// DoNotGenerateAcw states that the Java class exists already, so no Java wrapper class is
    /// generated for this type.
    /// </summary>
    [Register("com/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void", DoNotGenerateAcw = true)]
    public class SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void : Java.Lang.Object
    {
        private static readonly JniPeerMembers _members = new XAPeerMembers("com/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void", typeof(SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void));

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
        /// Adopts a Java reference that already exists; transfer decides whether this peer takes
        /// over that reference or leaves it with the caller.
        /// </summary>
        protected SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [Register(".ctor", "()V", "")]
        protected unsafe SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void()
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            JniObjectReference instance = _members.InstanceMethods.StartCreateInstance("()V", GetType(), null);
            // The handle must be set before FinishCreateInstance, which is given this;
            // TransferLocalRef lets the peer take over the local reference returned by
            // StartCreateInstance.
            SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance("()V", this, null);
        }

        [Register(".ctor", "(JZ)V", "")]
        protected unsafe SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void(long cPtr, bool cMemoryOwn)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            JniArgumentValue* args = stackalloc JniArgumentValue[2];
            args[0] = new JniArgumentValue(cPtr);
            args[1] = new JniArgumentValue(cMemoryOwn);
            JniObjectReference instance = _members.InstanceMethods.StartCreateInstance("(JZ)V", GetType(), args);
            SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance("(JZ)V", this, args);
        }

        [Register("a", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void;)J", "")]
        protected static unsafe long SwigRelease(SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void p)
        {
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                // A null p is sent as a zero handle, which JNI treats as a Java null.
                args[0] = new JniArgumentValue((object)p == null ? IntPtr.Zero : p.Handle);
                return _members.StaticMethods.InvokeInt64Method("a.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void;)J", args);
            }
            finally
            {
                GC.KeepAlive(p);
            }
        }
    }
}
