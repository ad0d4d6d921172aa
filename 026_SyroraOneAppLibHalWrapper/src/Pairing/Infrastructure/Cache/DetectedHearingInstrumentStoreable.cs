/*
 * Immutable record that holds an optional left and an optional right hearing instrument under one
 * Guid id. JsonConstructor lets System.Text.Json build it through the constructor, since its
 * properties have no setters.
 */
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;

public sealed class DetectedHearingInstrumentStoreable : IStoreable
{
    [JsonConstructor]
    public DetectedHearingInstrumentStoreable(Guid id, IHearingInstrument? left, IHearingInstrument? right)
    {
        Id = id;
        Left = left;
        Right = right;
    }

    public Guid Id { get; }

    public IHearingInstrument? Left { get; }

    public IHearingInstrument? Right { get; }
}
