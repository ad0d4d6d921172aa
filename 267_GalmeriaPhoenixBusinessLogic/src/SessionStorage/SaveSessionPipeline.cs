using Galmeria.Phoenix.Composition;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    /// <summary>
    /// One shared instance of this pipeline serves all saves.
    /// </summary>
    [Export(typeof(ISaveSessionPipeline), IsSingleton = true)]
    /// <summary>
    /// Pipe by which session data is stored
    /// </summary>
    public sealed class SaveSessionPipeline : ISaveSessionPipeline
    {
        private readonly ISaveSessionPipelineItem[] pipelineItems;

        /// <summary>
        /// Constructor of <see cref="SaveSessionPipeline"/>
        /// </summary>
        /// <param name="normalizeItem">Item to perform normalizing</param>
        /// <param name="hearingInstrumentItem">If applicable => ask AP17 to constrain</param>
        [ImportingConstructor]
        public SaveSessionPipeline([Instance("Normalize")] ISaveSessionPipelineItem normalizeItem,
                                    [Instance("HearingInstrument")] ISaveSessionPipelineItem hearingInstrumentItem)
        {
            // The array order fixes the processing order: normalisation always runs before the
            // hearing-instrument item, so that stage sees data that has already been normalised.
            this.pipelineItems = [normalizeItem, hearingInstrumentItem];
        }

        /// <summary>
        /// Process of saving
        /// </summary>
        /// <param name="storedSessionData">The current data</param>
        /// <param name="newSessionData">The new data</param>
        public void Process(SessionData storedSessionData, SessionData newSessionData)
        {
            // The items return nothing, so each stage works on the same newSessionData instance.
            // Any change a stage makes must be made in place to reach the next stage.
            SessionData processedSessionData = newSessionData;

            // Stages run one after another. An exception from a stage stops the remaining stages.
            foreach (ISaveSessionPipelineItem pipelineItem in this.pipelineItems)
            {
                pipelineItem.Process(storedSessionData, processedSessionData);
            }
        }

        /// <summary>
        /// Asynchronous processing
        /// </summary>
        /// <param name="storedSessionData">The current data</param>
        /// <param name="newSessionData">The new data</param>
        /// <param name="commitSettings">Extra settings that should be handled during the commit</param>
        public async Task ProcessAsync(SessionData storedSessionData, SessionData newSessionData, CommitSessionDataTransactionSettings commitSettings)
        {
            SessionData processedSessionData = newSessionData;

            foreach (ISaveSessionPipelineItem pipelineItem in this.pipelineItems)
            {
                // Each stage is awaited before the next one starts, which keeps the order used in
                // the synchronous path. The commit settings are passed unchanged to every stage.
                await pipelineItem.ProcessAsync(storedSessionData, processedSessionData, commitSettings);
            }
        }
    }
}
