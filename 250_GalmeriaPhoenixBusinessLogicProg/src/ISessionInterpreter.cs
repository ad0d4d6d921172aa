/*
 * Declares queries over a SessionData: counts of user programs and of all programs, the available
 * ProgramConfig list, one side's user programs, and a per-side configuration prepared for a
 * slot-to-slot copy. It also declares bool checks on compatibility, binaural program change and
 * basing on P1.
 */
using System.Collections.Generic;
// using Syrora.MpConfig.Contracts;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    internal interface ISessionInterpreter
    {
        int CountUserPrograms(SessionData data);

        int CountAllPrograms(SessionData data);

        List<ProgramConfig> GetAvailableConfigurations(SessionData data);

        InstrumentPrograms GetInstrumentUserPrograms(SessionData data, StrictSide side);

        Sideable<SlotConfiguration> PrepareConfigurationToCopy(SessionData data, ProgramSlot source, ProgramSlot destination);

        bool NotCompatibleWithHI(Sideable<SlotConfiguration> configuration, SessionData data);

        bool ProgramChangePossibleBinaurally(SessionData data, StrictSide side);

        bool CanBeBasedOnP1(HipcConfiguration instrumentKey, string template);
    }
}
