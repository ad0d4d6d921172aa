/*
 * Wraps a set of static Java methods so C# code can call them: getters and setters for fields of a
 * session-callbacks object, read-only getters on a capabilities object, and session operations
 * such as connecting, disconnecting, deleting, force-muting and reading ICE configuration. Each
 * method packs its arguments into a stack-allocated JniArgumentValue array in the exact order of
 * its JNI signature. It then calls the Java method through _members.StaticMethods, choosing the
 * Invoke method by the signature's return letter. Managed objects and Java references created for
 * the call are kept alive or released in a finally block. Arrays passed in have their elements
 * copied back afterwards, so changes the Java side makes to them reach the caller.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Opentok.Otc
{
	public partial class OpentokJNI
	{
		/// <summary>
		/// Reads one field of a callbacks object as a Java long, following the signature
		/// "(JLcom/opentok/otc/otc_session_callbacks;)J": a long, then the wrapper object,
		/// returning a long. The other callback getters below follow the same steps and differ only
		/// in the Java method they name.
		/// </summary>
		[Register ("otc_session_callbacks_on_reconnection_started_get", "(JLcom/opentok/otc/otc_session_callbacks;)J", "")]
		public static unsafe long Otc_session_callbacks_on_reconnection_started_get (long p0, Otc_session_callbacks p1)
		{
			// The finally block runs even if the Java call throws. It keeps p1 reachable until the
			// call has finished with its handle.
			try {
				// Two slots, one per parameter in the signature. stackalloc puts them on the
				// stack, so the call allocates nothing on the heap and the memory goes away when
				// the method returns.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				// A null wrapper becomes IntPtr.Zero, which Java receives as null. This wrapper
				// does no null check of its own.
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				// The key is the Java method name, a dot, then the JNI signature. It must match a
				// static method on the Java class exactly, or the lookup cannot bind it. The
				// trailing J selects InvokeInt64Method.
				return _members.StaticMethods.InvokeInt64Method ("otc_session_callbacks_on_reconnection_started_get.(JLcom/opentok/otc/otc_session_callbacks;)J", __args);
			} finally {
				// Without this, p1 could be collected after its Handle was read but while Java was
				// still using that reference.
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Writes one field of a callbacks object. The signature "(J...;J)V" adds a third long, the
		/// value to store, and returns nothing. The other callback setters below repeat this shape.
		/// </summary>
		[Register ("otc_session_callbacks_on_reconnection_started_set", "(JLcom/opentok/otc/otc_session_callbacks;J)V", "")]
		public static unsafe void Otc_session_callbacks_on_reconnection_started_set (long p0, Otc_session_callbacks p1, long p2)
		{
			try {
				// Three slots here because the setter takes one more long than the getter.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				// p2 is passed through as a Java long without conversion or checks, so any 64-bit
				// value reaches Java unchanged.
				__args [2] = new JniArgumentValue (p2);
				// The V return letter means InvokeVoidMethod. A mismatch between this call and the
				// signature would ask JNI for a method that does not exist.
				_members.StaticMethods.InvokeVoidMethod ("otc_session_callbacks_on_reconnection_started_set.(JLcom/opentok/otc/otc_session_callbacks;J)V", __args);
			} finally {
				// The same keep-alive as in the getter. The setter passes p1's handle across in
				// the same way.
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Getter for the signal-received slot. Its arguments and the way its result comes back are
		/// the same as in the reconnection getter above.
		/// </summary>
		[Register ("otc_session_callbacks_on_signal_received_get", "(JLcom/opentok/otc/otc_session_callbacks;)J", "")]
		public static unsafe long Otc_session_callbacks_on_signal_received_get (long p0, Otc_session_callbacks p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				// The long that comes back is returned to the caller as is. This wrapper does not
				// interpret it.
				return _members.StaticMethods.InvokeInt64Method ("otc_session_callbacks_on_signal_received_get.(JLcom/opentok/otc/otc_session_callbacks;)J", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Setter for the signal-received slot. The value in p2 is passed in the third argument
		/// position.
		/// </summary>
		[Register ("otc_session_callbacks_on_signal_received_set", "(JLcom/opentok/otc/otc_session_callbacks;J)V", "")]
		public static unsafe void Otc_session_callbacks_on_signal_received_set (long p0, Otc_session_callbacks p1, long p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				__args [2] = new JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod ("otc_session_callbacks_on_signal_received_set.(JLcom/opentok/otc/otc_session_callbacks;J)V", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Getter for the stream-dropped slot.
		/// </summary>
		[Register ("otc_session_callbacks_on_stream_dropped_get", "(JLcom/opentok/otc/otc_session_callbacks;)J", "")]
		public static unsafe long Otc_session_callbacks_on_stream_dropped_get (long p0, Otc_session_callbacks p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				return _members.StaticMethods.InvokeInt64Method ("otc_session_callbacks_on_stream_dropped_get.(JLcom/opentok/otc/otc_session_callbacks;)J", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Setter for the stream-dropped slot. The order of arguments in __args must stay long,
		/// object, long to match the signature.
		/// </summary>
		[Register ("otc_session_callbacks_on_stream_dropped_set", "(JLcom/opentok/otc/otc_session_callbacks;J)V", "")]
		public static unsafe void Otc_session_callbacks_on_stream_dropped_set (long p0, Otc_session_callbacks p1, long p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				__args [2] = new JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod ("otc_session_callbacks_on_stream_dropped_set.(JLcom/opentok/otc/otc_session_callbacks;J)V", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Getter for the stream-has-audio-changed slot.
		/// </summary>
		[Register ("otc_session_callbacks_on_stream_has_audio_changed_get", "(JLcom/opentok/otc/otc_session_callbacks;)J", "")]
		public static unsafe long Otc_session_callbacks_on_stream_has_audio_changed_get (long p0, Otc_session_callbacks p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				return _members.StaticMethods.InvokeInt64Method ("otc_session_callbacks_on_stream_has_audio_changed_get.(JLcom/opentok/otc/otc_session_callbacks;)J", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Setter for the stream-has-audio-changed slot.
		/// </summary>
		[Register ("otc_session_callbacks_on_stream_has_audio_changed_set", "(JLcom/opentok/otc/otc_session_callbacks;J)V", "")]
		public static unsafe void Otc_session_callbacks_on_stream_has_audio_changed_set (long p0, Otc_session_callbacks p1, long p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				__args [2] = new JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod ("otc_session_callbacks_on_stream_has_audio_changed_set.(JLcom/opentok/otc/otc_session_callbacks;J)V", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Getter for the stream-has-captions-changed slot.
		/// </summary>
		[Register ("otc_session_callbacks_on_stream_has_captions_changed_get", "(JLcom/opentok/otc/otc_session_callbacks;)J", "")]
		public static unsafe long Otc_session_callbacks_on_stream_has_captions_changed_get (long p0, Otc_session_callbacks p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				return _members.StaticMethods.InvokeInt64Method ("otc_session_callbacks_on_stream_has_captions_changed_get.(JLcom/opentok/otc/otc_session_callbacks;)J", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Setter for the stream-has-captions-changed slot.
		/// </summary>
		[Register ("otc_session_callbacks_on_stream_has_captions_changed_set", "(JLcom/opentok/otc/otc_session_callbacks;J)V", "")]
		public static unsafe void Otc_session_callbacks_on_stream_has_captions_changed_set (long p0, Otc_session_callbacks p1, long p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				__args [2] = new JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod ("otc_session_callbacks_on_stream_has_captions_changed_set.(JLcom/opentok/otc/otc_session_callbacks;J)V", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Getter for the stream-has-video-changed slot.
		/// </summary>
		[Register ("otc_session_callbacks_on_stream_has_video_changed_get", "(JLcom/opentok/otc/otc_session_callbacks;)J", "")]
		public static unsafe long Otc_session_callbacks_on_stream_has_video_changed_get (long p0, Otc_session_callbacks p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				return _members.StaticMethods.InvokeInt64Method ("otc_session_callbacks_on_stream_has_video_changed_get.(JLcom/opentok/otc/otc_session_callbacks;)J", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Setter for the stream-has-video-changed slot.
		/// </summary>
		[Register ("otc_session_callbacks_on_stream_has_video_changed_set", "(JLcom/opentok/otc/otc_session_callbacks;J)V", "")]
		public static unsafe void Otc_session_callbacks_on_stream_has_video_changed_set (long p0, Otc_session_callbacks p1, long p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				__args [2] = new JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod ("otc_session_callbacks_on_stream_has_video_changed_set.(JLcom/opentok/otc/otc_session_callbacks;J)V", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Getter for the stream-received slot.
		/// </summary>
		[Register ("otc_session_callbacks_on_stream_received_get", "(JLcom/opentok/otc/otc_session_callbacks;)J", "")]
		public static unsafe long Otc_session_callbacks_on_stream_received_get (long p0, Otc_session_callbacks p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				return _members.StaticMethods.InvokeInt64Method ("otc_session_callbacks_on_stream_received_get.(JLcom/opentok/otc/otc_session_callbacks;)J", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Setter for the stream-received slot.
		/// </summary>
		[Register ("otc_session_callbacks_on_stream_received_set", "(JLcom/opentok/otc/otc_session_callbacks;J)V", "")]
		public static unsafe void Otc_session_callbacks_on_stream_received_set (long p0, Otc_session_callbacks p1, long p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				__args [2] = new JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod ("otc_session_callbacks_on_stream_received_set.(JLcom/opentok/otc/otc_session_callbacks;J)V", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Getter for the stream-video-dimensions-changed slot.
		/// </summary>
		[Register ("otc_session_callbacks_on_stream_video_dimensions_changed_get", "(JLcom/opentok/otc/otc_session_callbacks;)J", "")]
		public static unsafe long Otc_session_callbacks_on_stream_video_dimensions_changed_get (long p0, Otc_session_callbacks p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				return _members.StaticMethods.InvokeInt64Method ("otc_session_callbacks_on_stream_video_dimensions_changed_get.(JLcom/opentok/otc/otc_session_callbacks;)J", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Setter for the stream-video-dimensions-changed slot.
		/// </summary>
		[Register ("otc_session_callbacks_on_stream_video_dimensions_changed_set", "(JLcom/opentok/otc/otc_session_callbacks;J)V", "")]
		public static unsafe void Otc_session_callbacks_on_stream_video_dimensions_changed_set (long p0, Otc_session_callbacks p1, long p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				__args [2] = new JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod ("otc_session_callbacks_on_stream_video_dimensions_changed_set.(JLcom/opentok/otc/otc_session_callbacks;J)V", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Getter for the stream-video-type-changed slot.
		/// </summary>
		[Register ("otc_session_callbacks_on_stream_video_type_changed_get", "(JLcom/opentok/otc/otc_session_callbacks;)J", "")]
		public static unsafe long Otc_session_callbacks_on_stream_video_type_changed_get (long p0, Otc_session_callbacks p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				return _members.StaticMethods.InvokeInt64Method ("otc_session_callbacks_on_stream_video_type_changed_get.(JLcom/opentok/otc/otc_session_callbacks;)J", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Setter for the stream-video-type-changed slot.
		/// </summary>
		[Register ("otc_session_callbacks_on_stream_video_type_changed_set", "(JLcom/opentok/otc/otc_session_callbacks;J)V", "")]
		public static unsafe void Otc_session_callbacks_on_stream_video_type_changed_set (long p0, Otc_session_callbacks p1, long p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				__args [2] = new JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod ("otc_session_callbacks_on_stream_video_type_changed_set.(JLcom/opentok/otc/otc_session_callbacks;J)V", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Getter for the reserved slot. It works like the callback getters and passes the long
		/// back untouched.
		/// </summary>
		[Register ("otc_session_callbacks_reserved_get", "(JLcom/opentok/otc/otc_session_callbacks;)J", "")]
		public static unsafe long Otc_session_callbacks_reserved_get (long p0, Otc_session_callbacks p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				return _members.StaticMethods.InvokeInt64Method ("otc_session_callbacks_reserved_get.(JLcom/opentok/otc/otc_session_callbacks;)J", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Setter for the reserved slot.
		/// </summary>
		[Register ("otc_session_callbacks_reserved_set", "(JLcom/opentok/otc/otc_session_callbacks;J)V", "")]
		public static unsafe void Otc_session_callbacks_reserved_set (long p0, Otc_session_callbacks p1, long p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				__args [2] = new JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod ("otc_session_callbacks_reserved_set.(JLcom/opentok/otc/otc_session_callbacks;J)V", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Getter for the user-data slot. The returned long is handed back exactly as Java produced
		/// it.
		/// </summary>
		[Register ("otc_session_callbacks_user_data_get", "(JLcom/opentok/otc/otc_session_callbacks;)J", "")]
		public static unsafe long Otc_session_callbacks_user_data_get (long p0, Otc_session_callbacks p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				return _members.StaticMethods.InvokeInt64Method ("otc_session_callbacks_user_data_get.(JLcom/opentok/otc/otc_session_callbacks;)J", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Setter for the user-data slot. Whatever long is stored here is what the matching getter
		/// returns, as far as this wrapper is concerned.
		/// </summary>
		[Register ("otc_session_callbacks_user_data_set", "(JLcom/opentok/otc/otc_session_callbacks;J)V", "")]
		public static unsafe void Otc_session_callbacks_user_data_set (long p0, Otc_session_callbacks p1, long p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				__args [2] = new JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod ("otc_session_callbacks_user_data_set.(JLcom/opentok/otc/otc_session_callbacks;J)V", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Reads a capabilities field. The signature ends in I, so the Java int is returned through
		/// InvokeInt32Method instead of the Int64 path the callback getters use.
		/// </summary>
		[Register ("otc_session_capabilities_force_mute_get", "(JLcom/opentok/otc/otc_session_capabilities;)I", "")]
		public static unsafe int Otc_session_capabilities_force_mute_get (long p0, Otc_session_capabilities p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				// The int result is returned without mapping to bool or an enum, so the caller
				// must interpret its value.
				return _members.StaticMethods.InvokeInt32Method ("otc_session_capabilities_force_mute_get.(JLcom/opentok/otc/otc_session_capabilities;)I", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Reads the publish field of a capabilities object. It takes the same two arguments and
		/// gives back an int the same way.
		/// </summary>
		[Register ("otc_session_capabilities_publish_get", "(JLcom/opentok/otc/otc_session_capabilities;)I", "")]
		public static unsafe int Otc_session_capabilities_publish_get (long p0, Otc_session_capabilities p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				return _members.StaticMethods.InvokeInt32Method ("otc_session_capabilities_publish_get.(JLcom/opentok/otc/otc_session_capabilities;)I", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Reads the subscribe field of a capabilities object in the same way.
		/// </summary>
		[Register ("otc_session_capabilities_subscribe_get", "(JLcom/opentok/otc/otc_session_capabilities;)I", "")]
		public static unsafe int Otc_session_capabilities_subscribe_get (long p0, Otc_session_capabilities p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				return _members.StaticMethods.InvokeInt32Method ("otc_session_capabilities_subscribe_get.(JLcom/opentok/otc/otc_session_capabilities;)I", __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Connects using three strings and two ints, and returns the Java int result. The
		/// signature order is long, String, String, int, int, String, and __args below must follow
		/// it slot for slot.
		/// </summary>
		[Register ("otc_session_connect_to_host", "(JLjava/lang/String;Ljava/lang/String;IILjava/lang/String;)I", "")]
		public static unsafe int Otc_session_connect_to_host (long p0, string p1, string p2, int p3, int p4, string p5)
		{
			// Each managed string is turned into a new Java string local reference before the
			// call. Unlike wrapper objects, strings have no existing handle to pass.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			IntPtr native_p2 = JNIEnv.NewString (p2);
			IntPtr native_p5 = JNIEnv.NewString (p5);
			try {
				// Six slots. Index 0 is p0, 1 and 2 are the first two strings, 3 and 4 are the
				// ints, and 5 is the last string, which is p5.
				JniArgumentValue* __args = stackalloc JniArgumentValue [6];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (native_p2);
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue (native_p5);
				return _members.StaticMethods.InvokeInt32Method ("otc_session_connect_to_host.(JLjava/lang/String;Ljava/lang/String;IILjava/lang/String;)I", __args);
			} finally {
				// The finally block deletes each local reference, whether the call returns or
				// throws. Otherwise the references would stay in the JNI local reference table for
				// as long as the calling frame lives.
				JNIEnv.DeleteLocalRef (native_p1);
				JNIEnv.DeleteLocalRef (native_p2);
				JNIEnv.DeleteLocalRef (native_p5);
			}
		}

		/// <summary>
		/// Takes only a long and no managed objects, so no try/finally or KeepAlive is needed. The
		/// Java int result is returned directly.
		/// </summary>
		[Register ("otc_session_delete", "(J)I", "")]
		public static unsafe int Otc_session_delete (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			return _members.StaticMethods.InvokeInt32Method ("otc_session_delete.(J)I", __args);
		}

		/// <summary>
		/// Same single-long shape as the delete call above, with an int result.
		/// </summary>
		[Register ("otc_session_disable_force_mute", "(J)I", "")]
		public static unsafe int Otc_session_disable_force_mute (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			return _members.StaticMethods.InvokeInt32Method ("otc_session_disable_force_mute.(J)I", __args);
		}

		/// <summary>
		/// Same single-long shape again, with an int result passed back unchanged.
		/// </summary>
		[Register ("otc_session_disconnect", "(J)I", "")]
		public static unsafe int Otc_session_disconnect (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			return _members.StaticMethods.InvokeInt32Method ("otc_session_disconnect.(J)I", __args);
		}

		/// <summary>
		/// Passes a string array and an int. The managed array is copied into a new Java array
		/// first, then copied back after the call, so element changes made on the Java side show up
		/// in p1.
		/// </summary>
		[Register ("otc_session_force_mute_all", "(J[Ljava/lang/String;I)I", "")]
		public static unsafe int Otc_session_force_mute_all (long p0, string[] p1, int p2)
		{
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (p2);
				return _members.StaticMethods.InvokeInt32Method ("otc_session_force_mute_all.(J[Ljava/lang/String;I)I", __args);
			} finally {
				// A null p1 skips both the copy-back and the release, because there is then no
				// managed array to fill.
				if (p1 != null) {
					// CopyArray writes the Java elements back into p1. It runs inside finally, so
					// it also happens if the call throws.
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Passes one string. Its Java copy is created before the call and deleted in finally.
		/// </summary>
		[Register ("otc_session_force_mute_stream", "(JLjava/lang/String;)I", "")]
		public static unsafe int Otc_session_force_mute_stream (long p0, string p1)
		{
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (native_p1);
				return _members.StaticMethods.InvokeInt32Method ("otc_session_force_mute_stream.(JLjava/lang/String;)I", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		/// <summary>
		/// Takes a long and returns a long. The result comes straight from InvokeInt64Method with
		/// no wrapping into a managed object.
		/// </summary>
		[Register ("otc_session_get_capabilities", "(J)J", "")]
		public static unsafe long Otc_session_get_capabilities (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			return _members.StaticMethods.InvokeInt64Method ("otc_session_get_capabilities.(J)J", __args);
		}

		/// <summary>
		/// Same shape as the capabilities call above. Whatever long Java returns is passed back
		/// unchanged.
		/// </summary>
		[Register ("otc_session_get_connection", "(J)J", "")]
		public static unsafe long Otc_session_get_connection (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			return _members.StaticMethods.InvokeInt64Method ("otc_session_get_connection.(J)J", __args);
		}

		/// <summary>
		/// Passes an int array and returns a string array. p1 works as an in-out parameter: for
		/// example, a caller passing new int[1] finds p1[0] holding whatever the Java side stored
		/// there once this method returns.
		/// </summary>
		[Register ("otc_session_get_ice_config_credentials", "(J[I)[Ljava/lang/String;", "")]
		public static unsafe string[] Otc_session_get_ice_config_credentials (long p0, int[] p1)
		{
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (native_p1);
				// The result arrives as a Java object reference to a String[]. The call must use
				// InvokeObjectMethod because the signature's return type is an array.
				JniObjectReference __rm = _members.StaticMethods.InvokeObjectMethod ("otc_session_get_ice_config_credentials.(J[I)[Ljava/lang/String;", __args);
				// TransferLocalRef hands the returned reference to GetArray, which takes ownership
				// of it, so no separate DeleteLocalRef is written. The return value is built here,
				// before finally copies p1 back.
				return (string[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (string));
			} finally {
				if (p1 != null) {
					// The copy-back runs after the result array is converted, so the caller sees
					// both the returned strings and any updated ints.
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Passes the same int-array in-out parameter as the credentials call and returns an int
		/// count. No object conversion is needed on return.
		/// </summary>
		[Register ("otc_session_get_ice_config_server_count", "(J[I)I", "")]
		public static unsafe int Otc_session_get_ice_config_server_count (long p0, int[] p1)
		{
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (native_p1);
				return _members.StaticMethods.InvokeInt32Method ("otc_session_get_ice_config_server_count.(J[I)I", __args);
			} finally {
				if (p1 != null) {
					// The int array elements are copied back exactly as for the credentials call,
					// and only when p1 is not null.
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Same pattern as the credentials call: an int array is copied in and back out, and a
		/// String[] is converted into a managed string array.
		/// </summary>
		[Register ("otc_session_get_ice_config_server_urls", "(J[I)[Ljava/lang/String;", "")]
		public static unsafe string[] Otc_session_get_ice_config_server_urls (long p0, int[] p1)
		{
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (native_p1);
				JniObjectReference __rm = _members.StaticMethods.InvokeObjectMethod ("otc_session_get_ice_config_server_urls.(J[I)[Ljava/lang/String;", __args);
				// The returned array reference is again transferred to GetArray, which produces
				// string[]. A cast to anything else would fail at run time.
				return (string[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (string));
			} finally {
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				// Keeps p1 alive until the copy-back has finished. Only then does the method
				// return.
				GC.KeepAlive (p1);
			}
		}
	}
}
