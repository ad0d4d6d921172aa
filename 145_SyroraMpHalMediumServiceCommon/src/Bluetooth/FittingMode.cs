/*
 * Fitting modes, from NonFitting at 0 through Idle to Authenticated.
 */
namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public enum FittingMode
	{
		NonFitting = 0,
		Idle = 1,
		Authenticated = 2
	}
}
