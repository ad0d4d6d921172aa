/*
 * Reports whether a program change is enabled and whether it is possible. It answers either per
 * side for the current state, or as a single bool for one side of the instruments passed in.
 */
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface IProgramChangeInfoSupport
{
    Sideable<bool> ProgramChangeEnabledBinaurally();

    bool ProgramChangeEnabledBinaurally(Sideable<InstrumentKey> instruments, StrictSide side);

    Sideable<bool> ProgramChangePossibleBinaurally();

    bool ProgramChangePossibleBinaurally(Sideable<InstrumentKey> instruments, StrictSide side);
}
