using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.CROSEngine;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Preservers
{
    /// <summary>
    /// Handles backup and transfer of the CROS state settings.
    /// </summary>
    [Export(new[] { typeof(ICrosPreserver) }, IsSingleton = true)]
    public class CrosPreserver : ICrosPreserver
    {
        private readonly ICROSEngine crosEngine;

        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="crosEngine">The CROS engine.</param>
        [ImportingConstructor]
        public CrosPreserver(ICROSEngine crosEngine)
        {
            this.crosEngine = crosEngine;
        }

        /// <inheritdoc/>
        public Sideable<CrosMasterSwitchState> PreserveState(SessionData sessionData)
        {
            // Without a transmitter side, the reception flags are stored exactly as read.
            return PreserveState(sessionData, null);
        }

        /// <inheritdoc/>
        public Sideable<CrosMasterSwitchState> PreserveState(SessionData sessionData, StrictSide? crosTransmitterSelectionSide)
        {
            if (sessionData == null)
            {
                throw new ArgumentNullException("sessionData");
            }
            Sideable<CrosMasterSwitchState> preservedState = new Sideable<CrosMasterSwitchState>();

            foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
            {
                preservedState.Assign(side,
                    new CrosMasterSwitchState() {Enabled = crosEngine.GetCROSReception(sessionData, side)});
            }

            // A CROS reception setting is controlled by two master switches:
            // one for the transmitter and one for the reception side.
            // This could result in a state where both sides are disabled which
            // should be interpreted as both sides are reception and transmitter "simultaneous CROS".
            // To ensure that this transfer mode works the selected transmitter side is enabled
            // if it is not already enabled.
            // This will ensure that one master switch remains unchanged.
            if (crosTransmitterSelectionSide != null
                && !preservedState.HasSide(crosTransmitterSelectionSide.Value))
            {
                // Example: transmitter selected on the left and missing from the state, so the
                // right side is forced to enabled, keeping one switch unchanged.
                preservedState.Value(crosTransmitterSelectionSide.Value.Flip()).Enabled = true;
            }

            return preservedState;
        }

        /// <inheritdoc/>
        public void ApplyPreservedState(SessionData sessionData, Sideable<CrosMasterSwitchState> preservedState)
        {
            if (sessionData == null)
            {
                throw new ArgumentNullException("sessionData");
            }
            if (preservedState == null)
            {
                throw new ArgumentNullException("preservedState");
            }

            // This is an error in the caller, since a preserved state should
            // be a restoration of the state known from a previous session.
            if (!sessionData.InstrumentSelection.SidesMatch(preservedState))
            {
                // Checked before any write, so a mismatch leaves the session unchanged.
                throw new ArgumentException("Critical: sessionData sides differ from stored configuration.");
            }
            
            foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
            {
                // The false flag stops the engine from adjusting the other side while each side is
                // restored on its own.
                this.crosEngine.SetCROSReception(
                    sessionData,
                    side,
                    preservedState.Value(side).Enabled,
                    false); // Avoid side effects
            }
        }
    }
}
