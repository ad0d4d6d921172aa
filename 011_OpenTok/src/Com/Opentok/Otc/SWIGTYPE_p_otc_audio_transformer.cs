/*
 * Gives managed code a handle on a Java object of the registered class, with every member reached
 * over JNI through a static member cache shared by all instances. Construction wraps an existing
 * reference or creates a Java object with either no arguments or a long and a boolean, binding it
 * to this peer between the start and finish steps. GetCPtr and SwigRelease each send a peer to a
 * Java static method of the same class and return the long that method yields; they differ only in
 * which Java method they call.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Opentok.Otc
{
    [Register("com/opentok/otc/SWIGTYPE_p_otc_audio_transformer", DoNotGenerateAcw = true)]
    public class SWIGTYPE_p_otc_audio_transformer : Java.Lang.Object
    {
        private static readonly JniPeerMembers _members = new XAPeerMembers("com/opentok/otc/SWIGTYPE_p_otc_audio_transformer", typeof(SWIGTYPE_p_otc_audio_transformer));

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

        protected SWIGTYPE_p_otc_audio_transformer(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [Register(".ctor", "()V", "")]
        protected unsafe SWIGTYPE_p_otc_audio_transformer()
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            // StartCreateInstance returns the new Java reference; it is bound with SetHandle
            // before FinishCreateInstance, since that second step receives this.
            JniObjectReference instance = _members.InstanceMethods.StartCreateInstance("()V", GetType(), null);
            SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance("()V", this, null);
        }

        [Register(".ctor", "(JZ)V", "")]
        protected unsafe SWIGTYPE_p_otc_audio_transformer(long cPtr, bool cMemoryOwn)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // Skips creation when a handle is already present, as a second Java object would
            // otherwise be made and never bound.
            if (Handle != IntPtr.Zero)
                return;

            JniArgumentValue* args = stackalloc JniArgumentValue[2];
            args[0] = new JniArgumentValue(cPtr);
            args[1] = new JniArgumentValue(cMemoryOwn);
            JniObjectReference instance = _members.InstanceMethods.StartCreateInstance("(JZ)V", GetType(), args);
            SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance("(JZ)V", this, args);
        }

        /// <summary>
        /// Binds to the Java static getCPtr; the result comes straight from that method, with no
        /// check here.
        /// </summary>
        [Register("getCPtr", "(Lcom/opentok/otc/SWIGTYPE_p_otc_audio_transformer;)J", "")]
        protected static unsafe long GetCPtr(SWIGTYPE_p_otc_audio_transformer obj)
        {
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue((object)obj == null ? IntPtr.Zero : obj.Handle);
                return _members.StaticMethods.InvokeInt64Method("getCPtr.(Lcom/opentok/otc/SWIGTYPE_p_otc_audio_transformer;)J", args);
            }
            finally
            {
                // Keeping obj alive until the call returns stops its Java reference from being
                // released mid-call.
                GC.KeepAlive(obj);
            }
        }

        /// <summary>
        /// Same shape as GetCPtr, but bound to the Java static swigRelease.
        /// </summary>
        [Register("swigRelease", "(Lcom/opentok/otc/SWIGTYPE_p_otc_audio_transformer;)J", "")]
        protected static unsafe long SwigRelease(SWIGTYPE_p_otc_audio_transformer p)
        {
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue((object)p == null ? IntPtr.Zero : p.Handle);
                return _members.StaticMethods.InvokeInt64Method("swigRelease.(Lcom/opentok/otc/SWIGTYPE_p_otc_audio_transformer;)J", args);
            }
            finally
            {
                GC.KeepAlive(p);
            }
        }
    }
}
