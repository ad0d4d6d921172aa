/*
 * Decides whether a PIN code must be entered for the instrument on a given side; detection still
 * proceeds when it must. A matching fitting id, or a serial and PIN that match the selection for
 * that side, skip the prompt. Otherwise a non-empty PIN that has not expired requires it.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

internal class PinCodeRequiredConflict : IDetectionConflict
{
    private readonly SessionData sessionData;
    private readonly PhoenixCompleteInstrument phoenixInstrument;
    private readonly StrictSide side;

    public PinCodeRequiredConflict(SessionData sessionData, PhoenixCompleteInstrument phoenixInstrument, StrictSide side)
    {
        this.sessionData = sessionData;
        this.phoenixInstrument = phoenixInstrument;
        this.side = side;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
    {
        conflictsFound = [ConnectConflictType.PinCodeRequiredConflict];
        return this.IsPinCodeRequested();
    }

    private bool IsPinCodeRequested()
    {
        // When the session's fitting id for this side equals the instrument's, the instrument is
        // already the active fitting, so no PIN is asked.
        if (this.phoenixInstrument == null || sessionData.FittingControlState.FittingId.Value(side).Equals(phoenixInstrument.FittingId))
        {
            return false;
        }

        var instrumentForSide = sessionData.InstrumentSelection?.Value(side);
        if (instrumentForSide is not null)
        {
            // Joins the PIN elements into text with invariant formatting, e.g. [1, 2, 3] becomes
            // "123", to compare with the stored string; a null PIN stays null.
            string? connectedInstrumentPincode = this.phoenixInstrument.PinCode?.Aggregate(string.Empty, (current, pinChar) => current + pinChar.ToString(CultureInfo.InvariantCulture));

            if (string.Equals(this.phoenixInstrument.Serial, instrumentForSide.SerialNumber) &&
                string.Equals(connectedInstrumentPincode, instrumentForSide.PinCode))
            {
                return false;
            }
        }

        // Only the date parts are compared, so a PIN expiring today still counts as valid.
        return this.phoenixInstrument.PinCode != null && this.phoenixInstrument.PinCode.Any() && this.phoenixInstrument.PinExpiryDate.Date >= DateTime.Today;
    }

    public bool ShouldProceed => true;
}
