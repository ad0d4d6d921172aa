/*
 * Answers, on each call, whether UTL metadata is handled internally for one medium session. The
 * participant is parsed from the session's medium connection string and cached. It is parsed again
 * only when that string changes. The answer is false only when the participant is ENDUSER and a
 * negotiated version exists with a major number below 8. Every other case answers true.
 */
using System;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Determines whether UTL SaveMetadata/LoadMetadata should be
    /// handled on the phone.
    /// </summary>
    internal class UtlMetadataHandlerSwitch : IUtlMetadataHandlerSwitch
    {
        private readonly IRemoteNegotiatedVersionProvider remoteNegotiatedVersionProvider;
        private readonly IMediumSession mediumSession;

        /// <summary>
        /// Last connection string that was parsed. Comparing against it lets the switch skip
        /// building a MediumKey on every call.
        /// </summary>
        private string? sessionDataMediumConnectionString;
        private string? remoteFittingParticipant;

        internal UtlMetadataHandlerSwitch(IRemoteNegotiatedVersionProvider remoteNegotiatedVersionProvider,
            IMediumSession mediumSession)
        {
            this.remoteNegotiatedVersionProvider = remoteNegotiatedVersionProvider ?? throw new ArgumentNullException(nameof(remoteNegotiatedVersionProvider));
            this.mediumSession = mediumSession ?? throw new ArgumentNullException(nameof(mediumSession));
        }

        /// <inheritdoc/>
        public bool IsMetadataHandlingInternal()
        {
            // On the first call the cached string is null, so any non-null connection string
            // triggers a parse. If the connection string is itself null, nothing is parsed and the
            // participant stays null, which answers true.
            if (sessionDataMediumConnectionString != mediumSession.SessionData.MediumConnectionString)
            {
                sessionDataMediumConnectionString = mediumSession.SessionData.MediumConnectionString;
                MediumKey? mediumKey = new MediumKey(sessionDataMediumConnectionString);
                remoteFittingParticipant = mediumKey?.Participant?.ToUpperInvariant();
            }

            // Comparison is against the upper-cased participant, so "enduser" in the connection
            // string also counts.
            if (remoteFittingParticipant != "ENDUSER")
            {
                return true;
            }

            // Worked cases: major version 7 gives false, and major 8 or 9 gives true. No
            // negotiated version at all also gives true.
            if (remoteNegotiatedVersionProvider?.GetNegotiatedVersion() == null
                || remoteNegotiatedVersionProvider.GetNegotiatedVersion().Major >= 8)
            {
                // If negotiated version is not determined or >= protocol 8, no forwarding
                return true;
            }

            return false; // No internal handling if Participant==ENDUSER and negotiated version <= protocol 7
        }
    }
}
