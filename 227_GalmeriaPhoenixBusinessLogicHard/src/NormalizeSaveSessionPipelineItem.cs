/*
 * Save-session pipeline step exported as "Normalize". In both its sync and async forms it replaces
 * a null MemorySessions on the processed session data with an empty array. The stored session data
 * is left untouched. Later consumers of the processed data can then enumerate MemorySessions
 * without a null check.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.Composition;

    using System;
    using System.Threading.Tasks;

    [Export("Normalize", typeof(ISaveSessionPipelineItem), IsSingleton = true)]
    public class NormalizeSaveSessionPipelineItem : ISaveSessionPipelineItem
    {
        [ImportingConstructor]
        public NormalizeSaveSessionPipelineItem()
        {
        }

        public void Process(SessionData storedSessionData, SessionData processedSessionData)
        {
            if (processedSessionData.MemorySessions == null)
            {
                processedSessionData.MemorySessions =
                    Array.Empty<Sideable<BusinessLogic.MemoryDataManager.MemorySession>>();
            }
        }

        public Task ProcessAsync(SessionData storedSessionData, SessionData processedSessionData, CommitSessionDataTransactionSettings commitSettings)
        {
            if (processedSessionData.MemorySessions == null)
            {
                processedSessionData.MemorySessions =
                    Array.Empty<Sideable<BusinessLogic.MemoryDataManager.MemorySession>>();
            }
            // The work completes synchronously, so an already completed task is returned;
            // commitSettings is not used.
            return Task.CompletedTask;
        }
    }
}
