/*
 * Tracks scanning times against a window and reports the seconds still inside it.
 */
namespace Syrora.MpHal.MediumService.Common.Android.Utils
{
	public interface IBle5In30ScanWindowLimitation
	{
		int SecondsStillInWindow { get; }

		bool IsWithinWindow5Times();
		void MarkScanningTime();
	}
}
