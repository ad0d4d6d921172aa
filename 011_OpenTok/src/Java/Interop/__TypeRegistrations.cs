/*
 * Maps JNI-style Java class names in two Java packages to managed type names, so the interop layer
 * can turn a Java class into a .NET Type. RegisterPackages gives TypeManager two package prefixes,
 * each paired by position with a lookup converter. On its first call, each converter builds a
 * string table for its package and caches it in a static field. It then passes that table and the
 * requested class name to the shared Lookup helper. Lookup gets a managed name from
 * TypeManager.LookupTypeMapping and resolves it with Type.GetType, returning null when either step
 * finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Java.Interop {
	/// <summary>
	/// Holds only static state and static methods. Nothing here creates an instance, and the two
	/// cached tables are shared by every caller in the process once they are built.
	/// </summary>
	internal class __TypeRegistrations {
		/// <summary>
		/// Stays null until the first lookup in the com/opentok/android package, then holds that
		/// package's table for the rest of the process. Each entry is one string of the form
		/// javaName:managedName, split at the colon.
		/// </summary>
		static string [] package_com_opentok_android_mappings;
		/// <summary>
		/// Stays null until the first lookup in the com/vonage/webrtc package, then keeps its
		/// table. It follows the same javaName:managedName entry format as the opentok table, but
		/// it holds many repeated lines.
		/// </summary>
		static string [] package_com_vonage_webrtc_mappings;

		/// <summary>
		/// Registers the two package converters without building either table, so the large string
		/// arrays are only allocated once a class from that package is actually looked up.
		/// </summary>
		public static void RegisterPackages ()
		{
			// The two arrays line up by position: the prefix at index 0 goes with
			// lookup_com_opentok_android_package and the prefix at index 1 with
			// lookup_com_vonage_webrtc_package. Adding a package means adding its prefix and its
			// converter at the same index in both arrays. The prefixes use slashes, matching the
			// key format of the tables below.
			TypeManager.RegisterPackages (
					new string [] {
								"com/opentok/android",
							"com/vonage/webrtc"},
					new System.Converter<string, Type>[] {
							lookup_com_opentok_android_package,
							lookup_com_vonage_webrtc_package});
		}
		/// <summary>
		/// Shared by both converters. It takes one package's table plus a Java class name and
		/// returns the matching managed Type or null. The attribute only silences the trimming
		/// analyzer's IL2057 warning, which the analyzer raises because Type.GetType receives a
		/// name computed at run time rather than a constant. It changes nothing at run time and
		/// does not stop the trimmer from removing a type that nothing else keeps.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage ("Trimming", "IL2057",
				Justification = "TypeManager.TypeLookup only passes in String values")]
		static Type Lookup (string [] mappings, string javaType)
		{
			// Hands the whole javaName:managedName table and the requested Java name to
			// TypeManager. The result is a managed type name string, or null when the table gives
			// no match.
			var type = TypeManager.LookupTypeMapping (mappings, javaType);
			// Returning early here matters because Type.GetType throws ArgumentNullException for a
			// null name. An unmapped Java class therefore yields null instead of an exception.
			if (type == null)
				return null;
			// Type.GetType with a plain name returns null rather than throwing when no type is
			// found. A name without an assembly qualifier is searched in the calling assembly and
			// the core library, so a mapped name that resolves nowhere still ends as a null
			// result.
			return Type.GetType (type);
		}

		/// <summary>
		/// Matches System.Converter&lt;string, Type&gt;, so it can be stored in the array passed to
		/// TypeManager.RegisterPackages. Keys in its table carry the full package path and use a
		/// dollar sign between an outer class and its nested class. For example,
		/// com/opentok/android/Session$Builder$IceServer pairs with
		/// OpenTok.Android.Session/Builder/IceServer, where slashes separate the managed nesting
		/// levels.
		/// </summary>
		static System.Type lookup_com_opentok_android_package (string klass)
		{
			// Builds the table on the first call only. Every later call finds the field set and
			// goes straight to Lookup with the same array, so the allocation cost is paid once per
			// process.
			if (package_com_opentok_android_mappings == null) {
				// Entries are listed in ordinal order of the Java name, and each Java name appears
				// once. A nested name directly follows its outer class because a dollar sign sorts
				// before letters, as in Publisher, Publisher$Builder,
				// Publisher$CameraCaptureFrameRate, then PublisherKit.
				package_com_opentok_android_mappings = new string [] {
					// Namespace com.opentok.android
					"com/opentok/android/AudioData:OpenTok.Android.AudioData",
					"com/opentok/android/AudioDeviceManager:OpenTok.Android.AudioDeviceManager",
					"com/opentok/android/BaseAudioDevice:OpenTok.Android.BaseAudioDevice",
					"com/opentok/android/BaseAudioDevice$AudioBus:OpenTok.Android.BaseAudioDevice/AudioBus",
					"com/opentok/android/BaseAudioDevice$AudioSettings:OpenTok.Android.BaseAudioDevice/AudioSettings",
					"com/opentok/android/BaseAudioDevice$BluetoothState:OpenTok.Android.BaseAudioDevice/BluetoothState",
					"com/opentok/android/BaseAudioDevice$OutputMode:OpenTok.Android.BaseAudioDevice/OutputMode",
					"com/opentok/android/BaseVideoCapturer:OpenTok.Android.BaseVideoCapturer",
					"com/opentok/android/BaseVideoCapturer$CaptureSettings:OpenTok.Android.BaseVideoCapturer/CaptureSettings",
					"com/opentok/android/BaseVideoCapturer$VideoContentHint:OpenTok.Android.BaseVideoCapturer/VideoContentHint",
					"com/opentok/android/BaseVideoRenderer:OpenTok.Android.BaseVideoRenderer",
					"com/opentok/android/BaseVideoRenderer$Frame:OpenTok.Android.BaseVideoRenderer/Frame",
					"com/opentok/android/BuildConfig:OpenTok.Android.BuildConfig",
					"com/opentok/android/CaCertificates:OpenTok.Android.CaCertificates",
					"com/opentok/android/Connection:OpenTok.Android.Connection",
					"com/opentok/android/MediaUtils:OpenTok.Android.MediaUtils",
					"com/opentok/android/MediaUtils$SupportedCodecs:OpenTok.Android.MediaUtils/SupportedCodecs",
					"com/opentok/android/MediaUtils$VideoCodecType:OpenTok.Android.MediaUtils/VideoCodecType",
					"com/opentok/android/MuteForcedInfo:OpenTok.Android.MuteForcedInfo",
					"com/opentok/android/OpenTokConfig:OpenTok.Android.OpenTokConfig",
					"com/opentok/android/OpenTokConfig$PreferH264:OpenTok.Android.OpenTokConfig/PreferH264",
					"com/opentok/android/OpentokError:OpenTok.Android.OpentokError",
					"com/opentok/android/OpentokError$Domain:OpenTok.Android.OpentokError/Domain",
					"com/opentok/android/OpentokError$ErrorCode:OpenTok.Android.OpentokError/ErrorCode",
					"com/opentok/android/OtLog:OpenTok.Android.OtLog",
					"com/opentok/android/OtLog$LogToken:OpenTok.Android.OtLog/LogToken",
					"com/opentok/android/Publisher:OpenTok.Android.Publisher",
					"com/opentok/android/Publisher$Builder:OpenTok.Android.Publisher/Builder",
					"com/opentok/android/Publisher$CameraCaptureFrameRate:OpenTok.Android.Publisher/CameraCaptureFrameRate",
					"com/opentok/android/Publisher$CameraCaptureResolution:OpenTok.Android.Publisher/CameraCaptureResolution",
					"com/opentok/android/PublisherKit:OpenTok.Android.PublisherKit",
					"com/opentok/android/PublisherKit$AudioTransformer:OpenTok.Android.PublisherKit/AudioTransformer",
					"com/opentok/android/PublisherKit$Builder:OpenTok.Android.PublisherKit/Builder",
					"com/opentok/android/PublisherKit$PublisherAudioStats:OpenTok.Android.PublisherKit/PublisherAudioStats",
					"com/opentok/android/PublisherKit$PublisherKitVideoType:OpenTok.Android.PublisherKit/PublisherKitVideoType",
					"com/opentok/android/PublisherKit$PublisherRtcStats:OpenTok.Android.PublisherKit/PublisherRtcStats",
					"com/opentok/android/PublisherKit$PublisherVideoStats:OpenTok.Android.PublisherKit/PublisherVideoStats",
					"com/opentok/android/PublisherKit$VideoTransformer:OpenTok.Android.PublisherKit/VideoTransformer",
					"com/opentok/android/Session:OpenTok.Android.Session",
					"com/opentok/android/Session$Builder:OpenTok.Android.Session/Builder",
					"com/opentok/android/Session$Builder$IceServer:OpenTok.Android.Session/Builder/IceServer",
					"com/opentok/android/Session$Builder$IncludeServers:OpenTok.Android.Session/Builder/IncludeServers",
					"com/opentok/android/Session$Builder$TransportPolicy:OpenTok.Android.Session/Builder/TransportPolicy",
					"com/opentok/android/Session$Capabilities:OpenTok.Android.Session/Capabilities",
					"com/opentok/android/Session$ConfigurableSessionOptions:OpenTok.Android.Session/ConfigurableSessionOptions",
					"com/opentok/android/Session$SessionOptions:OpenTok.Android.Session/SessionOptions",
					"com/opentok/android/Stream:OpenTok.Android.Stream",
					"com/opentok/android/Stream$StreamVideoType:OpenTok.Android.Stream/StreamVideoType",
					"com/opentok/android/Subscriber:OpenTok.Android.Subscriber",
					"com/opentok/android/Subscriber$Builder:OpenTok.Android.Subscriber/Builder",
					"com/opentok/android/SubscriberKit:OpenTok.Android.SubscriberKit",
					"com/opentok/android/SubscriberKit$Builder:OpenTok.Android.SubscriberKit/Builder",
					"com/opentok/android/SubscriberKit$SubscriberAudioStats:OpenTok.Android.SubscriberKit/SubscriberAudioStats",
					"com/opentok/android/SubscriberKit$SubscriberVideoStats:OpenTok.Android.SubscriberKit/SubscriberVideoStats",
					"com/opentok/android/VideoUtils:OpenTok.Android.VideoUtils",
					"com/opentok/android/VideoUtils$Size:OpenTok.Android.VideoUtils/Size",
				};
			}
			// Passes the cached opentok table, never the webrtc one. A class name from the other
			// package therefore has to go through the other converter to be found.
			return Lookup (package_com_opentok_android_mappings, klass);
		}

		/// <summary>
		/// Has the same shape as the opentok converter but keeps its own cached table. The two
		/// packages never share entries, and each can be built independently of the other.
		/// </summary>
		static System.Type lookup_com_vonage_webrtc_package (string klass)
		{
			// As with the opentok table, the array is built only when this field is still null, so
			// later calls reuse the first array.
			if (package_com_vonage_webrtc_mappings == null) {
				// Most top-level classes are listed twice on identical adjacent lines, while
				// nested types and a few classes such as SurfaceTextureHelper61 appear once.
				// Because both copies carry the same managed name, whichever copy matches gives
				// the same result. Some Java outer names, including CameraVideoCapturer, EglBase,
				// NetworkChangeDetector, VideoDecoder, VideoEncoder and VideoProcessor, have no
				// entry of their own. Only their nested types are listed, under an I-prefixed
				// managed parent. For example, com/vonage/webrtc/VideoEncoder$Settings maps to
				// Vonage.WebRtc.IVideoEncoder/Settings.
				package_com_vonage_webrtc_mappings = new string [] {
					// Namespace com.vonage.webrtc
					"com/vonage/webrtc/AudioSource:Vonage.WebRtc.AudioSource",
					"com/vonage/webrtc/AudioSource:Vonage.WebRtc.AudioSource",
					"com/vonage/webrtc/AudioTrack:Vonage.WebRtc.AudioTrack",
					"com/vonage/webrtc/AudioTrack:Vonage.WebRtc.AudioTrack",
					"com/vonage/webrtc/BuiltinAudioDecoderFactoryFactory:Vonage.WebRtc.BuiltinAudioDecoderFactoryFactory",
					"com/vonage/webrtc/BuiltinAudioDecoderFactoryFactory:Vonage.WebRtc.BuiltinAudioDecoderFactoryFactory",
					"com/vonage/webrtc/BuiltinAudioEncoderFactoryFactory:Vonage.WebRtc.BuiltinAudioEncoderFactoryFactory",
					"com/vonage/webrtc/BuiltinAudioEncoderFactoryFactory:Vonage.WebRtc.BuiltinAudioEncoderFactoryFactory",
					"com/vonage/webrtc/CallSessionFileRotatingLogSink:Vonage.WebRtc.CallSessionFileRotatingLogSink",
					"com/vonage/webrtc/CallSessionFileRotatingLogSink:Vonage.WebRtc.CallSessionFileRotatingLogSink",
					"com/vonage/webrtc/Camera1Capturer:Vonage.WebRtc.Camera1Capturer",
					"com/vonage/webrtc/Camera1Capturer:Vonage.WebRtc.Camera1Capturer",
					"com/vonage/webrtc/Camera1Enumerator:Vonage.WebRtc.Camera1Enumerator",
					"com/vonage/webrtc/Camera1Enumerator:Vonage.WebRtc.Camera1Enumerator",
					"com/vonage/webrtc/Camera2Capturer:Vonage.WebRtc.Camera2Capturer",
					"com/vonage/webrtc/Camera2Capturer:Vonage.WebRtc.Camera2Capturer",
					"com/vonage/webrtc/Camera2Enumerator:Vonage.WebRtc.Camera2Enumerator",
					"com/vonage/webrtc/Camera2Enumerator:Vonage.WebRtc.Camera2Enumerator",
					"com/vonage/webrtc/CameraEnumerationAndroid:Vonage.WebRtc.CameraEnumerationAndroid",
					"com/vonage/webrtc/CameraEnumerationAndroid:Vonage.WebRtc.CameraEnumerationAndroid",
					"com/vonage/webrtc/CameraEnumerationAndroid$CaptureFormat:Vonage.WebRtc.CameraEnumerationAndroid/CaptureFormat",
					"com/vonage/webrtc/CameraEnumerationAndroid$CaptureFormat$FramerateRange:Vonage.WebRtc.CameraEnumerationAndroid/CaptureFormat/FramerateRange",
					"com/vonage/webrtc/CameraVideoCapturer$CameraStatistics:Vonage.WebRtc.ICameraVideoCapturer/CameraStatistics",
					"com/vonage/webrtc/CandidatePairChangeEvent:Vonage.WebRtc.CandidatePairChangeEvent",
					"com/vonage/webrtc/CandidatePairChangeEvent:Vonage.WebRtc.CandidatePairChangeEvent",
					"com/vonage/webrtc/ContextUtils:Vonage.WebRtc.ContextUtils",
					"com/vonage/webrtc/ContextUtils:Vonage.WebRtc.ContextUtils",
					"com/vonage/webrtc/CryptoOptions:Vonage.WebRtc.CryptoOptions",
					"com/vonage/webrtc/CryptoOptions:Vonage.WebRtc.CryptoOptions",
					"com/vonage/webrtc/CryptoOptions$Builder:Vonage.WebRtc.CryptoOptions/Builder",
					"com/vonage/webrtc/CryptoOptions$SFrame:Vonage.WebRtc.CryptoOptions/SFrame",
					"com/vonage/webrtc/CryptoOptions$Srtp:Vonage.WebRtc.CryptoOptions/Srtp",
					"com/vonage/webrtc/DataChannel:Vonage.WebRtc.DataChannel",
					"com/vonage/webrtc/DataChannel:Vonage.WebRtc.DataChannel",
					"com/vonage/webrtc/DataChannel$Buffer:Vonage.WebRtc.DataChannel/Buffer",
					"com/vonage/webrtc/DataChannel$Init:Vonage.WebRtc.DataChannel/Init",
					"com/vonage/webrtc/DataChannel$State:Vonage.WebRtc.DataChannel/State",
					"com/vonage/webrtc/DefaultVideoDecoderFactory:Vonage.WebRtc.DefaultVideoDecoderFactory",
					"com/vonage/webrtc/DefaultVideoDecoderFactory:Vonage.WebRtc.DefaultVideoDecoderFactory",
					"com/vonage/webrtc/DefaultVideoEncoderFactory:Vonage.WebRtc.DefaultVideoEncoderFactory",
					"com/vonage/webrtc/DefaultVideoEncoderFactory:Vonage.WebRtc.DefaultVideoEncoderFactory",
					"com/vonage/webrtc/DtmfSender:Vonage.WebRtc.DtmfSender",
					"com/vonage/webrtc/DtmfSender:Vonage.WebRtc.DtmfSender",
					"com/vonage/webrtc/EglBase$ConfigBuilder:Vonage.WebRtc.IEglBase/ConfigBuilder",
					"com/vonage/webrtc/EglRenderer:Vonage.WebRtc.EglRenderer",
					"com/vonage/webrtc/EglRenderer:Vonage.WebRtc.EglRenderer",
					"com/vonage/webrtc/EncodedImage:Vonage.WebRtc.EncodedImage",
					"com/vonage/webrtc/EncodedImage:Vonage.WebRtc.EncodedImage",
					"com/vonage/webrtc/EncodedImage$Builder:Vonage.WebRtc.EncodedImage/Builder",
					"com/vonage/webrtc/EncodedImage$FrameType:Vonage.WebRtc.EncodedImage/FrameType",
					"com/vonage/webrtc/FileVideoCapturer:Vonage.WebRtc.FileVideoCapturer",
					"com/vonage/webrtc/FileVideoCapturer:Vonage.WebRtc.FileVideoCapturer",
					"com/vonage/webrtc/GlRectDrawer:Vonage.WebRtc.GlRectDrawer",
					"com/vonage/webrtc/GlRectDrawer:Vonage.WebRtc.GlRectDrawer",
					"com/vonage/webrtc/GlShader:Vonage.WebRtc.GlShader",
					"com/vonage/webrtc/GlShader:Vonage.WebRtc.GlShader",
					"com/vonage/webrtc/GlTextureFrameBuffer:Vonage.WebRtc.GlTextureFrameBuffer",
					"com/vonage/webrtc/GlTextureFrameBuffer:Vonage.WebRtc.GlTextureFrameBuffer",
					"com/vonage/webrtc/GlUtil:Vonage.WebRtc.GlUtil",
					"com/vonage/webrtc/GlUtil:Vonage.WebRtc.GlUtil",
					"com/vonage/webrtc/GlUtil$GlOutOfMemoryException:Vonage.WebRtc.GlUtil/GlOutOfMemoryException",
					"com/vonage/webrtc/HardwareVideoDecoderFactory:Vonage.WebRtc.HardwareVideoDecoderFactory",
					"com/vonage/webrtc/HardwareVideoDecoderFactory:Vonage.WebRtc.HardwareVideoDecoderFactory",
					"com/vonage/webrtc/HardwareVideoEncoderFactory:Vonage.WebRtc.HardwareVideoEncoderFactory",
					"com/vonage/webrtc/HardwareVideoEncoderFactory:Vonage.WebRtc.HardwareVideoEncoderFactory",
					"com/vonage/webrtc/IceCandidate:Vonage.WebRtc.IceCandidate",
					"com/vonage/webrtc/IceCandidate:Vonage.WebRtc.IceCandidate",
					"com/vonage/webrtc/IceCandidateErrorEvent:Vonage.WebRtc.IceCandidateErrorEvent",
					"com/vonage/webrtc/IceCandidateErrorEvent:Vonage.WebRtc.IceCandidateErrorEvent",
					"com/vonage/webrtc/JavaI420Buffer:Vonage.WebRtc.JavaI420Buffer",
					"com/vonage/webrtc/JavaI420Buffer:Vonage.WebRtc.JavaI420Buffer",
					"com/vonage/webrtc/JniCommon:Vonage.WebRtc.JniCommon",
					"com/vonage/webrtc/JniCommon:Vonage.WebRtc.JniCommon",
					"com/vonage/webrtc/LibaomAv1Decoder:Vonage.WebRtc.LibaomAv1Decoder",
					"com/vonage/webrtc/LibaomAv1Decoder:Vonage.WebRtc.LibaomAv1Decoder",
					"com/vonage/webrtc/LibaomAv1Encoder:Vonage.WebRtc.LibaomAv1Encoder",
					"com/vonage/webrtc/LibaomAv1Encoder:Vonage.WebRtc.LibaomAv1Encoder",
					"com/vonage/webrtc/LibvpxVp8Decoder:Vonage.WebRtc.LibvpxVp8Decoder",
					"com/vonage/webrtc/LibvpxVp8Decoder:Vonage.WebRtc.LibvpxVp8Decoder",
					"com/vonage/webrtc/LibvpxVp8Encoder:Vonage.WebRtc.LibvpxVp8Encoder",
					"com/vonage/webrtc/LibvpxVp8Encoder:Vonage.WebRtc.LibvpxVp8Encoder",
					"com/vonage/webrtc/LibvpxVp9Decoder:Vonage.WebRtc.LibvpxVp9Decoder",
					"com/vonage/webrtc/LibvpxVp9Decoder:Vonage.WebRtc.LibvpxVp9Decoder",
					"com/vonage/webrtc/LibvpxVp9Encoder:Vonage.WebRtc.LibvpxVp9Encoder",
					"com/vonage/webrtc/LibvpxVp9Encoder:Vonage.WebRtc.LibvpxVp9Encoder",
					"com/vonage/webrtc/Logging:Vonage.WebRtc.Logging",
					"com/vonage/webrtc/Logging:Vonage.WebRtc.Logging",
					"com/vonage/webrtc/Logging$Severity:Vonage.WebRtc.Logging/Severity",
					"com/vonage/webrtc/Logging$TraceLevel:Vonage.WebRtc.Logging/TraceLevel",
					"com/vonage/webrtc/MediaConstraints:Vonage.WebRtc.MediaConstraints",
					"com/vonage/webrtc/MediaConstraints:Vonage.WebRtc.MediaConstraints",
					"com/vonage/webrtc/MediaConstraints$KeyValuePair:Vonage.WebRtc.MediaConstraints/KeyValuePair",
					"com/vonage/webrtc/MediaSource:Vonage.WebRtc.MediaSource",
					"com/vonage/webrtc/MediaSource:Vonage.WebRtc.MediaSource",
					"com/vonage/webrtc/MediaSource$State:Vonage.WebRtc.MediaSource/State",
					"com/vonage/webrtc/MediaStream:Vonage.WebRtc.MediaStream",
					"com/vonage/webrtc/MediaStream:Vonage.WebRtc.MediaStream",
					"com/vonage/webrtc/MediaStreamTrack:Vonage.WebRtc.MediaStreamTrack",
					"com/vonage/webrtc/MediaStreamTrack:Vonage.WebRtc.MediaStreamTrack",
					"com/vonage/webrtc/MediaStreamTrack$MediaType:Vonage.WebRtc.MediaStreamTrack/MediaType",
					"com/vonage/webrtc/MediaStreamTrack$State:Vonage.WebRtc.MediaStreamTrack/State",
					"com/vonage/webrtc/Metrics:Vonage.WebRtc.Metrics",
					"com/vonage/webrtc/Metrics:Vonage.WebRtc.Metrics",
					"com/vonage/webrtc/Metrics$HistogramInfo:Vonage.WebRtc.Metrics/HistogramInfo",
					"com/vonage/webrtc/NV12Buffer:Vonage.WebRtc.NV12Buffer",
					"com/vonage/webrtc/NV12Buffer:Vonage.WebRtc.NV12Buffer",
					"com/vonage/webrtc/NV21Buffer:Vonage.WebRtc.NV21Buffer",
					"com/vonage/webrtc/NV21Buffer:Vonage.WebRtc.NV21Buffer",
					"com/vonage/webrtc/NetworkChangeDetector$ConnectionType:Vonage.WebRtc.INetworkChangeDetector/ConnectionType",
					"com/vonage/webrtc/NetworkChangeDetector$IPAddress:Vonage.WebRtc.INetworkChangeDetector/IPAddress",
					"com/vonage/webrtc/NetworkChangeDetector$NetworkInformation:Vonage.WebRtc.INetworkChangeDetector/NetworkInformation",
					"com/vonage/webrtc/NetworkMonitor:Vonage.WebRtc.NetworkMonitor",
					"com/vonage/webrtc/NetworkMonitor:Vonage.WebRtc.NetworkMonitor",
					"com/vonage/webrtc/NetworkMonitorAutoDetect:Vonage.WebRtc.NetworkMonitorAutoDetect",
					"com/vonage/webrtc/NetworkMonitorAutoDetect:Vonage.WebRtc.NetworkMonitorAutoDetect",
					"com/vonage/webrtc/PeerConnection:Vonage.WebRtc.PeerConnection",
					"com/vonage/webrtc/PeerConnection:Vonage.WebRtc.PeerConnection",
					"com/vonage/webrtc/PeerConnection$AdapterType:Vonage.WebRtc.PeerConnection/AdapterType",
					"com/vonage/webrtc/PeerConnection$BundlePolicy:Vonage.WebRtc.PeerConnection/BundlePolicy",
					"com/vonage/webrtc/PeerConnection$CandidateNetworkPolicy:Vonage.WebRtc.PeerConnection/CandidateNetworkPolicy",
					"com/vonage/webrtc/PeerConnection$ContinualGatheringPolicy:Vonage.WebRtc.PeerConnection/ContinualGatheringPolicy",
					"com/vonage/webrtc/PeerConnection$IceConnectionState:Vonage.WebRtc.PeerConnection/IceConnectionState",
					"com/vonage/webrtc/PeerConnection$IceGatheringState:Vonage.WebRtc.PeerConnection/IceGatheringState",
					"com/vonage/webrtc/PeerConnection$IceServer:Vonage.WebRtc.PeerConnection/IceServer",
					"com/vonage/webrtc/PeerConnection$IceServer$Builder:Vonage.WebRtc.PeerConnection/IceServer/Builder",
					"com/vonage/webrtc/PeerConnection$IceTransportsType:Vonage.WebRtc.PeerConnection/IceTransportsType",
					"com/vonage/webrtc/PeerConnection$KeyType:Vonage.WebRtc.PeerConnection/KeyType",
					"com/vonage/webrtc/PeerConnection$PeerConnectionState:Vonage.WebRtc.PeerConnection/PeerConnectionState",
					"com/vonage/webrtc/PeerConnection$PortPrunePolicy:Vonage.WebRtc.PeerConnection/PortPrunePolicy",
					"com/vonage/webrtc/PeerConnection$RTCConfiguration:Vonage.WebRtc.PeerConnection/RTCConfiguration",
					"com/vonage/webrtc/PeerConnection$RtcpMuxPolicy:Vonage.WebRtc.PeerConnection/RtcpMuxPolicy",
					"com/vonage/webrtc/PeerConnection$SdpSemantics:Vonage.WebRtc.PeerConnection/SdpSemantics",
					"com/vonage/webrtc/PeerConnection$SignalingState:Vonage.WebRtc.PeerConnection/SignalingState",
					"com/vonage/webrtc/PeerConnection$TcpCandidatePolicy:Vonage.WebRtc.PeerConnection/TcpCandidatePolicy",
					"com/vonage/webrtc/PeerConnection$TlsCertPolicy:Vonage.WebRtc.PeerConnection/TlsCertPolicy",
					"com/vonage/webrtc/PeerConnectionDependencies:Vonage.WebRtc.PeerConnectionDependencies",
					"com/vonage/webrtc/PeerConnectionDependencies:Vonage.WebRtc.PeerConnectionDependencies",
					"com/vonage/webrtc/PeerConnectionDependencies$Builder:Vonage.WebRtc.PeerConnectionDependencies/Builder",
					"com/vonage/webrtc/PeerConnectionFactory:Vonage.WebRtc.PeerConnectionFactory",
					"com/vonage/webrtc/PeerConnectionFactory:Vonage.WebRtc.PeerConnectionFactory",
					"com/vonage/webrtc/PeerConnectionFactory$Builder:Vonage.WebRtc.PeerConnectionFactory/Builder",
					"com/vonage/webrtc/PeerConnectionFactory$InitializationOptions:Vonage.WebRtc.PeerConnectionFactory/InitializationOptions",
					"com/vonage/webrtc/PeerConnectionFactory$InitializationOptions$Builder:Vonage.WebRtc.PeerConnectionFactory/InitializationOptions/Builder",
					"com/vonage/webrtc/PeerConnectionFactory$Options:Vonage.WebRtc.PeerConnectionFactory/Options",
					"com/vonage/webrtc/PlatformSoftwareVideoDecoderFactory:Vonage.WebRtc.PlatformSoftwareVideoDecoderFactory",
					"com/vonage/webrtc/PlatformSoftwareVideoDecoderFactory:Vonage.WebRtc.PlatformSoftwareVideoDecoderFactory",
					"com/vonage/webrtc/RTCStats:Vonage.WebRtc.RTCStats",
					"com/vonage/webrtc/RTCStats:Vonage.WebRtc.RTCStats",
					"com/vonage/webrtc/RTCStatsReport:Vonage.WebRtc.RTCStatsReport",
					"com/vonage/webrtc/RTCStatsReport:Vonage.WebRtc.RTCStatsReport",
					"com/vonage/webrtc/RendererCommon:Vonage.WebRtc.RendererCommon",
					"com/vonage/webrtc/RendererCommon:Vonage.WebRtc.RendererCommon",
					"com/vonage/webrtc/RendererCommon$ScalingType:Vonage.WebRtc.RendererCommon/ScalingType",
					"com/vonage/webrtc/RendererCommon$VideoLayoutMeasure:Vonage.WebRtc.RendererCommon/VideoLayoutMeasure",
					"com/vonage/webrtc/RtcCertificatePem:Vonage.WebRtc.RtcCertificatePem",
					"com/vonage/webrtc/RtcCertificatePem:Vonage.WebRtc.RtcCertificatePem",
					"com/vonage/webrtc/RtpParameters:Vonage.WebRtc.RtpParameters",
					"com/vonage/webrtc/RtpParameters:Vonage.WebRtc.RtpParameters",
					"com/vonage/webrtc/RtpParameters$Codec:Vonage.WebRtc.RtpParameters/Codec",
					"com/vonage/webrtc/RtpParameters$DegradationPreference:Vonage.WebRtc.RtpParameters/DegradationPreference",
					"com/vonage/webrtc/RtpParameters$Encoding:Vonage.WebRtc.RtpParameters/Encoding",
					"com/vonage/webrtc/RtpParameters$HeaderExtension:Vonage.WebRtc.RtpParameters/HeaderExtension",
					"com/vonage/webrtc/RtpParameters$Rtcp:Vonage.WebRtc.RtpParameters/Rtcp",
					"com/vonage/webrtc/RtpReceiver:Vonage.WebRtc.RtpReceiver",
					"com/vonage/webrtc/RtpReceiver:Vonage.WebRtc.RtpReceiver",
					"com/vonage/webrtc/RtpSender:Vonage.WebRtc.RtpSender",
					"com/vonage/webrtc/RtpSender:Vonage.WebRtc.RtpSender",
					"com/vonage/webrtc/RtpTransceiver:Vonage.WebRtc.RtpTransceiver",
					"com/vonage/webrtc/RtpTransceiver:Vonage.WebRtc.RtpTransceiver",
					"com/vonage/webrtc/RtpTransceiver$RtpTransceiverDirection:Vonage.WebRtc.RtpTransceiver/RtpTransceiverDirection",
					"com/vonage/webrtc/RtpTransceiver$RtpTransceiverInit:Vonage.WebRtc.RtpTransceiver/RtpTransceiverInit",
					"com/vonage/webrtc/ScreenCapturerAndroid:Vonage.WebRtc.ScreenCapturerAndroid",
					"com/vonage/webrtc/ScreenCapturerAndroid:Vonage.WebRtc.ScreenCapturerAndroid",
					"com/vonage/webrtc/SessionDescription:Vonage.WebRtc.SessionDescription",
					"com/vonage/webrtc/SessionDescription:Vonage.WebRtc.SessionDescription",
					"com/vonage/webrtc/SessionDescription$Type:Vonage.WebRtc.SessionDescription/Type",
					"com/vonage/webrtc/Size:Vonage.WebRtc.Size",
					"com/vonage/webrtc/Size:Vonage.WebRtc.Size",
					"com/vonage/webrtc/SoftwareVideoDecoderFactory:Vonage.WebRtc.SoftwareVideoDecoderFactory",
					"com/vonage/webrtc/SoftwareVideoDecoderFactory:Vonage.WebRtc.SoftwareVideoDecoderFactory",
					"com/vonage/webrtc/SoftwareVideoEncoderFactory:Vonage.WebRtc.SoftwareVideoEncoderFactory",
					"com/vonage/webrtc/SoftwareVideoEncoderFactory:Vonage.WebRtc.SoftwareVideoEncoderFactory",
					"com/vonage/webrtc/StatsReport:Vonage.WebRtc.StatsReport",
					"com/vonage/webrtc/StatsReport:Vonage.WebRtc.StatsReport",
					"com/vonage/webrtc/StatsReport$Value:Vonage.WebRtc.StatsReport/Value",
					"com/vonage/webrtc/SurfaceEglRenderer:Vonage.WebRtc.SurfaceEglRenderer",
					"com/vonage/webrtc/SurfaceEglRenderer:Vonage.WebRtc.SurfaceEglRenderer",
					"com/vonage/webrtc/SurfaceTextureHelper:Vonage.WebRtc.SurfaceTextureHelper",
					"com/vonage/webrtc/SurfaceTextureHelper:Vonage.WebRtc.SurfaceTextureHelper",
					"com/vonage/webrtc/SurfaceTextureHelper61:Vonage.WebRtc.SurfaceTextureHelper61",
					"com/vonage/webrtc/SurfaceViewRenderer:Vonage.WebRtc.SurfaceViewRenderer",
					"com/vonage/webrtc/SurfaceViewRenderer:Vonage.WebRtc.SurfaceViewRenderer",
					"com/vonage/webrtc/TextureBufferImpl:Vonage.WebRtc.TextureBufferImpl",
					"com/vonage/webrtc/TextureBufferImpl:Vonage.WebRtc.TextureBufferImpl",
					"com/vonage/webrtc/ThreadUtils:Vonage.WebRtc.ThreadUtils",
					"com/vonage/webrtc/ThreadUtils:Vonage.WebRtc.ThreadUtils",
					"com/vonage/webrtc/ThreadUtils$ThreadChecker:Vonage.WebRtc.ThreadUtils/ThreadChecker",
					"com/vonage/webrtc/TimestampAligner:Vonage.WebRtc.TimestampAligner",
					"com/vonage/webrtc/TimestampAligner:Vonage.WebRtc.TimestampAligner",
					"com/vonage/webrtc/TurnCustomizer:Vonage.WebRtc.TurnCustomizer",
					"com/vonage/webrtc/TurnCustomizer:Vonage.WebRtc.TurnCustomizer",
					"com/vonage/webrtc/VideoCodecInfo:Vonage.WebRtc.VideoCodecInfo",
					"com/vonage/webrtc/VideoCodecInfo:Vonage.WebRtc.VideoCodecInfo",
					"com/vonage/webrtc/VideoCodecStatus:Vonage.WebRtc.VideoCodecStatus",
					"com/vonage/webrtc/VideoCodecStatus:Vonage.WebRtc.VideoCodecStatus",
					"com/vonage/webrtc/VideoDecoder$DecodeInfo:Vonage.WebRtc.IVideoDecoder/DecodeInfo",
					"com/vonage/webrtc/VideoDecoder$Settings:Vonage.WebRtc.IVideoDecoder/Settings",
					"com/vonage/webrtc/VideoDecoderFallback:Vonage.WebRtc.VideoDecoderFallback",
					"com/vonage/webrtc/VideoDecoderFallback:Vonage.WebRtc.VideoDecoderFallback",
					"com/vonage/webrtc/VideoEncoder$BitrateAllocation:Vonage.WebRtc.IVideoEncoder/BitrateAllocation",
					"com/vonage/webrtc/VideoEncoder$Capabilities:Vonage.WebRtc.IVideoEncoder/Capabilities",
					"com/vonage/webrtc/VideoEncoder$CodecSpecificInfo:Vonage.WebRtc.IVideoEncoder/CodecSpecificInfo",
					"com/vonage/webrtc/VideoEncoder$CodecSpecificInfoAV1:Vonage.WebRtc.IVideoEncoder/CodecSpecificInfoAV1",
					"com/vonage/webrtc/VideoEncoder$CodecSpecificInfoH264:Vonage.WebRtc.IVideoEncoder/CodecSpecificInfoH264",
					"com/vonage/webrtc/VideoEncoder$CodecSpecificInfoVP8:Vonage.WebRtc.IVideoEncoder/CodecSpecificInfoVP8",
					"com/vonage/webrtc/VideoEncoder$CodecSpecificInfoVP9:Vonage.WebRtc.IVideoEncoder/CodecSpecificInfoVP9",
					"com/vonage/webrtc/VideoEncoder$EncodeInfo:Vonage.WebRtc.IVideoEncoder/EncodeInfo",
					"com/vonage/webrtc/VideoEncoder$EncoderInfo:Vonage.WebRtc.IVideoEncoder/EncoderInfo",
					"com/vonage/webrtc/VideoEncoder$RateControlParameters:Vonage.WebRtc.IVideoEncoder/RateControlParameters",
					"com/vonage/webrtc/VideoEncoder$ResolutionBitrateLimits:Vonage.WebRtc.IVideoEncoder/ResolutionBitrateLimits",
					"com/vonage/webrtc/VideoEncoder$ScalingSettings:Vonage.WebRtc.IVideoEncoder/ScalingSettings",
					"com/vonage/webrtc/VideoEncoder$Settings:Vonage.WebRtc.IVideoEncoder/Settings",
					"com/vonage/webrtc/VideoEncoderFallback:Vonage.WebRtc.VideoEncoderFallback",
					"com/vonage/webrtc/VideoEncoderFallback:Vonage.WebRtc.VideoEncoderFallback",
					"com/vonage/webrtc/VideoFileRenderer:Vonage.WebRtc.VideoFileRenderer",
					"com/vonage/webrtc/VideoFileRenderer:Vonage.WebRtc.VideoFileRenderer",
					"com/vonage/webrtc/VideoFrame:Vonage.WebRtc.VideoFrame",
					"com/vonage/webrtc/VideoFrame:Vonage.WebRtc.VideoFrame",
					"com/vonage/webrtc/VideoFrame$TextureBuffer$Type:Vonage.WebRtc.VideoFrame/ITextureBuffer/Type",
					"com/vonage/webrtc/VideoFrameDrawer:Vonage.WebRtc.VideoFrameDrawer",
					"com/vonage/webrtc/VideoFrameDrawer:Vonage.WebRtc.VideoFrameDrawer",
					"com/vonage/webrtc/VideoProcessor$FrameAdaptationParameters:Vonage.WebRtc.IVideoProcessor/FrameAdaptationParameters",
					"com/vonage/webrtc/VideoSource:Vonage.WebRtc.VideoSource",
					"com/vonage/webrtc/VideoSource:Vonage.WebRtc.VideoSource",
					"com/vonage/webrtc/VideoSource$AspectRatio:Vonage.WebRtc.VideoSource/AspectRatio",
					"com/vonage/webrtc/VideoTrack:Vonage.WebRtc.VideoTrack",
					"com/vonage/webrtc/VideoTrack:Vonage.WebRtc.VideoTrack",
					"com/vonage/webrtc/WrappedNativeVideoDecoder:Vonage.WebRtc.WrappedNativeVideoDecoder",
					"com/vonage/webrtc/WrappedNativeVideoDecoder:Vonage.WebRtc.WrappedNativeVideoDecoder",
					"com/vonage/webrtc/WrappedNativeVideoEncoder:Vonage.WebRtc.WrappedNativeVideoEncoder",
					"com/vonage/webrtc/WrappedNativeVideoEncoder:Vonage.WebRtc.WrappedNativeVideoEncoder",
					"com/vonage/webrtc/YuvConverter:Vonage.WebRtc.YuvConverter",
					"com/vonage/webrtc/YuvConverter:Vonage.WebRtc.YuvConverter",
					"com/vonage/webrtc/YuvHelper:Vonage.WebRtc.YuvHelper",
					"com/vonage/webrtc/YuvHelper:Vonage.WebRtc.YuvHelper",
				};
			}
			// Resolves the requested class against the webrtc table through the same Lookup
			// helper. A class missing from the table, or a mapped name that Type.GetType cannot
			// find, comes back as null.
			return Lookup (package_com_vonage_webrtc_mappings, klass);
		}
	}
}
