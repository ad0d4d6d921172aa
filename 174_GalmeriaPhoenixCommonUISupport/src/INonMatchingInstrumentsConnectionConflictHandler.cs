/*
 * Extends the connection conflict handler with a switch for session-data conflict resolution and a
 * call that sets the initial instruments per side.
 */
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface INonMatchingInstrumentsConnectionConflictHandler : IConnectionConflictHandler
{
    bool UseSessionDataConflictResolution { get; set; }

    void SetupInitialInstruments(Sideable<InstrumentKey> instruments);
}
