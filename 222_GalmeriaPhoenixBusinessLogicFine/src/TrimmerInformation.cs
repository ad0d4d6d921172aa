/*
 * Per-trimmer data for one action, with the current setting, value after the delta, possible
 * values and prevention cause each held separately per side.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

using Galmeria.Phoenix;

internal class TrimmerInformation
{
    internal string TrimmerName { get; set; }

    internal Sideable<string> AppliedDelta { get; set; }

    internal Sideable<string> CurrentSetting { get; set; }

    internal Sideable<TrimmerPreventionCause?> TrimmerPreventionCause { get; set; }

    internal Sideable<string[]> PossibleValues { get; set; }
}
