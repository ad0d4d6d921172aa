/*
 * Exposes a Java camera publisher class to .NET through JNI. Each managed member forwards to the
 * Java member named in its Register attribute, resolving IDs through the per-type static _members
 * table. Each Java-overridable member also has a static handler getter and an n_ entry point, so
 * Java can call back into a managed override. Nested wrappers cover a fluent Builder, two Java
 * enums, and the CameraListener interface. Java-side listeners are wrapped by
 * ICameraListenerInvoker, while ICameraListenerImplementor turns listener callbacks into the
 * CameraChanged and CameraError events. Both events share one implementor, which is installed with
 * SetCameraListener and removed once its last handler is gone.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']"
	[global::Android.Runtime.Register ("com/opentok/android/Publisher", DoNotGenerateAcw=true)]
	public class Publisher : global::OpenTok.Android.PublisherKit
	{
		/// <summary>
		/// Cached delegates for the Java-to-managed callbacks. Each starts null and is filled the
		/// first time its handler getter runs, which happens when Java registers natives for a
		/// managed subclass. After that, every later registration reuses the same delegate.
		/// </summary>
		static Delegate? cb_getCameraId;
		static Delegate? cb_setCameraId_I;
		static Delegate? cb_cycleCamera;
		static Delegate? cb_onCameraChanged_I;
		static Delegate? cb_onCameraError_Lcom_opentok_android_OpentokError_;
		static Delegate? cb_setCameraListener_Lcom_opentok_android_Publisher_CameraListener_;
		static Delegate? cb_startPreview;
		static Delegate? cb_swapCamera;
		/// <summary>
		/// Holds the one listener implementor shared by CameraChanged and CameraError. EventHelper
		/// reuses the implementor while this reference still resolves, and creates a new one only
		/// when it does not.
		/// </summary>
		WeakReference? weak_implementor_SetCameraListener;
// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/field[@name='cameraFrameRate']"
		[Register ("cameraFrameRate")]
		protected unsafe global::OpenTok.Android.Publisher.CameraCaptureFrameRate CameraFrameRate {
			// The getter reads the Java instance field through the id string. GetObject is given
			// TransferLocalRef, so the returned wrapper owns the local reference and this code
			// must not delete it. The result is not null-checked before it is returned.
			get {
				// The id is the Java field name, a dot, then its JNI type signature. It must match
				// the Java declaration exactly, or the field lookup fails at run time.
				const string __id = "cameraFrameRate.Lcom/opentok/android/Publisher$CameraCaptureFrameRate;";
				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.CameraCaptureFrameRate> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				const string __id = "cameraFrameRate.Lcom/opentok/android/Publisher$CameraCaptureFrameRate;";
				// The value is turned into a JNI local reference for the duration of the write. It
				// is deleted in finally, so it does not pile up in the current JNI frame even when
				// SetValue throws.
				IntPtr value_local = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (value_local));
				} finally {
					JNIEnv.DeleteLocalRef (value_local);
				}
			}
		}

// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/field[@name='cameraListener']"
		[Register ("cameraListener")]
		protected unsafe global::OpenTok.Android.Publisher.ICameraListener? CameraListener {
			// Same read pattern as CameraFrameRate, but the result is left nullable, so an unset
			// Java listener field comes back as null.
			get {
				const string __id = "cameraListener.Lcom/opentok/android/Publisher$CameraListener;";
				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.ICameraListener> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "cameraListener.Lcom/opentok/android/Publisher$CameraListener;";
				// As in the other field setters, the temporary local handle is released in finally
				// whether or not the write succeeds.
				IntPtr value_local = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (value_local));
				} finally {
					JNIEnv.DeleteLocalRef (value_local);
				}
			}
		}

// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/field[@name='cameraResolution']"
		[Register ("cameraResolution")]
		protected unsafe global::OpenTok.Android.Publisher.CameraCaptureResolution CameraResolution {
			// Reads the resolution field the same way. The wrapper takes ownership of the local
			// reference through TransferLocalRef.
			get {
				const string __id = "cameraResolution.Lcom/opentok/android/Publisher$CameraCaptureResolution;";
				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.CameraCaptureResolution> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				const string __id = "cameraResolution.Lcom/opentok/android/Publisher$CameraCaptureResolution;";
				// Converts the value to a local handle, stores it in the Java field, then frees
				// the handle in finally.
				IntPtr value_local = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (value_local));
				} finally {
					JNIEnv.DeleteLocalRef (value_local);
				}
			}
		}

/// <summary>
/// JNI handle of the Java class this wrapper binds to, taken from _members. It is declared new to
/// hide the class_ref of PublisherKit, so code inside Publisher resolves against the Publisher Java
/// class.
/// </summary>
internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "We're initializing an unused static property.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "We're initializing an unused static property.")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Hands base-class helpers this type's member table, so field and method lookups made
			// through JniPeerMembers target the Publisher Java class rather than PublisherKit's.
			get { return _members; }
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "We're overriding to avoid initializing static properties.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "We're overriding to avoid initializing static properties.")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// The runtime compares this class with the instance's actual type to decide how calls
			// are dispatched. A managed subclass calling a base member therefore reaches the Java
			// implementation instead of looping back into its own override.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "We're overriding to avoid initializing static properties.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "We're overriding to avoid initializing static properties.")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// The managed counterpart of ThresholdClass. It is the type whose members _members
			// describes.
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists when it crosses into .NET.
		/// It binds to javaReference according to transfer and creates no new Java object.
		/// </summary>
		protected Publisher (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Static JNI member table for the Java class named here. Method and field id strings used
		/// throughout Publisher are resolved and cached through it, and it is built once per type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Publisher", typeof (Publisher));

// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/constructor[@name='Publisher' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe Publisher (global::Android.Content.Context? p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already set when this managed object is being created on behalf of an
			// existing Java object. Returning early avoids constructing a second Java object.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Argument buffer on the stack, sized to the Java constructor's parameter count.
				// It is only valid during this call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context is passed to Java as a null reference; otherwise the wrapper's
				// JNI handle is passed.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Creation has two steps, so SetHandle can bind this wrapper to the new Java
				// object between StartCreateInstance and FinishCreateInstance. Both calls must use
				// the same signature string, and the runtime type is passed so a managed subclass
				// is accounted for.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			} finally {
				// Keeps the context wrapper reachable until the Java constructor has finished with
				// its raw handle. Without it, the collector could finalize the wrapper mid-call.
				GC.KeepAlive (p0);
			}
		}

// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/constructor[@name='Publisher' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
		[Register (".ctor", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		public unsafe Publisher (global::Android.Content.Context? p0, string? p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// Converts the .NET string into a Java string local reference before the try block.
			// The finally block deletes it whether construction succeeds or throws.
			var native_p1 = global::Android.Runtime.JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Ljava/lang/String;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Completes Java construction with the same argument buffer that
				// StartCreateInstance received.
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Ljava/lang/String;)V", this, __args);
			} finally {
				// The Java string is owned here, so it is deleted explicitly. p1 itself needs no
				// KeepAlive because no managed wrapper handle was passed for it.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
			}
		}

// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/constructor[@name='Publisher' and count(parameter)=4 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='boolean'] and parameter[4][@type='boolean']]"
		[Register (".ctor", "(Landroid/content/Context;Ljava/lang/String;ZZ)V", "")]
		public unsafe Publisher (global::Android.Content.Context? p0, string? p1, bool p2, bool p3) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early exit as the other constructors when a Java object is already bound.
			if (Handle != IntPtr.Zero)
				return;

			var native_p1 = global::Android.Runtime.JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				// The two bools are passed as JNI booleans, matching the two Z entries in the
				// signature in the same order.
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Ljava/lang/String;ZZ)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Ljava/lang/String;ZZ)V", this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
			}
		}

// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/constructor[@name='Publisher' and count(parameter)=8 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='boolean'] and parameter[4][@type='boolean'] and parameter[5][@type='com.opentok.android.BaseVideoCapturer'] and parameter[6][@type='com.opentok.android.Publisher.CameraCaptureResolution'] and parameter[7][@type='com.opentok.android.Publisher.CameraCaptureFrameRate'] and parameter[8][@type='com.opentok.android.BaseVideoRenderer']]"
		[Register (".ctor", "(Landroid/content/Context;Ljava/lang/String;ZZLcom/opentok/android/BaseVideoCapturer;Lcom/opentok/android/Publisher$CameraCaptureResolution;Lcom/opentok/android/Publisher$CameraCaptureFrameRate;Lcom/opentok/android/BaseVideoRenderer;)V", "")]
		protected unsafe Publisher (global::Android.Content.Context? p0, string? p1, bool p2, bool p3, global::OpenTok.Android.BaseVideoCapturer? p4, global::OpenTok.Android.Publisher.CameraCaptureResolution? p5, global::OpenTok.Android.Publisher.CameraCaptureFrameRate? p6, global::OpenTok.Android.BaseVideoRenderer? p7) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The protected overloads below let subclasses supply a capturer, resolution, frame
			// rate and renderer directly.
			if (Handle != IntPtr.Zero)
				return;

			var native_p1 = global::Android.Runtime.JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [8];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				// Each object argument follows one rule: null becomes a null Java reference,
				// otherwise its wrapper's handle is sent. Positions must follow the signature
				// order exactly.
				__args [4] = new JniArgumentValue ((p4 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p4).Handle);
				__args [5] = new JniArgumentValue ((p5 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p5).Handle);
				__args [6] = new JniArgumentValue ((p6 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p6).Handle);
				__args [7] = new JniArgumentValue ((p7 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p7).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Ljava/lang/String;ZZLcom/opentok/android/BaseVideoCapturer;Lcom/opentok/android/Publisher$CameraCaptureResolution;Lcom/opentok/android/Publisher$CameraCaptureFrameRate;Lcom/opentok/android/BaseVideoRenderer;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Ljava/lang/String;ZZLcom/opentok/android/BaseVideoCapturer;Lcom/opentok/android/Publisher$CameraCaptureResolution;Lcom/opentok/android/Publisher$CameraCaptureFrameRate;Lcom/opentok/android/BaseVideoRenderer;)V", this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				// Every wrapper whose raw handle went into the buffer is kept alive until the Java
				// call returns; primitive arguments need no such guard. For example, p4 through p7
				// each get one KeepAlive here.
				GC.KeepAlive (p0);
				GC.KeepAlive (p4);
				GC.KeepAlive (p5);
				GC.KeepAlive (p6);
				GC.KeepAlive (p7);
			}
		}

// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/constructor[@name='Publisher' and count(parameter)=11 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='boolean'] and parameter[4][@type='int'] and parameter[5][@type='boolean'] and parameter[6][@type='com.opentok.android.BaseVideoCapturer'] and parameter[7][@type='com.opentok.android.Publisher.CameraCaptureResolution'] and parameter[8][@type='com.opentok.android.Publisher.CameraCaptureFrameRate'] and parameter[9][@type='com.opentok.android.BaseVideoRenderer'] and parameter[10][@type='boolean'] and parameter[11][@type='boolean']]"
		[Register (".ctor", "(Landroid/content/Context;Ljava/lang/String;ZIZLcom/opentok/android/BaseVideoCapturer;Lcom/opentok/android/Publisher$CameraCaptureResolution;Lcom/opentok/android/Publisher$CameraCaptureFrameRate;Lcom/opentok/android/BaseVideoRenderer;ZZ)V", "")]
		protected unsafe Publisher (global::Android.Content.Context? p0, string? p1, bool p2, int p3, bool p4, global::OpenTok.Android.BaseVideoCapturer? p5, global::OpenTok.Android.Publisher.CameraCaptureResolution? p6, global::OpenTok.Android.Publisher.CameraCaptureFrameRate? p7, global::OpenTok.Android.BaseVideoRenderer? p8, bool p9, bool p10) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Early exit when a Java object is already bound, as in the other constructors.
			if (Handle != IntPtr.Zero)
				return;

			var native_p1 = global::Android.Runtime.JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [11];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue ((p5 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p5).Handle);
				__args [6] = new JniArgumentValue ((p6 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p6).Handle);
				__args [7] = new JniArgumentValue ((p7 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p7).Handle);
				__args [8] = new JniArgumentValue ((p8 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p8).Handle);
				// The trailing bools fill slots 9 and 10, in the same order as the two final Z
				// entries of the signature.
				__args [9] = new JniArgumentValue (p9);
				__args [10] = new JniArgumentValue (p10);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Ljava/lang/String;ZIZLcom/opentok/android/BaseVideoCapturer;Lcom/opentok/android/Publisher$CameraCaptureResolution;Lcom/opentok/android/Publisher$CameraCaptureFrameRate;Lcom/opentok/android/BaseVideoRenderer;ZZ)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Ljava/lang/String;ZIZLcom/opentok/android/BaseVideoCapturer;Lcom/opentok/android/Publisher$CameraCaptureResolution;Lcom/opentok/android/Publisher$CameraCaptureFrameRate;Lcom/opentok/android/BaseVideoRenderer;ZZ)V", this, __args);
			} finally {
				// Only the Java string is freed here. The other wrappers are merely kept alive,
				// since their handles belong to the wrappers themselves.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
				GC.KeepAlive (p5);
				GC.KeepAlive (p6);
				GC.KeepAlive (p7);
				GC.KeepAlive (p8);
			}
		}

// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/constructor[@name='Publisher' and count(parameter)=13 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='boolean'] and parameter[4][@type='int'] and parameter[5][@type='boolean'] and parameter[6][@type='com.opentok.android.BaseVideoCapturer'] and parameter[7][@type='com.opentok.android.Publisher.CameraCaptureResolution'] and parameter[8][@type='com.opentok.android.Publisher.CameraCaptureFrameRate'] and parameter[9][@type='com.opentok.android.BaseVideoRenderer'] and parameter[10][@type='boolean'] and parameter[11][@type='boolean'] and parameter[12][@type='boolean'] and parameter[13][@type='boolean']]"
		[Register (".ctor", "(Landroid/content/Context;Ljava/lang/String;ZIZLcom/opentok/android/BaseVideoCapturer;Lcom/opentok/android/Publisher$CameraCaptureResolution;Lcom/opentok/android/Publisher$CameraCaptureFrameRate;Lcom/opentok/android/BaseVideoRenderer;ZZZZ)V", "")]
		protected unsafe Publisher (global::Android.Content.Context? p0, string? p1, bool p2, int p3, bool p4, global::OpenTok.Android.BaseVideoCapturer? p5, global::OpenTok.Android.Publisher.CameraCaptureResolution? p6, global::OpenTok.Android.Publisher.CameraCaptureFrameRate? p7, global::OpenTok.Android.BaseVideoRenderer? p8, bool p9, bool p10, bool p11, bool p12) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// This thirteen-argument overload extends the eleven-argument one with two further
			// boolean slots, 11 and 12.
			if (Handle != IntPtr.Zero)
				return;

			var native_p1 = global::Android.Runtime.JNIEnv.NewString (p1);
			try {
				// Buffer length 13 must equal the number of parameter entries in the JNI
				// signature, or Java would read past the arguments.
				JniArgumentValue* __args = stackalloc JniArgumentValue [13];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue ((p5 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p5).Handle);
				__args [6] = new JniArgumentValue ((p6 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p6).Handle);
				__args [7] = new JniArgumentValue ((p7 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p7).Handle);
				__args [8] = new JniArgumentValue ((p8 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p8).Handle);
				__args [9] = new JniArgumentValue (p9);
				__args [10] = new JniArgumentValue (p10);
				__args [11] = new JniArgumentValue (p11);
				__args [12] = new JniArgumentValue (p12);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Ljava/lang/String;ZIZLcom/opentok/android/BaseVideoCapturer;Lcom/opentok/android/Publisher$CameraCaptureResolution;Lcom/opentok/android/Publisher$CameraCaptureFrameRate;Lcom/opentok/android/BaseVideoRenderer;ZZZZ)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Ljava/lang/String;ZIZLcom/opentok/android/BaseVideoCapturer;Lcom/opentok/android/Publisher$CameraCaptureResolution;Lcom/opentok/android/Publisher$CameraCaptureFrameRate;Lcom/opentok/android/BaseVideoRenderer;ZZZZ)V", this, __args);
			} finally {
				// Cleanup mirrors the eleven-argument overload: one string deletion plus KeepAlive
				// for the five object wrappers.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
				GC.KeepAlive (p5);
				GC.KeepAlive (p6);
				GC.KeepAlive (p7);
				GC.KeepAlive (p8);
			}
		}

// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/constructor[@name='Publisher' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='com.opentok.android.BaseVideoCapturer']]"
		[Register (".ctor", "(Landroid/content/Context;Ljava/lang/String;Lcom/opentok/android/BaseVideoCapturer;)V", "")]
		public unsafe Publisher (global::Android.Content.Context? p0, string? p1, global::OpenTok.Android.BaseVideoCapturer? p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Public overload taking a context, a string and a video capturer.
			if (Handle != IntPtr.Zero)
				return;

			var native_p1 = global::Android.Runtime.JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				// A null capturer is passed to Java as a null reference.
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Ljava/lang/String;Lcom/opentok/android/BaseVideoCapturer;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Ljava/lang/String;Lcom/opentok/android/BaseVideoCapturer;)V", this, __args);
			} finally {
				// The string local reference is released, and context and capturer are held until
				// the Java constructor has returned.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
				GC.KeepAlive (p2);
			}
		}

// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/constructor[@name='Publisher' and count(parameter)=4 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='com.opentok.android.Publisher.CameraCaptureResolution'] and parameter[4][@type='com.opentok.android.Publisher.CameraCaptureFrameRate']]"
		[Register (".ctor", "(Landroid/content/Context;Ljava/lang/String;Lcom/opentok/android/Publisher$CameraCaptureResolution;Lcom/opentok/android/Publisher$CameraCaptureFrameRate;)V", "")]
		public unsafe Publisher (global::Android.Content.Context? p0, string? p1, global::OpenTok.Android.Publisher.CameraCaptureResolution? p2, global::OpenTok.Android.Publisher.CameraCaptureFrameRate? p3) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Public overload taking a context, a string, a resolution and a frame rate.
			if (Handle != IntPtr.Zero)
				return;

			var native_p1 = global::Android.Runtime.JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				// The two enum wrappers are passed by handle, with null becoming a null Java
				// reference.
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				__args [3] = new JniArgumentValue ((p3 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p3).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Ljava/lang/String;Lcom/opentok/android/Publisher$CameraCaptureResolution;Lcom/opentok/android/Publisher$CameraCaptureFrameRate;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Ljava/lang/String;Lcom/opentok/android/Publisher$CameraCaptureResolution;Lcom/opentok/android/Publisher$CameraCaptureFrameRate;)V", this, __args);
			} finally {
				// Releases the Java string, then keeps the three wrapper arguments alive until
				// this point.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
				GC.KeepAlive (p2);
				GC.KeepAlive (p3);
			}
		}

		/// <summary>
		/// Named in the third Register argument of the CameraId getter. The runtime calls it when a
		/// managed subclass overrides getCameraId, so Java can be bound to n_GetCameraId. The
		/// wrapped delegate is built once and cached.
		/// </summary>
		static Delegate GetGetCameraIdHandler ()
		{
			if (cb_getCameraId == null)
				cb_getCameraId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetCameraId);
			return cb_getCameraId;
		}

		/// <summary>
		/// Entry point Java calls on a managed subclass. The managed peer is recovered with
		/// DoNotTransfer because JNI owns the incoming reference for the duration of the call. The
		/// virtual CameraId property is then read, so any override supplies the result.
		/// </summary>
		static int n_GetCameraId (IntPtr jnienv, IntPtr native__this)
		{
			global::OpenTok.Android.Publisher __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.CameraId;
		}

		/// <summary>
		/// Same lazy cache pattern, for the setter's callback.
		/// </summary>
		static Delegate GetSetCameraId_IHandler ()
		{
			if (cb_setCameraId_I == null)
				cb_setCameraId_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetCameraId_I);
			return cb_setCameraId_I;
		}

		/// <summary>
		/// Java-side setCameraId on a managed subclass lands here and is routed through the virtual
		/// setter.
		/// </summary>
		static void n_SetCameraId_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::OpenTok.Android.Publisher __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.CameraId = p0;
		}

		/// <summary>
		/// Virtual property backed by the Java getter and setter. An override is reachable from
		/// Java because of the Register attributes on each accessor.
		/// </summary>
		public virtual unsafe int CameraId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/method[@name='getCameraId' and count(parameter)=0]"
			[Register ("getCameraId", "()I", "GetGetCameraIdHandler")]
			get {
				const string __id = "getCameraId.()I";
				// Calls the Java getter and returns its int unchanged.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				return __rm;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/method[@name='setCameraId' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setCameraId", "(I)V", "GetSetCameraId_IHandler")]
			set {
				const string __id = "setCameraId.(I)V";
				// Passes the new value as the single int argument of setCameraId.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Caches the delegate Java uses to reach a managed CycleCamera override.
		/// </summary>
		static Delegate GetCycleCameraHandler ()
		{
			if (cb_cycleCamera == null)
				cb_cycleCamera = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_CycleCamera);
			return cb_cycleCamera;
		}

		/// <summary>
		/// Recovers the managed Publisher and dispatches to the virtual CycleCamera, so an override
		/// runs when Java calls cycleCamera.
		/// </summary>
		static void n_CycleCamera (IntPtr jnienv, IntPtr native__this)
		{
			global::OpenTok.Android.Publisher __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.CycleCamera ();
		}

// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/method[@name='cycleCamera' and count(parameter)=0]"
		[Register ("cycleCamera", "()V", "GetCycleCameraHandler")]
		public virtual unsafe void CycleCamera ()
		{
			// Calls the Java cycleCamera with no arguments. Whatever state change it makes happens
			// on the Java side.
			const string __id = "cycleCamera.()V";
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Caches the delegate for Java's onCameraChanged on this class. This is distinct from the
		/// two-argument listener method of the same name.
		/// </summary>
		static Delegate GetOnCameraChanged_IHandler ()
		{
			if (cb_onCameraChanged_I == null)
				cb_onCameraChanged_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_OnCameraChanged_I);
			return cb_onCameraChanged_I;
		}

		/// <summary>
		/// Routes Java's onCameraChanged to the virtual managed method, passing the int through
		/// unchanged.
		/// </summary>
		static void n_OnCameraChanged_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::OpenTok.Android.Publisher __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnCameraChanged (p0);
		}

// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/method[@name='onCameraChanged' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("onCameraChanged", "(I)V", "GetOnCameraChanged_IHandler")]
		protected virtual unsafe void OnCameraChanged (int p0)
		{
			// The base behaviour forwards to the Java onCameraChanged. An override that skips
			// calling base skips that Java logic.
			const string __id = "onCameraChanged.(I)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Caches the delegate for the onCameraError callback.
		/// </summary>
		static Delegate GetOnCameraError_Lcom_opentok_android_OpentokError_Handler ()
		{
			if (cb_onCameraError_Lcom_opentok_android_OpentokError_ == null)
				cb_onCameraError_Lcom_opentok_android_OpentokError_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnCameraError_Lcom_opentok_android_OpentokError_);
			return cb_onCameraError_Lcom_opentok_android_OpentokError_;
		}

		/// <summary>
		/// Wraps the incoming error handle as an OpentokError without taking ownership of it, then
		/// dispatches to the virtual method.
		/// </summary>
		static void n_OnCameraError_Lcom_opentok_android_OpentokError_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::OpenTok.Android.Publisher __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::OpenTok.Android.OpentokError p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.OnCameraError (p0);
		}

// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/method[@name='onCameraError' and count(parameter)=1 and parameter[1][@type='com.opentok.android.OpentokError']]"
		[Register ("onCameraError", "(Lcom/opentok/android/OpentokError;)V", "GetOnCameraError_Lcom_opentok_android_OpentokError_Handler")]
		protected virtual unsafe void OnCameraError (global::OpenTok.Android.OpentokError? p0)
		{
			// Forwards the error to the Java onCameraError. A null error is sent as a null
			// reference, and the wrapper is kept alive until the call returns.
			const string __id = "onCameraError.(Lcom/opentok/android/OpentokError;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Caches the delegate that lets Java reach a managed SetCameraListener override.
		/// </summary>
		static Delegate GetSetCameraListener_Lcom_opentok_android_Publisher_CameraListener_Handler ()
		{
			if (cb_setCameraListener_Lcom_opentok_android_Publisher_CameraListener_ == null)
				cb_setCameraListener_Lcom_opentok_android_Publisher_CameraListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetCameraListener_Lcom_opentok_android_Publisher_CameraListener_);
			return cb_setCameraListener_Lcom_opentok_android_Publisher_CameraListener_;
		}

		/// <summary>
		/// The listener may be null; GetObject then yields null and the override receives null.
		/// </summary>
		static void n_SetCameraListener_Lcom_opentok_android_Publisher_CameraListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::OpenTok.Android.Publisher __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::OpenTok.Android.Publisher.ICameraListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.ICameraListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetCameraListener (p0);
		}

// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/method[@name='setCameraListener' and count(parameter)=1 and parameter[1][@type='com.opentok.android.Publisher.CameraListener']]"
		[Register ("setCameraListener", "(Lcom/opentok/android/Publisher$CameraListener;)V", "GetSetCameraListener_Lcom_opentok_android_Publisher_CameraListener_Handler")]
		public virtual unsafe void SetCameraListener (global::OpenTok.Android.Publisher.ICameraListener? p0)
		{
			// Installs the Java-side camera listener. The CameraChanged and CameraError events
			// also call this, so a listener set here directly is replaced when an event handler is
			// added while no implementor is alive.
			const string __id = "setCameraListener.(Lcom/opentok/android/Publisher$CameraListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Caches the delegate for a managed StartPreview override.
		/// </summary>
		static Delegate GetStartPreviewHandler ()
		{
			if (cb_startPreview == null)
				cb_startPreview = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StartPreview);
			return cb_startPreview;
		}

		/// <summary>
		/// Recovers the managed peer and calls the virtual StartPreview.
		/// </summary>
		static void n_StartPreview (IntPtr jnienv, IntPtr native__this)
		{
			global::OpenTok.Android.Publisher __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.StartPreview ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/method[@name='startPreview' and count(parameter)=0]"
		[Register ("startPreview", "()V", "GetStartPreviewHandler")]
		public virtual unsafe void StartPreview ()
		{
			// Calls the Java startPreview with no arguments.
			const string __id = "startPreview.()V";
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Caches the delegate for a managed SwapCamera override.
		/// </summary>
		static Delegate GetSwapCameraHandler ()
		{
			if (cb_swapCamera == null)
				cb_swapCamera = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_SwapCamera);
			return cb_swapCamera;
		}

		/// <summary>
		/// Recovers the managed peer and calls the virtual SwapCamera.
		/// </summary>
		static void n_SwapCamera (IntPtr jnienv, IntPtr native__this)
		{
			global::OpenTok.Android.Publisher __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SwapCamera ();
		}

// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher']/method[@name='swapCamera' and count(parameter)=0]"
		[Register ("swapCamera", "()V", "GetSwapCameraHandler")]
		public virtual unsafe void SwapCamera ()
		{
			// Calls the Java swapCamera with no arguments.
			const string __id = "swapCamera.()V";
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Event fed by the shared listener implementor. Both this event and CameraError attach to
		/// the same implementor object, each through its own delegate field.
		/// </summary>
		public event EventHandler<CameraChangedEventArgs> CameraChanged {
			add {
				// If the weak reference still holds an implementor, it is reused. Otherwise one is
				// built with __CreateICameraListenerImplementor and installed with
				// SetCameraListener. The handler is then appended to OnCameraChangedHandler.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Publisher.ICameraListener, global::OpenTok.Android.Publisher.ICameraListenerImplementor> (
						ref weak_implementor_SetCameraListener,
						__CreateICameraListenerImplementor,
						SetCameraListener,
						h => h.OnCameraChangedHandler += value);
			}
			remove {
				// The handler is removed first. When __IsEmpty then reports both handler fields
				// null, SetCameraListener(null) detaches the Java listener, so an empty
				// implementor is never left installed.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Publisher.ICameraListener, global::OpenTok.Android.Publisher.ICameraListenerImplementor>(
						ref weak_implementor_SetCameraListener,
						global::OpenTok.Android.Publisher.ICameraListenerImplementor.__IsEmpty,
						v => SetCameraListener (null),
						h => h.OnCameraChangedHandler -= value);
			}
		}

		/// <summary>
		/// Second event on the same implementor. Adding a handler here while CameraChanged already
		/// has one does not install a new listener.
		/// </summary>
		public event EventHandler<CameraErrorEventArgs> CameraError {
			add {
				// Same reuse-or-create path as CameraChanged, but the handler is appended to
				// OnCameraErrorHandler.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Publisher.ICameraListener, global::OpenTok.Android.Publisher.ICameraListenerImplementor> (
						ref weak_implementor_SetCameraListener,
						__CreateICameraListenerImplementor,
						SetCameraListener,
						h => h.OnCameraErrorHandler += value);
			}
			remove {
				// The Java listener is cleared only when neither event has handlers left. Removing
				// the last CameraError handler while CameraChanged still has one leaves the
				// listener installed.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Publisher.ICameraListener, global::OpenTok.Android.Publisher.ICameraListenerImplementor>(
						ref weak_implementor_SetCameraListener,
						global::OpenTok.Android.Publisher.ICameraListenerImplementor.__IsEmpty,
						v => SetCameraListener (null),
						h => h.OnCameraErrorHandler -= value);
			}
		}

		/// <summary>
		/// Factory handed to EventHelper. It passes this Publisher as the sender that every raised
		/// event will report.
		/// </summary>
		global::OpenTok.Android.Publisher.ICameraListenerImplementor __CreateICameraListenerImplementor ()
		{
			return new global::OpenTok.Android.Publisher.ICameraListenerImplementor (this);
		}

		/// <summary>
		/// Wraps the Java builder nested in the publisher class. Its fluent frameRate and
		/// resolution methods return Builder wrappers, so calls can be chained.
		/// </summary>
		[global::Android.Runtime.Register ("com/opentok/android/Publisher$Builder", DoNotGenerateAcw=true)]
		public class Builder : global::OpenTok.Android.PublisherKit.Builder
		{
			/// <summary>
			/// Lazily filled delegates for Java callbacks into managed overrides of FrameRate and
			/// Resolution.
			/// </summary>
			static Delegate? cb_frameRate_Lcom_opentok_android_Publisher_CameraCaptureFrameRate_;
			static Delegate? cb_resolution_Lcom_opentok_android_Publisher_CameraCaptureResolution_;
			internal new static IntPtr class_ref {
				get {
					// JNI handle of the Java Builder class; new hides the base builder's
					// class_ref.
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "We're initializing an unused static property.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "We're initializing an unused static property.")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				// Supplies the Builder member table, so lookups go to the nested Java class rather
				// than the base builder.
				get { return _members; }
			}

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "We're overriding to avoid initializing static properties.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "We're overriding to avoid initializing static properties.")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				// Lets the runtime detect managed subclasses of Builder when choosing how a call
				// is dispatched.
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "We're overriding to avoid initializing static properties.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "We're overriding to avoid initializing static properties.")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				// Managed type described by the Builder member table.
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java builder handle without constructing anything new.
			/// </summary>
			protected Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Member table for the nested Java class; the dollar sign is the JNI form of a nested
			/// class name.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Publisher$Builder", typeof (Builder));

			[Register (".ctor", "(Landroid/content/Context;)V", "")]
			public unsafe Builder (global::Android.Content.Context? p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Skips Java construction when this wrapper was created for an already existing
				// Java object.
				if (Handle != IntPtr.Zero)
					return;

				try {
					// Single context argument, passed by handle or as null.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
					// Same two-step construction as Publisher, with SetHandle binding the wrapper
					// in between.
					var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", ((object) this).GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
				} finally {
					// Keeps the context reachable until the Java constructor has run.
					GC.KeepAlive (p0);
				}
			}

			/// <summary>
			/// Caches the delegate for a managed FrameRate override. Its Func signature returns the
			/// IntPtr of the resulting builder.
			/// </summary>
			static Delegate GetFrameRate_Lcom_opentok_android_Publisher_CameraCaptureFrameRate_Handler ()
			{
				if (cb_frameRate_Lcom_opentok_android_Publisher_CameraCaptureFrameRate_ == null)
					cb_frameRate_Lcom_opentok_android_Publisher_CameraCaptureFrameRate_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_FrameRate_Lcom_opentok_android_Publisher_CameraCaptureFrameRate_);
				return cb_frameRate_Lcom_opentok_android_Publisher_CameraCaptureFrameRate_;
			}

			/// <summary>
			/// Called by Java on a managed subclass. It runs the virtual FrameRate and returns a
			/// new local reference to the resulting builder. A null result becomes a null handle.
			/// </summary>
			static IntPtr n_FrameRate_Lcom_opentok_android_Publisher_CameraCaptureFrameRate_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::OpenTok.Android.Publisher.Builder __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Publisher.CameraCaptureFrameRate p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.CameraCaptureFrameRate> (native_p0, JniHandleOwnership.DoNotTransfer)!;
				// ToLocalJniHandle creates a local reference that Java receives as the method's
				// return value.
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.FrameRate (p0));
				return __ret;
			}

// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.Builder']/method[@name='frameRate' and count(parameter)=1 and parameter[1][@type='com.opentok.android.Publisher.CameraCaptureFrameRate']]"
			[Register ("frameRate", "(Lcom/opentok/android/Publisher$CameraCaptureFrameRate;)Lcom/opentok/android/Publisher$Builder;", "GetFrameRate_Lcom_opentok_android_Publisher_CameraCaptureFrameRate_Handler")]
			public virtual unsafe global::OpenTok.Android.Publisher.Builder? FrameRate (global::OpenTok.Android.Publisher.CameraCaptureFrameRate? p0)
			{
				// Calls the Java frameRate, which returns a builder object. The result is wrapped
				// with TransferLocalRef so the wrapper owns the returned reference.
				const string __id = "frameRate.(Lcom/opentok/android/Publisher$CameraCaptureFrameRate;)Lcom/opentok/android/Publisher$Builder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Holds the frame-rate wrapper until the Java call has used its handle.
					GC.KeepAlive (p0);
				}
			}

			/// <summary>
			/// Caches the delegate for a managed Resolution override.
			/// </summary>
			static Delegate GetResolution_Lcom_opentok_android_Publisher_CameraCaptureResolution_Handler ()
			{
				if (cb_resolution_Lcom_opentok_android_Publisher_CameraCaptureResolution_ == null)
					cb_resolution_Lcom_opentok_android_Publisher_CameraCaptureResolution_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_Resolution_Lcom_opentok_android_Publisher_CameraCaptureResolution_);
				return cb_resolution_Lcom_opentok_android_Publisher_CameraCaptureResolution_;
			}

			/// <summary>
			/// Mirrors the frame-rate callback: it runs the virtual Resolution and hands back a
			/// local reference to the resulting builder.
			/// </summary>
			static IntPtr n_Resolution_Lcom_opentok_android_Publisher_CameraCaptureResolution_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::OpenTok.Android.Publisher.Builder __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Publisher.CameraCaptureResolution p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.CameraCaptureResolution> (native_p0, JniHandleOwnership.DoNotTransfer)!;
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Resolution (p0));
				return __ret;
			}

// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.Builder']/method[@name='resolution' and count(parameter)=1 and parameter[1][@type='com.opentok.android.Publisher.CameraCaptureResolution']]"
			[Register ("resolution", "(Lcom/opentok/android/Publisher$CameraCaptureResolution;)Lcom/opentok/android/Publisher$Builder;", "GetResolution_Lcom_opentok_android_Publisher_CameraCaptureResolution_Handler")]
			public virtual unsafe global::OpenTok.Android.Publisher.Builder? Resolution (global::OpenTok.Android.Publisher.CameraCaptureResolution? p0)
			{
				// Calls the Java resolution method and wraps the builder it returns. A null return
				// becomes a null wrapper.
				const string __id = "resolution.(Lcom/opentok/android/Publisher$CameraCaptureResolution;)Lcom/opentok/android/Publisher$Builder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the resolution wrapper alive for the duration of the Java call.
					GC.KeepAlive (p0);
				}
			}

		}

// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.CameraCaptureFrameRate']"
		[global::Android.Runtime.Register ("com/opentok/android/Publisher$CameraCaptureFrameRate", DoNotGenerateAcw=true)]
		public sealed class CameraCaptureFrameRate : global::Java.Lang.Enum
		{

// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.CameraCaptureFrameRate']/field[@name='FPS_1']"
			[Register ("FPS_1")]
			public static global::OpenTok.Android.Publisher.CameraCaptureFrameRate Fps1 {
				// Each access reads the Java static enum field again through _members, and wraps
				// it with TransferLocalRef so the wrapper owns the local reference.
				get {
					// The id pairs the Java constant name with its JNI type signature.
					const string __id = "FPS_1.Lcom/opentok/android/Publisher$CameraCaptureFrameRate;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.CameraCaptureFrameRate> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.CameraCaptureFrameRate']/field[@name='FPS_15']"
			[Register ("FPS_15")]
			public static global::OpenTok.Android.Publisher.CameraCaptureFrameRate Fps15 {
				// Same static-field read for another constant of this enum.
				get {
					const string __id = "FPS_15.Lcom/opentok/android/Publisher$CameraCaptureFrameRate;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.CameraCaptureFrameRate> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.CameraCaptureFrameRate']/field[@name='FPS_30']"
			[Register ("FPS_30")]
			public static global::OpenTok.Android.Publisher.CameraCaptureFrameRate Fps30 {
				// Same static-field read, under this constant's own name.
				get {
					const string __id = "FPS_30.Lcom/opentok/android/Publisher$CameraCaptureFrameRate;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.CameraCaptureFrameRate> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.CameraCaptureFrameRate']/field[@name='FPS_7']"
			[Register ("FPS_7")]
			public static global::OpenTok.Android.Publisher.CameraCaptureFrameRate Fps7 {
				// Same static-field read, under this constant's own name.
				get {
					const string __id = "FPS_7.Lcom/opentok/android/Publisher$CameraCaptureFrameRate;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.CameraCaptureFrameRate> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

			internal static new IntPtr class_ref {
				get {
					// JNI class handle for the nested Java enum.
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "We're initializing an unused static property.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "We're initializing an unused static property.")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				// Makes inherited helpers resolve members on the enum's Java class.
				get { return _members; }
			}

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "We're overriding to avoid initializing static properties.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "We're overriding to avoid initializing static properties.")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				// Class handle the runtime compares against when dispatching calls on this sealed
				// wrapper.
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "We're overriding to avoid initializing static properties.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "We're overriding to avoid initializing static properties.")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				// Managed type described by the enum's member table.
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Internal, so enum values are only obtained from Java (through the static properties,
			/// ValueOf or Values), never constructed in .NET.
			/// </summary>
			internal CameraCaptureFrameRate (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Member table for the frame-rate enum's Java class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Publisher$CameraCaptureFrameRate", typeof (CameraCaptureFrameRate));

// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.CameraCaptureFrameRate']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/opentok/android/Publisher$CameraCaptureFrameRate;", "")]
			public static unsafe global::OpenTok.Android.Publisher.CameraCaptureFrameRate? ValueOf (string? p0)
			{
				// The name is converted to a Java string and deleted in finally. Java's valueOf
				// throws for a name that matches no constant, and that exception surfaces in .NET.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					// Static call; the id carries both the method name and its full signature.
					var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/opentok/android/Publisher$CameraCaptureFrameRate;", __args);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.CameraCaptureFrameRate> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.CameraCaptureFrameRate']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/opentok/android/Publisher$CameraCaptureFrameRate;", "")]
			public static unsafe global::OpenTok.Android.Publisher.CameraCaptureFrameRate? [] Values ()
			{
				// Calls the Java values method, which returns an array of every constant.
				const string __id = "values.()[Lcom/opentok/android/Publisher$CameraCaptureFrameRate;";
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// GetArray takes ownership of the returned array reference and builds a managed
				// array with one wrapper per element.
				return (global::OpenTok.Android.Publisher.CameraCaptureFrameRate?[]?) global::Android.Runtime.JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::OpenTok.Android.Publisher.CameraCaptureFrameRate))!;
			}

		}

// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.CameraCaptureResolution']"
		[global::Android.Runtime.Register ("com/opentok/android/Publisher$CameraCaptureResolution", DoNotGenerateAcw=true)]
		public sealed class CameraCaptureResolution : global::Java.Lang.Enum
		{

// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.CameraCaptureResolution']/field[@name='HIGH']"
			[Register ("HIGH")]
			public static global::OpenTok.Android.Publisher.CameraCaptureResolution High {
				// Reads this Java enum constant freshly on each access and wraps it with ownership
				// of the local reference.
				get {
					const string __id = "HIGH.Lcom/opentok/android/Publisher$CameraCaptureResolution;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.CameraCaptureResolution> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.CameraCaptureResolution']/field[@name='HIGH_1080P']"
			[Register ("HIGH_1080P")]
			public static global::OpenTok.Android.Publisher.CameraCaptureResolution High1080p {
				// Same static-field read for another resolution constant.
				get {
					const string __id = "HIGH_1080P.Lcom/opentok/android/Publisher$CameraCaptureResolution;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.CameraCaptureResolution> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.CameraCaptureResolution']/field[@name='LOW']"
			[Register ("LOW")]
			public static global::OpenTok.Android.Publisher.CameraCaptureResolution Low {
				// Same static-field read, under this constant's own name.
				get {
					const string __id = "LOW.Lcom/opentok/android/Publisher$CameraCaptureResolution;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.CameraCaptureResolution> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.CameraCaptureResolution']/field[@name='MEDIUM']"
			[Register ("MEDIUM")]
			public static global::OpenTok.Android.Publisher.CameraCaptureResolution Medium {
				// Same static-field read, under this constant's own name.
				get {
					const string __id = "MEDIUM.Lcom/opentok/android/Publisher$CameraCaptureResolution;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.CameraCaptureResolution> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

			internal static new IntPtr class_ref {
				get {
					// JNI class handle for the resolution enum.
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "We're initializing an unused static property.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "We're initializing an unused static property.")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				// Points inherited helpers at the resolution enum's Java class.
				get { return _members; }
			}

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "We're overriding to avoid initializing static properties.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "We're overriding to avoid initializing static properties.")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				// Class handle the runtime compares against when dispatching calls on this sealed
				// wrapper.
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "We're overriding to avoid initializing static properties.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "We're overriding to avoid initializing static properties.")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				// Managed type that matches ThresholdClass.
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Internal, so values are only obtained from Java, never built in .NET.
			/// </summary>
			internal CameraCaptureResolution (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Member table for the resolution enum's Java class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Publisher$CameraCaptureResolution", typeof (CameraCaptureResolution));

// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.CameraCaptureResolution']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/opentok/android/Publisher$CameraCaptureResolution;", "")]
			public static unsafe global::OpenTok.Android.Publisher.CameraCaptureResolution? ValueOf (string? p0)
			{
				// Converts the name to a Java string, calls the static valueOf, and deletes the
				// string in finally.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/opentok/android/Publisher$CameraCaptureResolution;", __args);
					// The returned constant is wrapped with TransferLocalRef, so the wrapper owns
					// the reference.
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.CameraCaptureResolution> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='Publisher.CameraCaptureResolution']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/opentok/android/Publisher$CameraCaptureResolution;", "")]
			public static unsafe global::OpenTok.Android.Publisher.CameraCaptureResolution? [] Values ()
			{
				// Fetches every resolution constant from the Java values method.
				const string __id = "values.()[Lcom/opentok/android/Publisher$CameraCaptureResolution;";
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// Converts the Java array into a managed array and releases the array reference
				// through TransferLocalRef.
				return (global::OpenTok.Android.Publisher.CameraCaptureResolution?[]?) global::Android.Runtime.JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::OpenTok.Android.Publisher.CameraCaptureResolution))!;
			}

		}

// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/interface[@name='Publisher.CameraListener']"
		[global::Android.Runtime.Register ("com/opentok/android/Publisher$CameraListener", "", "OpenTok.Android.Publisher/ICameraListenerInvoker")]
		public interface ICameraListener : IJavaObject, IJavaPeerable
		{

// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/interface[@name='Publisher.CameraListener']/method[@name='onCameraChanged' and count(parameter)=2 and parameter[1][@type='com.opentok.android.Publisher'] and parameter[2][@type='int']]"
			[Register ("onCameraChanged", "(Lcom/opentok/android/Publisher;I)V", "GetOnCameraChanged_Lcom_opentok_android_Publisher_IHandler:OpenTok.Android.Publisher/ICameraListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnCameraChanged (global::OpenTok.Android.Publisher? publisher, int newCameraId);
// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/interface[@name='Publisher.CameraListener']/method[@name='onCameraError' and count(parameter)=2 and parameter[1][@type='com.opentok.android.Publisher'] and parameter[2][@type='com.opentok.android.OpentokError']]"
			[Register ("onCameraError", "(Lcom/opentok/android/Publisher;Lcom/opentok/android/OpentokError;)V", "GetOnCameraError_Lcom_opentok_android_Publisher_Lcom_opentok_android_OpentokError_Handler:OpenTok.Android.Publisher/ICameraListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnCameraError (global::OpenTok.Android.Publisher? publisher, global::OpenTok.Android.OpentokError? error);
		}

		/// <summary>
		/// Wraps a listener object implemented in Java, so .NET code can call it through
		/// ICameraListener. Calls go straight to Java methods looked up on the object's concrete
		/// class.
		/// </summary>
		[global::Android.Runtime.Register ("com/opentok/android/Publisher$CameraListener", DoNotGenerateAcw=true)]
		internal class ICameraListenerInvoker : global::Java.Lang.Object, ICameraListener {

			/// <summary>
			/// Member table for the listener interface type itself.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Publisher$CameraListener", typeof (ICameraListenerInvoker));

			static IntPtr java_class_ref {
				// Handle of the interface class. Validate uses it to check that a wrapped object
				// implements the interface.
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				// Returns the per-instance concrete class rather than the interface class, so
				// dispatch decisions use the object's real Java class.
				get { return class_ref; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				// Managed type described by this invoker's member table.
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Global reference to the wrapped object's concrete class. It is created in the
			/// constructor and released in Dispose.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Wraps a raw handle as ICameraListener, with the given ownership transfer.
			/// </summary>
			public static ICameraListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<ICameraListener> (handle, transfer);
			}

			/// <summary>
			/// Runs before the base constructor binds the handle. A handle that is not an instance
			/// of the listener interface is rejected with InvalidCastException, whose message names
			/// the actual Java class.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.Publisher.CameraListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				// Deletes the global class reference and zeroes the field, so a second Dispose
				// does not delete the same reference twice.
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				// Base cleanup runs after the class reference is released.
				base.Dispose (disposing);
			}

			/// <summary>
			/// Validate runs inside the base-constructor argument, so a handle of the wrong type
			/// never gets wrapped.
			/// </summary>
			public ICameraListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference, which is valid only in the current JNI
				// frame. It is promoted to a global reference so it can back class_ref and the
				// cached method IDs later, and the local reference is then deleted.
				IntPtr cls = JNIEnv.GetObjectClass (Handle);
				class_ref = JNIEnv.NewGlobalRef (cls);
				JNIEnv.DeleteLocalRef (cls);
			}

			static Delegate? cb_onCameraChanged_Lcom_opentok_android_Publisher_I;
#pragma warning disable 0169
			/// <summary>
			/// Creates and caches the delegate Java uses when a managed ICameraListener
			/// implementation receives onCameraChanged.
			/// </summary>
			static Delegate GetOnCameraChanged_Lcom_opentok_android_Publisher_IHandler ()
			{
				if (cb_onCameraChanged_Lcom_opentok_android_Publisher_I == null)
					cb_onCameraChanged_Lcom_opentok_android_Publisher_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int>) n_OnCameraChanged_Lcom_opentok_android_Publisher_I);
				return cb_onCameraChanged_Lcom_opentok_android_Publisher_I;
			}

			/// <summary>
			/// Recovers the managed listener and publisher from their handles without taking
			/// ownership, then calls the interface method. The publisher may arrive as null.
			/// </summary>
			static void n_OnCameraChanged_Lcom_opentok_android_Publisher_I (IntPtr jnienv, IntPtr native__this, IntPtr native_publisher, int newCameraId)
			{
				global::OpenTok.Android.Publisher.ICameraListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.ICameraListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Publisher? publisher = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher> (native_publisher, JniHandleOwnership.DoNotTransfer);
				__this.OnCameraChanged (publisher, newCameraId);
			}
#pragma warning restore 0169

			/// <summary>
			/// Method ID for onCameraChanged, looked up lazily on class_ref on first use and reused
			/// afterwards.
			/// </summary>
			IntPtr id_onCameraChanged_Lcom_opentok_android_Publisher_I;
			public unsafe void OnCameraChanged (global::OpenTok.Android.Publisher? publisher, int newCameraId)
			{
				if (id_onCameraChanged_Lcom_opentok_android_Publisher_I == IntPtr.Zero)
					id_onCameraChanged_Lcom_opentok_android_Publisher_I = JNIEnv.GetMethodID (class_ref, "onCameraChanged", "(Lcom/opentok/android/Publisher;I)V");
				// JValue buffer for the two JNI arguments: the publisher's handle (or null), then
				// the int camera id.
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue ((publisher == null) ? IntPtr.Zero : ((global::Java.Lang.Object) publisher).Handle);
				__args [1] = new JValue (newCameraId);
				// Invokes the Java method on the wrapped object directly through its handle.
				JNIEnv.CallVoidMethod (Handle, id_onCameraChanged_Lcom_opentok_android_Publisher_I, __args);
			}

			/// <summary>
			/// Cached delegate for the error callback on managed listener implementations.
			/// </summary>
			static Delegate? cb_onCameraError_Lcom_opentok_android_Publisher_Lcom_opentok_android_OpentokError_;
#pragma warning disable 0169
			/// <summary>
			/// Creates and caches the delegate for onCameraError.
			/// </summary>
			static Delegate GetOnCameraError_Lcom_opentok_android_Publisher_Lcom_opentok_android_OpentokError_Handler ()
			{
				if (cb_onCameraError_Lcom_opentok_android_Publisher_Lcom_opentok_android_OpentokError_ == null)
					cb_onCameraError_Lcom_opentok_android_Publisher_Lcom_opentok_android_OpentokError_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnCameraError_Lcom_opentok_android_Publisher_Lcom_opentok_android_OpentokError_);
				return cb_onCameraError_Lcom_opentok_android_Publisher_Lcom_opentok_android_OpentokError_;
			}

			/// <summary>
			/// Wraps the publisher and error handles as nullable managed objects, without taking
			/// ownership, before dispatching.
			/// </summary>
			static void n_OnCameraError_Lcom_opentok_android_Publisher_Lcom_opentok_android_OpentokError_ (IntPtr jnienv, IntPtr native__this, IntPtr native_publisher, IntPtr native_error)
			{
				global::OpenTok.Android.Publisher.ICameraListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher.ICameraListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Publisher? publisher = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Publisher> (native_publisher, JniHandleOwnership.DoNotTransfer);
				global::OpenTok.Android.OpentokError? error = global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError> (native_error, JniHandleOwnership.DoNotTransfer);
				__this.OnCameraError (publisher, error);
			}
#pragma warning restore 0169

			/// <summary>
			/// Cached method ID for onCameraError, resolved on first call.
			/// </summary>
			IntPtr id_onCameraError_Lcom_opentok_android_Publisher_Lcom_opentok_android_OpentokError_;
			public unsafe void OnCameraError (global::OpenTok.Android.Publisher? publisher, global::OpenTok.Android.OpentokError? error)
			{
				// The lookup goes against the concrete class held in class_ref, not the interface
				// class.
				if (id_onCameraError_Lcom_opentok_android_Publisher_Lcom_opentok_android_OpentokError_ == IntPtr.Zero)
					id_onCameraError_Lcom_opentok_android_Publisher_Lcom_opentok_android_OpentokError_ = JNIEnv.GetMethodID (class_ref, "onCameraError", "(Lcom/opentok/android/Publisher;Lcom/opentok/android/OpentokError;)V");
				JValue* __args = stackalloc JValue [2];
				// Each object argument is sent as its handle, or as a null reference when null.
				__args [0] = new JValue ((publisher == null) ? IntPtr.Zero : ((global::Java.Lang.Object) publisher).Handle);
				__args [1] = new JValue ((error == null) ? IntPtr.Zero : ((global::Java.Lang.Object) error).Handle);
				// Calls the Java onCameraError on the wrapped listener object.
				JNIEnv.CallVoidMethod (Handle, id_onCameraError_Lcom_opentok_android_Publisher_Lcom_opentok_android_OpentokError_, __args);
			}

		}

		/// <summary>
		/// Carries the two values of a camera-change callback to CameraChanged handlers. Both are
		/// fixed at construction.
		/// </summary>
		public class CameraChangedEventArgs : global::System.EventArgs
		{
			/// <summary>
			/// Java may deliver a null publisher; it is stored as given, without checking.
			/// </summary>
			private Publisher publisher;
			private int newCameraId;

			public CameraChangedEventArgs (Publisher publisher, int newCameraId)
			{
				this.publisher = publisher;
				this.newCameraId = newCameraId;
			}

			public Publisher Publisher {
				get { return publisher; }
			}

			/// <summary>
			/// Integer camera id exactly as Java reported it.
			/// </summary>
			public int NewCameraId {
				get { return newCameraId; }
			}
		}

		/// <summary>
		/// Carries the publisher and error from an error callback to CameraError handlers. Both are
		/// fixed at construction.
		/// </summary>
		public class CameraErrorEventArgs : global::System.EventArgs
		{
			private Publisher publisher;
			/// <summary>
			/// Stored as delivered, so it can be null if Java passed a null error.
			/// </summary>
			private OpentokError error;

			public CameraErrorEventArgs (Publisher publisher, OpentokError error)
			{
				this.publisher = publisher;
				this.error = error;
			}

			public Publisher Publisher {
				get { return publisher; }
			}

			public OpentokError Error {
				get { return error; }
			}
		}

		/// <summary>
		/// Managed object with a Java counterpart registered under the class name in this
		/// attribute, installed as the Java camera listener. Java calls into it and it raises the
		/// two .NET event delegates.
		/// </summary>
		[global::Android.Runtime.Register ("mono/com/opentok/android/Publisher_CameraListenerImplementor")]
		internal sealed class ICameraListenerImplementor : global::Java.Lang.Object, ICameraListener {
			/// <summary>
			/// The object reported as sender to handlers, set to the Publisher that created this
			/// implementor. It is separate from the publisher argument Java supplies on each
			/// callback.
			/// </summary>
			object sender;

			public unsafe ICameraListenerImplementor (object sender) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// If Java already bound a handle, the constructor returns before assigning sender,
				// so handlers would then see a null sender.
				if (Handle != IntPtr.Zero)
					return;

				const string __id = "()V";
				// Creates the Java counterpart through its no-argument constructor, binding it to
				// this wrapper between the two creation steps.
				var __r = JniPeerMembers.InstanceMethods.StartCreateInstance (__id, GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				JniPeerMembers.InstanceMethods.FinishCreateInstance (__id, this, null);
				this.sender = sender;
			}

#pragma warning disable 0649
			public EventHandler<CameraChangedEventArgs>? OnCameraChangedHandler;
#pragma warning restore 0649

			public void OnCameraChanged (global::OpenTok.Android.Publisher? publisher, int newCameraId)
			{
				// The chain is copied to a local first, so a handler removed between the null
				// check and the call cannot cause a null invocation.
				var __h = OnCameraChangedHandler;
				if (__h != null)
					__h (sender, new CameraChangedEventArgs (publisher!, newCameraId));
			}

#pragma warning disable 0649
			/// <summary>
			/// Delegate chain for CameraError, combined through that event's accessors.
			/// </summary>
			public EventHandler<CameraErrorEventArgs>? OnCameraErrorHandler;
#pragma warning restore 0649

			public void OnCameraError (global::OpenTok.Android.Publisher? publisher, global::OpenTok.Android.OpentokError? error)
			{
				// Same copy-then-check pattern as the change callback.
				var __h = OnCameraErrorHandler;
				if (__h != null)
					__h (sender, new CameraErrorEventArgs (publisher!, error!));
			}

			/// <summary>
			/// EventHelper calls this after a handler is removed. It returns true only when both
			/// handler chains are null, and that is the signal for the event remove accessors to
			/// detach the Java listener.
			/// </summary>
			internal static bool __IsEmpty (ICameraListenerImplementor value)
			{
				return value.OnCameraChangedHandler == null && value.OnCameraErrorHandler == null;
			}
		}
	}
}
