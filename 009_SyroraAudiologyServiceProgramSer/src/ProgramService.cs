/*
 * Exports a singleton program service whose Delete always returns false without acting on the data
 * or slot.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Syrora.AudiologyService.ProgramService
{
	[Export(
		new Type[] { typeof(IProgramService) },
		IsSingleton = true)]
	internal class ProgramService : IProgramService
	{
		public bool Delete(DeleteData data, ProgramSlot slotId)
		{
			return false;
		}

	}
}
