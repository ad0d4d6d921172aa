/*
 * Turns a HAL CorruptedInstrumentException into the Phoenix ChipService exception of the same
 * name. It copies the message and hands the HAL exception itself to the new exception's
 * constructor.
 */
using Galmeria.Phoenix.BusinessLogic.ChipService;
using CorruptedInstrumentException = Syrora.MpHal.HardwareAbstractionInterfaces.Exceptions.CorruptedInstrumentException;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
	internal static class CorruptedInstrumentExceptionExtensions
	{
		internal static ChipService.CorruptedInstrumentException ToPhoenixType(this CorruptedInstrumentException corruptedInstrumentException)
		{
			return new ChipService.CorruptedInstrumentException(corruptedInstrumentException.Message, corruptedInstrumentException);
		}
	}
}
