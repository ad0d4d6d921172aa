/*
 * Converts a HAL ChipServiceException into the Phoenix ChipServiceException. It maps the
 * communication error id with ToPhoenixType and copies the recoverable flag, message and inner
 * exception unchanged.
 */
using Galmeria.Phoenix.BusinessLogic.ChipService;
using ErrorId = Galmeria.Phoenix.BusinessLogic.ChipService.ErrorId;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
	internal static class ChipServiceExceptionExtensions
	{
		internal static ChipServiceException ToPhoenixType(this Syrora.MpHal.ChipService.ChipServiceException chipServiceException)
		{
			return new ChipServiceException(chipServiceException.CommunicationErrorId.ToPhoenixType().Value,
				chipServiceException.Recoverable, chipServiceException.Message, chipServiceException.InnerException);
		}
	}
}
