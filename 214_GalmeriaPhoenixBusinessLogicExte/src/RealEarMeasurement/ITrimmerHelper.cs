/*
 * Declares helpers that turn RemTrimmer descriptions or trimmer path strings, within a session and
 * program slot, into trimmers, trimmer paths and action arrays. The action arrays returned by the
 * GetTrimmerActions overloads and SetStringTrimmerValues have the parameter type of
 * ExecuteActions, which applies them to a session.
 */
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.BusinessLogic;
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement
{
    internal interface ITrimmerHelper
    {
        Trimmer[] GetTrimmers(SessionData sessionData, RemTrimmer[] remTrimmers, ProgramSlot programSlot);
        MatrixTrimmer[] GetMatrixTrimmers(SessionData sessionData, RemTrimmer[] remTrimmers, ProgramSlot programSlot);
        TrimmerAction[] GetTrimmerActions(SessionData sessionData, string trimmerPath, string newValue);
        /// <summary>
        /// The matrix variant takes a jagged array of doubles instead of a string and yields
        /// MatrixTrimmerAction, which ExecuteMatrixActions accepts.
        /// </summary>
        MatrixTrimmerAction[] GetMatrixTrimmerActions(SessionData sessionData, string trimmerPath, double[][] newValue);
        TrimmerAction[] GetTrimmerActions(SessionData sessionData, RemTrimmer remTrimmer, string newValue, ProgramSlot programSlot);
        /// <summary>
        /// Takes no SessionData; each dictionary key locates one trimmer, paired with its string
        /// value.
        /// </summary>
        TrimmerAction[] SetStringTrimmerValues(Dictionary<TrimmerLocator, string> valuesToSet);
        void ExecuteActions(SessionData sessionData, TrimmerAction[] trimmerActions);
        void ExecuteMatrixActions(SessionData sessionData, MatrixTrimmerAction[] trimmerActions);
        string[] GetTrimmerPaths(RemTrimmer remTrimmer, ProgramSlot programSlot, SessionData sessionData);
    }
}
