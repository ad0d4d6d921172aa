/*
 * Wraps a Java object of the abstract BaseAudioDevice class so managed code can call it when no
 * managed subclass backs it. Each override builds a "name.signature" key, resolves the matching
 * Java method through the shared static _members, and invokes it on the Java object whose handle
 * this wrapper holds. Results come back either unchanged (int, bool) or, for objects, as
 * AudioSettings wrappers that take over the returned local reference. The wrapper keeps no state
 * of its own beyond the handle passed to the base constructor.
 */
using System;
using Android.Runtime;

namespace OpenTok.Android {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']"
	[global::Android.Runtime.RegisterAttribute ("com/opentok/android/BaseAudioDevice", DoNotGenerateAcw=true)]
	internal class BaseAudioDeviceInvoker : BaseAudioDevice {
		/// <summary>
		/// One instance is shared by every invoker object. It binds the JNI class name to this
		/// type, and the __id strings below are the keys used to look up the Java methods through
		/// it.
		/// </summary>
		private static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/BaseAudioDevice", typeof (BaseAudioDeviceInvoker));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Returns the shared _members so the base object machinery resolves Java members
			// against the BaseAudioDevice class instead of a subclass.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The handle is an existing JNI reference to a Java BaseAudioDevice. The transfer value
		/// tells the base class whether to take ownership of that reference or make its own.
		/// </summary>
		public BaseAudioDeviceInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='getCaptureSettings' and count(parameter)=0]"
		public override unsafe global::OpenTok.Android.BaseAudioDevice.AudioSettings CaptureSettings {
			[global::Android.Runtime.RegisterAttribute ("getCaptureSettings", "()Lcom/opentok/android/BaseAudioDevice$AudioSettings;", "GetGetCaptureSettingsHandler")]
			get {
				// The key joins the Java method name and its JNI signature: no arguments,
				// returning the nested AudioSettings class.
				const string __id = "getCaptureSettings.()Lcom/opentok/android/BaseAudioDevice$AudioSettings;";
				global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				// TransferLocalRef hands the local reference to the new wrapper, so it is not
				// leaked. A null Java result gives a zero handle, which GetObject turns into null.
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseAudioDevice.AudioSettings>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='getEstimatedCaptureDelay' and count(parameter)=0]"
		public override unsafe int EstimatedCaptureDelay {
			[global::Android.Runtime.RegisterAttribute ("getEstimatedCaptureDelay", "()I", "GetGetEstimatedCaptureDelayHandler")]
			get {
				const string __id = "getEstimatedCaptureDelay.()I";
				// The Java int comes back as Int32 exactly as returned. No unit conversion or
				// range check is done here.
				int __rm = _members.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
				return __rm;
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='getEstimatedRenderDelay' and count(parameter)=0]"
		public override unsafe int EstimatedRenderDelay {
			[global::Android.Runtime.RegisterAttribute ("getEstimatedRenderDelay", "()I", "GetGetEstimatedRenderDelayHandler")]
			get {
				const string __id = "getEstimatedRenderDelay.()I";
				// Same path as EstimatedCaptureDelay, but it reads the render-side value through
				// the getEstimatedRenderDelay signature.
				int __rm = _members.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
				return __rm;
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='getRenderSettings' and count(parameter)=0]"
		public override unsafe global::OpenTok.Android.BaseAudioDevice.AudioSettings RenderSettings {
			[global::Android.Runtime.RegisterAttribute ("getRenderSettings", "()Lcom/opentok/android/BaseAudioDevice$AudioSettings;", "GetGetRenderSettingsHandler")]
			get {
				const string __id = "getRenderSettings.()Lcom/opentok/android/BaseAudioDevice$AudioSettings;";
				// Same path and ownership handling as CaptureSettings, but through
				// getRenderSettings.
				global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseAudioDevice.AudioSettings>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='destroyCapturer' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("destroyCapturer", "()Z", "GetDestroyCapturerHandler")]
		public override unsafe bool DestroyCapturer ()
		{
			const string __id = "destroyCapturer.()Z";
			// "Z" is the JNI boolean. The Java result passes through unchanged, so callers decide
			// what false means.
			bool __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
			return __rm;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='destroyRenderer' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("destroyRenderer", "()Z", "GetDestroyRendererHandler")]
		public override unsafe bool DestroyRenderer ()
		{
			const string __id = "destroyRenderer.()Z";
			// Same boolean pass-through as DestroyCapturer, but for the render side.
			bool __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
			return __rm;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='initCapturer' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("initCapturer", "()Z", "GetInitCapturerHandler")]
		public override unsafe bool InitCapturer ()
		{
			const string __id = "initCapturer.()Z";
			// Boolean pass-through. A Java exception raised by the call surfaces as a managed
			// exception, not as a false return.
			bool __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
			return __rm;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='initRenderer' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("initRenderer", "()Z", "GetInitRendererHandler")]
		public override unsafe bool InitRenderer ()
		{
			const string __id = "initRenderer.()Z";
			// Same as InitCapturer, but for the render side.
			bool __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
			return __rm;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='onPause' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("onPause", "()V", "GetOnPauseHandler")]
		public override unsafe void OnPause ()
		{
			const string __id = "onPause.()V";
			// "V" marks a void Java method, so nothing is read back.
			_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='onResume' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("onResume", "()V", "GetOnResumeHandler")]
		public override unsafe void OnResume ()
		{
			const string __id = "onResume.()V";
			// Void call like OnPause. Any ordering between pause and resume is left to the Java
			// implementation.
			_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='startCapturer' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("startCapturer", "()Z", "GetStartCapturerHandler")]
		public override unsafe bool StartCapturer ()
		{
			const string __id = "startCapturer.()Z";
			// Returns the Java method's success flag directly. Nothing here checks that
			// InitCapturer was called first.
			bool __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
			return __rm;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='startRenderer' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("startRenderer", "()Z", "GetStartRendererHandler")]
		public override unsafe bool StartRenderer ()
		{
			const string __id = "startRenderer.()Z";
			// Same direct pass-through as StartCapturer, but for the renderer.
			bool __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
			return __rm;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='stopCapturer' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("stopCapturer", "()Z", "GetStopCapturerHandler")]
		public override unsafe bool StopCapturer ()
		{
			const string __id = "stopCapturer.()Z";
			// Boolean result passed through. The capture lifecycle order is enforced only by the
			// Java object, if at all.
			bool __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
			return __rm;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='stopRenderer' and count(parameter)=0]"
		[global::Android.Runtime.RegisterAttribute ("stopRenderer", "()Z", "GetStopRendererHandler")]
		public override unsafe bool StopRenderer ()
		{
			const string __id = "stopRenderer.()Z";
			// Last render-side lifecycle call. Like the others, it resolves its method by the __id
			// key through the shared _members.
			bool __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
			return __rm;
		}

	}
}
