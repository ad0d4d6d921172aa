/*
 * Binds the methods of the Java com.opentok.android.Session class, which extends
 * java.util.Observable, to C#, with calls going in both directions. A call made from C# packs its
 * arguments into a stack array of JNI values and invokes the Java method through _members, using
 * an id built from the Java name and JNI signature. Object arguments are kept alive until the call
 * returns, and temporary Java strings are deleted afterward. A call made from Java into a C#
 * override enters through a static n_ method, which wraps the raw handles as managed objects and
 * calls the virtual method. Each n_ method is reached through a delegate that its Get…Handler
 * connector builds once and caches in a cb_ field. The Register attribute on each virtual method
 * ties the Java name and signature to that connector.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android;

public partial class Session : global::Java.Util.Observable {

#pragma warning disable 0169
	/// <summary>
	/// Connector named by the Register attribute on OnStreamReceived; the runtime calls it to get
	/// the native callback when a managed subclass overrides that method. The delegate is built on
	/// the first request and stored in the cb_ field, so later requests return the same instance.
	/// The cast's delegate type must match the n_ method's parameter list, or the code does not
	/// compile.
	/// </summary>
	static Delegate GetOnStreamReceived_Lcom_opentok_android_Stream_Handler ()
	{
		if (cb_onStreamReceived_Lcom_opentok_android_Stream_ is null)
			cb_onStreamReceived_Lcom_opentok_android_Stream_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnStreamReceived_Lcom_opentok_android_Stream_);
		return cb_onStreamReceived_Lcom_opentok_android_Stream_;
	}

	/// <summary>
	/// Entry point Java uses when it calls onStreamReceived on an object whose class overrides it
	/// in C#. jnienv is the calling thread's JNI environment, native__this is the Java receiver and
	/// native_p0 is the Stream reference; both handles are only borrowed for the length of the
	/// call.
	/// </summary>
	static void n_OnStreamReceived_Lcom_opentok_android_Stream_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
	{
		// DoNotTransfer leaves the handle owned by the Java caller, so the wrapper found or
		// created here does not release it. The ! only silences the nullable warning and adds no
		// runtime check.
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		// A null Java reference yields a null p0, which is passed on to the override unchanged.
		global::OpenTok.Android.Stream? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream> (native_p0, JniHandleOwnership.DoNotTransfer);
		// Virtual dispatch sends the call to the subclass override rather than to the base method
		// below.
		__this.OnStreamReceived (p0);
	}
#pragma warning restore 0169

	/// <summary>
	/// Register pairs the Java method name and its JNI signature (one Stream argument, void result)
	/// with the connector above. Changing the signature string without also changing the n_ method
	/// and the delegate type breaks the binding.
	/// </summary>
	[Register ("onStreamReceived", "(Lcom/opentok/android/Stream;)V", "GetOnStreamReceived_Lcom_opentok_android_Stream_Handler")]
	protected virtual unsafe void OnStreamReceived (global::OpenTok.Android.Stream? p0)
	{
		// Joins the Java name and JNI signature with a dot to identify the method for _members, so
		// it must agree with the Register attribute exactly.
		const string __id = "onStreamReceived.(Lcom/opentok/android/Stream;)V";
		try {
			// stackalloc places the one-entry argument array on the stack, which is why the method
			// is unsafe. The array lives only until the method returns, so nothing may keep the
			// pointer.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null stream is sent as IntPtr.Zero, which Java receives as null; otherwise the
			// cast to Java.Lang.Object reads the wrapper's existing JNI handle, and no new
			// reference is created.
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			// Invokes onStreamReceived on this object's Java peer with the prepared arguments; any
			// exception still passes through the finally block.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			// Keeps p0 reachable until the Java call has returned. Without this, the wrapper could
			// be collected as soon as its Handle was read, releasing the Java object while the
			// call still uses it.
			global::System.GC.KeepAlive (p0);
		}
	}

#pragma warning disable 0169
	/// <summary>
	/// Same connector pattern for onStreamVideoDimensionsChanged, whose signature takes a Stream
	/// and two ints.
	/// </summary>
	static Delegate GetOnStreamVideoDimensionsChanged_Lcom_opentok_android_Stream_IIHandler ()
	{
		if (cb_onStreamVideoDimensionsChanged_Lcom_opentok_android_Stream_II is null)
			cb_onStreamVideoDimensionsChanged_Lcom_opentok_android_Stream_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLII_V) n_OnStreamVideoDimensionsChanged_Lcom_opentok_android_Stream_II);
		return cb_onStreamVideoDimensionsChanged_Lcom_opentok_android_Stream_II;
	}

	/// <summary>
	/// p1 and p2 are plain JNI ints copied straight through; only native_p0 is a reference that
	/// needs wrapping.
	/// </summary>
	static void n_OnStreamVideoDimensionsChanged_Lcom_opentok_android_Stream_II (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2)
	{
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		global::OpenTok.Android.Stream? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream> (native_p0, JniHandleOwnership.DoNotTransfer);
		__this.OnStreamVideoDimensionsChanged (p0, p1, p2);
	}
#pragma warning restore 0169

	/// <summary>
	/// II in the signature is the two int parameters. Their order, p1 then p2, must stay the same
	/// in the n_ method, in this method and in the argument array.
	/// </summary>
	[Register ("onStreamVideoDimensionsChanged", "(Lcom/opentok/android/Stream;II)V", "GetOnStreamVideoDimensionsChanged_Lcom_opentok_android_Stream_IIHandler")]
	protected virtual unsafe void OnStreamVideoDimensionsChanged (global::OpenTok.Android.Stream? p0, int p1, int p2)
	{
		const string __id = "onStreamVideoDimensionsChanged.(Lcom/opentok/android/Stream;II)V";
		try {
			// Three slots: the stream handle, then the two ints, in the order the JNI signature
			// lists them. Swapping the ints would hand Java the wrong values without any error.
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JniArgumentValue (p1);
			__args [2] = new JniArgumentValue (p2);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			// Only p0 is a managed wrapper; the ints need no keep-alive.
			global::System.GC.KeepAlive (p0);
		}
	}

#pragma warning disable 0169
	/// <summary>
	/// Connector for onStreamVideoTypeChanged, whose signature takes a Stream and one int.
	/// </summary>
	static Delegate GetOnStreamVideoTypeChanged_Lcom_opentok_android_Stream_IHandler ()
	{
		if (cb_onStreamVideoTypeChanged_Lcom_opentok_android_Stream_I is null)
			cb_onStreamVideoTypeChanged_Lcom_opentok_android_Stream_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_OnStreamVideoTypeChanged_Lcom_opentok_android_Stream_I);
		return cb_onStreamVideoTypeChanged_Lcom_opentok_android_Stream_I;
	}

	/// <summary>
	/// The int p1 is passed through exactly as received; this code attaches no meaning to it.
	/// </summary>
	static void n_OnStreamVideoTypeChanged_Lcom_opentok_android_Stream_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
	{
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		global::OpenTok.Android.Stream? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream> (native_p0, JniHandleOwnership.DoNotTransfer);
		__this.OnStreamVideoTypeChanged (p0, p1);
	}
#pragma warning restore 0169

	[Register ("onStreamVideoTypeChanged", "(Lcom/opentok/android/Stream;I)V", "GetOnStreamVideoTypeChanged_Lcom_opentok_android_Stream_IHandler")]
	protected virtual unsafe void OnStreamVideoTypeChanged (global::OpenTok.Android.Stream? p0, int p1)
	{
		const string __id = "onStreamVideoTypeChanged.(Lcom/opentok/android/Stream;I)V";
		try {
			// Two slots: the stream handle followed by p1.
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JniArgumentValue (p1);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			global::System.GC.KeepAlive (p0);
		}
	}

#pragma warning disable 0169
	/// <summary>
	/// Connector for publish, so that a subclass override of Publish can receive calls made from
	/// Java.
	/// </summary>
	static Delegate GetPublish_Lcom_opentok_android_PublisherKit_Handler ()
	{
		if (cb_publish_Lcom_opentok_android_PublisherKit_ is null)
			cb_publish_Lcom_opentok_android_PublisherKit_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Publish_Lcom_opentok_android_PublisherKit_);
		return cb_publish_Lcom_opentok_android_PublisherKit_;
	}

	/// <summary>
	/// Wraps the PublisherKit handle borrowed from Java and forwards it to the virtual Publish; a
	/// null reference becomes a null argument.
	/// </summary>
	static void n_Publish_Lcom_opentok_android_PublisherKit_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
	{
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		global::OpenTok.Android.PublisherKit? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (native_p0, JniHandleOwnership.DoNotTransfer);
		__this.Publish (p0);
	}
#pragma warning restore 0169

	/// <summary>
	/// publish takes one PublisherKit and returns nothing. Unlike the stream callbacks above, this
	/// method is public.
	/// </summary>
	[Register ("publish", "(Lcom/opentok/android/PublisherKit;)V", "GetPublish_Lcom_opentok_android_PublisherKit_Handler")]
	public virtual unsafe void Publish (global::OpenTok.Android.PublisherKit? p0)
	{
		const string __id = "publish.(Lcom/opentok/android/PublisherKit;)V";
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// Passes the PublisherKit's own handle. No reference is created, so nothing needs
			// deleting, only keeping alive.
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			global::System.GC.KeepAlive (p0);
		}
	}

#pragma warning disable 0169
	/// <summary>
	/// Connector for reportIssue, which takes no arguments and returns a Java String.
	/// </summary>
	static Delegate GetReportIssueHandler ()
	{
		if (cb_reportIssue is null)
			cb_reportIssue = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_ReportIssue);
		return cb_reportIssue;
	}

	/// <summary>
	/// Returns an IntPtr rather than void because Java expects a String back. The managed string
	/// from ReportIssue becomes a new Java string, and that reference is the return value.
	/// </summary>
	static IntPtr n_ReportIssue (IntPtr jnienv, IntPtr native__this)
	{
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		// The new reference is handed back to Java as the result, so it is not deleted here.
		return JNIEnv.NewString (__this.ReportIssue ());
	}
#pragma warning restore 0169

	[Register ("reportIssue", "()Ljava/lang/String;", "GetReportIssueHandler")]
	public virtual unsafe string? ReportIssue ()
	{
		const string __id = "reportIssue.()Ljava/lang/String;";
		// With no parameters the argument pointer is null; the result wraps the String reference
		// that reportIssue returned.
		var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
		// TransferLocalRef gives the local reference to GetString, which copies the characters
		// into a managed string and releases the reference, so no separate delete is needed.
		return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
	}

#pragma warning disable 0169
	/// <summary>
	/// First of four sendSignal overloads, this one taking two Strings. Each overload has its own
	/// connector, cb_ field and n_ method because each JNI signature differs.
	/// </summary>
	static Delegate GetSendSignal_Ljava_lang_String_Ljava_lang_String_Handler ()
	{
		if (cb_sendSignal_Ljava_lang_String_Ljava_lang_String_ is null)
			cb_sendSignal_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_SendSignal_Ljava_lang_String_Ljava_lang_String_);
		return cb_sendSignal_Ljava_lang_String_Ljava_lang_String_;
	}

	/// <summary>
	/// Both strings arrive as borrowed Java references and are copied into managed strings. With
	/// DoNotTransfer they are not deleted here, since the Java caller owns them.
	/// </summary>
	static void n_SendSignal_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
	{
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
		string? p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
		__this.SendSignal (p0, p1);
	}
#pragma warning restore 0169

	/// <summary>
	/// The full signature in Register and __id is what distinguishes this overload from the other
	/// three sendSignal methods that share the Java name.
	/// </summary>
	[Register ("sendSignal", "(Ljava/lang/String;Ljava/lang/String;)V", "GetSendSignal_Ljava_lang_String_Ljava_lang_String_Handler")]
	public virtual unsafe void SendSignal (string? p0, string? p1)
	{
		const string __id = "sendSignal.(Ljava/lang/String;Ljava/lang/String;)V";
		// Each managed string becomes a new Java string with its own local reference before the
		// try begins, so the finally block frees exactly the references made here.
		IntPtr native_p0 = JNIEnv.NewString (p0);
		IntPtr native_p1 = JNIEnv.NewString (p1);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			// p0 goes first and p1 second, matching the order of the two String parameters in the
			// JNI signature.
			__args [0] = new JniArgumentValue (native_p0);
			__args [1] = new JniArgumentValue (native_p1);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			// Local references accumulate until the thread returns to Java, so both are deleted
			// once the call ends, whether it succeeded or threw.
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
		}
	}

#pragma warning disable 0169
	/// <summary>
	/// Second overload: two Strings and a boolean, the Z in the signature.
	/// </summary>
	static Delegate GetSendSignal_Ljava_lang_String_Ljava_lang_String_ZHandler ()
	{
		if (cb_sendSignal_Ljava_lang_String_Ljava_lang_String_Z is null)
			cb_sendSignal_Ljava_lang_String_Ljava_lang_String_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLZ_V) n_SendSignal_Ljava_lang_String_Ljava_lang_String_Z);
		return cb_sendSignal_Ljava_lang_String_Ljava_lang_String_Z;
	}

	/// <summary>
	/// The boolean p2 arrives as a bool value and needs no conversion or cleanup.
	/// </summary>
	static void n_SendSignal_Ljava_lang_String_Ljava_lang_String_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, bool p2)
	{
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
		string? p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
		__this.SendSignal (p0, p1, p2);
	}
#pragma warning restore 0169

	[Register ("sendSignal", "(Ljava/lang/String;Ljava/lang/String;Z)V", "GetSendSignal_Ljava_lang_String_Ljava_lang_String_ZHandler")]
	public virtual unsafe void SendSignal (string? p0, string? p1, bool p2)
	{
		const string __id = "sendSignal.(Ljava/lang/String;Ljava/lang/String;Z)V";
		IntPtr native_p0 = JNIEnv.NewString (p0);
		IntPtr native_p1 = JNIEnv.NewString (p1);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue (native_p0);
			__args [1] = new JniArgumentValue (native_p1);
			// The bool fills the third slot as a JNI boolean after the two string references.
			__args [2] = new JniArgumentValue (p2);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
		}
	}

#pragma warning disable 0169
	/// <summary>
	/// Third overload, which adds a Connection argument after the two strings.
	/// </summary>
	static Delegate GetSendSignal_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_Handler ()
	{
		if (cb_sendSignal_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_ is null)
			cb_sendSignal_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_SendSignal_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_);
		return cb_sendSignal_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_;
	}

	/// <summary>
	/// Mixes both kinds of conversion: the strings are copied into managed strings, while the
	/// Connection handle is wrapped as a managed object, all borrowed from the Java caller.
	/// </summary>
	static void n_SendSignal_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
	{
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
		string? p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
		global::OpenTok.Android.Connection? p2 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Connection> (native_p2, JniHandleOwnership.DoNotTransfer);
		__this.SendSignal (p0, p1, p2);
	}
#pragma warning restore 0169

	[Register ("sendSignal", "(Ljava/lang/String;Ljava/lang/String;Lcom/opentok/android/Connection;)V", "GetSendSignal_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_Handler")]
	public virtual unsafe void SendSignal (string? p0, string? p1, global::OpenTok.Android.Connection? p2)
	{
		const string __id = "sendSignal.(Ljava/lang/String;Ljava/lang/String;Lcom/opentok/android/Connection;)V";
		IntPtr native_p0 = JNIEnv.NewString (p0);
		IntPtr native_p1 = JNIEnv.NewString (p1);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue (native_p0);
			__args [1] = new JniArgumentValue (native_p1);
			// The Connection is passed by its existing handle, or as IntPtr.Zero when null, so
			// unlike the strings it gets no local reference of its own.
			__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			// Two kinds of cleanup: the string references created above are deleted, while p2,
			// whose handle was borrowed rather than created, is kept alive instead.
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			global::System.GC.KeepAlive (p2);
		}
	}

#pragma warning disable 0169
	/// <summary>
	/// Fourth overload: two Strings, a Connection and a boolean.
	/// </summary>
	static Delegate GetSendSignal_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_ZHandler ()
	{
		if (cb_sendSignal_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_Z is null)
			cb_sendSignal_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLZ_V) n_SendSignal_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_Z);
		return cb_sendSignal_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_Z;
	}

	/// <summary>
	/// Forwards to the four-argument SendSignal, so an override of that overload receives this
	/// call.
	/// </summary>
	static void n_SendSignal_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2, bool p3)
	{
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
		string? p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
		global::OpenTok.Android.Connection? p2 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Connection> (native_p2, JniHandleOwnership.DoNotTransfer);
		__this.SendSignal (p0, p1, p2, p3);
	}
#pragma warning restore 0169

	[Register ("sendSignal", "(Ljava/lang/String;Ljava/lang/String;Lcom/opentok/android/Connection;Z)V", "GetSendSignal_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_ZHandler")]
	public virtual unsafe void SendSignal (string? p0, string? p1, global::OpenTok.Android.Connection? p2, bool p3)
	{
		const string __id = "sendSignal.(Ljava/lang/String;Ljava/lang/String;Lcom/opentok/android/Connection;Z)V";
		IntPtr native_p0 = JNIEnv.NewString (p0);
		IntPtr native_p1 = JNIEnv.NewString (p1);
		try {
			// Four slots in signature order: the two strings, the connection handle, then the
			// boolean.
			JniArgumentValue* __args = stackalloc JniArgumentValue [4];
			__args [0] = new JniArgumentValue (native_p0);
			__args [1] = new JniArgumentValue (native_p1);
			__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
			__args [3] = new JniArgumentValue (p3);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			global::System.GC.KeepAlive (p2);
		}
	}

#pragma warning disable 0169
	/// <summary>
	/// Connector for setArchiveListener. The $ in the JNI type name marks ArchiveListener as a type
	/// nested in Session.
	/// </summary>
	static Delegate GetSetArchiveListener_Lcom_opentok_android_Session_ArchiveListener_Handler ()
	{
		if (cb_setArchiveListener_Lcom_opentok_android_Session_ArchiveListener_ is null)
			cb_setArchiveListener_Lcom_opentok_android_Session_ArchiveListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetArchiveListener_Lcom_opentok_android_Session_ArchiveListener_);
		return cb_setArchiveListener_Lcom_opentok_android_Session_ArchiveListener_;
	}

	static void n_SetArchiveListener_Lcom_opentok_android_Session_ArchiveListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
	{
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		// Returns the borrowed listener handle as the IArchiveListener interface wrapper.
		global::OpenTok.Android.Session.IArchiveListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IArchiveListener> (native_p0, JniHandleOwnership.DoNotTransfer);
		__this.SetArchiveListener (p0);
	}
#pragma warning restore 0169

	[Register ("setArchiveListener", "(Lcom/opentok/android/Session$ArchiveListener;)V", "GetSetArchiveListener_Lcom_opentok_android_Session_ArchiveListener_Handler")]
	public virtual unsafe void SetArchiveListener (global::OpenTok.Android.Session.IArchiveListener? p0)
	{
		const string __id = "setArchiveListener.(Lcom/opentok/android/Session$ArchiveListener;)V";
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// The listener is cast to Java.Lang.Object to read its handle, so an implementation
			// that does not derive from Java.Lang.Object makes the cast throw
			// InvalidCastException. A null listener is sent as IntPtr.Zero.
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			global::System.GC.KeepAlive (p0);
		}
	}

#pragma warning disable 0169
	/// <summary>
	/// Connector for setConnectionListener, cached in its cb_ field on first use like the others.
	/// </summary>
	static Delegate GetSetConnectionListener_Lcom_opentok_android_Session_ConnectionListener_Handler ()
	{
		if (cb_setConnectionListener_Lcom_opentok_android_Session_ConnectionListener_ is null)
			cb_setConnectionListener_Lcom_opentok_android_Session_ConnectionListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetConnectionListener_Lcom_opentok_android_Session_ConnectionListener_);
		return cb_setConnectionListener_Lcom_opentok_android_Session_ConnectionListener_;
	}

	static void n_SetConnectionListener_Lcom_opentok_android_Session_ConnectionListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
	{
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		// Wraps the borrowed handle as the IConnectionListener interface before forwarding it.
		global::OpenTok.Android.Session.IConnectionListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IConnectionListener> (native_p0, JniHandleOwnership.DoNotTransfer);
		__this.SetConnectionListener (p0);
	}
#pragma warning restore 0169

	[Register ("setConnectionListener", "(Lcom/opentok/android/Session$ConnectionListener;)V", "GetSetConnectionListener_Lcom_opentok_android_Session_ConnectionListener_Handler")]
	public virtual unsafe void SetConnectionListener (global::OpenTok.Android.Session.IConnectionListener? p0)
	{
		const string __id = "setConnectionListener.(Lcom/opentok/android/Session$ConnectionListener;)V";
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// Same handle rule as the archive listener: null becomes IntPtr.Zero, and any other
			// value must be a Java.Lang.Object for the cast to succeed.
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			global::System.GC.KeepAlive (p0);
		}
	}

#pragma warning disable 0169
	/// <summary>
	/// Connector for setEncryptionSecret, which takes a single String.
	/// </summary>
	static Delegate GetSetEncryptionSecret_Ljava_lang_String_Handler ()
	{
		if (cb_setEncryptionSecret_Ljava_lang_String_ is null)
			cb_setEncryptionSecret_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetEncryptionSecret_Ljava_lang_String_);
		return cb_setEncryptionSecret_Ljava_lang_String_;
	}

	static void n_SetEncryptionSecret_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
	{
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		// The Java string is copied into a managed string; the borrowed reference stays with the
		// caller.
		string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
		__this.SetEncryptionSecret (p0);
	}
#pragma warning restore 0169

	[Register ("setEncryptionSecret", "(Ljava/lang/String;)V", "GetSetEncryptionSecret_Ljava_lang_String_Handler")]
	public virtual unsafe void SetEncryptionSecret (string? p0)
	{
		const string __id = "setEncryptionSecret.(Ljava/lang/String;)V";
		// Converted to a new local reference, the same way the sendSignal strings are.
		IntPtr native_p0 = JNIEnv.NewString (p0);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (native_p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			// Deleted whether or not the Java call throws, so repeated calls do not pile up local
			// references.
			JNIEnv.DeleteLocalRef (native_p0);
		}
	}

#pragma warning disable 0169
	/// <summary>
	/// Connector for setMuteListener, which takes the nested Session$MuteListener type.
	/// </summary>
	static Delegate GetSetMuteListener_Lcom_opentok_android_Session_MuteListener_Handler ()
	{
		if (cb_setMuteListener_Lcom_opentok_android_Session_MuteListener_ is null)
			cb_setMuteListener_Lcom_opentok_android_Session_MuteListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetMuteListener_Lcom_opentok_android_Session_MuteListener_);
		return cb_setMuteListener_Lcom_opentok_android_Session_MuteListener_;
	}

	static void n_SetMuteListener_Lcom_opentok_android_Session_MuteListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
	{
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		// Wraps the borrowed handle as the IMuteListener interface before forwarding it.
		global::OpenTok.Android.Session.IMuteListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IMuteListener> (native_p0, JniHandleOwnership.DoNotTransfer);
		__this.SetMuteListener (p0);
	}
#pragma warning restore 0169

	[Register ("setMuteListener", "(Lcom/opentok/android/Session$MuteListener;)V", "GetSetMuteListener_Lcom_opentok_android_Session_MuteListener_Handler")]
	public virtual unsafe void SetMuteListener (global::OpenTok.Android.Session.IMuteListener? p0)
	{
		const string __id = "setMuteListener.(Lcom/opentok/android/Session$MuteListener;)V";
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// Null becomes IntPtr.Zero; otherwise the listener's own handle is passed and kept
			// alive in the finally block.
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			global::System.GC.KeepAlive (p0);
		}
	}

#pragma warning disable 0169
	/// <summary>
	/// Connector for setReconnectionListener, which takes the nested Session$ReconnectionListener
	/// type.
	/// </summary>
	static Delegate GetSetReconnectionListener_Lcom_opentok_android_Session_ReconnectionListener_Handler ()
	{
		if (cb_setReconnectionListener_Lcom_opentok_android_Session_ReconnectionListener_ is null)
			cb_setReconnectionListener_Lcom_opentok_android_Session_ReconnectionListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetReconnectionListener_Lcom_opentok_android_Session_ReconnectionListener_);
		return cb_setReconnectionListener_Lcom_opentok_android_Session_ReconnectionListener_;
	}

	static void n_SetReconnectionListener_Lcom_opentok_android_Session_ReconnectionListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
	{
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		// Wraps the borrowed handle as the IReconnectionListener interface before forwarding it.
		global::OpenTok.Android.Session.IReconnectionListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IReconnectionListener> (native_p0, JniHandleOwnership.DoNotTransfer);
		__this.SetReconnectionListener (p0);
	}
#pragma warning restore 0169

	[Register ("setReconnectionListener", "(Lcom/opentok/android/Session$ReconnectionListener;)V", "GetSetReconnectionListener_Lcom_opentok_android_Session_ReconnectionListener_Handler")]
	public virtual unsafe void SetReconnectionListener (global::OpenTok.Android.Session.IReconnectionListener? p0)
	{
		const string __id = "setReconnectionListener.(Lcom/opentok/android/Session$ReconnectionListener;)V";
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// Same null and cast rules as the other listener setters.
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			global::System.GC.KeepAlive (p0);
		}
	}

#pragma warning disable 0169
	/// <summary>
	/// Connector for setSessionListener, which takes the nested Session$SessionListener type.
	/// </summary>
	static Delegate GetSetSessionListener_Lcom_opentok_android_Session_SessionListener_Handler ()
	{
		if (cb_setSessionListener_Lcom_opentok_android_Session_SessionListener_ is null)
			cb_setSessionListener_Lcom_opentok_android_Session_SessionListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetSessionListener_Lcom_opentok_android_Session_SessionListener_);
		return cb_setSessionListener_Lcom_opentok_android_Session_SessionListener_;
	}

	static void n_SetSessionListener_Lcom_opentok_android_Session_SessionListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
	{
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		// Wraps the borrowed handle as the ISessionListener interface before forwarding it.
		global::OpenTok.Android.Session.ISessionListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.ISessionListener> (native_p0, JniHandleOwnership.DoNotTransfer);
		__this.SetSessionListener (p0);
	}
#pragma warning restore 0169

	[Register ("setSessionListener", "(Lcom/opentok/android/Session$SessionListener;)V", "GetSetSessionListener_Lcom_opentok_android_Session_SessionListener_Handler")]
	public virtual unsafe void SetSessionListener (global::OpenTok.Android.Session.ISessionListener? p0)
	{
		const string __id = "setSessionListener.(Lcom/opentok/android/Session$SessionListener;)V";
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// Null becomes IntPtr.Zero; a non-null listener must be a Java.Lang.Object so that its
			// handle can be read.
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			global::System.GC.KeepAlive (p0);
		}
	}

#pragma warning disable 0169
	/// <summary>
	/// Connector for setSignalListener, built on the first request and cached in its cb_ field.
	/// </summary>
	static Delegate GetSetSignalListener_Lcom_opentok_android_Session_SignalListener_Handler ()
	{
		if (cb_setSignalListener_Lcom_opentok_android_Session_SignalListener_ is null)
			cb_setSignalListener_Lcom_opentok_android_Session_SignalListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetSignalListener_Lcom_opentok_android_Session_SignalListener_);
		return cb_setSignalListener_Lcom_opentok_android_Session_SignalListener_;
	}

	static void n_SetSignalListener_Lcom_opentok_android_Session_SignalListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
	{
		// Wraps the borrowed handle as the ISignalListener interface; a null reference gives a
		// null listener.
		global::OpenTok.Android.Session __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		global::OpenTok.Android.Session.ISignalListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.ISignalListener> (native_p0, JniHandleOwnership.DoNotTransfer);
		// Calls the virtual SetSignalListener, so a subclass override receives the listener that
		// Java set.
		__this.SetSignalListener (p0);
	}
#pragma warning restore 0169
}
