/*
 * Immutable repository record pairing a fixed id with the joined left and right serial-number
 * string that the pairing detector compares.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Newtonsoft.Json;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Commands;

public sealed class PairingSessionIdStoreable : IStoreable
{
    /// <summary>
    /// Newtonsoft.Json rebuilds instances through this constructor, matching parameter names to
    /// properties.
    /// </summary>
    [JsonConstructor]
    public PairingSessionIdStoreable(Guid id, string pairingSessionId)
    {
        Id = id;
        PairingSessionId = pairingSessionId;
    }

    public Guid Id { get; }

    public string PairingSessionId { get; }
}
