using System.Collections.Generic;
using Syrora.MpHal.HIConnectionManager;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    /// <summary>
    /// Filter provider that supports all known instruments.
    /// </summary>
    public class AllInstrumentFilterProvider : IInstrumentFilterProvider
    {
        /// <inheritdoc />
        public IEnumerable<string> SupportedInternalInstrumentBrandIds => new[] { "*" };
    }
}
