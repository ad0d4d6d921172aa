using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ClientManager
{
    /// <summary>
    /// This class contains the battery replacement business logic.
    /// </summary>    
    [Export("Implementation", new[] { typeof(IBatteryReplacementManager) }, IsSingleton = true)]
    public class BatteryReplacementManager : IBatteryReplacementManager
    {
        // Serial numbers longer than 20 characters are rejected by IsBatteryNumberValid.
        private const int maxBatterySerialNumberLength = 20;
        /// <summary>
        /// The session storage engine.
        /// </summary>
        private readonly Lazy<ISessionStorage> sessionStorage;
      
        /// <summary>
        /// The fitting engine event broker.
        /// </summary>
        private readonly Lazy<IFittingEngineEventBroker> eventBroker;

        /// <summary>
        /// Initializes a new instance of the BatteryReplacementManager class.
        /// </summary>
        /// <param name="sessionStorage">The session storage engine.</param>
        /// <param name="eventBroker">The fitting engine event broker.</param>
        [ImportingConstructor]
        public BatteryReplacementManager(Lazy<ISessionStorage> sessionStorage, Lazy<IFittingEngineEventBroker> eventBroker)
        {
            this.sessionStorage = sessionStorage;
            this.eventBroker = eventBroker;
        }

        /// <summary>
        /// Gets the battery replacement history with side by fitting session id.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id.</param>
        public BatteryReplacement[] GetBatteryReplacementHistory(string fittingSessionId)
        {
            // A missing session or missing technical data yields an empty array rather than null.
            return this.sessionStorage.Value.GetSessionForRead(fittingSessionId)?.ClientData.TechnicalData?.BatteryReplacementHistory ?? Array.Empty<BatteryReplacement>();
        }

        /// <summary>
        /// Save battery replacement.
        /// </summary>
        /// <param name="fittingSessionId">The session transaction id.</param>
        /// <param name="newBatterySerialNumbers">The new battery serial numbers.</param>
        public void SaveBatteryReplacement(string fittingSessionId, Sideable<string> newBatterySerialNumbers)
        {
            // Nothing to record when no side carries a serial number, so neither a change nor an
            // error event is raised.
            if (!newBatterySerialNumbers.StrictSides().Any())
            {
                return;
            }

            // A session that cannot be opened for writing is reported through the error event
            // instead of an exception.
            if (!this.sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out var sessionTransaction))
            {
                this.OnSaveBatteryReplacementError(fittingSessionId);
                return;
            }

            using (sessionTransaction)
            {
                // Commit happens only when every side is valid; otherwise the transaction is
                // disposed uncommitted and the change event is not raised.
                if (this.AddReplacementsToHistory(sessionTransaction.Session, newBatterySerialNumbers))
                {
                    sessionTransaction.Commit();
                    // The event is raised after Commit so listeners read the stored history.
                    this.OnBatteryReplacementHistoryChanged(fittingSessionId, this.SerialNumbersToSidesUpdated(newBatterySerialNumbers));
                }
                else
                {
                    this.OnSaveBatteryReplacementError(fittingSessionId);
                }
            }
        }

        // Null or empty serial numbers are invalid, as are ones over the maximum length.
        public bool IsBatteryNumberValid(string batterySerialNumber)
        {
            return !string.IsNullOrEmpty(batterySerialNumber) && batterySerialNumber.Length <= maxBatterySerialNumberLength;
        }

        /// <summary>
        /// Adds battery replacements to the history.
        /// </summary>
        /// <param name="sessionData">The session data.</param>
        /// <param name="newBatterySerialNumbers">The new battery serial numbers.</param>
        private bool AddReplacementsToHistory(SessionData sessionData, Sideable<string> newBatterySerialNumbers)
        {
            // One timestamp is shared by all entries added in this call, so both ears of one
            // replacement carry the same date.
            var now = DateTime.Now;
            // A new list is built and assigned at the end, so the stored history is replaced
            // rather than changed in place.
            var batteryReplacementsHistory = new List<BatteryReplacement>();

            if (sessionData.ClientData.TechnicalData == null)
            {
                sessionData.ClientData.TechnicalData = new TechnicalData();
            }
            if(sessionData.ClientData.TechnicalData.BatteryReplacementHistory != null)
            {
                batteryReplacementsHistory.AddRange(sessionData.ClientData.TechnicalData.BatteryReplacementHistory);
            }

            foreach (var strictSide in newBatterySerialNumbers.StrictSides())
            {
                var instrumentSerialNumber = sessionData.InstrumentSelection.Value(strictSide).SerialNumber;
                var newBatterySerialNumber = newBatterySerialNumbers.Value(strictSide);

                // Any invalid side aborts the whole save, even if an earlier side was valid; the
                // new list is then discarded and only an empty TechnicalData may have been
                // created.
                if (string.IsNullOrEmpty(instrumentSerialNumber) || !this.IsBatteryNumberValid(newBatterySerialNumber))
                {
                    return false;
                }

                batteryReplacementsHistory.Add(new BatteryReplacement()
                {
                    BatterySerialNumber = newBatterySerialNumber,
                    Date = now,
                    InstrumentSerialNumber = instrumentSerialNumber,
                    Side = strictSide
                });
            }

            sessionData.ClientData.TechnicalData.BatteryReplacementHistory = batteryReplacementsHistory.ToArray();
            // Marks the session as having unsaved changes after a successful update.
            sessionData.IsSaved = false;
            return true;
        }

        /// <summary>
        /// Converts values to if value was assigned.
        /// </summary>
        /// <param name="newBatteriesSerialNumbers">The new battery serial numbers.</param>
        private Sideable<bool> SerialNumbersToSidesUpdated(Sideable<string> newBatteriesSerialNumbers)
        {
            // Only sides that had a serial number are set to true; the others keep their default.
            var sidesUpdated = new Sideable<bool>();

            foreach (var strictSide in newBatteriesSerialNumbers.StrictSides())
            {
                sidesUpdated.Assign(strictSide, true);
            }

            return sidesUpdated;
        }

        /// <summary>
        /// Raises the BatteryReplacementHistoryChanged event.
        /// </summary>
        /// <param name="sessionId">The fitting session id.</param>
        /// <param name="sides">The sides with updated replacement history.</param>
        private void OnBatteryReplacementHistoryChanged(string sessionId, Sideable<bool> sides)
        {
            this.eventBroker.Value.BatteryReplacementHistoryChanged(sessionId, sides);
        }

        /// <summary>
        /// Raises the SaveBatteryReplacementError event.
        /// </summary>
        /// <param name="sessionId">The fitting session id.</param>
        private void OnSaveBatteryReplacementError(string sessionId)
        {
            this.eventBroker.Value.SaveBatteryReplacementError(sessionId);
        }
    }
}
