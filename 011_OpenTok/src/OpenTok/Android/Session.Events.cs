/*
 * Exposes the Java com.opentok.android Session's listener setters and its subscribe, unsubscribe
 * and unpublish calls to C#, and turns the Java listener callbacks into .NET events. Each public
 * virtual method packs its one argument into a JNI argument array and invokes the Java method by
 * name and signature through _members. Most of these methods also have a static getter that lazily
 * caches a delegate, and a static n_ entry point that Java calls through that delegate. The event
 * accessors go through EventHelper, which keeps one implementor per listener kind in a
 * weak_implementor_ field and registers it through the matching Set...Listener method.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='Session']"
	public partial class Session : global::Java.Util.Observable {

		/// <summary>
		/// The Register attribute ties this method to Java setSignalListener and its JNI signature,
		/// which takes one Session$SignalListener and returns void. It also names a connector
		/// getter that the runtime uses when a managed subclass overrides the method. The Signal
		/// event's accessors call this method with an implementor or with null.
		/// </summary>
		[Register ("setSignalListener", "(Lcom/opentok/android/Session$SignalListener;)V", "GetSetSignalListener_Lcom_opentok_android_Session_SignalListener_Handler")]
		public virtual unsafe void SetSignalListener (global::OpenTok.Android.Session.ISignalListener p0)
		{
			// Key that _members uses to find and cache the Java method ID: the Java name, a dot,
			// then the JNI signature. In that signature, L...; names an object type and V a void
			// return. It must match the Java declaration exactly or the lookup fails when the
			// method is called.
			const string __id = "setSignalListener.(Lcom/opentok/android/Session$SignalListener;)V";
			try {
				// One slot because the Java method takes one argument. stackalloc puts the array
				// on the stack, so nothing needs freeing, and it is valid only for the duration of
				// this call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null listener becomes IntPtr.Zero, which Java receives as null; the Signal
				// event's remove path relies on this to clear the listener. A non-null p0 must be
				// a Java.Lang.Object to supply a JNI handle; any other ISignalListener makes the
				// cast throw InvalidCastException before Java is reached.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Invokes setSignalListener on this session's Java peer, passing the handle stored
				// in the argument array.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps p0 reachable until the JNI call returns, so the collector cannot finalize
				// its managed peer and release the handle Java is using. Because it sits in
				// finally, it also runs when the call throws.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Connector named by the Register attribute on SetStreamCaptionsPropertiesListener. It
		/// returns the delegate that lets Java calls reach n_SetStreamCaptionsPropertiesListener...
		/// when a managed override must be bound.
		/// </summary>
		static Delegate GetSetStreamCaptionsPropertiesListener_Lcom_opentok_android_Session_StreamCaptionsPropertiesListener_Handler ()
		{
			// Builds the delegate only on the first request. JNINativeWrapper.CreateDelegate wraps
			// the static method with exception handling for the JNI boundary. Keeping the result
			// in a static field stops it from being collected while native code holds a pointer to
			// it.
			if (cb_setStreamCaptionsPropertiesListener_Lcom_opentok_android_Session_StreamCaptionsPropertiesListener_ == null)
				cb_setStreamCaptionsPropertiesListener_Lcom_opentok_android_Session_StreamCaptionsPropertiesListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetStreamCaptionsPropertiesListener_Lcom_opentok_android_Session_StreamCaptionsPropertiesListener_);
			// Every later call returns the same cached delegate.
			return cb_setStreamCaptionsPropertiesListener_Lcom_opentok_android_Session_StreamCaptionsPropertiesListener_;
		}

		/// <summary>
		/// Java reaches this entry point through the cached delegate. jnienv, native__this and
		/// native_p0 are raw JNI handles for the environment, the Java Session and the listener,
		/// and they are valid only during this call.
		/// </summary>
		static void n_SetStreamCaptionsPropertiesListener_Lcom_opentok_android_Session_StreamCaptionsPropertiesListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// DoNotTransfer leaves ownership of the JNI reference with the caller, so the wrapper
			// neither deletes it nor takes it over. GetObject returns the Session's existing
			// managed peer or creates one.
			global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// When Java passes null, GetObject yields null. The ! only silences the nullable
			// warning, so p0 can still arrive null at the managed method.
			global::OpenTok.Android.Session.IStreamCaptionsPropertiesListener p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IStreamCaptionsPropertiesListener> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// This is a virtual call, so a managed subclass's override runs. The base
			// implementation sends the listener back to Java.
			__this.SetStreamCaptionsPropertiesListener (p0);
		}

		/// <summary>
		/// Maps this method to Java setStreamCaptionsPropertiesListener and to the connector getter
		/// above.
		/// </summary>
		[Register ("setStreamCaptionsPropertiesListener", "(Lcom/opentok/android/Session$StreamCaptionsPropertiesListener;)V", "GetSetStreamCaptionsPropertiesListener_Lcom_opentok_android_Session_StreamCaptionsPropertiesListener_Handler")]
		public virtual unsafe void SetStreamCaptionsPropertiesListener (global::OpenTok.Android.Session.IStreamCaptionsPropertiesListener p0)
		{
			// Lookup key made of the name plus the JNI signature with its nested
			// Session$StreamCaptionsPropertiesListener type.
			const string __id = "setStreamCaptionsPropertiesListener.(Lcom/opentok/android/Session$StreamCaptionsPropertiesListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The StreamCaptionsProperties event's remove path passes null here, which becomes
				// IntPtr.Zero, once no handlers remain. The interface cast requires a
				// Java.Lang.Object implementation.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Sends the listener handle to the Java peer of this session.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the listener's managed peer alive until Java has taken its handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Connector for SetStreamPropertiesListener. It follows the same lazy, cached delegate
		/// pattern as the captions connector.
		/// </summary>
		static Delegate GetSetStreamPropertiesListener_Lcom_opentok_android_Session_StreamPropertiesListener_Handler ()
		{
			// The delegate is created once and then kept in the static field for reuse and to stay
			// reachable.
			if (cb_setStreamPropertiesListener_Lcom_opentok_android_Session_StreamPropertiesListener_ == null)
				cb_setStreamPropertiesListener_Lcom_opentok_android_Session_StreamPropertiesListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetStreamPropertiesListener_Lcom_opentok_android_Session_StreamPropertiesListener_);
			return cb_setStreamPropertiesListener_Lcom_opentok_android_Session_StreamPropertiesListener_;
		}

		/// <summary>
		/// Java-side entry point for setStreamPropertiesListener. It unwraps both handles without
		/// taking ownership and then dispatches to the managed virtual method.
		/// </summary>
		static void n_SetStreamPropertiesListener_Lcom_opentok_android_Session_StreamPropertiesListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The listener resolves to null when Java passed a null reference.
			global::OpenTok.Android.Session.IStreamPropertiesListener p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IStreamPropertiesListener> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// The override runs if a subclass defines one; otherwise the call goes back out to
			// Java.
			__this.SetStreamPropertiesListener (p0);
		}

		/// <summary>
		/// Binds this method to Java setStreamPropertiesListener. The StreamHasAudioChanged event
		/// registers its implementor through this method.
		/// </summary>
		[Register ("setStreamPropertiesListener", "(Lcom/opentok/android/Session$StreamPropertiesListener;)V", "GetSetStreamPropertiesListener_Lcom_opentok_android_Session_StreamPropertiesListener_Handler")]
		public virtual unsafe void SetStreamPropertiesListener (global::OpenTok.Android.Session.IStreamPropertiesListener p0)
		{
			// The method ID is looked up once by this key and then reused by _members.
			const string __id = "setStreamPropertiesListener.(Lcom/opentok/android/Session$StreamPropertiesListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null argument becomes IntPtr.Zero, which is how the event remove path detaches
				// the Java listener.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Calls setStreamPropertiesListener on the Java peer.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Holds p0 until after the JNI call, so its handle cannot be released early.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Connector for Subscribe. It hands the runtime the delegate that reaches n_Subscribe_...
		/// .
		/// </summary>
		static Delegate GetSubscribe_Lcom_opentok_android_SubscriberKit_Handler ()
		{
			// The delegate is created lazily and kept in a static field, so it exists once per
			// process.
			if (cb_subscribe_Lcom_opentok_android_SubscriberKit_ == null)
				cb_subscribe_Lcom_opentok_android_SubscriberKit_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Subscribe_Lcom_opentok_android_SubscriberKit_);
			return cb_subscribe_Lcom_opentok_android_SubscriberKit_;
		}

		/// <summary>
		/// Entry point used when Java invokes subscribe on a Session that has a managed subclass
		/// override.
		/// </summary>
		static void n_Subscribe_Lcom_opentok_android_SubscriberKit_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The SubscriberKit handle is resolved to its managed wrapper. A null handle gives
			// null despite the ! operator.
			global::OpenTok.Android.SubscriberKit p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Dispatches virtually to Subscribe.
			__this.Subscribe (p0);
		}

		/// <summary>
		/// Maps Subscribe to Java subscribe(SubscriberKit), which returns void.
		/// </summary>
		[Register ("subscribe", "(Lcom/opentok/android/SubscriberKit;)V", "GetSubscribe_Lcom_opentok_android_SubscriberKit_Handler")]
		public virtual unsafe void Subscribe (global::OpenTok.Android.SubscriberKit p0)
		{
			// Lookup key: Java name, then the JNI signature of one SubscriberKit argument.
			const string __id = "subscribe.(Lcom/opentok/android/SubscriberKit;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// SubscriberKit exposes Handle itself, so unlike the listener setters no cast is
				// needed. A null subscriber reaches Java as null.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : p0.Handle);
				// Performs the Java subscribe call on this session's peer.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the subscriber object reachable until Java has its handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Connector for Unpublish. It caches the delegate to n_Unpublish_... after the first call.
		/// </summary>
		static Delegate GetUnpublish_Lcom_opentok_android_PublisherKit_Handler ()
		{
			// The first request creates the delegate; later requests reuse it.
			if (cb_unpublish_Lcom_opentok_android_PublisherKit_ == null)
				cb_unpublish_Lcom_opentok_android_PublisherKit_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Unpublish_Lcom_opentok_android_PublisherKit_);
			return cb_unpublish_Lcom_opentok_android_PublisherKit_;
		}

		/// <summary>
		/// Entry point Java uses for unpublish, unwrapping the session and the PublisherKit
		/// handles.
		/// </summary>
		static void n_Unpublish_Lcom_opentok_android_PublisherKit_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The PublisherKit wrapper resolves to null if Java supplied a null reference.
			global::OpenTok.Android.PublisherKit p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Calls the managed virtual Unpublish, so an override takes precedence.
			__this.Unpublish (p0);
		}

		/// <summary>
		/// Binds Unpublish to Java unpublish(PublisherKit).
		/// </summary>
		[Register ("unpublish", "(Lcom/opentok/android/PublisherKit;)V", "GetUnpublish_Lcom_opentok_android_PublisherKit_Handler")]
		public virtual unsafe void Unpublish (global::OpenTok.Android.PublisherKit p0)
		{
			// The key must match the Java unpublish signature exactly for the method lookup to
			// succeed.
			const string __id = "unpublish.(Lcom/opentok/android/PublisherKit;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// PublisherKit supplies its own Handle; null maps to IntPtr.Zero.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : p0.Handle);
				// Invokes Java unpublish on this session with the publisher handle.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the publisher's managed peer alive across the JNI call.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Connector for Unsubscribe. It returns the cached delegate to n_Unsubscribe_... .
		/// </summary>
		static Delegate GetUnsubscribe_Lcom_opentok_android_SubscriberKit_Handler ()
		{
			// The delegate is built on first use and then stays referenced by the static field.
			if (cb_unsubscribe_Lcom_opentok_android_SubscriberKit_ == null)
				cb_unsubscribe_Lcom_opentok_android_SubscriberKit_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Unsubscribe_Lcom_opentok_android_SubscriberKit_);
			return cb_unsubscribe_Lcom_opentok_android_SubscriberKit_;
		}

		/// <summary>
		/// Java-side entry for unsubscribe. It mirrors the subscribe entry point with the same
		/// SubscriberKit argument type.
		/// </summary>
		static void n_Unsubscribe_Lcom_opentok_android_SubscriberKit_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Resolves the subscriber wrapper, or null when Java passed null.
			global::OpenTok.Android.SubscriberKit p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Virtual dispatch to Unsubscribe.
			__this.Unsubscribe (p0);
		}

		/// <summary>
		/// Maps Unsubscribe to Java unsubscribe(SubscriberKit).
		/// </summary>
		[Register ("unsubscribe", "(Lcom/opentok/android/SubscriberKit;)V", "GetUnsubscribe_Lcom_opentok_android_SubscriberKit_Handler")]
		public virtual unsafe void Unsubscribe (global::OpenTok.Android.SubscriberKit p0)
		{
			// Method-ID lookup key for unsubscribe.
			const string __id = "unsubscribe.(Lcom/opentok/android/SubscriberKit;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The subscriber handle is passed as is, or IntPtr.Zero for null.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : p0.Handle);
				// Calls Java unsubscribe on the session's peer.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Prevents the subscriber from being finalized before Java has used its handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// The first handler added to either archive event creates one IArchiveListenerImplementor,
		/// registers it with SetArchiveListener, and records it weakly in
		/// weak_implementor_SetArchiveListener. Later handlers for this event or for ArchiveStopped
		/// join that same implementor.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.ArchiveStartedEventArgs> ArchiveStarted {
			add {
				// The arguments are the weak field by ref, the factory, the registration method,
				// and the lambda that adds value to OnArchiveStartedHandler.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.IArchiveListener, global::OpenTok.Android.Session.IArchiveListenerImplementor>(
				        ref weak_implementor_SetArchiveListener,
				        __CreateIArchiveListenerImplementor,
				        SetArchiveListener,
				        (__h) => __h.OnArchiveStartedHandler += value);
			}

			// Removing a handler here does not always detach the Java listener; that happens only
			// when __IsEmpty reports the shared implementor empty.
			remove {
				// The lambda removes value from OnArchiveStartedHandler. If __IsEmpty then reports
				// the implementor empty, SetArchiveListener(null) clears the Java listener, and a
				// later add creates a fresh implementor.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.IArchiveListener, global::OpenTok.Android.Session.IArchiveListenerImplementor>(
				        ref weak_implementor_SetArchiveListener,
				        global::OpenTok.Android.Session.IArchiveListenerImplementor.__IsEmpty,
				        (__v) => SetArchiveListener (null),
				        (__h) => __h.OnArchiveStartedHandler -= value);
			}
		}

		/// <summary>
		/// ArchiveStopped shares the implementor and the Java registration with ArchiveStarted.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.ArchiveStoppedEventArgs> ArchiveStopped {
			add {
				// The factory runs only when the weak field holds no live implementor.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.IArchiveListener, global::OpenTok.Android.Session.IArchiveListenerImplementor>(
				        ref weak_implementor_SetArchiveListener,
				        __CreateIArchiveListenerImplementor,
				        SetArchiveListener,
				        (__h) => __h.OnArchiveStoppedHandler += value);
			}

			remove {
				// Java stays registered while the implementor still holds handlers, so
				// ArchiveStarted delivery continues.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.IArchiveListener, global::OpenTok.Android.Session.IArchiveListenerImplementor>(
				        ref weak_implementor_SetArchiveListener,
				        global::OpenTok.Android.Session.IArchiveListenerImplementor.__IsEmpty,
				        (__v) => SetArchiveListener (null),
				        (__h) => __h.OnArchiveStoppedHandler -= value);
			}
		}

		/// <summary>
		/// Factory that EventHelper calls to create the archive implementor, passing this session
		/// to its constructor.
		/// </summary>
		global::OpenTok.Android.Session.IArchiveListenerImplementor __CreateIArchiveListenerImplementor ()
		{
			return new global::OpenTok.Android.Session.IArchiveListenerImplementor (this);
		}

		/// <summary>
		/// ConnectionCreated and ConnectionDestroyed share one IConnectionListenerImplementor and
		/// one SetConnectionListener registration.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.ConnectionCreatedEventArgs> ConnectionCreated {
			add {
				// Adds value to OnConnectionCreatedHandler on the existing or newly created
				// implementor.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.IConnectionListener, global::OpenTok.Android.Session.IConnectionListenerImplementor>(
				        ref weak_implementor_SetConnectionListener,
				        __CreateIConnectionListenerImplementor,
				        SetConnectionListener,
				        (__h) => __h.OnConnectionCreatedHandler += value);
			}

			remove {
				// Only when __IsEmpty holds is the Java connection listener cleared through
				// SetConnectionListener(null).
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.IConnectionListener, global::OpenTok.Android.Session.IConnectionListenerImplementor>(
				        ref weak_implementor_SetConnectionListener,
				        global::OpenTok.Android.Session.IConnectionListenerImplementor.__IsEmpty,
				        (__v) => SetConnectionListener (null),
				        (__h) => __h.OnConnectionCreatedHandler -= value);
			}
		}

		/// <summary>
		/// Second event on the connection implementor; it uses the same weak field as
		/// ConnectionCreated.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.ConnectionDestroyedEventArgs> ConnectionDestroyed {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.IConnectionListener, global::OpenTok.Android.Session.IConnectionListenerImplementor>(
				        ref weak_implementor_SetConnectionListener,
				        __CreateIConnectionListenerImplementor,
				        SetConnectionListener,
				        (__h) => __h.OnConnectionDestroyedHandler += value);
			}

			remove {
				// Removes value from OnConnectionDestroyedHandler before the emptiness check.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.IConnectionListener, global::OpenTok.Android.Session.IConnectionListenerImplementor>(
				        ref weak_implementor_SetConnectionListener,
				        global::OpenTok.Android.Session.IConnectionListenerImplementor.__IsEmpty,
				        (__v) => SetConnectionListener (null),
				        (__h) => __h.OnConnectionDestroyedHandler -= value);
			}
		}

		/// <summary>
		/// Builds the connection implementor for this session when none is alive.
		/// </summary>
		global::OpenTok.Android.Session.IConnectionListenerImplementor __CreateIConnectionListenerImplementor ()
		{
			return new global::OpenTok.Android.Session.IConnectionListenerImplementor (this);
		}

		/// <summary>
		/// The mute implementor exposes a single Handler rather than handlers named per callback.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.MuteEventArgs> Mute {
			add {
				// Registers a new implementor through SetMuteListener only if
				// weak_implementor_SetMuteListener holds none.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.IMuteListener, global::OpenTok.Android.Session.IMuteListenerImplementor>(
				        ref weak_implementor_SetMuteListener,
				        __CreateIMuteListenerImplementor,
				        SetMuteListener,
				        (__h) => __h.Handler += value);
			}

			remove {
				// SetMuteListener(null) runs only once __IsEmpty reports the mute implementor
				// empty.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.IMuteListener, global::OpenTok.Android.Session.IMuteListenerImplementor>(
				        ref weak_implementor_SetMuteListener,
				        global::OpenTok.Android.Session.IMuteListenerImplementor.__IsEmpty,
				        (__v) => SetMuteListener (null),
				        (__h) => __h.Handler -= value);
			}
		}

		/// <summary>
		/// Factory for the mute implementor used by the Mute accessors.
		/// </summary>
		global::OpenTok.Android.Session.IMuteListenerImplementor __CreateIMuteListenerImplementor ()
		{
			return new global::OpenTok.Android.Session.IMuteListenerImplementor (this);
		}

		/// <summary>
		/// Reconnected and Reconnecting share one reconnection implementor and one Java
		/// registration.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.ReconnectedEventArgs> Reconnected {
			add {
				// Adds value to OnReconnectedHandler.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.IReconnectionListener, global::OpenTok.Android.Session.IReconnectionListenerImplementor>(
				        ref weak_implementor_SetReconnectionListener,
				        __CreateIReconnectionListenerImplementor,
				        SetReconnectionListener,
				        (__h) => __h.OnReconnectedHandler += value);
			}

			remove {
				// The Java listener is cleared with SetReconnectionListener(null) only when
				// __IsEmpty holds.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.IReconnectionListener, global::OpenTok.Android.Session.IReconnectionListenerImplementor>(
				        ref weak_implementor_SetReconnectionListener,
				        global::OpenTok.Android.Session.IReconnectionListenerImplementor.__IsEmpty,
				        (__v) => SetReconnectionListener (null),
				        (__h) => __h.OnReconnectedHandler -= value);
			}
		}

		/// <summary>
		/// The Reconnecting accessors use the same weak_implementor_SetReconnectionListener field
		/// as Reconnected.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.ReconnectingEventArgs> Reconnecting {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.IReconnectionListener, global::OpenTok.Android.Session.IReconnectionListenerImplementor>(
				        ref weak_implementor_SetReconnectionListener,
				        __CreateIReconnectionListenerImplementor,
				        SetReconnectionListener,
				        (__h) => __h.OnReconnectingHandler += value);
			}

			remove {
				// Removes value from OnReconnectingHandler; the Java listener stays registered
				// while the implementor is not empty.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.IReconnectionListener, global::OpenTok.Android.Session.IReconnectionListenerImplementor>(
				        ref weak_implementor_SetReconnectionListener,
				        global::OpenTok.Android.Session.IReconnectionListenerImplementor.__IsEmpty,
				        (__v) => SetReconnectionListener (null),
				        (__h) => __h.OnReconnectingHandler -= value);
			}
		}

		/// <summary>
		/// Creates the reconnection implementor bound to this session.
		/// </summary>
		global::OpenTok.Android.Session.IReconnectionListenerImplementor __CreateIReconnectionListenerImplementor ()
		{
			return new global::OpenTok.Android.Session.IReconnectionListenerImplementor (this);
		}

		/// <summary>
		/// All five session events, Connected, Disconnected, Error, StreamDropped and
		/// StreamReceived, share one ISessionListenerImplementor registered through
		/// SetSessionListener.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.SessionConnectedEventArgs> SessionConnected {
			add {
				// Adds value to OnSessionConnectedHandler, creating and registering the
				// implementor first if needed.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.ISessionListener, global::OpenTok.Android.Session.ISessionListenerImplementor>(
				        ref weak_implementor_SetSessionListener,
				        __CreateISessionListenerImplementor,
				        SetSessionListener,
				        (__h) => __h.OnSessionConnectedHandler += value);
			}

			remove {
				// Removing a SessionConnected handler leaves the other session events working
				// while __IsEmpty is false.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.ISessionListener, global::OpenTok.Android.Session.ISessionListenerImplementor>(
				        ref weak_implementor_SetSessionListener,
				        global::OpenTok.Android.Session.ISessionListenerImplementor.__IsEmpty,
				        (__v) => SetSessionListener (null),
				        (__h) => __h.OnSessionConnectedHandler -= value);
			}
		}

		/// <summary>
		/// The SessionDisconnected accessors use weak_implementor_SetSessionListener, like the
		/// other session events.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.SessionDisconnectedEventArgs> SessionDisconnected {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.ISessionListener, global::OpenTok.Android.Session.ISessionListenerImplementor>(
				        ref weak_implementor_SetSessionListener,
				        __CreateISessionListenerImplementor,
				        SetSessionListener,
				        (__h) => __h.OnSessionDisconnectedHandler += value);
			}

			remove {
				// The session listener is cleared only after the last handler of any of the five
				// events is gone, as judged by __IsEmpty.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.ISessionListener, global::OpenTok.Android.Session.ISessionListenerImplementor>(
				        ref weak_implementor_SetSessionListener,
				        global::OpenTok.Android.Session.ISessionListenerImplementor.__IsEmpty,
				        (__v) => SetSessionListener (null),
				        (__h) => __h.OnSessionDisconnectedHandler -= value);
			}
		}

		/// <summary>
		/// The SessionError event's handlers go into OnSessionErrorHandler on the shared
		/// implementor.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.SessionErrorEventArgs> SessionError {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.ISessionListener, global::OpenTok.Android.Session.ISessionListenerImplementor>(
				        ref weak_implementor_SetSessionListener,
				        __CreateISessionListenerImplementor,
				        SetSessionListener,
				        (__h) => __h.OnSessionErrorHandler += value);
			}

			remove {
				// Removes value from OnSessionErrorHandler, then runs the emptiness check.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.ISessionListener, global::OpenTok.Android.Session.ISessionListenerImplementor>(
				        ref weak_implementor_SetSessionListener,
				        global::OpenTok.Android.Session.ISessionListenerImplementor.__IsEmpty,
				        (__v) => SetSessionListener (null),
				        (__h) => __h.OnSessionErrorHandler -= value);
			}
		}

		/// <summary>
		/// The SessionStreamDropped event's handlers attach to OnSessionStreamDroppedHandler.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.SessionStreamDroppedEventArgs> SessionStreamDropped {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.ISessionListener, global::OpenTok.Android.Session.ISessionListenerImplementor>(
				        ref weak_implementor_SetSessionListener,
				        __CreateISessionListenerImplementor,
				        SetSessionListener,
				        (__h) => __h.OnSessionStreamDroppedHandler += value);
			}

			remove {
				// The Java registration is unaffected unless the implementor becomes empty.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.ISessionListener, global::OpenTok.Android.Session.ISessionListenerImplementor>(
				        ref weak_implementor_SetSessionListener,
				        global::OpenTok.Android.Session.ISessionListenerImplementor.__IsEmpty,
				        (__v) => SetSessionListener (null),
				        (__h) => __h.OnSessionStreamDroppedHandler -= value);
			}
		}

		/// <summary>
		/// The SessionStreamReceived event's handlers attach to OnSessionStreamReceivedHandler.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.SessionStreamReceivedEventArgs> SessionStreamReceived {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.ISessionListener, global::OpenTok.Android.Session.ISessionListenerImplementor>(
				        ref weak_implementor_SetSessionListener,
				        __CreateISessionListenerImplementor,
				        SetSessionListener,
				        (__h) => __h.OnSessionStreamReceivedHandler += value);
			}

			remove {
				// When this removal empties the implementor, SetSessionListener(null) detaches it
				// and the weak field is cleared.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.ISessionListener, global::OpenTok.Android.Session.ISessionListenerImplementor>(
				        ref weak_implementor_SetSessionListener,
				        global::OpenTok.Android.Session.ISessionListenerImplementor.__IsEmpty,
				        (__v) => SetSessionListener (null),
				        (__h) => __h.OnSessionStreamReceivedHandler -= value);
			}
		}

		/// <summary>
		/// Factory for the shared session implementor.
		/// </summary>
		global::OpenTok.Android.Session.ISessionListenerImplementor __CreateISessionListenerImplementor ()
		{
			return new global::OpenTok.Android.Session.ISessionListenerImplementor (this);
		}

		/// <summary>
		/// The Signal event registers through SetSignalListener, so its implementor must be a
		/// Java.Lang.Object to pass that method's cast.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.SignalEventArgs> Signal {
			add {
				// The signal implementor exposes a single Handler; value is added to it.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.ISignalListener, global::OpenTok.Android.Session.ISignalListenerImplementor>(
				        ref weak_implementor_SetSignalListener,
				        __CreateISignalListenerImplementor,
				        SetSignalListener,
				        (__h) => __h.Handler += value);
			}

			remove {
				// When __IsEmpty holds, SetSignalListener(null) sends IntPtr.Zero to Java.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.ISignalListener, global::OpenTok.Android.Session.ISignalListenerImplementor>(
				        ref weak_implementor_SetSignalListener,
				        global::OpenTok.Android.Session.ISignalListenerImplementor.__IsEmpty,
				        (__v) => SetSignalListener (null),
				        (__h) => __h.Handler -= value);
			}
		}

		/// <summary>
		/// Factory that creates the signal implementor for this session.
		/// </summary>
		global::OpenTok.Android.Session.ISignalListenerImplementor __CreateISignalListenerImplementor ()
		{
			return new global::OpenTok.Android.Session.ISignalListenerImplementor (this);
		}

		/// <summary>
		/// The StreamCaptionsProperties event registers its implementor through
		/// SetStreamCaptionsPropertiesListener.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.StreamCaptionsPropertiesEventArgs> StreamCaptionsProperties {
			add {
				// Adds value to the implementor's single Handler.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.IStreamCaptionsPropertiesListener, global::OpenTok.Android.Session.IStreamCaptionsPropertiesListenerImplementor>(
				        ref weak_implementor_SetStreamCaptionsPropertiesListener,
				        __CreateIStreamCaptionsPropertiesListenerImplementor,
				        SetStreamCaptionsPropertiesListener,
				        (__h) => __h.Handler += value);
			}

			remove {
				// Passing null to the setter clears the Java listener once the implementor is
				// empty.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.IStreamCaptionsPropertiesListener, global::OpenTok.Android.Session.IStreamCaptionsPropertiesListenerImplementor>(
				        ref weak_implementor_SetStreamCaptionsPropertiesListener,
				        global::OpenTok.Android.Session.IStreamCaptionsPropertiesListenerImplementor.__IsEmpty,
				        (__v) => SetStreamCaptionsPropertiesListener (null),
				        (__h) => __h.Handler -= value);
			}
		}

		/// <summary>
		/// Factory for the captions-properties implementor.
		/// </summary>
		global::OpenTok.Android.Session.IStreamCaptionsPropertiesListenerImplementor __CreateIStreamCaptionsPropertiesListenerImplementor ()
		{
			return new global::OpenTok.Android.Session.IStreamCaptionsPropertiesListenerImplementor (this);
		}

		/// <summary>
		/// The StreamHasAudioChanged event uses the stream-properties implementor held in
		/// weak_implementor_SetStreamPropertiesListener and registers it through
		/// SetStreamPropertiesListener.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.Session.StreamHasAudioChangedEventArgs> StreamHasAudioChanged {
			add {
				// Adds value to OnStreamHasAudioChangedHandler.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.IStreamPropertiesListener, global::OpenTok.Android.Session.IStreamPropertiesListenerImplementor>(
				        ref weak_implementor_SetStreamPropertiesListener,
				        __CreateIStreamPropertiesListenerImplementor,
				        SetStreamPropertiesListener,
				        (__h) => __h.OnStreamHasAudioChangedHandler += value);
			}

			remove {
				// Removes value, and the listener is detached only if __IsEmpty reports no
				// handlers left.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.IStreamPropertiesListener, global::OpenTok.Android.Session.IStreamPropertiesListenerImplementor>(
				        ref weak_implementor_SetStreamPropertiesListener,
				        global::OpenTok.Android.Session.IStreamPropertiesListenerImplementor.__IsEmpty,
				        (__v) => SetStreamPropertiesListener (null),
				        (__h) => __h.OnStreamHasAudioChangedHandler -= value);
			}
		}
	}
}
#pragma warning restore 1591
