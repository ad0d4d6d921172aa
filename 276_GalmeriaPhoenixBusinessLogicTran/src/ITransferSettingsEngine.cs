/*
 * Declares operations that transfer settings from a source session to a target session, or report
 * what would or would not transfer; three of the four also take configuration file names alongside
 * the sessions.
 */
using System.Collections.Generic;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine
{
    public interface ITransferSettingsEngine
    {
        /// <summary>
        /// The side argument is nullable, so a caller may pass no side at all.
        /// </summary>
        void TransferSettings(SessionData sourceSessionData, SessionData targetSessionData, StrictSide? crosTransmitterSelectionSide, string[] configurationFileNames);

        TransferSettingsResult GetTransferredSettings(SessionData sourceSessionData, SessionData targetSessionData, string[] configurationFileNames);

        IList<Setting> GetPossiblyTransferredSettings(SessionData sourceSession, string[] configurationFileNames);

        Setting[] GetNotTransferableSettings(SessionData sourceSessionData, SessionData targetSessionData);
    }
}
