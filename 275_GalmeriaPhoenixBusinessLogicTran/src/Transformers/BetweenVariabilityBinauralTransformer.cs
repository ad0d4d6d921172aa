/*
 * Binaural form of the between-variability transfer: Transfer ignores its side argument and passes
 * a null side to the shared routine, so trimmers are looked up without a side, while the program
 * scope is passed on.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;

    public abstract class BetweenVariabilityBinauralTransformer : BetweenVariabilityTransformerBase
    {
        protected BetweenVariabilityBinauralTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper)
            : base(hearingInstrumentTrimmerHelper)
        {
        }

        public void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope = null)
        {
            this.TransferInternal(sourceSessionData, targetSessionData, null, programScope);
        }
    }
}
