using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;


namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    /// <summary>
    /// Price points and trial periods for DemoFlex. Cloud calls report back through events, so
    /// subscribe before calling them.
    /// </summary>
    public interface IDemoFlexSupport
    {
        // Gets a list of price points, which are available for the current fitting session.
        IEnumerable<PricePointDetails> GetAvailablePricePoints(string fittingSessionId);

        // Gets a list of price points, which may be available for further fitting.
        IEnumerable<PricePointDetails> GetAvailablePricePoints(Sideable<string> serialNumbers, string sessionId = null);

        // Requires <see cref="PricePointAvailabilityChanged"/>.
        // Request a price point list from a cloud service.
        void CheckAvailablePricePointsPackages(string fittingSessionId);

        // Requires <see cref="PricePointAvailabilityChanged"/>.
        // Request a price point list from a cloud service.
        void CheckAvailablePricePointsPackages(Sideable<string> serialNumbers);

        // Gets a list of price points, which are available for the current fitting session.  
        IEnumerable<PricePointDetails> GetCachedPossiblePricePoints();

        // Start an asynchronous call to cloud service to download latest available package data.
        // Requires <see cref="PricePointApplied"/>.
        void RetrieveUpdatePackageData(IReadOnlyCollection<StrictSide> sidesToApply, PricePointDetails pricePoint);

        // Start an asynchronous call to cloud service to download latest available package data.
        // Requires <see cref="PricePointApplied"/>.
        void RetrieveUpdatePackageData(Sideable<string> serialNumbers, IReadOnlyCollection<StrictSide> sidesToApply, PricePointDetails pricePoint);

        // Select the price point to start upgrade for the instrument
        void SelectDemoFlexPackage(string internalInstrumentModel);


        // Triggered when an update package is downloaded and ready to apply.
        event EventHandler<PricePointAppliedEvent> PricePointApplied;

        // Triggered when demo counters are read from an instrument. 
        event EventHandler<PricePointAvailabilityChangedEvent> PricePointAvailabilityChanged;

        /// <summary>
        /// DemoCounters are read from instrument to check if maximum limit is reached.
        /// </summary>
        /// <remarks>
        /// Should be the new behavior(after removing PreCheck).
        /// </remarks>
        /// <returns></returns>
        Sideable<bool> HasDemoCounterReachedMaxLimit();

        /// <summary>
        /// DemoCounters are read from instrument to check if maximum limit is exceeded.
        /// </summary>
        /// <remarks>
        /// Should be the new behavior(after removing PreCheck).
        /// </remarks>
        /// <returns></returns>
        Sideable<bool> HasDemoCounterExceededMaxLimit(Sideable<string> serialNumbers, Sideable<bool?> isDemoFlex, Sideable<uint?> counter);

        /// <summary>
        /// DemoCounters are read from instrument to check if maximum limit is exceeded.
        /// </summary>
        /// <returns></returns>
        bool HasDemoCounterExceededMaxLimitSingleSide(DetectInformation detectInfo, StrictSide? selectedSide);


        // Returns the remaining test period in days for the current connection.
        // When no test period is returned (== null), no test period was offered.
        IEnumerable<TrialPeriod> GetAvailableTrialPeriods();

        // Set the trial period, for which the instruments will be set into test mode.
        void SetTrialPeriod(string fittingSessionId, TrialPeriod period);

        // Returns the remaining test period in days for the current connection.
        // When no test period is returned (== null), no test period was offered.
        TrialPeriod? GetTrialPeriod(string fittingSessionId);

        // Returns default trial period.
        TrialPeriod GetDefaultTrialPeriod();

        // Returns the remaining test period in days for the current output session.
        // When no test period is returned (== null), no test period was offered.
        int? GetRemainingTrialPeriod(string fittingSessionId);

        // Converts current trial period to commercial for the instrument and HA Client.
        bool CanUpgradeDemoPricePointToCommercial(string sessionId, Sideable<InstrumentKey> instruments);

        // Returns header text for selected price point.
        // This text is shown before applying.
        string GetRemainingTrialPeriodHeaderString(int? remainingTrialPeriod);

        // Returns header text for selected price point.
        // This text is shown after applying.
        string GetRemainingTrialPeriodContentString(int? remainingTrialPeriod);

        /// <summary>
        /// Gets the update command description key, depending on the actual demoflex context.
        /// </summary>
        /// <value>The update command description key.</value>
        string DemoFlexUpdateCommandDescriptionKey { get; }

        // Is raised when a trial period change is requested 
        event EventHandler<TrialPeriodChangeRequestedEvent> TrialPeriodChangeRequested;

        // Is raised when the trial period was changed
        event EventHandler<TrialPeriodChangedEvent> TrialPeriodChanged;

        // Cancels all cloud requests.
        // This might be necessary, if the upload of instrument information is not completed
        // and need to step back to cancel fitting session without publishing data online.
        void CancelAllCloudRequests();
    }
}
