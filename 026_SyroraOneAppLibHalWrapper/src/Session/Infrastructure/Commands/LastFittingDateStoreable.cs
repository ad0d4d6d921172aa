/*
 * Immutable repository record holding one optional fitting date under a fixed id; a null date
 * means none recorded yet.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Newtonsoft.Json;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Commands;

public sealed class LastFittingDateStoreable : IStoreable
{
    /// <summary>
    /// Newtonsoft.Json rebuilds instances through this constructor, matching the parameter names to
    /// the stored properties.
    /// </summary>
    [JsonConstructor]
    public LastFittingDateStoreable(Guid id, DateTime? lastFittingDate)
    {
        Id = id;
        LastFittingDate = lastFittingDate;
    }

    public Guid Id { get; }

    public DateTime? LastFittingDate { get; }
}
