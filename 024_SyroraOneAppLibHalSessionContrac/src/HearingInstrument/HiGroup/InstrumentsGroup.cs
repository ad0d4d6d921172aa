/*
 * Holds the optional left and right instruments, either of which may be absent.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;

public sealed class InstrumentsGroup
{
    [JsonConstructor]
    public InstrumentsGroup(IHearingInstrument? left = null, IHearingInstrument? right = null)
    {
        Left = left;
        Right = right;
    }

    public IHearingInstrument? Left { get; }

    public IHearingInstrument? Right { get; }

    /// <summary>
    /// Both sides null means an empty group.
    /// </summary>
    public bool HasAnyHi => Left != null || Right != null;
}
