/*
 * Exposes a Java video track class to managed code through JNI, so C# can build a track from a
 * native long value and attach or detach video sinks. Every Java call goes through the shared
 * static _members table, which finds Java methods by name and signature string. AddSink and
 * RemoveSink forward to Java virtual methods. Each one also has a lazily cached delegate and an n_
 * stub that the Register attribute names, so Java can call back into managed overrides.
 * Java-created objects are wrapped through the protected (IntPtr, JniHandleOwnership) constructor.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Vonage.WebRtc
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='VideoTrack']"
	[global::Android.Runtime.Register("com/vonage/webrtc/VideoTrack", DoNotGenerateAcw=true)]
	public class VideoTrack : global::Vonage.WebRtc.MediaStreamTrack {

		/// <summary>
		/// Hides the base class's class_ref with this type's own JNI class handle, taken from
		/// _members.
		/// </summary>
		internal new static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Bound to the Java class name, so every lookup in this type resolves against that class
		/// rather than MediaStreamTrack.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/vonage/webrtc/VideoTrack", typeof (VideoTrack));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer decides whether this wrapper takes over the JNI
		/// reference.
		/// </summary>
		protected VideoTrack (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='VideoTrack']/constructor[@name='VideoTrack' and count(parameter)=1 and parameter[1][@type='long']]"
		[Register (".ctor", "(J)V", "")]
		public unsafe VideoTrack (long nativeTrack) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base is given IntPtr.Zero, so a nonzero Handle here means the Java object
			// already exists and a second one must not be created.
			if (Handle != IntPtr.Zero)
				return;

			var __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (nativeTrack);
			// Creating for GetType() rather than typeof(VideoTrack) lets a managed subclass get
			// its own Java peer type.
			var __r = _members.InstanceMethods.StartCreateInstance ("(J)V", GetType (), __args);
			// The handle is set before FinishCreateInstance runs the Java constructor, so
			// callbacks made during construction already find this wrapper.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(J)V", this, __args);
		}

		/// <summary>
		/// Created on the first request to the handler getter and reused afterwards.
		/// </summary>
		static Delegate? cb_addSink_Lcom_vonage_webrtc_VideoSink_;
#pragma warning disable 0169
		static Delegate GetAddSink_Lcom_vonage_webrtc_VideoSink_Handler ()
		{
			if (cb_addSink_Lcom_vonage_webrtc_VideoSink_ == null)
				cb_addSink_Lcom_vonage_webrtc_VideoSink_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_AddSink_Lcom_vonage_webrtc_VideoSink_);
			return cb_addSink_Lcom_vonage_webrtc_VideoSink_;
		}

		/// <summary>
		/// Entry point Java uses when a managed subclass overrides AddSink; both wrappers are
		/// looked up without taking ownership, then the virtual call reaches the override.
		/// </summary>
		static void n_AddSink_Lcom_vonage_webrtc_VideoSink_ (IntPtr jnienv, IntPtr native__this, IntPtr native_sink)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.VideoTrack> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var sink = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.IVideoSink> (native_sink, JniHandleOwnership.DoNotTransfer)!;
			__this.AddSink (sink);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='VideoTrack']/method[@name='addSink' and count(parameter)=1 and parameter[1][@type='com.vonage.webrtc.VideoSink']]"
		[Register ("addSink", "(Lcom/vonage/webrtc/VideoSink;)V", "GetAddSink_Lcom_vonage_webrtc_VideoSink_Handler")]
		public virtual unsafe void AddSink (global::Vonage.WebRtc.IVideoSink? sink)
		{
			try {
				var __args = stackalloc JniArgumentValue [1];
				// A null sink becomes IntPtr.Zero, which Java receives as null; the cast requires
				// any sink implementation to be a Java.Lang.Object.
				__args [0] = new JniArgumentValue (((global::Java.Lang.Object?) sink)?.Handle ?? IntPtr.Zero);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("addSink.(Lcom/vonage/webrtc/VideoSink;)V", this, __args);
			} finally {
				// Keeps sink reachable until the Java call returns, so its handle cannot be
				// released mid-call.
				GC.KeepAlive (sink);
			}
		}

		static Delegate? cb_removeSink_Lcom_vonage_webrtc_VideoSink_;
#pragma warning disable 0169
		static Delegate GetRemoveSink_Lcom_vonage_webrtc_VideoSink_Handler ()
		{
			if (cb_removeSink_Lcom_vonage_webrtc_VideoSink_ == null)
				cb_removeSink_Lcom_vonage_webrtc_VideoSink_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_RemoveSink_Lcom_vonage_webrtc_VideoSink_);
			return cb_removeSink_Lcom_vonage_webrtc_VideoSink_;
		}

		/// <summary>
		/// Mirrors n_AddSink: Java invokes it to reach a managed RemoveSink override.
		/// </summary>
		static void n_RemoveSink_Lcom_vonage_webrtc_VideoSink_ (IntPtr jnienv, IntPtr native__this, IntPtr native_sink)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.VideoTrack> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var sink = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.IVideoSink> (native_sink, JniHandleOwnership.DoNotTransfer)!;
			__this.RemoveSink (sink);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='VideoTrack']/method[@name='removeSink' and count(parameter)=1 and parameter[1][@type='com.vonage.webrtc.VideoSink']]"
		[Register ("removeSink", "(Lcom/vonage/webrtc/VideoSink;)V", "GetRemoveSink_Lcom_vonage_webrtc_VideoSink_Handler")]
		public virtual unsafe void RemoveSink (global::Vonage.WebRtc.IVideoSink? sink)
		{
			try {
				var __args = stackalloc JniArgumentValue [1];
				// Same null handling as AddSink: a null sink is passed to Java as null.
				__args [0] = new JniArgumentValue (((global::Java.Lang.Object?) sink)?.Handle ?? IntPtr.Zero);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("removeSink.(Lcom/vonage/webrtc/VideoSink;)V", this, __args);
			} finally {
				// Holds sink alive across the Java call, as in AddSink.
				GC.KeepAlive (sink);
			}
		}
	}
}
