/*
 * Exported as the singleton IInstrumentNameProvider, it forwards both name requests to one
 * InstrumentNameHelper built from the injected lazy string resolver.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
    [Export(typeof(IInstrumentNameProvider), IsSingleton = true)]
    internal class InstrumentNameProvider : IInstrumentNameProvider
    {
        private readonly InstrumentNameHelper instrumentNameHelper;

        [ImportingConstructor]
        public InstrumentNameProvider(Lazy<IPhoenixStringResolver> phoenixStringResolver)
        {
            instrumentNameHelper = new InstrumentNameHelper(phoenixStringResolver);
        }

        public string GetLocalizedInstrumentName(InstrumentKey instrument, bool withDemoFlex = false)
        {
            // Positional arguments: null locale, battery included, fitting level included,
            // standard (non-client) format, family included, style included, and the caller's demo
            // flag.
            return instrumentNameHelper.GetLocalizedInstrumentName(instrument, null, true, true, false, true, true, withDemoFlex);
        }

        public string GetLocalizedInstrumentName(string familyName, string style, string fittingLevel, string locale, bool useClientFormat)
        {
            return instrumentNameHelper.GetLocalizedInstrumentName(familyName, style, fittingLevel, locale, useClientFormat);
        }
    }
}
