/*
 * Keeps a single killswitch capability in the KillswitchStoreable repository under one fixed Guid,
 * so reads, writes and wipes all address the same record. Getting returns null when no record is
 * found. Setting builds a new storeable each time, and wiping deletes that one id.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.Startup.Core.Killswitch
{
    /// <summary>
    /// <see cref="IKillswitchRepository"/> adapter implementation
    /// that interacts database-stored <see cref="KillswitchStoreable"/>.
    /// </summary>
    public sealed class KillswitchStoreableRepositoryProxy : IKillswitchRepository
    {
        /// <summary>
        /// Constant for every instance, so all proxies share the one stored record.
        /// </summary>
        private Guid KillswitchId { get; } = new Guid("babc4c56-8994-4dd7-a387-8c36355b47bb");

        private readonly IRepository<KillswitchStoreable> _repository;

        public KillswitchStoreableRepositoryProxy(IRepository<KillswitchStoreable> repository)
        {
            _repository = repository;
        }

        public async Task<KillswitchCapabilityDto> GetKillswitchAsync()
        {
            var existingKillswitchStoreable = await _repository.GetAsync(KillswitchId);
            // The null-conditional yields null when GetAsync returns no record, for example after
            // Wipe.
            return existingKillswitchStoreable?.KillswitchCapability;
        }

        public Task SetKillswitchAsync(KillswitchCapabilityDto value)
        {
            return _repository.PutAsync(new KillswitchStoreable(KillswitchId, value));
        }

        public Task Wipe()
        {
            return _repository.DeleteAsync(KillswitchId);
        }
    }
}
