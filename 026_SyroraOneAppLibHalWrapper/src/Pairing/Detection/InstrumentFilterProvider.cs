/*
 * Gives the MpHal connection manager a brand-id list that holds only "*", built anew on every
 * read.
 */
using System.Collections.Generic;
using Syrora.MpHal.HIConnectionManager;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection
{
    public sealed class InstrumentFilterProvider : IInstrumentFilterProvider
    {
        public IEnumerable<string> SupportedInternalInstrumentBrandIds => new List<string>() { "*" };
    }
}
