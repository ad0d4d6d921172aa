/*
 * Copies the two CROS trimmer values, source mixing and stream balance, from one session to
 * another within a program slot. This happens only when the CROS engine reports reception on the
 * same side in both sessions. It is exported as a singleton explicit transformer. Transfer moves
 * the values for one side. GetTransferResult reports the target session's full paths for both
 * trimmers. GetTransferPossibility looks at the source session alone.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.CROSEngine;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    [Export(typeof(IExplicitTransformer), IsSingleton = true)]
    public class CrosTransformer : IExplicitTransformer
    {
        /// <summary>
        /// The {0} placeholder stands for the program slot; both templates reach the helper
        /// unformatted, together with the program ids.
        /// </summary>
        private const string CrosSourceMixingTrimmerPath = "SystemPart=HearingInstrument\\ProgramSlot={0}\\Unit=Cros\\Name=CrosSourceMixing";
        private const string CrosStreamBalanceTrimmerPath = "SystemPart=HearingInstrument\\ProgramSlot={0}\\Unit=Cros\\Name=CrosStreamBalance";

        private readonly IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper;
        private readonly ICROSEngine crosEngine;

        /// <inheritdoc />
        public TransformerScope Scope { get; set; }
        /// <summary>
        /// Used as the feature name in the transfer result built by GetTransferResult.
        /// </summary>
        public string Name => "CROS";

        [ImportingConstructor]
        public CrosTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper, ICROSEngine crosEngine)
        {
            this.hearingInstrumentTrimmerHelper = hearingInstrumentTrimmerHelper;
            this.crosEngine = crosEngine;
        }

        public void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope = null)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData == null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            // Program information is required here even though the parameter defaults to null, so
            // callers must always pass a ProgramTransferInfo.
            if (programScope == null)
            {
                throw new ArgumentNullException(nameof(programScope));
            }

            // Skips unless both sessions have CROS reception on this side; both must receive
            // to move both values.
            if (!crosEngine.GetCROSReception(sourceSessionData, side)
                || !crosEngine.GetCROSReception(targetSessionData, side))
            {
                return;
            }

            // The same side is passed for source and target, so values never cross from left to
            // right; the two trimmers are moved independently of each other.
            hearingInstrumentTrimmerHelper.MoveTrimmerValueIfSourceTrimmerExists(
                   sourceSessionData,
                   side,
                   programScope?.SourceProgram,
                   targetSessionData,
                   side,
                   programScope?.TargetProgram,
                   CrosSourceMixingTrimmerPath);
            hearingInstrumentTrimmerHelper.MoveTrimmerValueIfSourceTrimmerExists(
                sourceSessionData,
                side,
                programScope?.SourceProgram,
                targetSessionData,
                side,
                programScope?.TargetProgram,
                CrosStreamBalanceTrimmerPath);
        }

        /// <summary>
        /// programTransferMap is not consulted; the reported paths come only from the target
        /// session and do not depend on which programs are mapped.
        /// </summary>
        public SingleFeatureTransferResult GetTransferResult(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData == null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            // As in Transfer, reporting needs CROS reception in both sessions on at least one
            // side; otherwise the result lists no paths.
            var trimmerPaths = (sourceSessionData?.InstrumentSelection?.StrictSides().Any(side => crosEngine.GetCROSReception(sourceSessionData, side) && crosEngine.GetCROSReception(targetSessionData, side)) == true)
                ? hearingInstrumentTrimmerHelper.GetFullTrimmerPaths(targetSessionData, CrosSourceMixingTrimmerPath)
                    .Union(hearingInstrumentTrimmerHelper.GetFullTrimmerPaths(targetSessionData, CrosStreamBalanceTrimmerPath))
                : Array.Empty<string>();

            return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(
                Name,
                trimmerPaths.ToList());
        }

        public TrimmerTransferPossibility GetTransferPossibility(SessionData sourceSessionData)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            // Only the source session's reception is checked, so Transferrable here can still be
            // followed by a Transfer that returns early because the target lacks reception.
            return sourceSessionData?.InstrumentSelection?.StrictSides().Any(side => crosEngine.GetCROSReception(sourceSessionData, side)) == true
                ? TrimmerTransferPossibility.Transferrable
                : TrimmerTransferPossibility.NotAvailable;
        }
    }
}
