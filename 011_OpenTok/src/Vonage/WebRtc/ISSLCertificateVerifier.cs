/*
 * Verify receives a Java byte array (JNI code "[B") as a byte[] and answers with a boolean, as the
 * "([B)Z" signature states.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/SSLCertificateVerifier", "", "Vonage.WebRtc.ISSLCertificateVerifierInvoker")]
	public interface ISSLCertificateVerifier : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("verify", "([B)Z", "GetVerify_arrayBHandler:Vonage.WebRtc.ISSLCertificateVerifierInvoker, Syrora.Maui.Vonage.Android")]
		bool Verify(byte[] p0);
	}
}
