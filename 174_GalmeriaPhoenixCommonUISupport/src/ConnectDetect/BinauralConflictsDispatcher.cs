/*
 * Feeds binaural setting categories to a preprocessor one category, or the trimmer pair, at a
 * time, then asks the user about the resulting incompatibilities one by one. Process drops earlier
 * decisions, starts a new completion source and queues the categories. HandleIncompatibleSettings
 * drives everything, and it is entered again after each grouping and after each
 * OnUserDecisionProvided call. Silent and user decisions collect in one list. When neither queued
 * incompatibilities nor categories remain, the task from Process completes with that list and
 * AllConflictsResolved fires, while the handling flag holds progress whenever a user answer is
 * pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Syrora.AudiologyService; // BinauralSettingsType

namespace Galmeria.Phoenix.CommonUI.Support.ConnectDetect
{
    public class BinauralConflictDesisionRequestedEventArgs : EventArgs
    {
        public Incompatibility ConflictToSolve { get; set; }
    }

    public class BinauralConflictsDispatcher
    {
        /// <summary>
        /// Lazy, so the preprocessor is resolved only when Value is first read, which happens in
        /// the grouping step.
        /// </summary>
        private readonly Lazy<IBinauralConflictsPreProcessor> incompatibilityDetector;
        /// <summary>
        /// Guards the two queues below; Monitor locks are reentrant, so the recursive
        /// HandleIncompatibleSettings call made while holding it does not block itself.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// User-facing incompatibilities from the latest grouping, consumed from the front, one per
        /// request.
        /// </summary>
        private Incompatibility[] remainingSettingsToHandleByUser;
        /// <summary>
        /// Categories still waiting to be grouped; new input is appended rather than replacing what
        /// is queued.
        /// </summary>
        private BinauralSettingsType[] settingsCategories;
        /// <summary>
        /// Set when a user decision has been requested and not yet answered; while true,
        /// HandleIncompatibleSettings returns at once.
        /// </summary>
        private bool isCurrentlyHandlingIncompatibleSettings;
        private TaskCompletionSource<BinauralConflictDecision[]> decisionTaskCompletionSource;
        /// <summary>
        /// Categories passed to grouping during the current run; cleared when the run completes.
        /// </summary>
        private readonly List<BinauralSettingsType> handledSettingsCategories = new List<BinauralSettingsType>();
        private readonly List<BinauralConflictDecision> binauralDecisions = new List<BinauralConflictDecision>();

        public event EventHandler AllConflictsResolved = delegate { };
        public event EventHandler<BinauralConflictDesisionRequestedEventArgs> UserDecisionRequested = delegate { };

        public BinauralConflictsDispatcher(Lazy<IBinauralConflictsPreProcessor> incompatibilityDetector)
        {
            this.incompatibilityDetector = incompatibilityDetector;
        }

        /// <summary>
        /// The waiting flag is cleared first because HandleIncompatibleSettings returns immediately
        /// while it is set, so without this neither the next request nor completion would happen.
        /// </summary>
        public void OnUserDecisionProvided(string sessionId, BinauralConflictDecision[] result)
        {
            isCurrentlyHandlingIncompatibleSettings = false;
            AddDecisions(result);
            HandleIncompatibleSettings(sessionId);
        }

        public bool IsHandlingIncompatibleSettings => isCurrentlyHandlingIncompatibleSettings;

        /// <summary>
        /// Null or empty input still goes through HandleIncompatibleSettings so the run can finish.
        /// Otherwise the queue is extended in order, e.g. queued [SSD] plus new [Programs] becomes
        /// [SSD, Programs].
        /// </summary>
        private void ProcessConflicts(string sessionId, BinauralSettingsType[] conflicts)
        {
            if (conflicts.IsNullOrEmpty())
            {
                HandleIncompatibleSettings(sessionId);
                return;
            }

            lock (lockObj)
            {
                if (settingsCategories != null && settingsCategories.Length != 0)
                {
                    var categories = settingsCategories.ToList();
                    categories.AddRange(conflicts);
                    settingsCategories = categories.ToArray();
                }
                else
                {
                    settingsCategories = conflicts;
                }
            }
            HandleIncompatibleSettings(sessionId);
        }

        public Task<BinauralConflictDecision[]> Process(string sessionId, BinauralSettingsType[] conflicts)
        {
            // The completion source field is replaced here, so the returned task belongs to this
            // call and earlier decisions are not carried into it.
            binauralDecisions.Clear();
            decisionTaskCompletionSource = new TaskCompletionSource<BinauralConflictDecision[]>();
            ProcessConflicts(sessionId, conflicts);
            return decisionTaskCompletionSource.Task;
        }

        private void HandleIncompatibleSettings(string sessionId)
        {
            if (isCurrentlyHandlingIncompatibleSettings)
            {
                return;
            }

            // Pending user incompatibilities are served before any further category is grouped.
            if (remainingSettingsToHandleByUser != null && remainingSettingsToHandleByUser.Any())
            {
                isCurrentlyHandlingIncompatibleSettings = true;
                lock (lockObj)
                {
                    // Takes the first entry and rebuilds the array without it; event handlers run
                    // while the lock is still held.
                    var settingToHandle = remainingSettingsToHandleByUser.First();
                    var remainingSettings = remainingSettingsToHandleByUser.ToList();
                    remainingSettings.Remove(settingToHandle);
                    remainingSettingsToHandleByUser = remainingSettings.ToArray();
                    RaiseUserDecisionRequested(settingToHandle);
                }
            }
            else
            {
                lock (lockObj)
                {
                    if (settingsCategories != null && settingsCategories.Any())
                    {
                        // Each picked category is removed once from the queue, e.g.
                        // [MatrixTrimmers, Programs, TrimmersBTE] yields both trimmer types and
                        // leaves [Programs].
                        var conflictsToHandle = PeekCategories(settingsCategories).ToArray();
                        var previousSettingsCategories = settingsCategories.ToList();

                        conflictsToHandle.ForEach(c => previousSettingsCategories.Remove(c));
                        settingsCategories = previousSettingsCategories.ToArray();
                        var groupedConflicts = incompatibilityDetector.Value.GroupConflicts(sessionId, conflictsToHandle);
                        remainingSettingsToHandleByUser = groupedConflicts.DecidedByUser.ToArray();
                        AddDecisions(groupedConflicts.ResolvedSilently);
                        handledSettingsCategories.AddRange(conflictsToHandle);

                        // The recursive call either raises the first user request from this batch
                        // or moves on to the next category, and finally reaches completion.
                        HandleIncompatibleSettings(sessionId);
                    }
                    else
                    {
                        // Runs only when no user conflicts and no categories are left. An empty or
                        // null list passed to Process also reaches this point, so its task
                        // completes.
                        decisionTaskCompletionSource.SetResult(binauralDecisions.ToArray());
                        binauralDecisions.Clear();
                        handledSettingsCategories.Clear();
                        AllConflictsResolved(this, EventArgs.Empty);
                    }
                }
            }
        }

        private void RaiseUserDecisionRequested(Incompatibility settingToHandle)
        {
            UserDecisionRequested(this, new BinauralConflictDesisionRequestedEventArgs
            {
                ConflictToSolve = settingToHandle
            });
        }

        /// <summary>
        /// Returns the first category alone. The exception is when it is TrimmersBTE or
        /// MatrixTrimmers and the other is also present: then both are returned in that order, so
        /// the two trimmer kinds are grouped in one call.
        /// </summary>
        private static IEnumerable<BinauralSettingsType> PeekCategories(BinauralSettingsType[] allConflicts)
        {
            if (allConflicts.Length == 0)
            {
                yield break;
            }

            var nextCategory = allConflicts.FirstOrDefault();
            if ((nextCategory == BinauralSettingsType.TrimmersBTE && allConflicts.Contains(BinauralSettingsType.MatrixTrimmers)) ||
                (nextCategory == BinauralSettingsType.MatrixTrimmers && allConflicts.Contains(BinauralSettingsType.TrimmersBTE)))
            {
                yield return BinauralSettingsType.TrimmersBTE;
                yield return BinauralSettingsType.MatrixTrimmers;
            }
            else
            {
                yield return nextCategory;
            }
        }

        private void AddDecisions(IEnumerable<BinauralConflictDecision> decisions) => 
            binauralDecisions.AddRange(decisions);
    }
}
