/*
 * Moves a configurable set of trimmer values between two sessions; the instance's creator assigns
 * Name and TrimmerPaths through the internal setters. Scope decides whether program information
 * must accompany Transfer. Transfer, GetTransferResult and GetTransferPossibility all hand the
 * same TrimmerPaths to the trimmer helper, so the paths moved, the paths reported and the
 * availability check stay consistent.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.CustomExceptions;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// Directly Transformer for single trimmers.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("DirectTransformer for {Name}")]
    public class DirectTransformer : IDirectTransformer
    {
        /// <summary>
        /// Hearing instrument trimmer helper.
        /// </summary>
        private readonly IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper;

        /// <inheritdoc />
        public TransformerScope Scope { get; set; }

        /// <inheritdoc />
        public string Name { get; internal set; }

        /// <summary>
        /// Must be assigned before any method runs, because all three methods read it directly.
        /// </summary>
        public IReadOnlyCollection<string> TrimmerPaths { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectTransformer"/> class.
        /// </summary>
        /// <param name="hearingInstrumentTrimmerHelper">Hearing instrument trimmer helper.</param>
        public DirectTransformer(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper)
        {
            this.hearingInstrumentTrimmerHelper = hearingInstrumentTrimmerHelper;
        }

        /// <inheritdoc />
        public void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programTransferInfo = null)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData == null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            // Program scope requires program ids and Unspecific forbids them; any other scope
            // value accepts either.
            if (Scope == TransformerScope.Program && programTransferInfo == null)
            {
                throw new InvalidTransformationScopeException("Transfer using program scope trimmer requested but no program information given.");
            }

            if (Scope == TransformerScope.Unspecific && programTransferInfo != null)
            {
                throw new InvalidTransformationScopeException("General scope transformation requested, but unnecessary program information given");
            }

            // Each path is moved separately on the given side, and the target side equals the
            // source side. With no program info, both program ids passed to the helper are null.
            foreach (var trimmerPath in TrimmerPaths)
            {
                hearingInstrumentTrimmerHelper.MoveTrimmerValueIfSourceTrimmerExists(sourceSessionData, side, programTransferInfo?.SourceProgram, targetSessionData, side, programTransferInfo?.TargetProgram, trimmerPath);
            }
        }

        /// <inheritdoc />
        public SingleFeatureTransferResult GetTransferResult(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap)
        {
            // Unlike Transfer, this method does no argument or scope checks of its own.
            return SingleFeatureTransferResult.CreateSingleFeatureTransferResult(
                Name,
                hearingInstrumentTrimmerHelper.GetTransferredTrimmerPaths(sourceSessionData, targetSessionData, programTransferMap, TrimmerPaths));
        }

        /// <inheritdoc />
        public TrimmerTransferPossibility GetTransferPossibility(SessionData sourceSessionData)
        {
            return hearingInstrumentTrimmerHelper.GetTrimmerTransferPossibility(sourceSessionData, TrimmerPaths);
        }
    }
}
