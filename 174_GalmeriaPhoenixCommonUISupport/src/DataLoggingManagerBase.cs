using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Base implementation for IDataLoggingManagerBase and IDataLoggingManager.
    /// </summary>
    public abstract class DataLoggingManagerBase : IDataLoggingManagerBase
    {
        protected readonly Lazy<IProvideFittingSession> ProvideFittingSession;
        protected readonly Lazy<IMemoryDataManager> MemoryDataManager;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private string[] availableTools;

        /// <summary>
        /// Constructor initializing all dependancies
        /// </summary>
        /// <param name="provideFittingSession">manager that holds knowledge of the fitting session</param>
        /// <param name="eventAggregator">event aggregator used to publish data logging selection changes</param>
        /// <param name="memoryDataManager">manager for retrieving data logging info stored on the hearing instrument</param>
        protected DataLoggingManagerBase(Lazy<IProvideFittingSession> provideFittingSession, Lazy<IEventAggregator> eventAggregator, Lazy<IMemoryDataManager> memoryDataManager)
        {
            this.ProvideFittingSession = provideFittingSession;
            this.eventAggregator = eventAggregator;
            this.MemoryDataManager = memoryDataManager;
        }

        /// <summary>
        /// Get all available memory sessions for ir and sb sides
        /// </summary>
        /// <returns>all sessions</returns>
        public abstract Sideable<MemorySession[]> GetAllAvailableSessions();

        /// <summary>
        /// Makes sure configuration is loaded.
        /// Implementation depends on whether or not dataloggingmanagerbase is CI or HA specific
        /// </summary>
        protected abstract void EnsureConfigurationLoaded();

        /// <summary>
        /// Takes memory sessions array and sorts it accordingly 
        /// </summary>
        /// <param name="memorySessions">Memory sessions array</param>
        /// <returns>Sorted memory sessions</returns>
        protected abstract MemorySession[] SortMemorySessions(MemorySession[] memorySessions);

        /// <summary>
        /// Get all sessions, Ir if fitting selection for current fitting side. If both uses Ir.
        /// </summary>
        /// <param name="memorySessionIds">memory session ids for each side</param>
        /// <returns>the memorysessions</returns>
        public Sideable<MemorySession> GetSessions(Sideable<int> memorySessionIds)
        {
            var allSessions = GetAllSessions();
            var memorySession = new Sideable<MemorySession>();

            // Only the left and right sides are visited. The side requested in memorySessionIds is
            // matched per side, independent of the other ear.
            foreach (var side in allSessions.StrictSides())
            {
                var sessions = allSessions.Value(side);

                //If theres any sessions and there's a session with the id requested, setting the memory session for the given side
                if (sessions.Any())
                {
                    // An id that matches no session leaves that side unassigned in the result
                    // rather than failing.
                    var session = sessions.FirstOrDefault(memorySession => memorySession.SessionId == memorySessionIds.Value(side));

                    if (session != null)
                    {
                        memorySession.Assign(side, session);
                    }

                }
            }

            return memorySession;
        }

        /// <summary>
        /// Get all monaural sessions or null if there are none.
        /// </summary>
        /// <returns>the sessions</returns>
        public MemorySession[] GetMonauralMemorySessions()
        {
            // Runs before reading sessions so the derived class's configuration is in place.
            EnsureConfigurationLoaded();
            var monauralData = new List<MemorySession>();
            // Passing true limits the data to on-time values. Each side is already sorted by the
            // derived class, but it is re-sorted below.
            var allData = GetAllSessions(true);

            foreach (var sides in allData.StrictSides())
            {
                // Null entries are dropped before merging. This assumes a side's array itself is
                // not null, since Where would throw on a null source.
                monauralData.AddRange(allData.Value(sides).Where(md => md != null));
            }

            // Both ears are merged into one chronological list, oldest end date first, with ties
            // broken by start date. The result is an empty array, not null, when there are no
            // sessions.
            return SortMemorySessionsLatestLast(monauralData.ToArray()).ToArray();
        }

        /// <summary>
        /// Clears the sessions data.
        /// </summary>
        public virtual void ClearSessionsData()
        {
            // Resetting the cache makes the next GetAvailableTools call query the instrument data
            // again.
            availableTools = null;
        }

        /// <summary>
        /// Get the data logging variability for the IRS instrument.
        /// </summary>
        /// <returns>the list of available data that can be shown.</returns>
        public string[] GetAvailableTools()
        {
            if (availableTools == null)
            {
                // Queried once and then cached until ClearSessionsData. A null result is not
                // cached and is fetched again on the next call.
                availableTools = MemoryDataManager.Value.GetVariability(ProvideFittingSession.Value.SessionId);
            }
            return availableTools;
        }

        /// <summary>
        /// Gets the conversation activity consent.
        /// </summary>
        /// <returns>Thue if conversation activity is set</returns>
        public bool? GetConversationActivityConsent()
        {
            // A null result is passed through unchanged to the caller.
            return MemoryDataManager.Value.GetConversationTrackingConsent(ProvideFittingSession.Value.SessionId);
        }

        /// <summary>
        /// Sets the conversation activity consent
        /// </summary>
        /// <param name="consentGiven">Consent true fales</param>
        public void SetConversationActivityConsent(bool consentGiven)
        {
            MemoryDataManager.Value.SetConversationTrackingConsent(ProvideFittingSession.Value.SessionId, consentGiven);
        }

        /// <summary>
        /// Get the sound equalizer data from DataLogging
        /// </summary>
        /// <returns>Sound equalizer data from DataLogging</returns>
        public Sideable<SoundEqualizerData[]> GetSoundEqualizerData()
        {
            return MemoryDataManager.Value.GetSoundEqualizerData(ProvideFittingSession.Value.SessionId);
        }

        /// <summary>
        /// Sorts IEnumerable of MemorySession by end date and then start date latest first.
        /// </summary>
        /// <param name="memorySessions">BisLibrary DataLoggingSession IEnumerable.</param>
        /// <returns>Array of MemorySessions ordered latest date first.</returns>
        protected MemorySession[] SortMemorySessionsLatestFirst(MemorySession[] memorySessions)
        {
            // The null-conditional chain returns null for null input instead of throwing. Equal
            // end dates fall back to start date.
            return memorySessions?.OrderByDescending(s => s.EndDate)?.ThenByDescending(s => s.StartDate)?.ToArray();
        }

        /// <summary>
        /// Sorts IEnumerable of MemorySession by end date and then start date latest last. 
        /// </summary>
        /// <param name="memorySessions">BisLibrary DataLoggingSession IEnumerable.</param>
        /// <returns>Array of MemorySessions ordered latest date last.</returns>
        protected MemorySession[] SortMemorySessionsLatestLast(MemorySession[] memorySessions)
        {
            // This is the same ordering as the latest-first sort, but ascending.
            return memorySessions?.OrderBy(s => s.EndDate)?.ThenBy(s => s.StartDate)?.ToArray();
        }

        /// <summary>
        /// Get all sessions, grouped by IR or SB
        /// </summary>
        /// <param name="filterForOnTime">If true only on time values are returned</param>
        /// <returns>the sessions</returns>
        public Sideable<MemorySession[]> GetAllSessions(bool filterForOnTime = false)
        {
            // Each call reads fresh data. Unlike the available tools, nothing is cached here.
            var allData = MemoryDataManager.Value.GetMemoryData(ProvideFittingSession.Value.SessionId, filterForOnTime);

            // Sorting is delegated per side, and a null side stays null.
            var sortedData = new Sideable<MemorySession[]>
            {
                Left = SortMemorySessions(allData.Left)?.ToArray(),
                Right = SortMemorySessions(allData.Right)?.ToArray()
            };

            return sortedData;
        }
        
        /// <summary>
        /// Lets subscribers react after a data logging selection has changed.
        /// </summary>
        protected void PublishEvent()
        {
            eventAggregator.Value.Publish(new DataLoggingSelectionChangedEvent());
        }
    }
}
