/*
 * Internal queries for whether LE Audio or ASHA streaming is supported.
 */
namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	internal interface IBleStreamingCompability
	{
		bool SupportsLeAudioStreaming();
		bool SupportsAshaStreaming();
	}
}
