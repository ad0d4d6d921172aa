/*
 * Looks up instrument images by keys that follow the shared naming scheme of
 * InstrumentImageProviderBase. It adds two things of its own: an unknown-instrument image chosen
 * only by side, and an extra key candidate built from a UserInstruction acoustic option.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.InstrumentImage
{
    /// <summary>
    /// Generic provider that applies the Phoenix File naming scheme for finding images corresponding to instrument keys. 
    /// </summary>
    [Export(typeof(IInstrumentImageProvider), IsSingleton = true)]
    public class InstrumentImageProvider : InstrumentImageProviderBase
    {
        [ImportingConstructor]
        public InstrumentImageProvider(
            Lazy<IConfigurationManagerSupport> configurationManagerSupport)
            : base(configurationManagerSupport)
        {
        }

        /// <inheritdoc />
        public override object TryGetUnknownInstrumentImage(InstrumentKey instrumentKey, StrictSide side, params AcousticOption[] acoustics)
        {
            // Returning null here lets the manager move on to its next provider.
            if (instrumentKey == null)
            {
                return null;
            }

            // There is one candidate key, suffixed with the side's name. For example,
            // StrictSide.Left gives "Image_Unknown_Instrument_Left".
            var res = new[]
            {
                $"Image_Unknown_Instrument" + $"_" + side
            };

            var imageControl = this.GetImage(res);

            return imageControl;
        }

        protected override IList<string> CreateAcousticsCombinations(string baseKey, AcousticOption[] acoustics)
        {
            var objs = base.CreateAcousticsCombinations(baseKey, acoustics);

            // A null acoustics array yields null here. SingleOrDefault throws if more than one
            // UserInstruction option is present.
            var userInstructionOption = acoustics?.SingleOrDefault(c => c.AcousticType == AcousticType.UserInstruction);
            if (userInstructionOption != null)
            {
                // The user-instruction candidate is appended after the base class's combinations,
                // joined to baseKey by the base Concat.
                objs.Add(base.Concat(baseKey, userInstructionOption.Value));
            }

            return objs;
        }
    }
}
