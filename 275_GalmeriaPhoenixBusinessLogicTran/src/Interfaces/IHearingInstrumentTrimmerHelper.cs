/*
 * Contracts the transfer settings engine works through. They cover reading and writing session
 * trimmers by path, instrument bandwidth, pairing target programs with source programs, and
 * keeping the CROS master switch across a prescription.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces
{
    /// <summary>
    /// Reads and writes the trimmers of a session by their configured paths (a path may hold a
    /// "ProgramSlot={0}" placeholder for per-program trimmers).
    /// </summary>
    public interface IHearingInstrumentTrimmerHelper
    {
        /// <summary>
        /// Side and program are optional, and both default to null.
        /// </summary>
        Trimmer GetTrimmer(SessionData sessionData, string explicitTrimmerPath, StrictSide? side = null, ProgramId? programId = null);

        /// <summary>
        /// Returns the trimmer's value as a string. The same form is passed back to
        /// SetValueByTrimmer.
        /// </summary>
        string GetTrimmerValue(SessionData sessionData, string explicitTrimmerPath, StrictSide? side = null, ProgramId? programId = null);

        /// <summary>
        /// Unlike its neighbours, this takes programId before side, so positional arguments must
        /// follow this order.
        /// </summary>
        double[][] GetMatrixTrimmerValue(SessionData sessionData, string explicitTrimmerPath, ProgramId? programId = null, StrictSide? side = null);

        void SetValueByTrimmer(SessionData sessionData, string value, string explicitTrimmerPath, StrictSide? side = null, ProgramId? programId = null);

        /// <summary>
        /// Takes a delta table rather than an absolute value, in the row-major double[][] form that
        /// GetMatrixTrimmerValue returns.
        /// </summary>
        void SetValueByMatrixTrimmer(SessionData sessionData, double[][] delta, string explicitTrimmerPath, StrictSide? side = null, ProgramId? programId = null);

        /// <summary>
        /// Source and target each have their own session, side and program, so a value can move
        /// across sessions, sides and programs. Here trimmerPaths is a single string.
        /// </summary>
        void MoveTrimmerValueIfSourceTrimmerExists(SessionData sourceSessionData, StrictSide? sourceSide, ProgramId? sourceProgramId, SessionData targetSessionData, StrictSide? targetSide, ProgramId? targetProgramId, string trimmerPaths);

        /// <summary>
        /// Judged from the source session alone, over a collection of paths.
        /// </summary>
        TrimmerTransferPossibility GetTrimmerTransferPossibility(SessionData sourceSessionData, IReadOnlyCollection<string> trimmerPaths);

        /// <summary>
        /// One configured path may resolve to several full paths, for example per program through
        /// the ProgramSlot placeholder.
        /// </summary>
        IReadOnlyCollection<string> GetFullTrimmerPaths(SessionData sessionData, string explicitTrimmerPath);

        /// <summary>
        /// Maps one source path to a differently named target path, using a program map like the
        /// one IProgramTransferMapper returns.
        /// </summary>
        IReadOnlyCollection<string> GetTransferredTrimmerPaths(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap, string sourceTrimmerPath, string targetTrimmerPath);

        /// <summary>
        /// This overload applies the same paths to both sessions.
        /// </summary>
        IReadOnlyCollection<string> GetTransferredTrimmerPaths(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap, IReadOnlyCollection<string> trimmerPaths);
    }

    public interface IInstrumentInformationProvider
    {
        /// <summary>
        /// Bandwidth is named in full as the Transformers namespace's type.
        /// </summary>
        global::Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers.Bandwidth GetBandwidth(SessionData sessionData, StrictSide side);
    }

    /// <summary>
    /// Pairs the programs of the target with the source programs whose settings they take.
    /// </summary>
    public interface IProgramTransferMapper
    {
        /// <summary>
        /// Built from both sessions, since the pairing depends on the programs each one holds.
        /// </summary>
        ProgramTransferMap GetProgramSpecificSettingsTransferMap(SessionData sourceSessionData, SessionData targetSessionData);
    }

    /// <summary>
    /// Keeps the target's CROS master switch across the prescription the transfer starts with.
    /// </summary>
    public interface ICrosPreserver
    {
        /// <summary>
        /// The returned per-side state is handed to ApplyPreservedState, so calls run
        /// PreserveState, then the prescription, then ApplyPreservedState.
        /// </summary>
        Sideable<CrosMasterSwitchState> PreserveState(SessionData sessionData);

        /// <summary>
        /// Also takes the side chosen as CROS transmitter, which may be null.
        /// </summary>
        Sideable<CrosMasterSwitchState> PreserveState(SessionData sessionData, StrictSide? crosTransmitterSelectionSide);

        void ApplyPreservedState(SessionData sessionData, Sideable<CrosMasterSwitchState> preservedState);
    }
}
