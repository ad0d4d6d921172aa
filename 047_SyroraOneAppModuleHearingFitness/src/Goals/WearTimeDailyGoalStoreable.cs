/*
 * Holds all daily wear-time goal changes as one storable record with an id. JsonConstructor lets
 * the serializer rebuild the record through this constructor, since both properties are get-only.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Goals
{
    public sealed class WearTimeDailyGoalStoreable : IStoreable
    {
        [JsonConstructor]
        public WearTimeDailyGoalStoreable(Guid id, IEnumerable<WearTimeDailyGoalChangeDto> wearTimeDailyGoalChanges)
        {
            Id = id;
            WearTimeDailyGoalChanges = wearTimeDailyGoalChanges;
        }

        public Guid Id { get; }
        public IEnumerable<WearTimeDailyGoalChangeDto> WearTimeDailyGoalChanges { get; }
    }
}
