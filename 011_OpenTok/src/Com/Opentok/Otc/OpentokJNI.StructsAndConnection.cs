/*
 * Exposes static Java methods to C# as thin pass-through wrappers. Each wrapper looks up its Java
 * method by a "name.signature" id through the class's shared _members accessor, packs its
 * arguments into a stack-allocated JniArgumentValue buffer, makes the JNI call and converts the
 * result. Integer and string getters with no parameters read values from the Java side on every
 * call; the new_/delete_ pairs and the field getters and setters pass long values and wrapper
 * handles through unchanged. No call depends on an earlier one, and no state is kept here between
 * calls.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Opentok.Otc {
	public partial class OpentokJNI : global::Java.Lang.Object {

		/// <summary>
		/// RegisterAttribute ties this managed method to the Java method of the same name and JNI
		/// signature. "()Ljava/lang/String;" means no parameters and a java.lang.String result, so
		/// the name and the signature must both match the Java declaration or the lookup fails at
		/// runtime.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_TRANSPORTTYPE_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_TRANSPORTTYPE_get ()
		{
			// InvokeObjectMethod returns a local JNI reference. TransferLocalRef lets
			// JNIEnv.GetString take ownership of it, copy the Java string into a .NET string and
			// release the reference, so nothing is left for the caller to free.
			return JNIEnv.GetString (_members.StaticMethods.InvokeObjectMethod ("OTC_STATS_KEY_TRANSPORTTYPE_get.()Ljava/lang/String;", null).Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Same shape as the getter above. The string is fetched again on each call, because
		/// nothing is cached on the managed side.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("OTC_STATS_KEY_WRITABLE_get", "()Ljava/lang/String;", "")]
		public unsafe static string OTC_STATS_KEY_WRITABLE_get ()
		{
			return JNIEnv.GetString (_members.StaticMethods.InvokeObjectMethod ("OTC_STATS_KEY_WRITABLE_get.()Ljava/lang/String;", null).Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// "()I" means no arguments and a Java int result. This group of constant getters passes
		/// null as the argument pointer because there is nothing to marshal. Each call crosses into
		/// Java, so callers that need the value often can keep it in a local.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("OTC_STREAM_VIDEO_TYPE_CAMERA_get", "()I", "")]
		public unsafe static int OTC_STREAM_VIDEO_TYPE_CAMERA_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_STREAM_VIDEO_TYPE_CAMERA_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_STREAM_VIDEO_TYPE_CUSTOM_get", "()I", "")]
		public unsafe static int OTC_STREAM_VIDEO_TYPE_CUSTOM_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_STREAM_VIDEO_TYPE_CUSTOM_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_STREAM_VIDEO_TYPE_SCREEN_get", "()I", "")]
		public unsafe static int OTC_STREAM_VIDEO_TYPE_SCREEN_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_STREAM_VIDEO_TYPE_SCREEN_get.()I", null);
		}

		/// <summary>
		/// The value returned is whatever the Java side reports, so managed code compares against
		/// this result instead of assuming a fixed number.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("OTC_SUCCESS_get", "()I", "")]
		public unsafe static int OTC_SUCCESS_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_SUCCESS_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_TRUE_get", "()I", "")]
		public unsafe static int OTC_TRUE_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_TRUE_get.()I", null);
		}

		/// <summary>
		/// Each video frame format getter in this run has the same shape: no arguments, one int
		/// read from Java per call, and no validation or mapping on the managed side.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_FORMAT_ABGR32_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_FORMAT_ABGR32_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_FORMAT_ABGR32_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_FORMAT_ARGB32_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_FORMAT_ARGB32_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_FORMAT_ARGB32_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_FORMAT_BGRA32_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_FORMAT_BGRA32_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_FORMAT_BGRA32_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_FORMAT_COMPRESSED_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_FORMAT_COMPRESSED_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_FORMAT_COMPRESSED_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_FORMAT_MJPEG_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_FORMAT_MJPEG_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_FORMAT_MJPEG_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_FORMAT_NV12_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_FORMAT_NV12_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_FORMAT_NV12_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_FORMAT_NV21_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_FORMAT_NV21_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_FORMAT_NV21_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_FORMAT_RGB24_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_FORMAT_RGB24_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_FORMAT_RGB24_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_FORMAT_RGBA32_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_FORMAT_RGBA32_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_FORMAT_RGBA32_get.()I", null);
		}

		/// <summary>
		/// Returned the same way as the other formats. This wrapper gives it no special handling.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_FORMAT_UNKNOWN_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_FORMAT_UNKNOWN_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_FORMAT_UNKNOWN_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_FORMAT_UYVY_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_FORMAT_UYVY_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_FORMAT_UYVY_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_FORMAT_YUV420P_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_FORMAT_YUV420P_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_FORMAT_YUV420P_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_FORMAT_YUY2_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_FORMAT_YUY2_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_FORMAT_YUY2_get.()I", null);
		}

		/// <summary>
		/// A size limit read from Java as a plain int. Any check against it has to be made by the
		/// caller, since this wrapper only returns the number.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_METADATA_MAX_SIZE_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_METADATA_MAX_SIZE_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_METADATA_MAX_SIZE_get.()I", null);
		}

		/// <summary>
		/// Plane getters follow the same "()I" pattern. Their results are separate Java ints, and
		/// nothing here relates one plane value to another.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_PLANE_PACKED_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_PLANE_PACKED_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_PLANE_PACKED_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_PLANE_UV_INTERLEAVED_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_PLANE_UV_INTERLEAVED_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_PLANE_UV_INTERLEAVED_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_PLANE_U_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_PLANE_U_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_PLANE_U_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_PLANE_VU_INTERLEAVED_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_PLANE_VU_INTERLEAVED_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_PLANE_VU_INTERLEAVED_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_PLANE_V_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_PLANE_V_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_PLANE_V_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("OTC_VIDEO_FRAME_PLANE_Y_get", "()I", "")]
		public unsafe static int OTC_VIDEO_FRAME_PLANE_Y_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("OTC_VIDEO_FRAME_PLANE_Y_get.()I", null);
		}

		/// <summary>
		/// "(J)V" takes one Java long and returns nothing. p0 is forwarded unchanged, so zero or a
		/// value already passed here reaches the Java side as it is, and this wrapper reports no
		/// outcome.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("delete_otc_audio_device_settings", "(J)V", "")]
		public unsafe static void Delete_otc_audio_device_settings (long p0)
		{
			// One slot, because the signature has exactly one parameter. stackalloc keeps the
			// buffer on the stack, so it is released when the method returns and needs no freeing.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			// InvokeVoidMethod uses the id string to find the Java method. The part before the dot
			// is the method name and the part after it is the JNI signature.
			_members.StaticMethods.InvokeVoidMethod ("delete_otc_audio_device_settings.(J)V", __args);
		}

		[global::Android.Runtime.RegisterAttribute ("delete_otc_on_mute_forced_info", "(J)V", "")]
		public unsafe static void Delete_otc_on_mute_forced_info (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.StaticMethods.InvokeVoidMethod ("delete_otc_on_mute_forced_info.(J)V", __args);
		}

		/// <summary>
		/// Same single-long delete pattern as Delete_otc_audio_device_settings, only with a
		/// different Java method id.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("delete_otc_publisher_callbacks", "(J)V", "")]
		public unsafe static void Delete_otc_publisher_callbacks (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.StaticMethods.InvokeVoidMethod ("delete_otc_publisher_callbacks.(J)V", __args);
		}

		[global::Android.Runtime.RegisterAttribute ("delete_otc_publisher_rtc_stats_report_cb", "(J)V", "")]
		public unsafe static void Delete_otc_publisher_rtc_stats_report_cb (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.StaticMethods.InvokeVoidMethod ("delete_otc_publisher_rtc_stats_report_cb.(J)V", __args);
		}

		/// <summary>
		/// Same one-argument shape. The buffer size must stay equal to the parameter count of the
		/// "(J)V" signature.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("delete_otc_session_callbacks", "(J)V", "")]
		public unsafe static void Delete_otc_session_callbacks (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.StaticMethods.InvokeVoidMethod ("delete_otc_session_callbacks.(J)V", __args);
		}

		[global::Android.Runtime.RegisterAttribute ("delete_otc_session_capabilities", "(J)V", "")]
		public unsafe static void Delete_otc_session_capabilities (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.StaticMethods.InvokeVoidMethod ("delete_otc_session_capabilities.(J)V", __args);
		}

		/// <summary>
		/// Same as the other delete wrappers: one long goes in and nothing is returned or checked.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("delete_otc_signal_options", "(J)V", "")]
		public unsafe static void Delete_otc_signal_options (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.StaticMethods.InvokeVoidMethod ("delete_otc_signal_options.(J)V", __args);
		}

		[global::Android.Runtime.RegisterAttribute ("delete_otc_subscriber_callbacks", "(J)V", "")]
		public unsafe static void Delete_otc_subscriber_callbacks (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.StaticMethods.InvokeVoidMethod ("delete_otc_subscriber_callbacks.(J)V", __args);
		}

		[global::Android.Runtime.RegisterAttribute ("delete_otc_subscriber_rtc_stats_report_cb", "(J)V", "")]
		public unsafe static void Delete_otc_subscriber_rtc_stats_report_cb (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.StaticMethods.InvokeVoidMethod ("delete_otc_subscriber_rtc_stats_report_cb.(J)V", __args);
		}

		/// <summary>
		/// Same delete pattern. Any exception raised by the Java side propagates out of
		/// InvokeVoidMethod to the caller.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("delete_otc_video_capturer_callbacks", "(J)V", "")]
		public unsafe static void Delete_otc_video_capturer_callbacks (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.StaticMethods.InvokeVoidMethod ("delete_otc_video_capturer_callbacks.(J)V", __args);
		}

		[global::Android.Runtime.RegisterAttribute ("delete_otc_video_capturer_settings", "(J)V", "")]
		public unsafe static void Delete_otc_video_capturer_settings (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.StaticMethods.InvokeVoidMethod ("delete_otc_video_capturer_settings.(J)V", __args);
		}

		/// <summary>
		/// "()J" returns a Java long, which has the same JNI type as the parameter taken by
		/// Delete_otc_audio_device_settings. This wrapper neither records nor frees the value it
		/// returns.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("new_otc_audio_device_settings", "()J", "")]
		public unsafe static long New_otc_audio_device_settings ()
		{
			return _members.StaticMethods.InvokeInt64Method ("new_otc_audio_device_settings.()J", null);
		}

		[global::Android.Runtime.RegisterAttribute ("new_otc_on_mute_forced_info", "()J", "")]
		public unsafe static long New_otc_on_mute_forced_info ()
		{
			return _members.StaticMethods.InvokeInt64Method ("new_otc_on_mute_forced_info.()J", null);
		}

		/// <summary>
		/// Same new_ pattern. The long is returned straight to the caller without any check for
		/// zero.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("new_otc_publisher_callbacks", "()J", "")]
		public unsafe static long New_otc_publisher_callbacks ()
		{
			return _members.StaticMethods.InvokeInt64Method ("new_otc_publisher_callbacks.()J", null);
		}

		[global::Android.Runtime.RegisterAttribute ("new_otc_publisher_rtc_stats_report_cb", "()J", "")]
		public unsafe static long New_otc_publisher_rtc_stats_report_cb ()
		{
			return _members.StaticMethods.InvokeInt64Method ("new_otc_publisher_rtc_stats_report_cb.()J", null);
		}

		[global::Android.Runtime.RegisterAttribute ("new_otc_session_callbacks", "()J", "")]
		public unsafe static long New_otc_session_callbacks ()
		{
			return _members.StaticMethods.InvokeInt64Method ("new_otc_session_callbacks.()J", null);
		}

		[global::Android.Runtime.RegisterAttribute ("new_otc_session_capabilities", "()J", "")]
		public unsafe static long New_otc_session_capabilities ()
		{
			return _members.StaticMethods.InvokeInt64Method ("new_otc_session_capabilities.()J", null);
		}

		[global::Android.Runtime.RegisterAttribute ("new_otc_signal_options", "()J", "")]
		public unsafe static long New_otc_signal_options ()
		{
			return _members.StaticMethods.InvokeInt64Method ("new_otc_signal_options.()J", null);
		}

		[global::Android.Runtime.RegisterAttribute ("new_otc_subscriber_callbacks", "()J", "")]
		public unsafe static long New_otc_subscriber_callbacks ()
		{
			return _members.StaticMethods.InvokeInt64Method ("new_otc_subscriber_callbacks.()J", null);
		}

		[global::Android.Runtime.RegisterAttribute ("new_otc_subscriber_rtc_stats_report_cb", "()J", "")]
		public unsafe static long New_otc_subscriber_rtc_stats_report_cb ()
		{
			return _members.StaticMethods.InvokeInt64Method ("new_otc_subscriber_rtc_stats_report_cb.()J", null);
		}

		[global::Android.Runtime.RegisterAttribute ("new_otc_video_capturer_callbacks", "()J", "")]
		public unsafe static long New_otc_video_capturer_callbacks ()
		{
			return _members.StaticMethods.InvokeInt64Method ("new_otc_video_capturer_callbacks.()J", null);
		}

		[global::Android.Runtime.RegisterAttribute ("new_otc_video_capturer_settings", "()J", "")]
		public unsafe static long New_otc_video_capturer_settings ()
		{
			return _members.StaticMethods.InvokeInt64Method ("new_otc_video_capturer_settings.()J", null);
		}

		/// <summary>
		/// Returns a Java long in the same way as the new_ methods above. Nothing in this class
		/// interprets the value.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("new_sizetPointer", "()J", "")]
		public unsafe static long New_sizetPointer ()
		{
			return _members.StaticMethods.InvokeInt64Method ("new_sizetPointer.()J", null);
		}

		/// <summary>
		/// Simulcast level getters read one int each from Java on every call.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_SimulcastLevel720p_get", "()I", "")]
		public unsafe static int Otc_SimulcastLevel720p_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("otc_SimulcastLevel720p_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("otc_SimulcastLevelNone_get", "()I", "")]
		public unsafe static int Otc_SimulcastLevelNone_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("otc_SimulcastLevelNone_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("otc_SimulcastLevelVGA_get", "()I", "")]
		public unsafe static int Otc_SimulcastLevelVGA_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("otc_SimulcastLevelVGA_get.()I", null);
		}

		/// <summary>
		/// Field-getter pattern. p0 is a long and p1 is the managed wrapper of the Java object
		/// named in the signature "Lcom/opentok/otc/otc_audio_device_settings;". Both are passed to
		/// the Java method, which returns the int.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_audio_device_settings_number_of_channels_get", "(JLcom/opentok/otc/otc_audio_device_settings;)I", "")]
		public unsafe static int Otc_audio_device_settings_number_of_channels_get (long p0, global::Com.Opentok.Otc.Otc_audio_device_settings p1)
		{
			// The id joins the method name and its signature. It must match the RegisterAttribute
			// strings, because it is what the lookup actually uses.
			const string __id = "otc_audio_device_settings_number_of_channels_get.(JLcom/opentok/otc/otc_audio_device_settings;)I";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				// A null p1 becomes IntPtr.Zero, which JNI passes as a Java null. Otherwise
				// p1.Handle, the wrapper's JNI reference, is passed.
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The int result is stored first and returned inside try, so that the finally
				// block still runs after the call.
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, __args);
				return __rm;
			} finally {
				// KeepAlive keeps p1 reachable until the JNI call has finished. Without it the
				// wrapper could be collected during the call while its Handle is still in the
				// argument buffer.
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Setter pattern. Calling it with (ptr, settings, 2) fills three slots, long ptr,
		/// settings.Handle and int 2, to match "(J…;I)V".
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_audio_device_settings_number_of_channels_set", "(JLcom/opentok/otc/otc_audio_device_settings;I)V", "")]
		public unsafe static void Otc_audio_device_settings_number_of_channels_set (long p0, global::Com.Opentok.Otc.Otc_audio_device_settings p1, int p2)
		{
			const string __id = "otc_audio_device_settings_number_of_channels_set.(JLcom/opentok/otc/otc_audio_device_settings;I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				__args [2] = new JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Same getter shape as number_of_channels_get. Only the Java method id differs.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_audio_device_settings_sampling_rate_get", "(JLcom/opentok/otc/otc_audio_device_settings;)I", "")]
		public unsafe static int Otc_audio_device_settings_sampling_rate_get (long p0, global::Com.Opentok.Otc.Otc_audio_device_settings p1)
		{
			const string __id = "otc_audio_device_settings_sampling_rate_get.(JLcom/opentok/otc/otc_audio_device_settings;)I";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, __args);
				return __rm;
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// For (ptr, settings, 48000), slot 2 carries the int 48000 to Java unchanged. No range
		/// check is made here.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_audio_device_settings_sampling_rate_set", "(JLcom/opentok/otc/otc_audio_device_settings;I)V", "")]
		public unsafe static void Otc_audio_device_settings_sampling_rate_set (long p0, global::Com.Opentok.Otc.Otc_audio_device_settings p1, int p2)
		{
			const string __id = "otc_audio_device_settings_sampling_rate_set.(JLcom/opentok/otc/otc_audio_device_settings;I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				__args [2] = new JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// "(J)J" passes one long and returns a long. The returned value is separate from p0, and
		/// this wrapper does not free either one.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_connection_copy", "(J)J", "")]
		public unsafe static long Otc_connection_copy (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			var __rm = _members.StaticMethods.InvokeInt64Method ("otc_connection_copy.(J)J", __args);
			return __rm;
		}

		/// <summary>
		/// Returns the Java int result as it is. Interpreting that status is left to the caller.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_connection_delete", "(J)I", "")]
		public unsafe static int Otc_connection_delete (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			var __rm = _members.StaticMethods.InvokeInt32Method ("otc_connection_delete.(J)I", __args);
			return __rm;
		}

		/// <summary>
		/// The creation time comes back as a raw Java long, with no conversion to a .NET date type.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_connection_get_creation_time", "(J)J", "")]
		public unsafe static long Otc_connection_get_creation_time (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			var __rm = _members.StaticMethods.InvokeInt64Method ("otc_connection_get_creation_time.(J)J", __args);
			return __rm;
		}

		/// <summary>
		/// Converts the Java string result with GetString and TransferLocalRef, so the local
		/// reference is released after copying.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_connection_get_data", "(J)Ljava/lang/String;", "")]
		public unsafe static string Otc_connection_get_data (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			return JNIEnv.GetString (_members.StaticMethods.InvokeObjectMethod ("otc_connection_get_data.(J)Ljava/lang/String;", __args).Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Same string-returning pattern as Otc_connection_get_data, keyed by the same kind of long
		/// argument.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_connection_get_id", "(J)Ljava/lang/String;", "")]
		public unsafe static string Otc_connection_get_id (long p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			return JNIEnv.GetString (_members.StaticMethods.InvokeObjectMethod ("otc_connection_get_id.(J)Ljava/lang/String;", __args).Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// A parameterless int getter. Each call reads the value from Java.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_external_audio_get", "()I", "")]
		public unsafe static int Otc_external_audio_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("otc_external_audio_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("otc_external_video_get", "()I", "")]
		public unsafe static int Otc_external_video_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("otc_external_video_get.()I", null);
		}

		/// <summary>
		/// "(I)Ljava/lang/String;" takes an int code and returns the Java string for it, converted
		/// and with its local reference released.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_get_error_message", "(I)Ljava/lang/String;", "")]
		public unsafe static string Otc_get_error_message (int p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			return JNIEnv.GetString (_members.StaticMethods.InvokeObjectMethod ("otc_get_error_message.(I)Ljava/lang/String;", __args).Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Returns the Java int at the time of the call. Nothing here stores it, so reading it
		/// again later may give a different value.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_get_last_error", "()I", "")]
		public unsafe static int Otc_get_last_error ()
		{
			return _members.StaticMethods.InvokeInt32Method ("otc_get_last_error.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("otc_internal_audio_get", "()I", "")]
		public unsafe static int Otc_internal_audio_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("otc_internal_audio_get.()I", null);
		}

		[global::Android.Runtime.RegisterAttribute ("otc_internal_video_get", "()I", "")]
		public unsafe static int Otc_internal_video_get ()
		{
			return _members.StaticMethods.InvokeInt32Method ("otc_internal_video_get.()I", null);
		}

		/// <summary>
		/// The only wrapper here that marshals an array. The int[] argument is copied into a Java
		/// array for the call and copied back afterwards, and the String[] result is converted to a
		/// .NET string[].
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_media_utils_get_supported_codecs_array", "([I)[Ljava/lang/String;", "")]
		public unsafe static string[] Otc_media_utils_get_supported_codecs_array (int[] p0)
		{
			// JNIEnv.NewArray creates a Java int[] holding a copy of p0 and returns a local
			// reference to it, which is released in the finally block.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				JniObjectReference __r = _members.StaticMethods.InvokeObjectMethod ("otc_media_utils_get_supported_codecs_array.([I)[Ljava/lang/String;", __args);
				// GetArray with TransferLocalRef turns the Java String[] into a .NET string[] and
				// releases the result reference.
				return (string[]) JNIEnv.GetArray (__r.Handle, JniHandleOwnership.TransferLocalRef, typeof (string));
			} finally {
				// The copy-back and delete run only for a non-null p0. For a null p0 there is
				// nothing to copy into, and the local reference was never used.
				if (p0 != null) {
					// Copies the Java array back into p0, so any values the Java method wrote into
					// its argument become visible to the caller after the call returns.
					JNIEnv.CopyArray (native_p0, p0);
					// Frees the local reference to the temporary Java array. Local references are
					// limited per JNI frame, so skipping this would leave one behind on every
					// call.
					JNIEnv.DeleteLocalRef (native_p0);
				}
				// Keeps p0 reachable until the copy-back is done.
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Same field-getter shape as the audio device settings getters, with a different wrapper
		/// type in the signature.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_on_mute_forced_info_active_get", "(JLcom/opentok/otc/otc_on_mute_forced_info;)I", "")]
		public unsafe static int Otc_on_mute_forced_info_active_get (long p0, global::Com.Opentok.Otc.Otc_on_mute_forced_info p1)
		{
			const string __id = "otc_on_mute_forced_info_active_get.(JLcom/opentok/otc/otc_on_mute_forced_info;)I";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				var __rm = _members.StaticMethods.InvokeInt32Method (__id, __args);
				return __rm;
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Setter shape. p2 is sent as a Java int. A null p1 is passed as a Java null and is not
		/// checked here.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_on_mute_forced_info_active_set", "(JLcom/opentok/otc/otc_on_mute_forced_info;I)V", "")]
		public unsafe static void Otc_on_mute_forced_info_active_set (long p0, global::Com.Opentok.Otc.Otc_on_mute_forced_info p1, int p2)
		{
			const string __id = "otc_on_mute_forced_info_active_set.(JLcom/opentok/otc/otc_on_mute_forced_info;I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				__args [2] = new JniArgumentValue (p2);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Same getter shape, but the signature ends in J, so the field comes back as a long
		/// through InvokeInt64Method.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("otc_publisher_callbacks_on_audio_level_updated_get", "(JLcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		public unsafe static long Otc_publisher_callbacks_on_audio_level_updated_get (long p0, global::Com.Opentok.Otc.Otc_publisher_callbacks p1)
		{
			const string __id = "otc_publisher_callbacks_on_audio_level_updated_get.(JLcom/opentok/otc/otc_publisher_callbacks;)J";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				// The long is returned unchanged, and the finally block still keeps p1 alive until
				// the call has finished.
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				return __rm;
			} finally {
				GC.KeepAlive (p1);
			}
		}

	}
}
