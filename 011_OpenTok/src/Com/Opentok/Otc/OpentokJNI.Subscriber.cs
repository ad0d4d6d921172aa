/*
 * Forwards static C# calls over JNI to static methods of the Java class
 * com/opentok/otc/opentokJNI, covering a subscriber callbacks record and a subscriber. Most
 * methods come in _get/_set pairs. A getter passes a long and the Java handle of an
 * Otc_subscriber_callbacks wrapper and returns a long. A setter passes those same two values plus
 * a new long and returns nothing. Each call names its Java target with a constant "name.signature"
 * string given to the shared _members static invoker. Otc_subscriber_delete passes one long and
 * returns an int, and the two final query methods send a primitive array to Java and copy its
 * contents back after the call.
 */
using System;
using Object = Java.Lang.Object;

namespace Com.Opentok.Otc
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']"
	[global::Android.Runtime.Register ("com/opentok/otc/opentokJNI", DoNotGenerateAcw=true)]
	public partial class OpentokJNI : global::Java.Lang.Object
	{
		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_audio_level_updated_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_audio_level_updated_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_on_audio_level_updated_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// The id joins the Java method name and its JNI signature with a dot. The signature
			// (JLcom/opentok/otc/otc_subscriber_callbacks;)J means one long, one object of that
			// Java class, and a long result. It must stay in step with the Register attribute
			// above and with the argument kinds packed below.
			const string __id = "otc_subscriber_callbacks_on_audio_level_updated_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			// The try exists only so the finally can keep p1 reachable even when the Java call
			// throws.
			try {
				// There are two argument slots, one per parameter in the signature. The stackalloc
				// memory is released when the method returns, so no heap allocation is made per
				// call.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				// p0 goes through unchanged as a JNI long, the J in the signature.
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				// A null wrapper is sent as IntPtr.Zero, which JNI receives as a null object
				// reference. Otherwise the wrapper's Handle, its Java object reference, is passed.
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// InvokeInt64Method is used because the signature ends in J.
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				// The long comes back exactly as the Java method returned it, with no conversion
				// or check.
				return __rm;
			} finally {
				// Only the raw Handle went into __args, so nothing else refers to p1 during the
				// call. GC.KeepAlive keeps p1 reachable up to this point, so it cannot be
				// collected or finalized while the Java method still uses its handle.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_audio_level_updated_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_audio_level_updated_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_on_audio_level_updated_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// The setter signature (JLcom/opentok/otc/otc_subscriber_callbacks;J)V takes the same
			// long and object as the getter, plus the value to store, and has a void result.
			const string __id = "otc_subscriber_callbacks_on_audio_level_updated_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				// There are three slots here, matching the three parameters of the V signature;
				// the slot order must follow the signature order.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// p2 is passed as a raw long with no range check, so any 64-bit value, zero
				// included, reaches Java unchanged.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				// InvokeVoidMethod matches the trailing V. Since nothing is returned, a failure on
				// the Java side can only surface as an exception thrown out of this call.
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// As in the getter, p1 must outlive the Java call that is using its handle.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_audio_stats_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_audio_stats_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_on_audio_stats_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// This has the same shape as the audio level getter. Only the id string chooses the
			// Java method, so the C# method name plays no part in the lookup.
			const string __id = "otc_subscriber_callbacks_on_audio_stats_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				// A null record again becomes IntPtr.Zero rather than an exception on the C# side.
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				// The returned long is handed back as is.
				return __rm;
			} finally {
				// This keeps p1 alive through the call, for the same reason as above.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_audio_stats_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_audio_stats_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_on_audio_stats_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// This is the setter counterpart of the audio stats getter. Its argument order is the
			// long, then the record, then the new value.
			const string __id = "otc_subscriber_callbacks_on_audio_stats_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The new value is the last argument, after the record handle, matching the
				// trailing J before V.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// This guards p1 until the void call has returned or thrown.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_caption_text_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_caption_text_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_on_caption_text_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// The caption text getter differs from its siblings only in the Java method named
			// here.
			const string __id = "otc_subscriber_callbacks_on_caption_text_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				// Passing a null wrapper is allowed at this level; what the Java method does with
				// a null object is not decided here.
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				// The result is the long from InvokeInt64Method, unchanged.
				return __rm;
			} finally {
				// The wrapper stays reachable until after the call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_caption_text_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_caption_text_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_on_caption_text_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// This is the caption text setter: one long, the record, then the value, with a void
			// result.
			const string __id = "otc_subscriber_callbacks_on_caption_text_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// p2 is forwarded untouched; no validation happens on the C# side.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// This keeps the record wrapper alive past the Java call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_connected_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_connected_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_on_connected_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// This getter's id names the connected member.
			const string __id = "otc_subscriber_callbacks_on_connected_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				// The handle or IntPtr.Zero occupies slot 1, right after p0, as the signature
				// requires.
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				// The long is returned straight from the JNI call.
				return __rm;
			} finally {
				// p1 stays alive while its handle is in use.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_connected_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_connected_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_on_connected_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// This setter's id names the connected member with the three-argument void signature.
			const string __id = "otc_subscriber_callbacks_on_connected_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The third slot carries the value to store.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// This keeps the record wrapper alive until the set has finished.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_disconnected_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_disconnected_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_on_disconnected_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// The disconnected getter has the same two-argument, long-returning shape.
			const string __id = "otc_subscriber_callbacks_on_disconnected_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				// A null record is passed as a null JNI reference.
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				// The value comes back unchanged from Java.
				return __rm;
			} finally {
				// This guards the wrapper for the duration of the call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_disconnected_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_disconnected_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_on_disconnected_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// The disconnected setter follows the same argument order: long, record, value.
			const string __id = "otc_subscriber_callbacks_on_disconnected_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// p2 is sent as is, so zero is passed through like any other value.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// This keeps p1 reachable until the void call returns.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_error_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_error_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_on_error_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// This getter's id names the error member.
			const string __id = "otc_subscriber_callbacks_on_error_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The signature's J result selects the Int64 invoker.
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				return __rm;
			} finally {
				// p1 is kept alive across the call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_error_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_error_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_on_error_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// This setter's id names the error member.
			const string __id = "otc_subscriber_callbacks_on_error_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The value to store sits in the last slot.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// This guards the wrapper until the Java method is done with its handle.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_reconnected_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_reconnected_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_on_reconnected_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// The reconnected getter uses the same two-argument id.
			const string __id = "otc_subscriber_callbacks_on_reconnected_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				// The record handle, or zero when p1 is null, fills slot 1.
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				// The long is returned without change.
				return __rm;
			} finally {
				// This keeps the wrapper reachable during the call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_reconnected_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_reconnected_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_on_reconnected_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// The reconnected setter uses the same three-argument void id.
			const string __id = "otc_subscriber_callbacks_on_reconnected_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// p2 is forwarded as the third JNI long.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// p1 is kept alive until the set has finished.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_render_frame_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_render_frame_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_on_render_frame_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// This getter's id names the render frame member.
			const string __id = "otc_subscriber_callbacks_on_render_frame_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The Int64 invoker matches the J at the end of the signature.
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				return __rm;
			} finally {
				// The wrapper stays reachable until the call returns or throws.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_render_frame_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_render_frame_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_on_render_frame_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// This setter's id names the render frame member.
			const string __id = "otc_subscriber_callbacks_on_render_frame_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The new value goes last, after the record handle.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// This keeps the wrapper alive past the void call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_video_data_received_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_video_data_received_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_on_video_data_received_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// The video data received getter has the same two-argument shape.
			const string __id = "otc_subscriber_callbacks_on_video_data_received_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				// A null record maps to IntPtr.Zero here as well.
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				// The long comes back unaltered.
				return __rm;
			} finally {
				// p1 is kept alive for the duration of the call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_video_data_received_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_video_data_received_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_on_video_data_received_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// The video data received setter takes the long, the record, and the value.
			const string __id = "otc_subscriber_callbacks_on_video_data_received_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// p2 reaches Java unchanged.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// This guards the wrapper until the set completes.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_video_disable_warning_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_video_disable_warning_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_on_video_disable_warning_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// This getter's id names the video disable warning member; its setter is the one that
			// reads with the same member name further on.
			const string __id = "otc_subscriber_callbacks_on_video_disable_warning_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The Int64 invoker returns the stored long.
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				return __rm;
			} finally {
				// The record wrapper is kept alive across the call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_video_disable_warning_lifted_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_video_disable_warning_lifted_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_on_video_disable_warning_lifted_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// The lifted variant has its own member name in the id, distinct from the plain
			// warning accessors.
			const string __id = "otc_subscriber_callbacks_on_video_disable_warning_lifted_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The long is passed back as returned by Java.
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				return __rm;
			} finally {
				// p1 stays reachable until after the call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_video_disable_warning_lifted_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_video_disable_warning_lifted_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_on_video_disable_warning_lifted_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// This setter for the lifted variant uses the three-argument void signature.
			const string __id = "otc_subscriber_callbacks_on_video_disable_warning_lifted_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The value to store is in the third slot.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// This keeps the wrapper alive until the set returns.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_video_disable_warning_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_video_disable_warning_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_on_video_disable_warning_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// The plain video disable warning setter pairs with the getter above that names the
			// same member.
			const string __id = "otc_subscriber_callbacks_on_video_disable_warning_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// p2 goes through as the third JNI long, unchecked.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// This guards p1 during the void call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_video_disabled_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_video_disabled_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_on_video_disabled_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// This getter's id names the video disabled member.
			const string __id = "otc_subscriber_callbacks_on_video_disabled_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				// A null record becomes a null JNI reference.
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				// The result is returned without change.
				return __rm;
			} finally {
				// The wrapper is kept alive across the call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_video_disabled_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_video_disabled_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_on_video_disabled_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// This setter's id names the video disabled member.
			const string __id = "otc_subscriber_callbacks_on_video_disabled_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The new value is last in the argument list.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// p1 stays reachable until the set has finished.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_video_enabled_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_video_enabled_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_on_video_enabled_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// This getter's id names the video enabled member.
			const string __id = "otc_subscriber_callbacks_on_video_enabled_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The J result selects the Int64 invoker.
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				return __rm;
			} finally {
				// This keeps the wrapper alive during the call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_video_enabled_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_video_enabled_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_on_video_enabled_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// This setter's id names the video enabled member.
			const string __id = "otc_subscriber_callbacks_on_video_enabled_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// p2 is forwarded as is.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// This guards the record wrapper until the Java call ends.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_video_stats_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_video_stats_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_on_video_stats_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// This getter's id names the video stats member.
			const string __id = "otc_subscriber_callbacks_on_video_stats_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The long is returned straight from the JNI call.
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				return __rm;
			} finally {
				// p1 is kept alive for the call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_on_video_stats_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_on_video_stats_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_on_video_stats_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// This setter's id names the video stats member.
			const string __id = "otc_subscriber_callbacks_on_video_stats_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The value to store fills the third slot.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// The wrapper stays reachable until the void call returns.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_reserved_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_reserved_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_reserved_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// This getter's id names the reserved member; it is marshalled like any other long
			// member.
			const string __id = "otc_subscriber_callbacks_reserved_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// Whatever long Java returns is passed back unchanged.
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				return __rm;
			} finally {
				// This keeps p1 alive across the call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_reserved_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_reserved_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_reserved_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// This setter's id names the reserved member.
			const string __id = "otc_subscriber_callbacks_reserved_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// p2 is sent unchanged as the third argument.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// This guards the wrapper until the set has finished.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_user_data_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_user_data_get", "(JLcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		public static unsafe long Otc_subscriber_callbacks_user_data_get (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1)
		{
			// This getter's id names the user data member. The long it returns is handed back as
			// is, and this code does not interpret it.
			const string __id = "otc_subscriber_callbacks_user_data_get.(JLcom/opentok/otc/otc_subscriber_callbacks;)J";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The Int64 invoker matches the signature's J result.
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				return __rm;
			} finally {
				// p1 stays alive during the call.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_callbacks_user_data_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_subscriber_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_subscriber_callbacks_user_data_set", "(JLcom/opentok/otc/otc_subscriber_callbacks;J)V", "")]
		public static unsafe void Otc_subscriber_callbacks_user_data_set (long p0, global::Com.Opentok.Otc.Otc_subscriber_callbacks p1, long p2)
		{
			// This setter's id names the user data member. Any long, including zero, is accepted
			// and stored by the Java side as given.
			const string __id = "otc_subscriber_callbacks_user_data_set.(JLcom/opentok/otc/otc_subscriber_callbacks;J)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The value goes last, after the record handle.
				__args [2] = new global::Java.Interop.JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				// This keeps the wrapper alive until the set returns.
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_delete']"
		[global::Android.Runtime.Register ("otc_subscriber_delete", "(J)I", "")]
		public static unsafe int Otc_subscriber_delete (long p0)
		{
			const string __id = "otc_subscriber_delete.(J)I";
			// No object argument is passed, so there is no handle to keep alive, and this method
			// needs no try/finally.
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			var __rm = _members.StaticMethods.InvokeInt32Method (__id, __args);
			// The int is returned as is. This wrapper throws nothing of its own for any particular
			// value.
			return __rm;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_get_audio_volume']"
		[global::Android.Runtime.Register ("otc_subscriber_get_audio_volume", "(J[D)I", "")]
		public static unsafe int Otc_subscriber_get_audio_volume (long p0, double[] p1)
		{
			const string __id = "otc_subscriber_get_audio_volume.(J[D)I";
			// NewArray builds a Java double[] that holds a copy of p1's elements. The Java method
			// works on that copy, not on the managed array, so its writes only reach p1 through
			// the copy back in the finally.
			IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewArray (p1);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				// The array's JNI reference is passed where the accessors above pass a wrapper
				// Handle.
				__args [1] = new global::Java.Interop.JniArgumentValue (native_p1);
				// The int result uses the Int32 invoker, matching the trailing I.
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, __args);
				return __rm;
			} finally {
				// When p1 is null there is no managed array to copy into, so both the copy back
				// and the release are skipped.
				if (p1 != null) {
					// CopyArray must run before DeleteLocalRef, because the reference cannot be
					// used once it is deleted. Because this runs in the finally, the copy back
					// happens even if the call throws. For example, with a caller's new double[1],
					// p1[0] afterwards holds whatever the Java method stored at index 0.
					global::Android.Runtime.JNIEnv.CopyArray (native_p1, p1);
					// Deleting the local reference frees it right away, so repeated calls do not
					// keep adding local references.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				}
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_subscriber_get_preferred_framerate']"
		[global::Android.Runtime.Register ("otc_subscriber_get_preferred_framerate", "(J[F)I", "")]
		public static unsafe int Otc_subscriber_get_preferred_framerate (long p0, float[] p1)
		{
			const string __id = "otc_subscriber_get_preferred_framerate.(J[F)I";
			// A Java float[] copy of p1 is created. Changes made by Java become visible in p1 only
			// after the copy back below.
			IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewArray (p1);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				__args [1] = new global::Java.Interop.JniArgumentValue (native_p1);
				// The int result comes from the Int32 invoker, unchanged.
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, __args);
				return __rm;
			} finally {
				// With a null p1 there is nothing to copy into or release.
				if (p1 != null) {
					// The copy back must come before the reference is deleted. For example, a new
					// float[1] passed in afterwards holds at index 0 the value the Java method
					// wrote there.
					global::Android.Runtime.JNIEnv.CopyArray (native_p1, p1);
					// This releases the local array reference once its contents have been copied
					// out.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				}
				global::System.GC.KeepAlive (p1);
			}
		}
	}
}
