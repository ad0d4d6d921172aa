/*
 * Keeps the list of programming mediums that are currently reported as available, and announces
 * changes to it. Initialize subscribes to RequestAvailableMediumsCompletedEvent on the UI thread.
 * Each event is merged into a copy of the current list, the result replaces the stored list, and
 * an AvailableCommunicationMediumsChangedEvent lists the mediums that appeared and disappeared.
 * The stored list is guarded by a lock, and every read hands out a fresh array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(IBusinessLogicEventHandler), IsSingleton = true)]
    internal class CommunicationMediumsMonitor : IBusinessLogicEventHandler
    {
        private readonly IEventAggregator eventAggregator;
        private IList<ProgrammingMediumDevice> currentCommunicationMediums;
        /// <summary>
        /// True until the first publish, so the first completed request always raises a changed
        /// event, even when it reports no mediums and nothing has changed.
        /// </summary>
        private bool startUp = true;
        private readonly object currentCommunicationMediumsLockObject = new object();

        [ImportingConstructor]
        public CommunicationMediumsMonitor(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public void Initialize(Func<FittingContext> fittingContext)
        {
            eventAggregator.Subscribe<RequestAvailableMediumsCompletedEvent>(OnRequestAvailableMediumsCompleted, EventThread.UiThread);
        }

        /// <summary>
        /// The getter returns a new array, or an empty one when the list is null or empty, so
        /// callers cannot alter the stored list. The setter stores the given reference as it is.
        /// </summary>
        public ProgrammingMediumDevice[] CurrentCommunicationMediums
        {
            get
            {
                lock (currentCommunicationMediumsLockObject)
                {
                    if ((currentCommunicationMediums == null) || (currentCommunicationMediums.Count == 0))
                    {
                        return Array.Empty<ProgrammingMediumDevice>();
                    }

                    var mediums = new ProgrammingMediumDevice[currentCommunicationMediums.Count];
                    currentCommunicationMediums.CopyTo(mediums, 0);
                    return mediums;
                }
            }

            set
            {
                lock (currentCommunicationMediumsLockObject)
                {
                    currentCommunicationMediums = value;
                }
            }
        }

        private void OnRequestAvailableMediumsCompleted(RequestAvailableMediumsCompletedEvent evt)
        {
            // Merging works on a copy taken under the lock; the lock is not held while the event
            // is processed.
            var current = CurrentCommunicationMediums.ToList();
            var newAvailableMediums = new List<ProgrammingMediumDevice>();
            var removedMediums = new List<ProgrammingMediumDevice>();
            var isListChanged = startUp;

            // A null or empty report means nothing is available, so every current medium goes into
            // removedMediums.
            if (evt.AvailableMediums == null || (evt.AvailableMediums.Length == 0))
            {
                // Check if there are changes
                foreach (var currentMedium in current)
                {
                    isListChanged = true;
                    removedMediums.Add(currentMedium);
                }
                current.Clear();
            }
            else
            {
                // Mediums are matched on CommunicationMediumDescription.Medium. Example: current
                // holds A and B, and the report has A available, B unavailable and C available. A
                // is skipped as already present, B is removed and C is added, so the published
                // event lists C as added and B as removed, and the stored list becomes A and C.
                foreach (var availableMedium in evt.AvailableMediums)
                {
                    if (availableMedium.AvailabilityStatus)
                    {
                        if (current.Count == 0 || !current.Any(medium => medium.CommunicationMediumDescription.Medium == availableMedium.CommunicationMediumDescription.Medium))
                        {
                            newAvailableMediums.Add(availableMedium);
                            current.Add(availableMedium);
                            isListChanged = true;
                        }
                    }
                    else
                    {
                        // Iterating over a snapshot allows removing from current inside the loop.
                        // The break means only the first matching medium is removed.
                        foreach (var currentMedium in current.ToList())
                        {
                            if (currentMedium.CommunicationMediumDescription.Medium.Equals(availableMedium.CommunicationMediumDescription.Medium))
                            {
                                isListChanged = true;
                                current.Remove(currentMedium);
                                removedMediums.Add(currentMedium);
                                break;
                            }
                        }
                    }
                }
            }

            // When nothing was added or removed and this is not the first event, the stored list
            // is left as it is and no event is published.
            if (!isListChanged)
            {
                return;
            }

            startUp = false;
            CurrentCommunicationMediums = current.ToArray();
            eventAggregator.Publish(new AvailableCommunicationMediumsChangedEvent
            {
                AvailableCommunicationMediums = newAvailableMediums.ToArray(),
                RemovedCommunicationMediums = removedMediums.ToArray()
            });
        }
    }
}
