/*
 * Left or right channel. Left is 0, so it is the default.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro
{
	public enum Channel
	{
		Left = 0,
		Right = 1
	}
}
