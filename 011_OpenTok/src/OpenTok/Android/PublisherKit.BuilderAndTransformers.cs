/*
 * Exposes the Java publisher builder and two transformer types from the com.opentok.android
 * package to managed code. Calls run through JNI: each managed Builder setter packs its one
 * argument into a stack-allocated JNI argument array, invokes the Java method by its
 * "name.signature" key through the type's cached peer members, and wraps the returned Java object
 * back into a managed Builder, so calls can be chained until Build yields a PublisherKit. The
 * other direction works through the n_ callbacks. The lazily created delegates named in each
 * Register attribute let Java reach a managed subclass override, and those callbacks turn the
 * result into a fresh local JNI reference. The invoker classes wrap an arbitrary Java object that
 * implements a transformer interface. They hold a global reference to its concrete class so that
 * interface methods are looked up and called on that object.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']"
	public partial class PublisherKit : global::Java.Lang.Object, global::Java.Util.IObserver {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.Builder']"
		[global::Android.Runtime.Register ("com/opentok/android/PublisherKit$Builder", DoNotGenerateAcw=true)]
		public class Builder : global::Java.Lang.Object {
			/// <summary>
			/// Per-type JNI member cache bound to the Java class name. Every method call, class
			/// handle and threshold property below reads from it, so the string must name the same
			/// Java class as the Register attribute.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/PublisherKit$Builder", typeof (Builder));

			/// <summary>
			/// Raw JNI handle of the Java Builder class, taken from the shared peer-member cache
			/// rather than looked up again.
			/// </summary>
			internal static IntPtr class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// ThresholdClass and ThresholdType tell the runtime which Java class and managed type
			/// this binding stands for. When the object's runtime type differs, as in a managed
			/// subclass, the call dispatch can avoid re-entering the managed override.
			/// </summary>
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
			/// Wraps an already existing Java Builder. The transfer value decides whether this
			/// wrapper takes over, and later frees, the reference it is given.
			/// </summary>
			protected Builder (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.Builder']/constructor[@name='PublisherKit.Builder' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
			[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;)V", "")]
			public unsafe Builder (global::Android.Content.Context? p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// The same signature key has to be passed to both StartCreateInstance and
				// FinishCreateInstance, and it must match the Java constructor taking one Context.
				const string __id = "(Landroid/content/Context;)V";
				// A non-zero handle means a Java object is already attached, for instance when
				// Java created the object and is activating its managed peer. Creating a second
				// Java instance here would orphan one of them.
				if (Handle != IntPtr.Zero)
					return;

				try {
					var __args = stackalloc JniArgumentValue [1];
					// A null context is passed to Java as a zero handle instead of throwing on the
					// managed side.
					__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
					// StartCreateInstance allocates the Java object for the actual runtime type.
					// SetHandle then adopts the returned local reference, and FinishCreateInstance
					// runs the Java constructor with the same arguments; the three steps must stay
					// in this order.
					var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					// Keeps the managed Context wrapper reachable until the JNI call has finished,
					// so its Java object cannot be released while the raw handle is still in use.
					GC.KeepAlive (p0);
				}
			}

			/// <summary>
			/// Cached marshalling delegate for the audioBitrate callback. It is created on first
			/// request and shared by all instances, because it is static.
			/// </summary>
			static Delegate? cb_audioBitrate_I;
#pragma warning disable 0169
			/// <summary>
			/// Named as the third argument of the Register attribute on AudioBitrate. The runtime
			/// asks for it when it binds the Java method to a managed override.
			/// </summary>
			static Delegate GetAudioBitrate_IHandler ()
			{
				if (cb_audioBitrate_I == null)
					cb_audioBitrate_I = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPI_L (n_AudioBitrate_I));
				return cb_audioBitrate_I;
			}

			/// <summary>
			/// Entry point when Java calls audioBitrate on an object whose managed type overrides
			/// it. The managed peer is looked up with DoNotTransfer because JNI still owns
			/// native__this, and the returned Builder is handed back as a new local reference for
			/// Java to consume.
			/// </summary>
			static IntPtr n_AudioBitrate_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.AudioBitrate (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.Builder']/method[@name='audioBitrate' and count(parameter)=1 and parameter[1][@type='int']]"
			[global::Android.Runtime.Register ("audioBitrate", "(I)Lcom/opentok/android/PublisherKit$Builder;", "GetAudioBitrate_IHandler")]
			public virtual unsafe global::OpenTok.Android.PublisherKit.Builder? AudioBitrate (int p0)
			{
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// The int goes straight into the argument array. The returned Java reference is
				// adopted with TransferLocalRef, and GetObject gives back the existing managed
				// peer when one is already registered for that Java object.
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder>(_members.InstanceMethods.InvokeVirtualObjectMethod ("audioBitrate.(I)Lcom/opentok/android/PublisherKit$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef)!;
			}

			static Delegate? cb_audioTrack_Z;
#pragma warning disable 0169
			static Delegate GetAudioTrack_ZHandler ()
			{
				if (cb_audioTrack_Z == null)
					cb_audioTrack_Z = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPZ_L (n_AudioTrack_Z));
				return cb_audioTrack_Z;
			}

			/// <summary>
			/// Same bridge as the bitrate callback; the JNI boolean arrives already converted to a
			/// managed bool.
			/// </summary>
			static IntPtr n_AudioTrack_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.AudioTrack (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.Builder']/method[@name='audioTrack' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[global::Android.Runtime.Register ("audioTrack", "(Z)Lcom/opentok/android/PublisherKit$Builder;", "GetAudioTrack_ZHandler")]
			public virtual unsafe global::OpenTok.Android.PublisherKit.Builder? AudioTrack (bool p0)
			{
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Forwards the flag to Java and wraps the returned builder for chaining.
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder>(_members.InstanceMethods.InvokeVirtualObjectMethod ("audioTrack.(Z)Lcom/opentok/android/PublisherKit$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef)!;
			}

			static Delegate? cb_build;
#pragma warning disable 0169
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_Build));
				return cb_build;
			}

			/// <summary>
			/// Lets Java reach a managed override of Build; the PublisherKit it returns becomes a
			/// new local reference.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.Builder']/method[@name='build' and count(parameter)=0]"
			[global::Android.Runtime.Register ("build", "()Lcom/opentok/android/PublisherKit;", "GetBuildHandler")]
			public virtual unsafe global::OpenTok.Android.PublisherKit? Build ()
			{
				// Build takes no parameters, so null is passed in place of an argument array.
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit>(_members.InstanceMethods.InvokeVirtualObjectMethod ("build.()Lcom/opentok/android/PublisherKit;", this, null).Handle, JniHandleOwnership.TransferLocalRef)!;
			}

			static Delegate? cb_capturer_Lcom_opentok_android_BaseVideoCapturer_;
#pragma warning disable 0169
			static Delegate GetCapturer_Lcom_opentok_android_BaseVideoCapturer_Handler ()
			{
				if (cb_capturer_Lcom_opentok_android_BaseVideoCapturer_ == null)
					cb_capturer_Lcom_opentok_android_BaseVideoCapturer_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_L (n_Capturer_Lcom_opentok_android_BaseVideoCapturer_));
				return cb_capturer_Lcom_opentok_android_BaseVideoCapturer_;
			}

			static IntPtr n_Capturer_Lcom_opentok_android_BaseVideoCapturer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The capturer lookup has no null-forgiving operator, so a null Java argument
				// reaches the managed override as null.
				var p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (native_p0, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Capturer (p0));
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.Builder']/method[@name='capturer' and count(parameter)=1 and parameter[1][@type='com.opentok.android.BaseVideoCapturer']]"
			[global::Android.Runtime.Register ("capturer", "(Lcom/opentok/android/BaseVideoCapturer;)Lcom/opentok/android/PublisherKit$Builder;", "GetCapturer_Lcom_opentok_android_BaseVideoCapturer_Handler")]
			public virtual unsafe global::OpenTok.Android.PublisherKit.Builder? Capturer (global::OpenTok.Android.BaseVideoCapturer? p0)
			{
				try {
					var __args = stackalloc JniArgumentValue [1];
					// A null capturer is sent to Java as a zero handle.
					__args [0] = new JniArgumentValue (((global::Java.Lang.Object?) p0)?.Handle ?? IntPtr.Zero);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("capturer.(Lcom/opentok/android/BaseVideoCapturer;)Lcom/opentok/android/PublisherKit$Builder;", this, __args);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
					// Keeps the capturer wrapper alive until Java has received its handle, even if
					// the call throws.
					GC.KeepAlive (p0);
				}
			}

			static Delegate? cb_enableOpusDtx_Z;
#pragma warning disable 0169
			static Delegate GetEnableOpusDtx_ZHandler ()
			{
				if (cb_enableOpusDtx_Z == null)
					cb_enableOpusDtx_Z = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPZ_L (n_EnableOpusDtx_Z));
				return cb_enableOpusDtx_Z;
			}

			/// <summary>
			/// Callback bridge for enableOpusDtx overrides, following the same ownership rules as
			/// the other boolean setters.
			/// </summary>
			static IntPtr n_EnableOpusDtx_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.EnableOpusDtx (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.Builder']/method[@name='enableOpusDtx' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[global::Android.Runtime.Register ("enableOpusDtx", "(Z)Lcom/opentok/android/PublisherKit$Builder;", "GetEnableOpusDtx_ZHandler")]
			public virtual unsafe global::OpenTok.Android.PublisherKit.Builder? EnableOpusDtx (bool p0)
			{
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Passes the boolean to the Java enableOpusDtx method and wraps its Builder
				// result.
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder>(_members.InstanceMethods.InvokeVirtualObjectMethod ("enableOpusDtx.(Z)Lcom/opentok/android/PublisherKit$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef)!;
			}

			static Delegate? cb_name_Ljava_lang_String_;
#pragma warning disable 0169
			static Delegate GetName_Ljava_lang_String_Handler ()
			{
				if (cb_name_Ljava_lang_String_ == null)
					cb_name_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_L (n_Name_Ljava_lang_String_));
				return cb_name_Ljava_lang_String_;
			}

			static IntPtr n_Name_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Copies the Java string into a managed string. DoNotTransfer leaves the caller's
				// local reference for JNI to clean up.
				var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Name (p0));
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.Builder']/method[@name='name' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[global::Android.Runtime.Register ("name", "(Ljava/lang/String;)Lcom/opentok/android/PublisherKit$Builder;", "GetName_Ljava_lang_String_Handler")]
			public virtual unsafe global::OpenTok.Android.PublisherKit.Builder? Name (string? p0)
			{
				// Creates a Java string as a local reference. It must be freed explicitly, because
				// the managed string is not itself a JNI object.
				var native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
				try {
					var __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("name.(Ljava/lang/String;)Lcom/opentok/android/PublisherKit$Builder;", this, __args);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
					// Deleting the local reference in finally frees it even when the Java call
					// throws, so repeated calls do not fill the JNI local reference table.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			static Delegate? cb_publisherAudioFallbackEnabled_Z;
#pragma warning disable 0169
			static Delegate GetPublisherAudioFallbackEnabled_ZHandler ()
			{
				if (cb_publisherAudioFallbackEnabled_Z == null)
					cb_publisherAudioFallbackEnabled_Z = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPZ_L (n_PublisherAudioFallbackEnabled_Z));
				return cb_publisherAudioFallbackEnabled_Z;
			}

			/// <summary>
			/// Java-to-managed bridge for publisherAudioFallbackEnabled, converting the returned
			/// Builder to a local handle.
			/// </summary>
			static IntPtr n_PublisherAudioFallbackEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.PublisherAudioFallbackEnabled (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.Builder']/method[@name='publisherAudioFallbackEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[global::Android.Runtime.Register ("publisherAudioFallbackEnabled", "(Z)Lcom/opentok/android/PublisherKit$Builder;", "GetPublisherAudioFallbackEnabled_ZHandler")]
			public virtual unsafe global::OpenTok.Android.PublisherKit.Builder? PublisherAudioFallbackEnabled (bool p0)
			{
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Forwards the flag and re-wraps the Java builder that comes back.
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder>(_members.InstanceMethods.InvokeVirtualObjectMethod ("publisherAudioFallbackEnabled.(Z)Lcom/opentok/android/PublisherKit$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef)!;
			}

			static Delegate? cb_renderer_Lcom_opentok_android_BaseVideoRenderer_;
#pragma warning disable 0169
			static Delegate GetRenderer_Lcom_opentok_android_BaseVideoRenderer_Handler ()
			{
				if (cb_renderer_Lcom_opentok_android_BaseVideoRenderer_ == null)
					cb_renderer_Lcom_opentok_android_BaseVideoRenderer_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_L (n_Renderer_Lcom_opentok_android_BaseVideoRenderer_));
				return cb_renderer_Lcom_opentok_android_BaseVideoRenderer_;
			}

			static IntPtr n_Renderer_Lcom_opentok_android_BaseVideoRenderer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// As with the capturer, a null renderer from Java stays null rather than failing
				// the lookup.
				var p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoRenderer> (native_p0, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Renderer (p0));
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.Builder']/method[@name='renderer' and count(parameter)=1 and parameter[1][@type='com.opentok.android.BaseVideoRenderer']]"
			[global::Android.Runtime.Register ("renderer", "(Lcom/opentok/android/BaseVideoRenderer;)Lcom/opentok/android/PublisherKit$Builder;", "GetRenderer_Lcom_opentok_android_BaseVideoRenderer_Handler")]
			public virtual unsafe global::OpenTok.Android.PublisherKit.Builder? Renderer (global::OpenTok.Android.BaseVideoRenderer? p0)
			{
				try {
					var __args = stackalloc JniArgumentValue [1];
					// A null renderer becomes a zero handle in the single-slot argument array.
					__args [0] = new JniArgumentValue (((global::Java.Lang.Object?) p0)?.Handle ?? IntPtr.Zero);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("renderer.(Lcom/opentok/android/BaseVideoRenderer;)Lcom/opentok/android/PublisherKit$Builder;", this, __args);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
					// Holds the renderer wrapper until the Java call returns.
					GC.KeepAlive (p0);
				}
			}

			static Delegate? cb_scalableScreenshare_Z;
#pragma warning disable 0169
			static Delegate GetScalableScreenshare_ZHandler ()
			{
				if (cb_scalableScreenshare_Z == null)
					cb_scalableScreenshare_Z = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPZ_L (n_ScalableScreenshare_Z));
				return cb_scalableScreenshare_Z;
			}

			/// <summary>
			/// Bridge for managed overrides of scalableScreenshare.
			/// </summary>
			static IntPtr n_ScalableScreenshare_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.ScalableScreenshare (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.Builder']/method[@name='scalableScreenshare' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[global::Android.Runtime.Register ("scalableScreenshare", "(Z)Lcom/opentok/android/PublisherKit$Builder;", "GetScalableScreenshare_ZHandler")]
			public virtual unsafe global::OpenTok.Android.PublisherKit.Builder? ScalableScreenshare (bool p0)
			{
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Keeps the raw result in a local first; behaviour matches the one-expression
				// setters.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("scalableScreenshare.(Z)Lcom/opentok/android/PublisherKit$Builder;", this, __args);
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}

			static Delegate? cb_subscriberAudioFallbackEnabled_Z;
#pragma warning disable 0169
			static Delegate GetSubscriberAudioFallbackEnabled_ZHandler ()
			{
				if (cb_subscriberAudioFallbackEnabled_Z == null)
					cb_subscriberAudioFallbackEnabled_Z = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPZ_L (n_SubscriberAudioFallbackEnabled_Z));
				return cb_subscriberAudioFallbackEnabled_Z;
			}

			/// <summary>
			/// Bridge for managed overrides of subscriberAudioFallbackEnabled.
			/// </summary>
			static IntPtr n_SubscriberAudioFallbackEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.SubscriberAudioFallbackEnabled (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.Builder']/method[@name='subscriberAudioFallbackEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[global::Android.Runtime.Register ("subscriberAudioFallbackEnabled", "(Z)Lcom/opentok/android/PublisherKit$Builder;", "GetSubscriberAudioFallbackEnabled_ZHandler")]
			public virtual unsafe global::OpenTok.Android.PublisherKit.Builder? SubscriberAudioFallbackEnabled (bool p0)
			{
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Forwards the flag and wraps the returned builder.
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder>(_members.InstanceMethods.InvokeVirtualObjectMethod ("subscriberAudioFallbackEnabled.(Z)Lcom/opentok/android/PublisherKit$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef)!;
			}

			static Delegate? cb_videoTrack_Z;
#pragma warning disable 0169
			static Delegate GetVideoTrack_ZHandler ()
			{
				if (cb_videoTrack_Z == null)
					cb_videoTrack_Z = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPZ_L (n_VideoTrack_Z));
				return cb_videoTrack_Z;
			}

			/// <summary>
			/// Bridge for managed overrides of videoTrack.
			/// </summary>
			static IntPtr n_VideoTrack_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.VideoTrack (p0));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.Builder']/method[@name='videoTrack' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[global::Android.Runtime.Register ("videoTrack", "(Z)Lcom/opentok/android/PublisherKit$Builder;", "GetVideoTrack_ZHandler")]
			public virtual unsafe global::OpenTok.Android.PublisherKit.Builder? VideoTrack (bool p0)
			{
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Forwards the boolean and returns the wrapped Java builder for further chaining.
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.Builder>(_members.InstanceMethods.InvokeVirtualObjectMethod ("videoTrack.(Z)Lcom/opentok/android/PublisherKit$Builder;", this, __args).Handle, JniHandleOwnership.TransferLocalRef)!;
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.AudioTransformer']"
		public partial class AudioTransformer : global::Java.Lang.Object {
			/// <summary>
			/// Peer-member cache for the Java AudioTransformer inner class, used here to create
			/// instances.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/PublisherKit$AudioTransformer", typeof (AudioTransformer));

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.AudioTransformer']/constructor[@name='PublisherKit.AudioTransformer' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
			[global::Android.Runtime.Register (".ctor", "(Lcom/opentok/android/PublisherKit;Ljava/lang/String;Ljava/lang/String;)V", "")]
			public unsafe AudioTransformer (global::OpenTok.Android.PublisherKit? __self, string? p0, string? p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Builds the constructor signature at run time from the enclosing type. For
				// PublisherKit this gives
				// "(Lcom/opentok/android/PublisherKit;Ljava/lang/String;Ljava/lang/String;)V", the
				// same as the Register attribute, because the Java inner-class constructor takes
				// the outer instance first.
				string __id = "(L" + global::Android.Runtime.JNIEnv.GetJniName (GetType ().DeclaringType) + ";Ljava/lang/String;Ljava/lang/String;)V";
				// Skips creation when a Java object is already attached, as in the Builder
				// constructor.
				if (Handle != IntPtr.Zero)
					return;

				// Both strings become Java local references before the try, so the finally block
				// can release each of them.
				var native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
				var native_p1 = global::Android.Runtime.JNIEnv.NewString (p1);
				try {
					var __args = stackalloc JniArgumentValue [3];
					// The outer PublisherKit goes first, matching the signature; null is passed as
					// a zero handle.
					__args [0] = new JniArgumentValue ((__self == null) ? IntPtr.Zero : __self.Handle);
					__args [1] = new JniArgumentValue (native_p0);
					__args [2] = new JniArgumentValue (native_p1);
					var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					// Frees both string references and keeps the outer wrapper alive until the
					// constructor call has completed.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
					GC.KeepAlive (__self);
				}
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.CustomAudioTransformer']"
		[global::Android.Runtime.Register ("com/opentok/android/PublisherKit$CustomAudioTransformer", DoNotGenerateAcw=true)]
		internal class ICustomAudioTransformerInvoker : global::Java.Lang.Object, global::OpenTok.Android.PublisherKit.ICustomAudioTransformer {

			/// <summary>
			/// Peer-member cache for the Java CustomAudioTransformer interface. Its class handle is
			/// used only for the instance check in Validate.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/PublisherKit$CustomAudioTransformer", typeof (ICustomAudioTransformerInvoker));

			/// <summary>
			/// Global reference to the concrete Java class of the wrapped object, set in the
			/// constructor and released in Dispose.
			/// </summary>
			IntPtr class_ref;

			static IntPtr java_class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Returns the wrapped object's concrete class rather than the interface class, so the
			/// runtime sees the real implementation type.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Looks up or creates the managed view of a Java object as the interface type, hiding
			/// the base GetObject.
			/// </summary>
			public static new global::OpenTok.Android.PublisherKit.ICustomAudioTransformer? GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.ICustomAudioTransformer> (handle, transfer);
			}

			/// <summary>
			/// Runs before the base constructor stores the handle. An object that does not
			/// implement the Java interface is rejected with an InvalidCastException naming its
			/// actual Java class.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.PublisherKit.CustomAudioTransformer"));
				return handle;
			}

			/// <summary>
			/// Deletes the global class reference once and zeroes it, so a second Dispose does not
			/// delete it again, then lets the base release the object handle.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public ICustomAudioTransformerInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference, which is promoted to a global one so
				// it outlives the current JNI frame. The local reference is then deleted straight
				// away.
				IntPtr local_ref = global::Android.Runtime.JNIEnv.GetObjectClass (Handle);
				this.class_ref = global::Android.Runtime.JNIEnv.NewGlobalRef (local_ref);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Shared delegate that lets Java call a managed ICustomAudioTransformer
			/// implementation.
			/// </summary>
			static Delegate? cb_onTransform_Lcom_opentok_android_AudioData_;
#pragma warning disable 0169
			static Delegate GetOnTransform_Lcom_opentok_android_AudioData_Handler ()
			{
				if (cb_onTransform_Lcom_opentok_android_AudioData_ == null)
					cb_onTransform_Lcom_opentok_android_AudioData_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnTransform_Lcom_opentok_android_AudioData_);
				return cb_onTransform_Lcom_opentok_android_AudioData_;
			}

			/// <summary>
			/// Looks up the managed implementer and the AudioData wrapper without taking ownership
			/// of either JNI reference, then forwards the call; nothing is returned to Java.
			/// </summary>
			static void n_OnTransform_Lcom_opentok_android_AudioData_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::OpenTok.Android.PublisherKit.ICustomAudioTransformer __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.ICustomAudioTransformer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.AudioData p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.AudioData> (native_p0, JniHandleOwnership.DoNotTransfer)!;
				__this.OnTransform (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Method ID resolved lazily per instance against that instance's concrete class and
			/// reused on later calls.
			/// </summary>
			IntPtr id_onTransform_Lcom_opentok_android_AudioData_;
			public unsafe void OnTransform (global::OpenTok.Android.AudioData? p0)
			{
				if (id_onTransform_Lcom_opentok_android_AudioData_ == IntPtr.Zero)
					id_onTransform_Lcom_opentok_android_AudioData_ = JNIEnv.GetMethodID (class_ref, "onTransform", "(Lcom/opentok/android/AudioData;)V");
				// Wraps the audio data as a single JNI argument and makes a virtual Java call on
				// the wrapped object.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod  (Handle, id_onTransform_Lcom_opentok_android_AudioData_, __args);
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.CustomVideoTransformer']"
		[global::Android.Runtime.Register ("com/opentok/android/PublisherKit$CustomVideoTransformer", DoNotGenerateAcw=true)]
		internal partial class ICustomVideoTransformerInvoker : global::Java.Lang.Object, global::OpenTok.Android.PublisherKit.ICustomVideoTransformer {

			/// <summary>
			/// Per-instance global reference to the wrapped object's concrete Java class, playing
			/// the same role as in the audio invoker.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Class handle of the video transformer interface, read from the shared peer-member
			/// cache.
			/// </summary>
			static IntPtr java_class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Reports the concrete class of the wrapped object instead of the interface class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Returns the managed view of a Java object as ICustomVideoTransformer, reusing an
			/// existing peer when there is one.
			/// </summary>
			public static new global::OpenTok.Android.PublisherKit.ICustomVideoTransformer? GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.ICustomVideoTransformer> (handle, transfer);
			}

			/// <summary>
			/// Static delegate slot for the onTransform callback taking a video frame, shared
			/// across instances.
			/// </summary>
			static Delegate? cb_onTransform_Lcom_opentok_android_BaseVideoRenderer_Frame_;

			/// <summary>
			/// Per-instance cache for the Java method ID of onTransform with a frame argument.
			/// </summary>
			IntPtr id_onTransform_Lcom_opentok_android_BaseVideoRenderer_Frame_;
		}
	}
}
