/*
 * Bridges the Java publisher API into .NET through JNI. Each invoker class wraps a Java object
 * that implements one listener or transformer interface. It checks the handle, holds a global
 * reference to the object's Java class, and calls Java methods through method IDs it looks up on
 * first use. Its static n_ methods turn incoming Java calls into managed interface calls.
 * IMuteListenerImplementor works the other way: it creates a Java peer whose forced-mute callback
 * raises a managed EventHandler carrying MuteEventArgs. PublisherAudioStats reads and writes the
 * fields of a Java stats object on every property access, and PublisherKitVideoType exposes the
 * Java enum's constants, valueOf and values, all through each type's static _members table keyed
 * by Java class name.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android {
	/// <summary>
	/// <para>A publisher is a Stream that is sending audio and video to the OpenTok session. Calling the PublisherKit constructor creates a <c>PublisherKit</c> object (and a publisher). Calling publish() sends audio and video from your device to the OpenTok session.</para>
	/// </summary>
	/// <eiafmt>
	/// <para>A publisher is a Stream that is sending audio and video to the OpenTok session. Calling the PublisherKit constructor creates a PublisherKit object (and a publisher). Calling publish() sends audio and video from your device to the OpenTok session.</para>
	/// </eiafmt>
	public partial class PublisherKit : global::Java.Lang.Object, global::Java.Util.IObserver {
		/// <summary>
		/// <para>Defines an interface for custom video transformer in cooperation with PublisherKit.setTransformers().</para>
		/// </summary>
		/// <eiafmt>
		/// <para>Defines an interface for custom video transformer in cooperation with PublisherKit.setTransformers().</para>
		/// </eiafmt>
		internal partial class ICustomVideoTransformerInvoker : global::Java.Lang.Object, global::OpenTok.Android.PublisherKit.ICustomVideoTransformer {
	
			/// <summary>
			/// Member lookup table for the Java CustomVideoTransformer interface, tied to this
			/// invoker's managed type; access to Java members by name from this class goes through
			/// it.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/opentok/android/PublisherKit$CustomVideoTransformer", typeof (ICustomVideoTransformerInvoker));
	
			/// <summary>
			/// Runs before the base constructor takes the handle, so a Java object that does not
			/// implement the interface is rejected with InvalidCastException instead of being
			/// wrapped; the message names the object's real Java class.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.PublisherKit.CustomVideoTransformer"));
				return handle;
			}
	
			/// <summary>
			/// Releases the global class reference taken in the constructor, then defers to the
			/// base Dispose for the object handle itself.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				// Zeroing the field means a second Dispose call skips DeleteGlobalRef rather than
				// freeing the same global reference twice.
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}
	
			/// <summary>
			/// Wraps a Java object handed over from Java; transfer decides whether this wrapper
			/// takes over the caller's reference to it.
			/// </summary>
			public ICustomVideoTransformerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference, which is only valid until the current
				// native call returns, so it is promoted to a global reference for later method
				// lookups.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				// The local reference is freed at once, since the global one now keeps the class
				// alive and JNI local reference slots are limited.
				JNIEnv.DeleteLocalRef (local_ref);
			}
	
#pragma warning disable 0169
			/// <summary>
			/// Builds the delegate that native code calls for onTransform on first request and
			/// keeps it in a static field, so every later request reuses that one delegate and it
			/// stays reachable while native code may call it.
			/// </summary>
			static Delegate? GetOnTransform_Lcom_opentok_android_BaseVideoRenderer_Frame_Handler ()
			{
				if (cb_onTransform_Lcom_opentok_android_BaseVideoRenderer_Frame_ == null)
					cb_onTransform_Lcom_opentok_android_BaseVideoRenderer_Frame_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnTransform_Lcom_opentok_android_BaseVideoRenderer_Frame_);
				return cb_onTransform_Lcom_opentok_android_BaseVideoRenderer_Frame_;
			}
	
			/// <summary>
			/// Entry point when Java calls onTransform on a managed implementation. Both handles
			/// belong to the JNI caller, so they are wrapped with DoNotTransfer and left for JNI to
			/// release.
			/// </summary>
			static void n_OnTransform_Lcom_opentok_android_BaseVideoRenderer_Frame_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				// Resolves the managed object that stands behind the Java receiver and views it as
				// the transformer interface.
				global::OpenTok.Android.PublisherKit.ICustomVideoTransformer? __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.ICustomVideoTransformer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)! as global::OpenTok.Android.PublisherKit.ICustomVideoTransformer;
				// The frame handle is turned into its managed peer; a Java null becomes a null
				// reference here.
				global::OpenTok.Android.BaseVideoRenderer.Frame? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoRenderer.Frame> (native_p0, JniHandleOwnership.DoNotTransfer)!;
				__this!.OnTransform (p0!);
			}
#pragma warning restore 0169
	
			/// <summary>
			/// Forwards a managed call to the wrapped Java object's onTransform, passing the
			/// frame's handle.
			/// </summary>
			public unsafe void OnTransform (global::OpenTok.Android.BaseVideoRenderer.Frame? p0)
			{
				// The method ID is looked up once against the held class reference and cached in a
				// field; zero means it has not been resolved yet.
				if (id_onTransform_Lcom_opentok_android_BaseVideoRenderer_Frame_ == IntPtr.Zero)
					id_onTransform_Lcom_opentok_android_BaseVideoRenderer_Frame_ = JNIEnv.GetMethodID (class_ref, "onTransform", "(Lcom/opentok/android/BaseVideoRenderer$Frame;)V");
				// One JValue per Java parameter, allocated on the stack and valid only for this
				// call.
				JValue* __args = stackalloc JValue [1];
				// A null frame reaches Java as a null reference (IntPtr.Zero) instead of causing a
				// managed exception.
				__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onTransform_Lcom_opentok_android_BaseVideoRenderer_Frame_, __args);
			}
	
		}
	
		/// <summary>
		/// <para>Defines the MuteListener interface, which is implemented in order to receive forced mute events asynchronously.</para>
		/// </summary>
		/// <eiafmt>
		/// <para>Defines the MuteListener interface, which is implemented in order to receive forced mute events asynchronously.</para>
		/// </eiafmt>
		[global::Android.Runtime.Register ("com/opentok/android/PublisherKit$MuteListener", DoNotGenerateAcw=true)]
		internal class IMuteListenerInvoker : global::Java.Lang.Object, global::OpenTok.Android.PublisherKit.IMuteListener {
	
			/// <summary>
			/// Member lookup table for the Java MuteListener interface; java_class_ref below reads
			/// the interface's class handle from it.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/opentok/android/PublisherKit$MuteListener", typeof (IMuteListenerInvoker));
	
			/// <summary>
			/// Class handle of the interface itself, used by Validate for the instance check; it
			/// differs from class_ref, which is the class of the wrapped object.
			/// </summary>
			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}
	
			/// <summary>
			/// Hidden from the debugger and editor completion; the binding runtime reads this table
			/// for member access on this object.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}
	
			/// <summary>
			/// The runtime uses ThresholdClass and ThresholdType as the Java class and managed type
			/// this wrapper binds when it picks between virtual and non-virtual Java calls; here
			/// the class is the concrete class of the wrapped object.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}
	
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}
	
			/// <summary>
			/// Global reference to the wrapped object's Java class, set in the constructor,
			/// released in Dispose and zero afterwards.
			/// </summary>
			IntPtr class_ref;
	
			/// <summary>
			/// Returns the managed object for a Java handle, reusing an existing wrapper when the
			/// runtime already has one; transfer says whether the caller's reference is consumed.
			/// </summary>
			public static new PublisherKit.IMuteListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<PublisherKit.IMuteListener> (handle, transfer);
			}
	
			/// <summary>
			/// Rejects with InvalidCastException any handle whose object is not an instance of the
			/// Java MuteListener interface, before the base constructor runs.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.PublisherKit.MuteListener"));
				return handle;
			}
	
			/// <summary>
			/// Frees the class reference held for method lookups; zeroing it keeps a repeated
			/// Dispose from deleting it again.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}
	
			/// <summary>
			/// Same setup as the other invokers: check the handle, then keep a global reference to
			/// the object's class and drop the local one.
			/// </summary>
			public IMuteListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}
	
			/// <summary>
			/// Cached onMuteForced delegate, null until the handler getter below first runs.
			/// </summary>
			static Delegate? cb_onMuteForced_Lcom_opentok_android_PublisherKit_;
#pragma warning disable 0169
			/// <summary>
			/// Creates the native-callable delegate once and returns the cached one afterwards,
			/// keeping it alive while Java may call it.
			/// </summary>
			static Delegate? GetOnMuteForced_Lcom_opentok_android_PublisherKit_Handler ()
			{
				if (cb_onMuteForced_Lcom_opentok_android_PublisherKit_ == null)
					cb_onMuteForced_Lcom_opentok_android_PublisherKit_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnMuteForced_Lcom_opentok_android_PublisherKit_);
				return cb_onMuteForced_Lcom_opentok_android_PublisherKit_;
			}
	
			/// <summary>
			/// Java calls this when a forced mute arrives. It finds the managed listener behind
			/// native__this and the managed PublisherKit for the argument, then calls OnMuteForced
			/// on the listener; neither handle is consumed.
			/// </summary>
			static void n_OnMuteForced_Lcom_opentok_android_PublisherKit_ (IntPtr jnienv, IntPtr native__this, IntPtr native_publisher)
			{
				global::OpenTok.Android.PublisherKit.IMuteListener? __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IMuteListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)! as global::OpenTok.Android.PublisherKit.IMuteListener;
				global::OpenTok.Android.PublisherKit? publisher = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (native_publisher, JniHandleOwnership.DoNotTransfer)!;
				__this!.OnMuteForced (publisher!);
			}
#pragma warning restore 0169
	
			/// <summary>
			/// Java method ID for onMuteForced, resolved on first use against class_ref and reused
			/// afterwards; zero means not looked up yet.
			/// </summary>
			IntPtr id_onMuteForced_Lcom_opentok_android_PublisherKit_;
			/// <summary>
			/// Calls onMuteForced on the wrapped Java listener, passing the publisher's handle, or
			/// a Java null when publisher is null.
			/// </summary>
			public unsafe void OnMuteForced (global::OpenTok.Android.PublisherKit? publisher)
			{
				if (id_onMuteForced_Lcom_opentok_android_PublisherKit_ == IntPtr.Zero)
					id_onMuteForced_Lcom_opentok_android_PublisherKit_ = JNIEnv.GetMethodID (class_ref, "onMuteForced", "(Lcom/opentok/android/PublisherKit;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (publisher == null ? IntPtr.Zero : ((global::Java.Lang.Object) publisher).Handle);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onMuteForced_Lcom_opentok_android_PublisherKit_, __args);
			}
	
		}
	
		/// <summary>
		/// <para>Provides data for the <see cref="M:OpenTok.Android.PublisherKit.MuteListener.OnMuteForced(OpenTok.Android.PublisherKit)" /> event.</para>
		/// </summary>
		/// <remarks>
		/// <para>Provides data for the <see cref="M:Com.Opentok.Android.PublisherKit.MuteListener.OnMuteForced(Com.Opentok.Android.PublisherKit)" /> event.</para>
		/// </remarks>
		public class MuteEventArgs : global::System.EventArgs {
	
			/// <summary>
			/// The publisher whose audio was force-muted; set once in the constructor and only read
			/// afterwards.
			/// </summary>
			PublisherKit publisher;
	
			/// <summary>
			/// Stores publisher as given; the constructor makes no null check.
			/// </summary>
			public MuteEventArgs (PublisherKit publisher)
			{
				this.publisher = publisher;
			}
	
			/// <summary>
			/// Read-only, so the publisher stays the one passed at construction.
			/// </summary>
			public PublisherKit Publisher {
				get { return publisher; }
			}
		}
	
		/// <summary>
		/// <para>Defines the MuteListener interface, which is implemented in order to receive forced mute events asynchronously.</para>
		/// </summary>
		/// <eiafmt>
		/// <para>Defines the MuteListener interface, which is implemented in order to receive forced mute events asynchronously.</para>
		/// </eiafmt>
		[global::Android.Runtime.Register ("mono/com/opentok/android/PublisherKit_MuteListenerImplementor")]
			internal sealed class IMuteListenerImplementor : global::Java.Lang.Object, IMuteListener {
				/// <summary>
				/// Object passed as the sender argument when Handler is invoked.
				/// </summary>
				object sender;
		
				/// <summary>
				/// Managed subscribers for the forced-mute event; a null value means none remain,
				/// which __IsEmpty reports.
				/// </summary>
				public EventHandler<MuteEventArgs>? Handler;
		
				/// <summary>
				/// Starts with no Java object (handle 0). If the handle is already set when the
				/// body runs, the object is already bound to a Java instance and nothing more is
				/// created; otherwise a new Java instance of the registered class is made with its
				/// no-argument constructor.
				/// </summary>
				public unsafe IMuteListenerImplementor (object sender) : base (
						(global::System.IntPtr) 0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
				{
					if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero)
						return;
		
					// Allocates the Java object for this peer's registered Java class, using the
					// no-argument constructor signature ()V.
					var __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", ((global::Java.Lang.Object) this).GetType (), null);
					// TransferLocalRef hands ownership of the local reference from
					// StartCreateInstance to this object.
					SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
					// Runs the Java constructor now that the managed side is bound to the handle,
					// so Java-side calls during construction can find this peer.
					JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
					this.sender = sender;
				}
		
				/// <summary>
				/// Called when Java reports a forced mute. Handler is read into a local first, so a
				/// subscriber removed between the null check and the call cannot lead to a
				/// NullReferenceException; with no subscribers the event is dropped.
				/// </summary>
				public void OnMuteForced (global::OpenTok.Android.PublisherKit? publisher)
				{
					var __h = Handler;
					// A new MuteEventArgs is made for each event, wrapping the publisher exactly
					// as Java passed it.
					if (__h != null)
						__h (sender, new MuteEventArgs (publisher!));
				}
		
				/// <summary>
				/// True when Handler has no subscribers left.
				/// </summary>
				internal static bool __IsEmpty (IMuteListenerImplementor value)
				{
					return value.Handler == null;
				}
			}
		
	
	/// <summary>
	/// <para>Defines vonage publisher audio status.</para>
	/// </summary>
	/// <eiafmt>
	/// <para>Defines vonage publisher audio status.</para>
	/// </eiafmt>
	[global::Android.Runtime.Register ("com/opentok/android/PublisherKit$PublisherAudioStats", DoNotGenerateAcw=true)]
	public class PublisherAudioStats : global::Java.Lang.Object {
		/// <summary>
		/// <para>The cumulative total number of audio bytes sent for this stream.</para>
		/// </summary>
		/// <eiafmt>
		/// <para>The cumulative total number of audio bytes sent for this stream.</para>
		/// </eiafmt>
		[global::Android.Runtime.Register ("audioBytesSent")]
		public long AudioBytesSent {
			// Each read fetches the Java long field audioBytesSent (JNI signature J) from the
			// wrapped object; nothing is cached here, so two reads can differ if the Java field
			// changes in between.
			get {
				long __v = _members.InstanceFields.GetInt64Value ("audioBytesSent.J", this);
				return __v;
			}
			// Writes straight into the Java field, so Java code reading the same object sees the
			// new value.
			set {
				_members.InstanceFields.SetValue ("audioBytesSent.J", this, value);
			}
		}
	
		/// <summary>
		/// <para>The cumulative total of audio packets lost for this stream.</para>
		/// </summary>
		/// <remarks>
		/// <para>The cumulative total of audio packets lost for this stream.</para>
		/// </remarks>
		[global::Android.Runtime.Register ("audioPacketsLost")]
		public long AudioPacketsLost {
			// Same direct field access as AudioBytesSent, on the long field audioPacketsLost.
			get {
				long __v = _members.InstanceFields.GetInt64Value ("audioPacketsLost.J", this);
				return __v;
			}
			set {
				_members.InstanceFields.SetValue ("audioPacketsLost.J", this, value);
			}
		}
	
		/// <summary>
		/// <para>The cumulative total number of audio packets sent for this stream.</para>
		/// </summary>
		/// <eiafmt>
		/// <para>The cumulative total number of audio packets sent for this stream.</para>
		/// </eiafmt>
		[global::Android.Runtime.Register ("audioPacketsSent")]
		public long AudioPacketsSent {
			// Same direct field access, on the long field audioPacketsSent.
			get {
				long __v = _members.InstanceFields.GetInt64Value ("audioPacketsSent.J", this);
				return __v;
			}
			set {
				_members.InstanceFields.SetValue ("audioPacketsSent.J", this, value);
			}
		}
	
		/// <summary>
		/// <para>Get connectionId.</para>
		/// </summary>
		/// <eiafmt>
		/// <para>Get connectionId.</para>
		/// </eiafmt>
		[global::Android.Runtime.Register ("connectionId")]
		public unsafe string? ConnectionId {
			// Reads the Java String field connectionId. The local reference from GetObjectValue is
			// handed to GetString with TransferLocalRef, which converts it to a .NET string and
			// frees the reference.
			get {
				return JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("connectionId.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				// Creates a Java string from value as a local reference, which this setter owns.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("connectionId.Ljava/lang/String;", this, new JniObjectReference (native_value));
				} finally {
					// The field keeps its own reference to the string, so the local one is deleted
					// in finally whether or not SetValue throws.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
	
		/// <summary>
		/// Handle of the Java PublisherAudioStats class, read from _members on each access.
		/// </summary>
		internal static global::System.IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
	
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Roslynator", "RCS1158:Static member in generic type should use a type parameter.", Justification="Designer")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
	
		/// <summary>
		/// Both thresholds name the Java stats class and this managed type, which the runtime uses
		/// to decide how calls on this object are dispatched.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Roslynator", "RCS1158:Static member in generic type should use a type parameter.", Justification="Designer")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}
	
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Roslynator", "RCS1158:Static member in generic type should use a type parameter.", Justification="Designer")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
	
		/// <summary>
		/// Only this constructor is declared, and it wraps a Java stats object that already exists;
		/// transfer decides whether the wrapper takes over the caller's reference.
		/// </summary>
		protected PublisherAudioStats (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	
		/// <summary>
		/// <para>The Unix timestamp (in ms) when the stream transmission started (measured according to the client's clock).</para>
		/// </summary>
		/// <eiafmt>
		/// <para>The Unix timestamp (in ms) when the stream transmission started (measured according to the client's clock).</para>
		/// </eiafmt>
		[global::Android.Runtime.Register ("startTime")]
		public double StartTime {
			// Reads the Java double field startTime (JNI signature D) directly; a double holds
			// whole millisecond counts exactly up to 2^53, far past present epoch values.
			get {
				double __v = _members.InstanceFields.GetDoubleValue ("startTime.D", this);
				return __v;
			}
			// Overwrites the Java field; nothing on the managed side checks the value.
			set {
				_members.InstanceFields.SetValue ("startTime.D", this, value);
			}
		}
	
		/// <summary>
		/// <para>Get subscriberId.</para>
		/// </summary>
		/// <eiafmt>
		/// <para>Get subscriberId.</para>
		/// </eiafmt>
		[global::Android.Runtime.Register ("subscriberId")]
		public unsafe string? SubscriberId {
			// Same string handling as ConnectionId, on the field subscriberId: the getter frees
			// the local reference through GetString, and the setter frees its own in finally.
			get {
				return JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("subscriberId.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue ("subscriberId.Ljava/lang/String;", this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
	
		/// <summary>
		/// <para>The Unix timestamp (in ms) corresponding to the timepoint when the data was collected.</para>
		/// </summary>
		/// <eiafmt>
		/// <para>The Unix timestamp (in ms) corresponding to the timepoint when the data was collected.</para>
		/// </eiafmt>
		[global::Android.Runtime.Register ("timeStamp")]
		public double TimeStamp {
			// Reads the Java double field timeStamp on every access, with no managed copy.
			get {
				double __v = _members.InstanceFields.GetDoubleValue ("timeStamp.D", this);
				return __v;
			}
			set {
				_members.InstanceFields.SetValue ("timeStamp.D", this, value);
			}
		}
	
		/// <summary>
		/// Field and method lookup table for the Java stats class. Static field initializers run
		/// before any static member is used, so the properties above can rely on it.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/opentok/android/PublisherKit$PublisherAudioStats", typeof (PublisherAudioStats));
	}
	
	/// <summary>
	/// <para>An enumerated type of publisher types.</para>
	/// </summary>
	/// <eiafmt>
	/// <para>An enumerated type of publisher types.</para>
	/// </eiafmt>
	[global::Android.Runtime.Register ("com/opentok/android/PublisherKit$PublisherKitVideoType", DoNotGenerateAcw=true)]
	public sealed class PublisherKitVideoType : global::Java.Lang.Enum {
	
		/// <summary>
		/// Each read fetches the enum constant from its Java static field and returns its managed
		/// peer; TransferLocalRef lets GetObject release the local reference.
		/// </summary>
		[global::Android.Runtime.Register ("PublisherKitVideoTypeCamera")]
		public static global::OpenTok.Android.PublisherKit.PublisherKitVideoType? PublisherKitVideoTypeCamera {
			get {
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.PublisherKitVideoType> (_members.StaticFields.GetObjectValue ("PublisherKitVideoTypeCamera.Lcom/opentok/android/PublisherKit$PublisherKitVideoType;").Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}
	
		/// <summary>
		/// Same lookup as PublisherKitVideoTypeCamera, for the static field
		/// PublisherKitVideoTypeScreen.
		/// </summary>
		[global::Android.Runtime.Register ("PublisherKitVideoTypeScreen")]
		public static global::OpenTok.Android.PublisherKit.PublisherKitVideoType? PublisherKitVideoTypeScreen {
			get {
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.PublisherKitVideoType> (_members.StaticFields.GetObjectValue ("PublisherKitVideoTypeScreen.Lcom/opentok/android/PublisherKit$PublisherKitVideoType;").Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}
	
		/// <summary>
		/// new hides the class_ref inherited from Java.Lang.Enum, so this type reports its own Java
		/// enum class.
		/// </summary>
		internal new static global::System.IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
	
		/// <summary>
		/// Lookup table the runtime uses for member access on enum constants of this type.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Roslynator", "RCS1158:Static member in generic type should use a type parameter.", Justification="Designer")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
	
		/// <summary>
		/// Both thresholds name the Java enum class and this managed type.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Roslynator", "RCS1158:Static member in generic type should use a type parameter.", Justification="Designer")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}
	
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Roslynator", "RCS1158:Static member in generic type should use a type parameter.", Justification="Designer")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
	
		/// <summary>
		/// Internal, so code outside this assembly cannot create constants; wrappers exist only for
		/// Java enum objects.
		/// </summary>
		internal PublisherKitVideoType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	
		/// <summary>
		/// <para>Obtain publisher video type.</para>
		/// </summary>
		/// <eiafmt>
		/// <para>Obtain publisher video type.</para>
		/// </eiafmt>
		public unsafe int VideoType {
			// Calls Java getVideoType on this constant with virtual dispatch, so a constant whose
			// Java class overrides the method answers with its own integer.
			[global::Android.Runtime.Register ("getVideoType", "()I", "")] get {
				int __rm = _members.InstanceMethods.InvokeAbstractInt32Method ("getVideoType.()I", this, null);
				return __rm;
			}
		}
	
		/// <summary>
		/// Looks up a constant by its Java name through the enum's static valueOf. For example,
		/// ValueOf("PublisherKitVideoTypeScreen") gives the same Java object as the
		/// PublisherKitVideoTypeScreen property. Java's valueOf throws for a name that matches no
		/// constant.
		/// </summary>
		[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/opentok/android/PublisherKit$PublisherKitVideoType;", "")]
		public static unsafe global::OpenTok.Android.PublisherKit.PublisherKitVideoType? ValueOf (string? p0)
		{
			// The Java string argument is a local reference owned here, so it is freed in finally
			// after the call, even when valueOf throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// The static method is looked up by name and signature through _members, so no
				// method ID is kept in this class.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/opentok/android/PublisherKit$PublisherKitVideoType;", __args);
				// TransferLocalRef lets GetObject release the returned local reference once the
				// managed peer is found.
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.PublisherKitVideoType> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}
	
		/// <summary>
		/// Calls Java values(), which returns a new array of all constants in declaration order on
		/// each call.
		/// </summary>
		[global::Android.Runtime.Register ("values", "()[Lcom/opentok/android/PublisherKit$PublisherKitVideoType;", "")]
		public static unsafe global::OpenTok.Android.PublisherKit.PublisherKitVideoType? []? Values ()
		{
			// The Java array is converted to a managed array of peers, and TransferLocalRef frees
			// the Java array reference afterwards.
			return (global::OpenTok.Android.PublisherKit.PublisherKitVideoType? []?)JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/opentok/android/PublisherKit$PublisherKitVideoType;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::OpenTok.Android.PublisherKit.PublisherKitVideoType));
		}
	
		/// <summary>
		/// Lookup table for the Java enum class, used by every static and instance member above.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/opentok/android/PublisherKit$PublisherKitVideoType", typeof (PublisherKitVideoType));
	}
	
		/// <summary>
		/// <para>Defines the PublisherListener interface, which is implemented in order to receive publisher-related events.</para>
		/// </summary>
		/// <eiafmt>
		/// <para>Defines the PublisherListener interface, which is implemented in order to receive publisher-related events.</para>
		/// <para>The <see cref="OpenTok.Android.PublisherKit" /> class has a constructor that takes a PublisherListener object as a parameter. All of the <c>PublisherListener</c> methods are called with a reference to the <c>PublisherKit</c> object that dispatches the event.</para>
		/// </eiafmt>
		[global::Android.Runtime.Register ("com/opentok/android/PublisherKit$PublisherListener", DoNotGenerateAcw=true)]
		internal class IPublisherListenerInvoker : global::Java.Lang.Object, global::OpenTok.Android.PublisherKit.IPublisherListener {
	
			/// <summary>
			/// Lookup table for the Java PublisherListener interface. This invoker carries three
			/// callbacks, onError, onStreamCreated and onStreamDestroyed, each built like
			/// MuteListener's single one.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/opentok/android/PublisherKit$PublisherListener", typeof (IPublisherListenerInvoker));
	
			/// <summary>
			/// Class handle of the listener interface, used by Validate for the instance check.
			/// </summary>
			static IntPtr java_class_ref {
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
				get { return class_ref; }
			}
	
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}
	
			/// <summary>
			/// Global reference to the wrapped listener's Java class. Method IDs are resolved
			/// against it, and Dispose releases it.
			/// </summary>
			IntPtr class_ref;
	
			public static new PublisherKit.IPublisherListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<PublisherKit.IPublisherListener> (handle, transfer);
			}
	
			/// <summary>
			/// Throws InvalidCastException for any Java object that does not implement
			/// PublisherListener, before the base constructor binds the handle.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.PublisherKit.PublisherListener"));
				return handle;
			}
	
			/// <summary>
			/// Frees the global class reference and zeroes it, so a repeated Dispose does not free
			/// it twice.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}
	
			/// <summary>
			/// Checks the handle, then keeps a global reference to the object's class for the three
			/// method lookups below and frees the local one.
			/// </summary>
			public IPublisherListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}
	
			/// <summary>
			/// Cached onError delegate, created by the handler getter below on first request.
			/// </summary>
			static Delegate? cb_onError_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_OpentokError_;
#pragma warning disable 0169
			/// <summary>
			/// Creates the delegate once; the static field keeps it reachable for native callers.
			/// </summary>
			static Delegate? GetOnError_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_OpentokError_Handler ()
			{
				if (cb_onError_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_OpentokError_ == null)
					cb_onError_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_OpentokError_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnError_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_OpentokError_);
				return cb_onError_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_OpentokError_;
			}
	
			/// <summary>
			/// Java's onError arrives here. The listener, the publisher and the error are each
			/// resolved to managed objects without taking over Java's references, then passed to
			/// the managed OnError.
			/// </summary>
			static void n_OnError_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_OpentokError_ (IntPtr jnienv, IntPtr native__this, IntPtr native_publisher, IntPtr native_error)
			{
				global::OpenTok.Android.PublisherKit.IPublisherListener? __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IPublisherListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)! as global::OpenTok.Android.PublisherKit.IPublisherListener;
				global::OpenTok.Android.PublisherKit? publisher = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (native_publisher, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.OpentokError? error = global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError> (native_error, JniHandleOwnership.DoNotTransfer)!;
				__this!.OnError (publisher!, error!);
			}
#pragma warning restore 0169
	
			/// <summary>
			/// Method ID for onError, resolved on first call and zero until then.
			/// </summary>
			IntPtr id_onError_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_OpentokError_;
			/// <summary>
			/// Calls onError on the wrapped Java listener. Either argument may be null and then
			/// reaches Java as a null reference; the two JValues follow the Java signature order,
			/// publisher first.
			/// </summary>
			public unsafe void OnError (global::OpenTok.Android.PublisherKit? publisher, global::OpenTok.Android.OpentokError? error)
			{
				if (id_onError_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_OpentokError_ == IntPtr.Zero)
					id_onError_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_OpentokError_ = JNIEnv.GetMethodID (class_ref, "onError", "(Lcom/opentok/android/PublisherKit;Lcom/opentok/android/OpentokError;)V");
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (publisher == null ? IntPtr.Zero : ((global::Java.Lang.Object) publisher).Handle);
				__args [1] = new JValue (error == null ? IntPtr.Zero : ((global::Java.Lang.Object) error).Handle);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onError_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_OpentokError_, __args);
			}
	
			/// <summary>
			/// Cached onStreamCreated delegate, null until first requested.
			/// </summary>
			static Delegate? cb_onStreamCreated_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_;
#pragma warning disable 0169
			static Delegate? GetOnStreamCreated_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_Handler ()
			{
				if (cb_onStreamCreated_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_ == null)
					cb_onStreamCreated_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnStreamCreated_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_);
				return cb_onStreamCreated_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_;
			}
	
			/// <summary>
			/// Java's onStreamCreated arrives here; the publisher and the new stream are resolved
			/// to managed objects and handed to the managed listener, with neither reference
			/// consumed.
			/// </summary>
			static void n_OnStreamCreated_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_ (IntPtr jnienv, IntPtr native__this, IntPtr native_publisher, IntPtr native_stream)
			{
				global::OpenTok.Android.PublisherKit.IPublisherListener? __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IPublisherListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)! as global::OpenTok.Android.PublisherKit.IPublisherListener;
				global::OpenTok.Android.PublisherKit? publisher = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (native_publisher, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Stream? stream = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream> (native_stream, JniHandleOwnership.DoNotTransfer)!;
				__this!.OnStreamCreated (publisher!, stream!);
			}
#pragma warning restore 0169
	
			/// <summary>
			/// Method ID for onStreamCreated, looked up once and then reused.
			/// </summary>
			IntPtr id_onStreamCreated_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_;
			/// <summary>
			/// Forwards to Java onStreamCreated with publisher and stream handles in signature
			/// order; null arguments become Java nulls.
			/// </summary>
			public unsafe void OnStreamCreated (global::OpenTok.Android.PublisherKit? publisher, global::OpenTok.Android.Stream? stream)
			{
				if (id_onStreamCreated_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_ == IntPtr.Zero)
					id_onStreamCreated_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_ = JNIEnv.GetMethodID (class_ref, "onStreamCreated", "(Lcom/opentok/android/PublisherKit;Lcom/opentok/android/Stream;)V");
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (publisher == null ? IntPtr.Zero : ((global::Java.Lang.Object) publisher).Handle);
				__args [1] = new JValue (stream == null ? IntPtr.Zero : ((global::Java.Lang.Object) stream).Handle);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onStreamCreated_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_, __args);
			}
	
			/// <summary>
			/// Cached onStreamDestroyed delegate, null until first requested.
			/// </summary>
			static Delegate? cb_onStreamDestroyed_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_;
#pragma warning disable 0169
			static Delegate? GetOnStreamDestroyed_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_Handler ()
			{
				if (cb_onStreamDestroyed_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_ == null)
					cb_onStreamDestroyed_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnStreamDestroyed_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_);
				return cb_onStreamDestroyed_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_;
			}
	
			/// <summary>
			/// Java's onStreamDestroyed arrives here and is passed to the managed listener, with
			/// the same resolution of handles as onStreamCreated.
			/// </summary>
			static void n_OnStreamDestroyed_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_ (IntPtr jnienv, IntPtr native__this, IntPtr native_publisher, IntPtr native_stream)
			{
				global::OpenTok.Android.PublisherKit.IPublisherListener? __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IPublisherListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)! as global::OpenTok.Android.PublisherKit.IPublisherListener;
				global::OpenTok.Android.PublisherKit? publisher = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (native_publisher, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Stream? stream = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream> (native_stream, JniHandleOwnership.DoNotTransfer)!;
				__this!.OnStreamDestroyed (publisher!, stream!);
			}
#pragma warning restore 0169
	
			/// <summary>
			/// Method ID for onStreamDestroyed, looked up once and then reused.
			/// </summary>
			IntPtr id_onStreamDestroyed_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_;
			/// <summary>
			/// Forwards to Java onStreamDestroyed; the argument layout matches OnStreamCreated,
			/// publisher first, then stream.
			/// </summary>
			public unsafe void OnStreamDestroyed (global::OpenTok.Android.PublisherKit? publisher, global::OpenTok.Android.Stream? stream)
			{
				if (id_onStreamDestroyed_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_ == IntPtr.Zero)
					id_onStreamDestroyed_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_ = JNIEnv.GetMethodID (class_ref, "onStreamDestroyed", "(Lcom/opentok/android/PublisherKit;Lcom/opentok/android/Stream;)V");
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (publisher == null ? IntPtr.Zero : ((global::Java.Lang.Object) publisher).Handle);
				__args [1] = new JValue (stream == null ? IntPtr.Zero : ((global::Java.Lang.Object) stream).Handle);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onStreamDestroyed_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_, __args);
			}
	
		}
	
		/// <summary>
		/// <para>Provides data for the <see cref="M:OpenTok.Android.PublisherKit.PublisherListener.OnError(OpenTok.Android.PublisherKit, OpenTok.Android.OpentokError)" /> event.</para>
		/// </summary>
		/// <eiafmt>
		/// <para>Provides data for the <see cref="M:OpenTok.Android.PublisherKit.PublisherListener.OnError(OpenTok.Android.PublisherKit, OpenTok.Android.OpentokError)" /> event.</para>
		/// </eiafmt>
		public partial class ErrorEventArgs : global::System.EventArgs {
	
			/// <summary>
			/// The publisher that reported the error.
			/// </summary>
			PublisherKit publisher;
			/// <summary>
			/// The error that the publisher reported.
			/// </summary>
			OpentokError error;
		}
	}
}
