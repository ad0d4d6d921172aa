/*
 * Exposes the Java class com.opentok.android.SubscriberKit to managed code as a wrapper that C#
 * can both call and subclass. Calls from C# into a property or method pack their arguments into a
 * JniArgumentValue array and pass it, with a "name.signature" id, to _members, which invokes the
 * Java method. Calls from Java into a method that a managed subclass overrides arrive at a static
 * n_* callback. That callback turns the raw this pointer and arguments into managed objects and
 * forwards them to the virtual member. The Get*Handler methods hand those callbacks to the runtime
 * as delegates cached in cb_* fields, and the connector name in each Register attribute must match
 * its handler exactly.
 */
using System;
using System.Text;
using Java.Interop;

using Android.Runtime;

namespace OpenTok.Android {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']"
	public partial class SubscriberKit : global::Java.Lang.Object, global::Java.Util.IObserver {

		/// <summary>
		/// Java reaches this when setSubscribeToAudio runs on an instance whose managed type
		/// overrides the property. Assigning through the property lets that override run with the
		/// value Java passed.
		/// </summary>
		static void n_SetSubscribeToAudio_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			// DoNotTransfer leaves the incoming JNI reference owned by the calling Java frame, so
			// the wrapper obtained here must not delete it.
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SubscribeToAudio = p0;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='getSubscribeToAudio' and count(parameter)=0]"
		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='setSubscribeToAudio' and count(parameter)=1 and parameter[1][@type='boolean']]"
		public virtual unsafe bool SubscribeToAudio {
			// Ties this getter to the Java method getSubscribeToAudio with JNI signature ()Z,
			// which takes no arguments and returns a boolean. It also names
			// GetGetSubscribeToAudioHandler as the connector used when a managed subclass
			// overrides the property.
			[Register ("getSubscribeToAudio", "()Z", "GetGetSubscribeToAudioHandler")] get {
				// The id is the Java method name plus its JNI signature, and _members uses it to
				// look the method up. If it does not match the Java class exactly, the lookup
				// fails at run time.
				const string __id = "getSubscribeToAudio.()Z";

			// No arguments, so null is passed instead of an argument array, and the boolean comes
			// straight back as the result.
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			return __rm;
			}
			// The setter maps to setSubscribeToAudio with signature (Z)V: one boolean in, nothing
			// returned.
			[Register ("setSubscribeToAudio", "(Z)V", "GetSetSubscribeToAudio_ZHandler")] set {
				const string __id = "setSubscribeToAudio.(Z)V";
				// One stack slot is enough because the array is read only during the call below
				// and nothing holds on to it afterwards.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				// A managed override of this setter that calls base reaches this line. The call
				// here goes to the Java implementation rather than looping back through
				// n_SetSubscribeToAudio_Z.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Returns the delegate the runtime registers as the native body of getSubscribeToCaptions
		/// for managed subclasses. The delegate is built on first request and then reused from
		/// cb_getSubscribeToCaptions.
		/// </summary>
		static Delegate GetGetSubscribeToCaptionsHandler ()
		{
			// _JniMarshal_PP_Z matches the shape of n_GetSubscribeToCaptions: a JNIEnv pointer and
			// a this pointer in, a boolean out.
			if (cb_getSubscribeToCaptions == null)
				cb_getSubscribeToCaptions = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_Z (n_GetSubscribeToCaptions));
			return cb_getSubscribeToCaptions;
		}

		/// <summary>
		/// Java calls this through the delegate above. It answers getSubscribeToCaptions by reading
		/// the managed property, so a C# override decides the value Java sees.
		/// </summary>
		static bool n_GetSubscribeToCaptions (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.SubscribeToCaptions;
		}

		/// <summary>
		/// Uses the same caching pattern for the setter. _JniMarshal_PPZ_V matches
		/// n_SetSubscribeToCaptions_Z, which takes JNIEnv, this and a boolean and returns nothing.
		/// </summary>
		static Delegate GetSetSubscribeToCaptions_ZHandler ()
		{
			if (cb_setSubscribeToCaptions_Z == null)
				cb_setSubscribeToCaptions_Z = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPZ_V (n_SetSubscribeToCaptions_Z));
			return cb_setSubscribeToCaptions_Z;
		}

		static void n_SetSubscribeToCaptions_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			// The borrowed reference is resolved without taking ownership, as in the audio setter
			// callback.
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SubscribeToCaptions = p0;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='getSubscribeToCaptions' and count(parameter)=0]"
		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='setSubscribeToCaptions' and count(parameter)=1 and parameter[1][@type='boolean']]"
		public virtual unsafe bool SubscribeToCaptions {
			// Bound to getSubscribeToCaptions()Z with GetGetSubscribeToCaptionsHandler as its
			// connector; it follows the same path as SubscribeToAudio.
			[Register ("getSubscribeToCaptions", "()Z", "GetGetSubscribeToCaptionsHandler")] get {
				const string __id = "getSubscribeToCaptions.()Z";

			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			return __rm;
			}
			[Register ("setSubscribeToCaptions", "(Z)V", "GetSetSubscribeToCaptions_ZHandler")] set {
				const string __id = "setSubscribeToCaptions.(Z)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The managed bool becomes the single jboolean argument, so the Java setter
				// receives exactly this value.
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Connector for getSubscribeToVideo. It returns the cached delegate wrapping
		/// n_GetSubscribeToVideo and creates it only on the first request.
		/// </summary>
		static Delegate GetGetSubscribeToVideoHandler ()
		{
			if (cb_getSubscribeToVideo == null)
				cb_getSubscribeToVideo = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_Z (n_GetSubscribeToVideo));
			return cb_getSubscribeToVideo;
		}

		static bool n_GetSubscribeToVideo (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed property value, which may come from an override, is returned to Java as
			// a jboolean.
			return __this.SubscribeToVideo;
		}

		static Delegate GetSetSubscribeToVideo_ZHandler ()
		{
			if (cb_setSubscribeToVideo_Z == null)
				cb_setSubscribeToVideo_Z = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPZ_V (n_SetSubscribeToVideo_Z));
			return cb_setSubscribeToVideo_Z;
		}

		static void n_SetSubscribeToVideo_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The value Java passed goes through the managed setter, so an override can intercept
			// it before calling base.
			__this.SubscribeToVideo = p0;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='getSubscribeToVideo' and count(parameter)=0]"
		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='setSubscribeToVideo' and count(parameter)=1 and parameter[1][@type='boolean']]"
		public virtual unsafe bool SubscribeToVideo {
			// Reads go to Java's getSubscribeToVideo and writes go to setSubscribeToVideo,
			// following the same pattern as the audio and captions flags.
			[Register ("getSubscribeToVideo", "()Z", "GetGetSubscribeToVideoHandler")] get {
				const string __id = "getSubscribeToVideo.()Z";

			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			return __rm;
			}
			[Register ("setSubscribeToVideo", "(Z)V", "GetSetSubscribeToVideo_ZHandler")] set {
				const string __id = "setSubscribeToVideo.(Z)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Only one boolean is sent; the Java setter returns nothing.
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Connector for attachToSession. _JniMarshal_PPL_V adds one object-reference argument,
		/// which carries the Session.
		/// </summary>
		static Delegate GetAttachToSession_Lcom_opentok_android_Session_Handler ()
		{
			if (cb_attachToSession_Lcom_opentok_android_Session_ == null)
				cb_attachToSession_Lcom_opentok_android_Session_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_AttachToSession_Lcom_opentok_android_Session_));
			return cb_attachToSession_Lcom_opentok_android_Session_;
		}

		/// <summary>
		/// Java calls this when attachToSession runs on an instance with a managed override. Both
		/// the subscriber handle and the Session handle are borrowed from the Java frame, which is
		/// why each lookup uses DoNotTransfer.
		/// </summary>
		static void n_AttachToSession_Lcom_opentok_android_Session_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// A zero handle from Java gives a null session, which is passed unchanged to the
			// override.
			var session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AttachToSession (session);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='attachToSession' and count(parameter)=1 and parameter[1][@type='com.opentok.android.Session']]"
		[Register ("attachToSession", "(Lcom/opentok/android/Session;)V", "GetAttachToSession_Lcom_opentok_android_Session_Handler")]
		protected virtual unsafe void AttachToSession (global::OpenTok.Android.Session p0)
		{
			const string __id = "attachToSession.(Lcom/opentok/android/Session;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null session becomes IntPtr.Zero, which Java sees as null. Otherwise the
				// wrapper's existing handle is passed, without creating a new reference.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps p0's wrapper reachable until the Java call has returned. Without it, the
				// collector could finalize the wrapper and release its handle while Java is still
				// using it.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Connector for destroy. Java reaches it only when a managed subclass overrides Destroy.
		/// </summary>
		static Delegate GetDestroyHandler ()
		{
			if (cb_destroy == null)
				cb_destroy = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_Destroy));
			return cb_destroy;
		}

		static void n_Destroy (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Routes Java's destroy call to the managed Destroy, so an override runs its own
			// teardown and can call base.
			__this.Destroy ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='destroy' and count(parameter)=0]"
		[Register ("destroy", "()V", "GetDestroyHandler")]
		public virtual unsafe void Destroy ()
		{
			const string __id = "destroy.()V";

			// Takes no arguments, so null is passed; the Java side carries out the teardown
			// itself.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Connector for detachFromSession. It has the same delegate shape as attachToSession: this
		/// plus one object reference.
		/// </summary>
		static Delegate GetDetachFromSession_Lcom_opentok_android_Session_Handler ()
		{
			if (cb_detachFromSession_Lcom_opentok_android_Session_ == null)
				cb_detachFromSession_Lcom_opentok_android_Session_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_DetachFromSession_Lcom_opentok_android_Session_));
			return cb_detachFromSession_Lcom_opentok_android_Session_;
		}

		static void n_DetachFromSession_Lcom_opentok_android_Session_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Mirrors the attach callback: the Session handle is borrowed, and a zero handle
			// becomes null.
			var session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.DetachFromSession (session);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='detachFromSession' and count(parameter)=1 and parameter[1][@type='com.opentok.android.Session']]"
		[Register ("detachFromSession", "(Lcom/opentok/android/Session;)V", "GetDetachFromSession_Lcom_opentok_android_Session_Handler")]
		protected virtual unsafe void DetachFromSession (global::OpenTok.Android.Session p0)
		{
			const string __id = "detachFromSession.(Lcom/opentok/android/Session;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null session is sent to Java as IntPtr.Zero, exactly as in AttachToSession.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the Session wrapper alive until detachFromSession has returned on the Java
				// side.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Connector for getRtcStatsReport. The Java method returns void, so the delegate shape is
		/// _JniMarshal_PP_V.
		/// </summary>
		static Delegate GetGetRtcStatsReportHandler ()
		{
			if (cb_getRtcStatsReport == null)
				cb_getRtcStatsReport = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_GetRtcStatsReport));
			return cb_getRtcStatsReport;
		}

		static void n_GetRtcStatsReport (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed method returns nothing, so the callback hands no value back to Java.
			__this.GetRtcStatsReport ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='getRtcStatsReport' and count(parameter)=0]"
		[Register ("getRtcStatsReport", "()V", "GetGetRtcStatsReportHandler")]
		public virtual unsafe void GetRtcStatsReport ()
		{
			const string __id = "getRtcStatsReport.()V";

			// Sends a no-argument call to Java; no result comes back through this method.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Connector for getView. _JniMarshal_PP_L returns an object reference to Java.
		/// </summary>
		static Delegate GetGetViewHandler ()
		{
			if (cb_getView == null)
				cb_getView = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetView));
			return cb_getView;
		}

		static IntPtr n_GetView (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle gives Java a new local reference to the Java object behind the
			// managed View, valid for Java's current frame.
			return JNIEnv.ToLocalJniHandle (__this.View);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='getView' and count(parameter)=0]"
		public virtual unsafe global::Android.Views.View View {
			[Register ("getView", "()Landroid/view/View;", "GetGetViewHandler")] get {
				const string __id = "getView.()Landroid/view/View;";
				// TransferLocalRef passes the local reference returned by getView to GetObject,
				// which takes ownership of it. A Java null gives a zero handle and therefore a
				// null View.
				return global::Java.Lang.Object.GetObject<global::Android.Views.View> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Connector for the onAudioDisabled event callback, which a managed subclass can override
		/// to react when the Java side raises it.
		/// </summary>
		static Delegate GetOnAudioDisabledHandler ()
		{
			if (cb_onAudioDisabled == null)
				cb_onAudioDisabled = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_OnAudioDisabled));
			return cb_onAudioDisabled;
		}

		static void n_OnAudioDisabled (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Java's call to onAudioDisabled is forwarded to the managed OnAudioDisabled, so an
			// override runs instead of the Java body.
			__this.OnAudioDisabled ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onAudioDisabled' and count(parameter)=0]"
		[Register ("onAudioDisabled", "()V", "GetOnAudioDisabledHandler")]
		protected virtual unsafe void OnAudioDisabled ()
		{
			const string __id = "onAudioDisabled.()V";

			// Reached when an override calls base or when no override exists; it runs the Java
			// implementation of onAudioDisabled.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Connector for onAudioEnabled, paired with onAudioDisabled above and cached in the same
		/// way.
		/// </summary>
		static Delegate GetOnAudioEnabledHandler ()
		{
			if (cb_onAudioEnabled == null)
				cb_onAudioEnabled = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_OnAudioEnabled));
			return cb_onAudioEnabled;
		}

		static void n_OnAudioEnabled (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the event with no arguments to the managed OnAudioEnabled.
			__this.OnAudioEnabled ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onAudioEnabled' and count(parameter)=0]"
		[Register ("onAudioEnabled", "()V", "GetOnAudioEnabledHandler")]
		protected virtual unsafe void OnAudioEnabled ()
		{
			const string __id = "onAudioEnabled.()V";

			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Connector for onAudioLevelUpdated. _JniMarshal_PPF_V carries one float argument.
		/// </summary>
		static Delegate GetOnAudioLevelUpdated_FHandler ()
		{
			if (cb_onAudioLevelUpdated_F == null)
				cb_onAudioLevelUpdated_F = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPF_V (n_OnAudioLevelUpdated_F));
			return cb_onAudioLevelUpdated_F;
		}

		static void n_OnAudioLevelUpdated_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The float arrives by value, so no reference needs resolving or releasing before it
			// is forwarded.
			__this.OnAudioLevelUpdated (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onAudioLevelUpdated' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("onAudioLevelUpdated", "(F)V", "GetOnAudioLevelUpdated_FHandler")]
		protected virtual unsafe void OnAudioLevelUpdated (float p0)
		{
			const string __id = "onAudioLevelUpdated.(F)V";

			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// The level is sent as the single jfloat argument, unchanged.
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Connector for onCaptionText. _JniMarshal_PPLZ_V carries a string reference followed by a
		/// boolean.
		/// </summary>
		static Delegate GetOnCaptionText_Ljava_lang_String_ZHandler ()
		{
			if (cb_onCaptionText_Ljava_lang_String_Z == null)
				cb_onCaptionText_Ljava_lang_String_Z = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLZ_V (n_OnCaptionText_Ljava_lang_String_Z));
			return cb_onCaptionText_Ljava_lang_String_Z;
		}

		static void n_OnCaptionText_Ljava_lang_String_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, bool p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// GetString copies the Java string into a managed string and leaves the borrowed
			// reference for the caller to free. p1 is forwarded as it arrived.
			var text = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnCaptionText (text, p1);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onCaptionText' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='boolean']]"
		[Register ("onCaptionText", "(Ljava/lang/String;Z)V", "GetOnCaptionText_Ljava_lang_String_ZHandler")]
		protected virtual unsafe void OnCaptionText (string p0, bool p1)
		{
			const string __id = "onCaptionText.(Ljava/lang/String;Z)V";
			// NewString creates a local reference that this method owns and must release.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				// The argument order must match the signature (Ljava/lang/String;Z)V: the string
				// first, then the boolean.
				__args [1] = new JniArgumentValue (p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Released in finally so the reference is freed even if the Java call throws.
				// Otherwise local references pile up in the current JNI frame.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Connector for onConnected, a no-argument event callback.
		/// </summary>
		static Delegate GetOnConnectedHandler ()
		{
			if (cb_onConnected == null)
				cb_onConnected = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_OnConnected));
			return cb_onConnected;
		}

		static void n_OnConnected (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards Java's onConnected to the managed override.
			__this.OnConnected ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onConnected' and count(parameter)=0]"
		[Register ("onConnected", "()V", "GetOnConnectedHandler")]
		protected virtual unsafe void OnConnected ()
		{
			const string __id = "onConnected.()V";

			// Runs the Java implementation of onConnected, for example when an override calls
			// base.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Connector for onDisconnected, a no-argument event callback.
		/// </summary>
		static Delegate GetOnDisconnectedHandler ()
		{
			if (cb_onDisconnected == null)
				cb_onDisconnected = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_OnDisconnected));
			return cb_onDisconnected;
		}

		static void n_OnDisconnected (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards Java's onDisconnected to the managed override.
			__this.OnDisconnected ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onDisconnected' and count(parameter)=0]"
		[Register ("onDisconnected", "()V", "GetOnDisconnectedHandler")]
		protected virtual unsafe void OnDisconnected ()
		{
			const string __id = "onDisconnected.()V";

			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Connector for onError. The OpentokError arrives as an object reference.
		/// </summary>
		static Delegate GetOnError_Lcom_opentok_android_OpentokError_Handler ()
		{
			if (cb_onError_Lcom_opentok_android_OpentokError_ == null)
				cb_onError_Lcom_opentok_android_OpentokError_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_OnError_Lcom_opentok_android_OpentokError_));
			return cb_onError_Lcom_opentok_android_OpentokError_;
		}

		static void n_OnError_Lcom_opentok_android_OpentokError_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The error handle is borrowed from Java, so DoNotTransfer leaves its reference with
			// the caller.
			var error = global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnError (error);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='com.opentok.android.OpentokError']]"
		[Register ("onError", "(Lcom/opentok/android/OpentokError;)V", "GetOnError_Lcom_opentok_android_OpentokError_Handler")]
		protected virtual unsafe void OnError (global::OpenTok.Android.OpentokError p0)
		{
			const string __id = "onError.(Lcom/opentok/android/OpentokError;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null error becomes IntPtr.Zero; otherwise the wrapper's existing handle is
				// sent.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the error wrapper alive until Java's onError has returned, as in
				// AttachToSession.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Connector for onPause. OnPause and OnResume are public, unlike the protected event
		/// callbacks, so code outside a subclass can call them directly.
		/// </summary>
		static Delegate GetOnPauseHandler ()
		{
			if (cb_onPause == null)
				cb_onPause = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_OnPause));
			return cb_onPause;
		}

		static void n_OnPause (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards Java's onPause to the managed OnPause, which may be overridden.
			__this.OnPause ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onPause' and count(parameter)=0]"
		[Register ("onPause", "()V", "GetOnPauseHandler")]
		public virtual unsafe void OnPause ()
		{
			const string __id = "onPause.()V";

			// Invokes the Java onPause with no arguments.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Connector for onResume, the counterpart of onPause.
		/// </summary>
		static Delegate GetOnResumeHandler ()
		{
			if (cb_onResume == null)
				cb_onResume = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_OnResume));
			return cb_onResume;
		}

		static void n_OnResume (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards Java's onResume to the managed OnResume.
			__this.OnResume ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onResume' and count(parameter)=0]"
		[Register ("onResume", "()V", "GetOnResumeHandler")]
		public virtual unsafe void OnResume ()
		{
			const string __id = "onResume.()V";

			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Connector for onRtcStatsReport, whose only argument is a string.
		/// </summary>
		static Delegate GetOnRtcStatsReport_Ljava_lang_String_Handler ()
		{
			if (cb_onRtcStatsReport_Ljava_lang_String_ == null)
				cb_onRtcStatsReport_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_OnRtcStatsReport_Ljava_lang_String_));
			return cb_onRtcStatsReport_Ljava_lang_String_;
		}

		static void n_OnRtcStatsReport_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The report string is copied into managed memory; the Java reference stays owned by
			// the caller.
			var report = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnRtcStatsReport (report);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onRtcStatsReport' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("onRtcStatsReport", "(Ljava/lang/String;)V", "GetOnRtcStatsReport_Ljava_lang_String_Handler")]
		protected virtual unsafe void OnRtcStatsReport (string p0)
		{
			const string __id = "onRtcStatsReport.(Ljava/lang/String;)V";
			// Creates a local reference for the report, which is released in the finally block
			// below.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Freed even on failure, so each call leaves no extra local reference behind.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Connector for onStreamDisconnected, a no-argument event callback.
		/// </summary>
		static Delegate GetOnStreamDisconnectedHandler ()
		{
			if (cb_onStreamDisconnected == null)
				cb_onStreamDisconnected = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_OnStreamDisconnected));
			return cb_onStreamDisconnected;
		}

		static void n_OnStreamDisconnected (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the event to the managed OnStreamDisconnected.
			__this.OnStreamDisconnected ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onStreamDisconnected' and count(parameter)=0]"
		[Register ("onStreamDisconnected", "()V", "GetOnStreamDisconnectedHandler")]
		protected virtual unsafe void OnStreamDisconnected ()
		{
			const string __id = "onStreamDisconnected.()V";

			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Connector for onStreamReconnected, the counterpart of onStreamDisconnected.
		/// </summary>
		static Delegate GetOnStreamReconnectedHandler ()
		{
			if (cb_onStreamReconnected == null)
				cb_onStreamReconnected = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_OnStreamReconnected));
			return cb_onStreamReconnected;
		}

		static void n_OnStreamReconnected (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the event to the managed OnStreamReconnected.
			__this.OnStreamReconnected ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onStreamReconnected' and count(parameter)=0]"
		[Register ("onStreamReconnected", "()V", "GetOnStreamReconnectedHandler")]
		protected virtual unsafe void OnStreamReconnected ()
		{
			const string __id = "onStreamReconnected.()V";

			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Connector for onVideoDataReceived, a no-argument event callback.
		/// </summary>
		static Delegate GetOnVideoDataReceivedHandler ()
		{
			if (cb_onVideoDataReceived == null)
				cb_onVideoDataReceived = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_OnVideoDataReceived));
			return cb_onVideoDataReceived;
		}

		static void n_OnVideoDataReceived (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the event to the managed OnVideoDataReceived.
			__this.OnVideoDataReceived ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onVideoDataReceived' and count(parameter)=0]"
		[Register ("onVideoDataReceived", "()V", "GetOnVideoDataReceivedHandler")]
		protected virtual unsafe void OnVideoDataReceived ()
		{
			const string __id = "onVideoDataReceived.()V";

			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Connector for onVideoDisableWarning, a no-argument event callback.
		/// </summary>
		static Delegate GetOnVideoDisableWarningHandler ()
		{
			if (cb_onVideoDisableWarning == null)
				cb_onVideoDisableWarning = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_OnVideoDisableWarning));
			return cb_onVideoDisableWarning;
		}

		static void n_OnVideoDisableWarning (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the warning to the managed OnVideoDisableWarning.
			__this.OnVideoDisableWarning ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onVideoDisableWarning' and count(parameter)=0]"
		[Register ("onVideoDisableWarning", "()V", "GetOnVideoDisableWarningHandler")]
		protected virtual unsafe void OnVideoDisableWarning ()
		{
			const string __id = "onVideoDisableWarning.()V";

			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Connector for onVideoDisableWarningLifted, which follows onVideoDisableWarning.
		/// </summary>
		static Delegate GetOnVideoDisableWarningLiftedHandler ()
		{
			if (cb_onVideoDisableWarningLifted == null)
				cb_onVideoDisableWarningLifted = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_OnVideoDisableWarningLifted));
			return cb_onVideoDisableWarningLifted;
		}

		static void n_OnVideoDisableWarningLifted (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the event to the managed OnVideoDisableWarningLifted.
			__this.OnVideoDisableWarningLifted ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onVideoDisableWarningLifted' and count(parameter)=0]"
		[Register ("onVideoDisableWarningLifted", "()V", "GetOnVideoDisableWarningLiftedHandler")]
		protected virtual unsafe void OnVideoDisableWarningLifted ()
		{
			const string __id = "onVideoDisableWarningLifted.()V";

			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Connector for onVideoDisabled, which passes a reason string.
		/// </summary>
		static Delegate GetOnVideoDisabled_Ljava_lang_String_Handler ()
		{
			if (cb_onVideoDisabled_Ljava_lang_String_ == null)
				cb_onVideoDisabled_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_OnVideoDisabled_Ljava_lang_String_));
			return cb_onVideoDisabled_Ljava_lang_String_;
		}

		static void n_OnVideoDisabled_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The reason is copied into a managed string before the override sees it; the Java
			// reference is left to the caller.
			var reason = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnVideoDisabled (reason);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onVideoDisabled' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("onVideoDisabled", "(Ljava/lang/String;)V", "GetOnVideoDisabled_Ljava_lang_String_Handler")]
		protected virtual unsafe void OnVideoDisabled (string p0)
		{
			const string __id = "onVideoDisabled.(Ljava/lang/String;)V";
			// The reason is turned into a local Java string reference owned by this method.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Released in finally whether or not the Java call succeeds.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Connector for onVideoEnabled, the counterpart of onVideoDisabled, also carrying a reason
		/// string.
		/// </summary>
		static Delegate GetOnVideoEnabled_Ljava_lang_String_Handler ()
		{
			if (cb_onVideoEnabled_Ljava_lang_String_ == null)
				cb_onVideoEnabled_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_OnVideoEnabled_Ljava_lang_String_));
			return cb_onVideoEnabled_Ljava_lang_String_;
		}

		static void n_OnVideoEnabled_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The reason is copied and forwarded exactly as in the onVideoDisabled callback.
			var reason = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnVideoEnabled (reason);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/method[@name='onVideoEnabled' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("onVideoEnabled", "(Ljava/lang/String;)V", "GetOnVideoEnabled_Ljava_lang_String_Handler")]
		protected virtual unsafe void OnVideoEnabled (string p0)
		{
			const string __id = "onVideoEnabled.(Ljava/lang/String;)V";
			// Creates a local Java string for the reason; it is freed after the call.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Freed in finally so no local reference outlives this call.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

	}
}
