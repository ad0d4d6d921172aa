/*
 * Copies four BiModal trimmers of one program from the source session to the target session for a
 * single side. Every path holds a ProgramSlot={0} placeholder and is passed to the helper
 * unformatted, together with the source and target programs. Transfer, GetTransferResult and
 * GetTransferPossibility all refuse to act for bilateral selections and when CROS reception is on.
 * In those cases they do nothing, return an empty path list, or report the transfer as not
 * possible.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.CROSEngine;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// Handles bimodal transfer for ABI programs.
    /// </summary>
    [Export(typeof(IExplicitTransformer), IsSingleton = true)]
    public class BiModalTransformer : IExplicitTransformer
    {
        private readonly IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper;
        private readonly ICROSEngine crosEngine;
        /// <summary>
        /// Shared by all three methods, so the trimmers that are transferred, reported and checked
        /// always match.
        /// </summary>
        readonly string[] trimmerPaths = new[]
        {
            "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=BiModal\\Name=FrequencyCutoffActive",
            "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=BiModal\\Name=FrequencyCutoffThreshold",
            "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=BiModal\\Name=OverallLoudness",
            "SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=BiModal\\Name=LowFrequencyEmphasis",
        };

        /// <inheritdoc />
        [ImportingConstructor]
        public BiModalTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper, ICROSEngine crosEngine)
        {
            this.hearingInstrumentTrimmerHelper = hearingInstrumentTrimmerHelper;
            this.crosEngine = crosEngine;
        }

        /// <inheritdoc />
        /// <preliminary/>
        public TransformerScope Scope { get; set; }

        /// <inheritdoc />
        public string Name => "BiModalFitting";

        /// <inheritdoc />
        public void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope = null)
        {
            if (sourceSessionData is null)
            {
                throw (new ArgumentNullException("sourceSessionData"));
            }

            if (targetSessionData is null)
            {
                throw (new ArgumentNullException("targetSessionData"));
            }

            // Unlike the other two methods, Transfer needs a program scope, because it reads the
            // source and target programs from it.
            if (programScope is null)
            {
                throw (new ArgumentNullException("programScope"));
            }

            // Transfer stops when either session holds both sides, or when CROS reception is on
            // for the given side in either session. The same side is then used for reading and
            // writing.
            if (targetSessionData.InstrumentSelection.HasBoth() || sourceSessionData.InstrumentSelection.HasBoth() ||
                crosEngine.GetCROSReception(sourceSessionData, side) || crosEngine.GetCROSReception(targetSessionData, side))
            {
                return;
            }

            // Each path is moved from the source program to the target program on the same side,
            // in list order.
            foreach (var sourceTrimmerName in trimmerPaths)
            {
                hearingInstrumentTrimmerHelper.MoveTrimmerValueIfSourceTrimmerExists(sourceSessionData, side, programScope.SourceProgram,
                    targetSessionData, side, programScope.TargetProgram, sourceTrimmerName);
            }
        }

        /// <inheritdoc />
        public SingleFeatureTransferResult GetTransferResult(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap)
        {
            if (sourceSessionData is null)
            {
                throw (new ArgumentNullException("sourceSessionData"));
            }

            if (targetSessionData is null)
            {
                throw (new ArgumentNullException("targetSessionData"));
            }

            // Return no path if source or target is bilateral
            if (sourceSessionData.InstrumentSelection.StrictSides().Count() != 1 || targetSessionData.InstrumentSelection.StrictSides().Count() != 1 ||
                crosEngine.GetCROSReception(sourceSessionData, sourceSessionData.InstrumentSelection.StrictSides().Single()) ||
                crosEngine.GetCROSReception(targetSessionData, targetSessionData.InstrumentSelection.StrictSides().Single()))
            {
                // The || short-circuits, so Single() is reached only after both counts are exactly
                // 1. It therefore cannot throw for a selection with zero or two sides.
                return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(Name, Array.Empty<string>());
            }

            // Reports the paths through the program map, not a single program, so every mapped
            // program pair is considered.
            var transferredTrimmerPath = hearingInstrumentTrimmerHelper.GetTransferredTrimmerPaths(sourceSessionData, targetSessionData, programTransferMap, trimmerPaths);
            return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(Name, transferredTrimmerPath);
        }

        /// <inheritdoc />
        public TrimmerTransferPossibility GetTransferPossibility(SessionData sourceSessionData)
        {
            if (sourceSessionData is null)
            {
                throw (new ArgumentNullException("sourceSessionData"));
            }

            // Return not possible if there are more than one sides or if CROS switch is on
            if (sourceSessionData.InstrumentSelection.StrictSides().Count() != 1 ||
                crosEngine.GetCROSReception(sourceSessionData, sourceSessionData.InstrumentSelection.StrictSides().Single()))
            {
                // Same one-side and CROS gate as GetTransferResult, checked only on the source
                // session.
                return TrimmerTransferPossibility.TransferIsNotPossible;
            }

            // Otherwise the helper decides from the four paths whether the source has anything to
            // transfer.
            return hearingInstrumentTrimmerHelper.GetTrimmerTransferPossibility(sourceSessionData, trimmerPaths);
        }
    }
}
