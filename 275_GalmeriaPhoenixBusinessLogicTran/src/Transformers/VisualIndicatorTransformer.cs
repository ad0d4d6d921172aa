/*
 * Copies the startup and shutdown blinking on/off trimmers for one side from the source to the
 * target session. It does this only when the target's first selected instrument has a generation
 * major version below 7. Transfer and GetTransferResult apply the same generation test, so the
 * reported target paths match what Transfer may write. GetTransferPossibility does not look at the
 * trimmers and reports CanTransfer for any non-null source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// Transfers the visual indicator startup and shutdown settings.
    /// </summary>
    [Export(new[] { typeof(IExplicitTransformer) }, IsSingleton = true)]
    class VisualIndicatorTransformer : IExplicitTransformer
    {
        private readonly IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper;
        // These paths use Side=* and carry no program slot, matching the null program arguments
        // passed when moving them.
        private string[] coveredTrimmerPaths =
        {
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorVisual\\Name=StartupBlinkingOnOff",
            "SystemPart=HearingInstrument\\Side=*\\Unit=IndicatorVisual\\Name=ShutdownBlinkingOnOff"
        };

        /// <inheritdoc/>
        public TransformerScope Scope { get; set; }

        /// <inheritdoc/>
        /// <remarks>The name of the transformer is equal to the name given in .TransferSettings.xml configuration file</remarks>
        public string Name { get { return "VisualIndicatorsSpecial"; } }

        /// <summary>
        /// Main constructor for the transformer.
        /// </summary>
        /// <param name="hearingInstrumentTrimmerHelper">the hearing instrument trimmer helper.</param>
        [ImportingConstructor]
        public VisualIndicatorTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper)
        {
            this.hearingInstrumentTrimmerHelper = hearingInstrumentTrimmerHelper;
        }

        /// <inheritdoc/>
        public void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope = null)
        {
            // Only the first instrument in the target selection is checked, whatever side is being
            // transferred. Major 7 or 8 skips everything, while 6 proceeds.
            if (targetSessionData.InstrumentSelection.AsEnumerable().First().GetGeneration().Major >= 7)
                return;

            foreach (string crossTrimmerPath in coveredTrimmerPaths)
            {
                // The value moves only if the source trimmer exists. It goes from the given side
                // to the same side, with null for both programs.
                hearingInstrumentTrimmerHelper.MoveTrimmerValueIfSourceTrimmerExists(sourceSessionData, side, null, targetSessionData, side, null, crossTrimmerPath);
            }
        }

        /// <inheritdoc/>
        public SingleFeatureTransferResult GetTransferResult(SessionData sourceSessionData, SessionData targetSessionData,
            ProgramTransferMap programTransferMap)
        {
            // Only the source is null-checked. The target session is dereferenced below without a
            // check.
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException("sourceSessionData");
            }

            // Reports no target paths when Transfer would skip them for newer generations.
            List<string> trimmerPathsThatAreAffected = targetSessionData.InstrumentSelection.AsEnumerable().First().GetGeneration().Major >= 7
                ? new List<string>()
                : coveredTrimmerPaths.SelectMany(tp => hearingInstrumentTrimmerHelper.GetFullTrimmerPaths(targetSessionData, tp)).ToList();

            // The list is empty for generation 7 or later. Otherwise it holds every full target
            // path expanded from both covered patterns.
            return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(Name, trimmerPathsThatAreAffected);
        }

        /// <inheritdoc/>
        public TrimmerTransferPossibility GetTransferPossibility(SessionData sourceSessionData)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException("sourceSessionData");
            }

            // Reports CanTransfer without checking whether either trimmer exists in the source.
            return TrimmerTransferPossibility.CanTransfer;
        }
    }
}
