using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// Serves as the base class for transformers that transfer data for a given side between different sources and targets.
    /// </summary>
    public abstract class BetweenVariabilitySideableTransformer : BetweenVariabilityTransformerBase
    {
        /// <summary>
        /// The shared trimmer helper is handed to the base class unchanged.
        /// </summary>
        protected BetweenVariabilitySideableTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper) : base(hearingInstrumentTrimmerHelper)
        {
        }

        /// <inheritdoc />
        public virtual void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope = null)
        {
            // The default is a single transfer using whatever TransferredTrimmer holds. Subclasses
            // that set it once in their constructor need nothing more.
            TransferInternal(sourceSessionData, targetSessionData, side, programScope);
        }
    }
}
