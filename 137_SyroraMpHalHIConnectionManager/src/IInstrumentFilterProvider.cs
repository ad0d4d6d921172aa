/*
 * Supplies the internal brand id strings that an instrument filter supports.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.HIConnectionManager
{
	public interface IInstrumentFilterProvider
	{
		IEnumerable<string> SupportedInternalInstrumentBrandIds { get; }
	}
}
