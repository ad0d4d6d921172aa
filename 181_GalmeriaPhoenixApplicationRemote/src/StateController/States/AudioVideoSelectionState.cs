/*
 * State entered after the tinnitus warning is acknowledged. It holds only the session context,
 * which it later hands to BeforeConnectedState, and a null context throws.
 */
using System;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    public sealed class AudioVideoSelectionState : RemoteAssistanceStateBase
    {
        public AudioVideoSelectionState(RemoteAssistanceSessionContext sessionContext)
        {
            SessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
        }

        public RemoteAssistanceSessionContext SessionContext { get; }
        public override string ToString()
        {
            // Prints empty brackets and leaves the session context out.
            return $"{nameof(AudioVideoSelectionState)}: []";
        }
    }
}
