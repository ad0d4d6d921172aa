/*
 * Contract for CROS queries and settings: support by family and release package version or by
 * instrument configuration, reading and setting CROS reception per session and side, building a
 * CROS transmitter instrument for a side, and finding the receiver side. GetCROSReception has an
 * overload with a side and one without.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public interface ICROSSupport
    {
        bool FamilySupportsCROS(string family, Version releasePackageVersion);
        bool InstrumentSupportsCROS(HipcConfiguration instrument);
        bool GetCROSReception(string fittingSessionId);
        bool GetCROSReception(string fittingSessionId, StrictSide side);
        void SetCROSReception(string fittingSessionId, StrictSide side, bool enable);
        bool IsCrosSelected(StrictSide side, string sessionId);
        InstrumentKey CreateCrosTransmitterInstrument(Sideable<InstrumentKey> currentSelection, StrictSide side);
        StrictSide? GetCrosReceiverSideIfEnabled(string fittingSessionId, Sideable<InstrumentKey> currentSelection);
        /// <summary>
        /// When programSlot is omitted, these two checks use ProgramSlot.CurrentProgram.
        /// </summary>
        bool IsCrosReceiverAndCrosMode(string fittingSessionId, ProgramSlot programSlot = ProgramSlot.CurrentProgram);
        bool IsCrosSelectedAndCrosMode(string sessionId, StrictSide side, ProgramSlot programSlot = ProgramSlot.CurrentProgram);
        bool FamilyOrInstrumentSupportsCros(string family, Sideable<HipcConfiguration> instruments);
    }
}
