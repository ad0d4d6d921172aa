/*
 * Static bindings that let .NET code call the publisher-related static methods of the Java class
 * com/opentok/otc/opentokJNI. They read and write the slots of an otc_publisher_callbacks object,
 * create and delete a publisher, query its settings and related values, and read a slot of an
 * otc_publisher_rtc_stats_report_cb object. Every method copies its arguments into a
 * stack-allocated JniArgumentValue array and calls _members.StaticMethods with a key made of the
 * Java method name and its JNI descriptor. Results come back unchanged, except the name query,
 * which converts a Java string. Methods that pass a Java object keep its wrapper reachable until
 * the call ends. Nothing is stored between calls, and the long values pass through uninterpreted.
 */
namespace Com.Opentok.Otc {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']"
	[global::Android.Runtime.Register ("com/opentok/otc/opentokJNI", DoNotGenerateAcw=true)]
	public partial class OpentokJNI : global::Java.Lang.Object {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_audio_level_updated_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_audio_level_updated_set", "(JLcom/opentok/otc/otc_publisher_callbacks;J)V", "")]
		public unsafe static void Otc_publisher_callbacks_on_audio_level_updated_set (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2, long jarg3)
		{
			// The try/finally is here only so the KeepAlive below runs after the Java call,
			// whether that call returns normally or throws; methods that take no Java object have
			// no such block.
			try {
				// Three slots, one per parameter in the descriptor (J,
				// Lcom/opentok/otc/otc_publisher_callbacks;, J). The count and order must match
				// the descriptor exactly, or Java reads the wrong arguments. stackalloc keeps the
				// array on this method's stack, which is enough because it is only needed until
				// the invoke returns.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				// jarg1 goes through as a raw Java long; this side neither checks nor converts it,
				// so 0 or a negative value reaches Java exactly as given.
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// A null jarg2 becomes IntPtr.Zero, which Java receives as a null reference.
				// Otherwise the wrapper's JNI handle is passed. The cast to Java.Lang.Object is
				// only a route to the Handle property.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// jarg3 is the value to store in the slot; any 64-bit value is accepted without
				// validation here.
				__args [2] = new global::Java.Interop.JniArgumentValue (jarg3);
				// The key is the Java method name, a dot, then the JNI descriptor, and it must
				// agree with the Register attribute above. If either half differs from the Java
				// method, the lookup fails at runtime instead of at compile time. The trailing V
				// means the Java method returns nothing, hence InvokeVoidMethod.
				_members.StaticMethods.InvokeVoidMethod ("otc_publisher_callbacks_on_audio_level_updated_set.(JLcom/opentok/otc/otc_publisher_callbacks;J)V", __args);
			} finally {
				// Keeps jarg2 reachable up to this point, so the garbage collector cannot finalize
				// the wrapper and release its handle while Java may still be using it. Passing
				// null here is harmless.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_audio_stats_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_audio_stats_get", "(JLcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		public unsafe static long Otc_publisher_callbacks_on_audio_stats_get (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2)
		{
			// Same try/finally shape as the setter: the getter also passes a Java object whose
			// wrapper must outlive the call.
			try {
				// Two slots, because the getter descriptor
				// (JLcom/opentok/otc/otc_publisher_callbacks;)J takes the long and the callbacks
				// object but no value.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// Null handling matches the setters: null maps to IntPtr.Zero, so the Java method
				// is called with null rather than this side throwing.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// The J after the closing parenthesis means Java returns a long, which is why
				// InvokeInt64Method is used. The value is returned without interpretation.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_callbacks_on_audio_stats_get.(JLcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __ret;
			} finally {
				// Runs after the return value has been captured in __ret, so the wrapper stays
				// alive for the whole Java call even though the method is already returning.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_audio_stats_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_audio_stats_set", "(JLcom/opentok/otc/otc_publisher_callbacks;J)V", "")]
		public unsafe static void Otc_publisher_callbacks_on_audio_stats_set (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2, long jarg3)
		{
			// Setter counterpart of the audio stats getter above: same first two arguments, plus
			// the new slot value in jarg3.
			try {
				// As with every setter here, three argument slots match the three descriptor
				// parameters.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// The handle is read at this moment; if jarg2 were collected before the invoke,
				// the handle could be stale, which the KeepAlive at the end prevents.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				__args [2] = new global::Java.Interop.JniArgumentValue (jarg3);
				// Void Java method, so no result is read; a Java exception still propagates out,
				// and the finally block still runs.
				_members.StaticMethods.InvokeVoidMethod ("otc_publisher_callbacks_on_audio_stats_set.(JLcom/opentok/otc/otc_publisher_callbacks;J)V", __args);
			} finally {
				// Ends the wrapper's guaranteed lifetime for this call only; keeping it alive any
				// longer is up to the caller.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_error_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_error_get", "(JLcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		public unsafe static long Otc_publisher_callbacks_on_error_get (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2)
		{
			// Getter for the error slot, built in the same way as every other getter: long plus
			// callbacks object in, long out.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				// jarg1 is forwarded untouched, as in all these methods; no zero check is made
				// before calling Java.
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// The key string and the Register attribute carry the same name and descriptor;
				// editing one without the other breaks the lookup.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_callbacks_on_error_get.(JLcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __ret;
			} finally {
				// Needed even on the getter path, since the handle was put into __args before the
				// call.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_error_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_error_set", "(JLcom/opentok/otc/otc_publisher_callbacks;J)V", "")]
		public unsafe static void Otc_publisher_callbacks_on_error_set (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2, long jarg3)
		{
			// Error-slot setter, structured like the audio ones: the try covers argument packing
			// and the call so the KeepAlive always follows.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				// First argument, the raw long, comes before the callbacks object, matching the
				// descriptor order J then L...;.
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// The third slot holds the value to store, again passed as a plain long.
				__args [2] = new global::Java.Interop.JniArgumentValue (jarg3);
				// The descriptor ends in V, so the result of the Java method is discarded by
				// design.
				_members.StaticMethods.InvokeVoidMethod ("otc_publisher_callbacks_on_error_set.(JLcom/opentok/otc/otc_publisher_callbacks;J)V", __args);
			} finally {
				// Same lifetime rule as the other setters.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_publisher_mute_forced_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_publisher_mute_forced_get", "(JLcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		public unsafe static long Otc_publisher_callbacks_on_publisher_mute_forced_get (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2)
		{
			// Getter for the publisher-mute-forced slot, with two inputs and a long result.
			try {
				// Two argument slots; if a parameter were added to the Java signature, both this
				// count and the descriptor in the key would have to change together.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// A null callbacks object is not rejected here; what Java does with a null
				// reference is decided on the Java side.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// Returns the slot value as a Java long; 0 comes back as 0 with no special
				// handling.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_callbacks_on_publisher_mute_forced_get.(JLcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __ret;
			} finally {
				// Keeps jarg2 alive through the call, as in every method that takes a callbacks
				// object.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_publisher_mute_forced_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_publisher_mute_forced_set", "(JLcom/opentok/otc/otc_publisher_callbacks;J)V", "")]
		public unsafe static void Otc_publisher_callbacks_on_publisher_mute_forced_set (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2, long jarg3)
		{
			// Setter for the same slot: three inputs, no result.
			try {
				// Three stack slots, freed automatically when this method returns.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// The handle conversion is the only place where a managed object becomes a JNI
				// reference in these methods.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				__args [2] = new global::Java.Interop.JniArgumentValue (jarg3);
				// Dispatches by name and descriptor to the static Java method; the call completes
				// before execution moves on.
				_members.StaticMethods.InvokeVoidMethod ("otc_publisher_callbacks_on_publisher_mute_forced_set.(JLcom/opentok/otc/otc_publisher_callbacks;J)V", __args);
			} finally {
				// Same reason as above: prevents early collection of the wrapper during the Java
				// call.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_render_frame_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_render_frame_get", "(JLcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		public unsafe static long Otc_publisher_callbacks_on_render_frame_get (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2)
		{
			// Getter for the render-frame slot, in the shared getter pattern.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				// Raw long first, matching the J at the start of the descriptor.
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// The 64-bit result is returned as is; a caller that narrows it to 32 bits would
				// lose the upper half.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_callbacks_on_render_frame_get.(JLcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __ret;
			} finally {
				// Same lifetime guard as the other getters.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_render_frame_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_render_frame_set", "(JLcom/opentok/otc/otc_publisher_callbacks;J)V", "")]
		public unsafe static void Otc_publisher_callbacks_on_render_frame_set (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2, long jarg3)
		{
			// Render-frame setter; it differs from its getter only by the extra long and the void
			// result.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// A null jarg2 still produces a valid call with a null Java reference, not a
				// managed NullReferenceException.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// Any 64-bit value, including 0, is passed unchanged as the new slot content.
				__args [2] = new global::Java.Interop.JniArgumentValue (jarg3);
				// InvokeVoidMethod because the descriptor ends in V.
				_members.StaticMethods.InvokeVoidMethod ("otc_publisher_callbacks_on_render_frame_set.(JLcom/opentok/otc/otc_publisher_callbacks;J)V", __args);
			} finally {
				// Keeps the wrapper reachable until the Java setter has finished.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_stream_created_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_stream_created_get", "(JLcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		public unsafe static long Otc_publisher_callbacks_on_stream_created_get (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2)
		{
			// Getter for the stream-created slot.
			try {
				// Two slots, matching (J...;) in the descriptor.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// The long result passes through unchanged, like every getter in this file.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_callbacks_on_stream_created_get.(JLcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __ret;
			} finally {
				// Guard against the wrapper being collected while its handle is still in use.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_stream_created_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_stream_created_set", "(JLcom/opentok/otc/otc_publisher_callbacks;J)V", "")]
		public unsafe static void Otc_publisher_callbacks_on_stream_created_set (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2, long jarg3)
		{
			// Stream-created setter, with the same three-argument pattern.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// Null maps to IntPtr.Zero; otherwise the live handle of the wrapper is used.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				__args [2] = new global::Java.Interop.JniArgumentValue (jarg3);
				// The key must match the Java side character for character, including the slashes
				// and semicolon in the class name.
				_members.StaticMethods.InvokeVoidMethod ("otc_publisher_callbacks_on_stream_created_set.(JLcom/opentok/otc/otc_publisher_callbacks;J)V", __args);
			} finally {
				// Same KeepAlive rule as the other setters.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_stream_destroyed_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_stream_destroyed_get", "(JLcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		public unsafe static long Otc_publisher_callbacks_on_stream_destroyed_get (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2)
		{
			// Getter for the stream-destroyed slot.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// Same null-to-zero mapping for the callbacks object.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// Long returned directly from Java, unmodified.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_callbacks_on_stream_destroyed_get.(JLcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __ret;
			} finally {
				// Wrapper kept alive for the duration of the call.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_stream_destroyed_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_stream_destroyed_set", "(JLcom/opentok/otc/otc_publisher_callbacks;J)V", "")]
		public unsafe static void Otc_publisher_callbacks_on_stream_destroyed_set (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2, long jarg3)
		{
			// Stream-destroyed setter.
			try {
				// Three argument slots for the three descriptor parameters.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// The third argument is the stored value; the wrapper does not compare it with the
				// current one, so writing the same value twice just calls Java twice.
				__args [2] = new global::Java.Interop.JniArgumentValue (jarg3);
				// No result; any Java-side failure shows up only as an exception.
				_members.StaticMethods.InvokeVoidMethod ("otc_publisher_callbacks_on_stream_destroyed_set.(JLcom/opentok/otc/otc_publisher_callbacks;J)V", __args);
			} finally {
				// Same lifetime guard.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_video_disable_warning_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_video_disable_warning_get", "(JLcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		public unsafe static long Otc_publisher_callbacks_on_video_disable_warning_get (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2)
		{
			// Getter for the video-disable-warning slot.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// The wrapper's handle, or zero for null, is the second argument.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// Returns the slot value as Java reports it.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_callbacks_on_video_disable_warning_get.(JLcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __ret;
			} finally {
				// Keeps jarg2 reachable until the call completes.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_video_disable_warning_lifted_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_video_disable_warning_lifted_get", "(JLcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		public unsafe static long Otc_publisher_callbacks_on_video_disable_warning_lifted_get (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2)
		{
			// Getter for the video-disable-warning-lifted slot. It sits before its own setter and
			// before the plain warning setter, so getter/setter pairs are not always adjacent in
			// this file.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				// Raw long forwarded as the first argument.
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// The long result is handed back unchanged.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_callbacks_on_video_disable_warning_lifted_get.(JLcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __ret;
			} finally {
				// Same lifetime rule as every other callbacks getter.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_video_disable_warning_lifted_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_video_disable_warning_lifted_set", "(JLcom/opentok/otc/otc_publisher_callbacks;J)V", "")]
		public unsafe static void Otc_publisher_callbacks_on_video_disable_warning_lifted_set (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2, long jarg3)
		{
			// Setter for the video-disable-warning-lifted slot.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// Null becomes a Java null; a non-null wrapper contributes its handle.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				__args [2] = new global::Java.Interop.JniArgumentValue (jarg3);
				// Void call keyed by name and descriptor, as with the other setters.
				_members.StaticMethods.InvokeVoidMethod ("otc_publisher_callbacks_on_video_disable_warning_lifted_set.(JLcom/opentok/otc/otc_publisher_callbacks;J)V", __args);
			} finally {
				// KeepAlive after the call, as elsewhere.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_video_disable_warning_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_video_disable_warning_set", "(JLcom/opentok/otc/otc_publisher_callbacks;J)V", "")]
		public unsafe static void Otc_publisher_callbacks_on_video_disable_warning_set (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2, long jarg3)
		{
			// Setter for the plain video-disable-warning slot, the counterpart of the getter
			// further up.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// Same handle conversion as in every setter.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				__args [2] = new global::Java.Interop.JniArgumentValue (jarg3);
				// Any mismatch between this key and the Java method shows up only when the call is
				// made.
				_members.StaticMethods.InvokeVoidMethod ("otc_publisher_callbacks_on_video_disable_warning_set.(JLcom/opentok/otc/otc_publisher_callbacks;J)V", __args);
			} finally {
				// Wrapper lifetime is guaranteed only until this line.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_video_disabled_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_video_disabled_get", "(JLcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		public unsafe static long Otc_publisher_callbacks_on_video_disabled_get (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2)
		{
			// Getter for the video-disabled slot.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				// jarg1 is passed as a raw long, unvalidated.
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// InvokeInt64Method matches the J return type in the descriptor.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_callbacks_on_video_disabled_get.(JLcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __ret;
			} finally {
				// Same guard as the other getters.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_video_disabled_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_video_disabled_set", "(JLcom/opentok/otc/otc_publisher_callbacks;J)V", "")]
		public unsafe static void Otc_publisher_callbacks_on_video_disabled_set (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2, long jarg3)
		{
			// Video-disabled setter.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// The callbacks object becomes a handle or zero, as above.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// The new value for the slot goes in the third slot of the array.
				__args [2] = new global::Java.Interop.JniArgumentValue (jarg3);
				// Void invocation; nothing is returned.
				_members.StaticMethods.InvokeVoidMethod ("otc_publisher_callbacks_on_video_disabled_set.(JLcom/opentok/otc/otc_publisher_callbacks;J)V", __args);
			} finally {
				// Keeps the wrapper alive through the call.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_video_enabled_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_video_enabled_get", "(JLcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		public unsafe static long Otc_publisher_callbacks_on_video_enabled_get (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2)
		{
			// Getter for the video-enabled slot.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// Same null-to-zero mapping.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// The long result is returned unchanged.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_callbacks_on_video_enabled_get.(JLcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __ret;
			} finally {
				// Lifetime guard for jarg2.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_video_enabled_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_video_enabled_set", "(JLcom/opentok/otc/otc_publisher_callbacks;J)V", "")]
		public unsafe static void Otc_publisher_callbacks_on_video_enabled_set (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2, long jarg3)
		{
			// Video-enabled setter.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// Handle or zero for the callbacks object.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				__args [2] = new global::Java.Interop.JniArgumentValue (jarg3);
				// Void call by name-and-descriptor key.
				_members.StaticMethods.InvokeVoidMethod ("otc_publisher_callbacks_on_video_enabled_set.(JLcom/opentok/otc/otc_publisher_callbacks;J)V", __args);
			} finally {
				// KeepAlive after the call, as in all setters.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_video_stats_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_video_stats_get", "(JLcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		public unsafe static long Otc_publisher_callbacks_on_video_stats_get (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2)
		{
			// Getter for the video-stats slot.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// Same handle conversion.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// Returns the slot value as a long.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_callbacks_on_video_stats_get.(JLcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __ret;
			} finally {
				// Guard against early collection.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_on_video_stats_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_on_video_stats_set", "(JLcom/opentok/otc/otc_publisher_callbacks;J)V", "")]
		public unsafe static void Otc_publisher_callbacks_on_video_stats_set (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2, long jarg3)
		{
			// Video-stats setter.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// Null maps to IntPtr.Zero.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				__args [2] = new global::Java.Interop.JniArgumentValue (jarg3);
				// No result is read from this void Java method.
				_members.StaticMethods.InvokeVoidMethod ("otc_publisher_callbacks_on_video_stats_set.(JLcom/opentok/otc/otc_publisher_callbacks;J)V", __args);
			} finally {
				// Keeps jarg2 alive until the setter returns.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_reserved_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_reserved_get", "(JLcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		public unsafe static long Otc_publisher_callbacks_reserved_get (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2)
		{
			// Getter for the reserved slot; it is handled exactly like the named callback slots,
			// with no special treatment here.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// Handle or zero, as elsewhere.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// Long result returned unchanged.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_callbacks_reserved_get.(JLcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __ret;
			} finally {
				// Same lifetime guard.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_reserved_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_reserved_set", "(JLcom/opentok/otc/otc_publisher_callbacks;J)V", "")]
		public unsafe static void Otc_publisher_callbacks_reserved_set (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2, long jarg3)
		{
			// Setter for the reserved slot, with the same pattern as the other setters.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// Same handle conversion.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				__args [2] = new global::Java.Interop.JniArgumentValue (jarg3);
				// Void call; the value in jarg3 is passed without checks.
				_members.StaticMethods.InvokeVoidMethod ("otc_publisher_callbacks_reserved_set.(JLcom/opentok/otc/otc_publisher_callbacks;J)V", __args);
			} finally {
				// KeepAlive after the call.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_user_data_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_user_data_get", "(JLcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		public unsafe static long Otc_publisher_callbacks_user_data_get (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2)
		{
			// Getter for the user_data slot; it returns a long like the callback slots, so this
			// side does not treat it differently.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// Null callbacks object maps to a Java null.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// The long read from Java is returned unchanged.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_callbacks_user_data_get.(JLcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __ret;
			} finally {
				// Keeps the wrapper alive through the call.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_callbacks_user_data_set' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_callbacks_user_data_set", "(JLcom/opentok/otc/otc_publisher_callbacks;J)V", "")]
		public unsafe static void Otc_publisher_callbacks_user_data_set (long jarg1, global::Com.Opentok.Otc.Otc_publisher_callbacks? jarg2, long jarg3)
		{
			// Setter for the user_data slot.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// Handle or zero for jarg2.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// Whatever 64-bit value the caller supplies is stored through Java unchanged.
				__args [2] = new global::Java.Interop.JniArgumentValue (jarg3);
				// Void call keyed by name and descriptor.
				_members.StaticMethods.InvokeVoidMethod ("otc_publisher_callbacks_user_data_set.(JLcom/opentok/otc/otc_publisher_callbacks;J)V", __args);
			} finally {
				// Lifetime guard for the callbacks wrapper.
				global::System.GC.KeepAlive (jarg2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_delete' and count(parameter)=1 and parameter[1][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_delete", "(J)I", "")]
		public unsafe static int Otc_publisher_delete (long obj)
		{
			// A single long parameter means no managed object crosses the boundary, so there is no
			// try/finally and no KeepAlive.
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			// obj is forwarded as a raw long; this side does not check for 0.
			__args [0] = new global::Java.Interop.JniArgumentValue (obj);
			// The descriptor ends in I, so the result is a Java int read with InvokeInt32Method.
			// Its meaning is left to callers; nothing here maps it to an exception.
			int __ret = _members.StaticMethods.InvokeInt32Method ("otc_publisher_delete.(J)I", __args);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_get_audio_fallback_enabled' and count(parameter)=1 and parameter[1][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_get_audio_fallback_enabled", "(J)I", "")]
		public unsafe static int Otc_publisher_get_audio_fallback_enabled (long server)
		{
			// Same one-argument shape as the delete call: only a long, so no lifetime guard is
			// needed.
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (server);
			// Returns a Java int unchanged; this side does not turn it into a bool, so callers
			// compare it themselves.
			int __ret = _members.StaticMethods.InvokeInt32Method ("otc_publisher_get_audio_fallback_enabled.(J)I", __args);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_get_name' and count(parameter)=1 and parameter[1][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_get_name", "(J)Ljava/lang/String;", "")]
		public unsafe static string? Otc_publisher_get_name (long server)
		{
			// One slot for the single long argument.
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (server);
			// The descriptor's Ljava/lang/String; return type makes this an object call, which
			// yields a JniObjectReference rather than a primitive.
			global::Java.Interop.JniObjectReference __rval = _members.StaticMethods.InvokeObjectMethod ("otc_publisher_get_name.(J)Ljava/lang/String;", __args);
			// TransferLocalRef gives the local reference to GetString, which builds a .NET string
			// and releases the reference, so repeated calls do not pile up local references. A
			// null Java result comes back as null, hence the string? return type.
			return global::Android.Runtime.JNIEnv.GetString (__rval.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_get_publish_audio' and count(parameter)=1 and parameter[1][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_get_publish_audio", "(J)I", "")]
		public unsafe static int Otc_publisher_get_publish_audio (long server)
		{
			// Same pattern as the other int getters that take one long.
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (server);
			// Int result passed back as is, with no conversion to bool.
			int __ret = _members.StaticMethods.InvokeInt32Method ("otc_publisher_get_publish_audio.(J)I", __args);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_get_publish_captions' and count(parameter)=1 and parameter[1][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_get_publish_captions", "(J)I", "")]
		public unsafe static int Otc_publisher_get_publish_captions (long server)
		{
			// One long argument, one int result.
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (server);
			// The Java int is returned unchanged.
			int __ret = _members.StaticMethods.InvokeInt32Method ("otc_publisher_get_publish_captions.(J)I", __args);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_get_publish_video' and count(parameter)=1 and parameter[1][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_get_publish_video", "(J)I", "")]
		public unsafe static int Otc_publisher_get_publish_video (long server)
		{
			// Same one-long, int-result shape.
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (server);
			// Returned without interpretation, like the other int getters.
			int __ret = _members.StaticMethods.InvokeInt32Method ("otc_publisher_get_publish_video.(J)I", __args);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_get_rtc_stats_report' and count(parameter)=1 and parameter[1][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_get_rtc_stats_report", "(J)I", "")]
		public unsafe static int Otc_publisher_get_rtc_stats_report (long server)
		{
			// This one also returns an int (descriptor ends in I), not a report object; the value
			// is passed back unchanged.
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (server);
			// Same InvokeInt32Method call as the other int-returning methods.
			int __ret = _members.StaticMethods.InvokeInt32Method ("otc_publisher_get_rtc_stats_report.(J)I", __args);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_get_session' and count(parameter)=1 and parameter[1][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_get_session", "(J)J", "")]
		public unsafe static long Otc_publisher_get_session (long server)
		{
			// One long in, one long out; descriptor (J)J.
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (server);
			// The long from Java is returned unchanged; this side does not wrap it in a managed
			// object.
			long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_get_session.(J)J", __args);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_get_stream' and count(parameter)=1 and parameter[1][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_get_stream", "(J)J", "")]
		public unsafe static long Otc_publisher_get_stream (long server)
		{
			// Same (J)J shape as the session query.
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (server);
			// The returned long is passed through without checks, including 0.
			long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_get_stream.(J)J", __args);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_get_video_type' and count(parameter)=1 and parameter[1][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_get_video_type", "(J)I", "")]
		public unsafe static int Otc_publisher_get_video_type (long server)
		{
			// One long in, int out.
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (server);
			// The int comes back raw; mapping it to any enum is left to callers.
			int __ret = _members.StaticMethods.InvokeInt32Method ("otc_publisher_get_video_type.(J)I", __args);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_new_with_settings' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_callbacks'] and parameter[3][@type='long']]"
		[global::Android.Runtime.Register ("otc_publisher_new_with_settings", "(JLcom/opentok/otc/otc_publisher_callbacks;J)J", "")]
		public unsafe static long Otc_publisher_new_with_settings (long server_settings, global::Com.Opentok.Otc.Otc_publisher_callbacks? jcallbacks, long user_data)
		{
			// Takes a Java object, so the try/finally lifetime guard applies here just as in the
			// slot accessors.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				// The settings value is forwarded as a raw long in the first position.
				__args [0] = new global::Java.Interop.JniArgumentValue (server_settings);
				// A null jcallbacks passes a Java null; otherwise its handle is passed for the
				// duration of the call.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jcallbacks == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jcallbacks).Handle);
				// user_data is forwarded as a plain long, third in the descriptor order.
				__args [2] = new global::Java.Interop.JniArgumentValue (user_data);
				// The J after the parenthesis gives a long result, returned unchanged.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_new_with_settings.(JLcom/opentok/otc/otc_publisher_callbacks;J)J", __args);
				return __ret;
			} finally {
				// KeepAlive covers only this call; if the wrapper is needed afterwards, the caller
				// must keep its own reference.
				global::System.GC.KeepAlive (jcallbacks);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='opentokJNI']/method[@name='otc_publisher_rtc_stats_report_cb_on_rtc_stats_report_get' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.opentok.otc.otc_publisher_rtc_stats_report_cb']]"
		[global::Android.Runtime.Register ("otc_publisher_rtc_stats_report_cb_on_rtc_stats_report_get", "(JLcom/opentok/otc/otc_publisher_rtc_stats_report_cb;)J", "")]
		public unsafe static long Otc_publisher_rtc_stats_report_cb_on_rtc_stats_report_get (long jarg1, global::Com.Opentok.Otc.Otc_publisher_rtc_stats_report_cb? jarg2)
		{
			// Same getter pattern, but the object parameter is an
			// otc_publisher_rtc_stats_report_cb rather than a publisher callbacks object.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				// Raw long first, as in every slot accessor.
				__args [0] = new global::Java.Interop.JniArgumentValue (jarg1);
				// Null maps to IntPtr.Zero; otherwise the handle of the stats-report callback
				// wrapper is passed.
				__args [1] = new global::Java.Interop.JniArgumentValue ((jarg2 == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) jarg2).Handle);
				// The descriptor names otc_publisher_rtc_stats_report_cb, so the key differs from
				// the callbacks getters in its class name as well as its method name.
				long __ret = _members.StaticMethods.InvokeInt64Method ("otc_publisher_rtc_stats_report_cb_on_rtc_stats_report_get.(JLcom/opentok/otc/otc_publisher_rtc_stats_report_cb;)J", __args);
				return __ret;
			} finally {
				// Keeps the stats-report callback wrapper alive until the Java call has returned.
				global::System.GC.KeepAlive (jarg2);
			}
		}
	}
}
