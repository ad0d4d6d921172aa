/*
 * Lets managed code hold and pass around a Java object of the class named in the Register
 * attribute, forwarding every call over JNI through one shared member cache. A peer is either
 * adopted from an existing Java reference or created on the Java side by a protected constructor,
 * which binds the new reference to this instance between the start and finish steps. SwigRelease
 * sends a peer's handle to a Java static method and returns the long that method yields.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Opentok.Otc
{
    [Register("com/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void", DoNotGenerateAcw = true)]
    public class SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void : Java.Lang.Object
    {
        /// <summary>
        /// Built once per type and shared by every instance; the class path here and each signature
        /// string below must name members that exist on the Java class, or the lookup fails.
        /// </summary>
        private static readonly JniPeerMembers _members = new XAPeerMembers("com/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void", typeof(SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void));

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

        protected SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [Register(".ctor", "()V", "")]
        protected unsafe SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void()
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A nonzero handle means a Java object is already bound to this peer, so building
            // another would leave a second Java instance unattached.
            if (Handle != IntPtr.Zero)
                return;

            JniObjectReference instance = _members.InstanceMethods.StartCreateInstance("()V", GetType(), null);
            SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance("()V", this, null);
        }

        [Register(".ctor", "(JZ)V", "")]
        protected unsafe SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void(long cPtr, bool cMemoryOwn)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            // Slots follow the (JZ)V signature: the long goes first and the boolean second.
            JniArgumentValue* args = stackalloc JniArgumentValue[2];
            args[0] = new JniArgumentValue(cPtr);
            args[1] = new JniArgumentValue(cMemoryOwn);
            JniObjectReference instance = _members.InstanceMethods.StartCreateInstance("(JZ)V", GetType(), args);
            SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance("(JZ)V", this, args);
        }

        [Register("a", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)J", "")]
        protected static unsafe long SwigRelease(SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void p)
        {
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue((object)p == null ? IntPtr.Zero : p.Handle);
                return _members.StaticMethods.InvokeInt64Method("a.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)J", args);
            }
            finally
            {
                // Keeps p reachable until the JNI call returns, so its Java reference is not
                // released while the handle is still being read.
                GC.KeepAlive(p);
            }
        }
    }
}
