using System;
using System.ServiceModel;
using Galmeria.Phoenix;
using Version = System.Version;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    /// <summary>
    /// Every operation except SetSerialNumber carries SkipQueue.
    /// </summary>
    [ServiceContract]
    public interface IInstrumentSelectionSupport
    {
        /// <summary>
        /// Gets the latest (fitting relevant) package version supported by the specified instrument
        /// </summary>
        /// <param name="instrument">Instrument for which the latest (fitting relevant) package version is requested</param>
        /// <returns>Latest (fitting relevant) package version supported by the specified instrument</returns>
        [OperationContract, SkipQueue]
        Version GetLatestReleasePackageVersion(HipcConfiguration instrument);

        /// <summary>
        /// Gets the product families that shall be shown to the user
        /// </summary>
        /// <returns>Array of product families</returns>
        [OperationContract]
        [SkipQueue]
        ProductFamily[] GetFamilies();

        /// <summary>
        /// Family overview, selectable instruments and filtering are all scoped to a fitting
        /// session, so the same family can give different results in different sessions.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        FamilyOverview GetFamilyOverview(string fittingSessionId, FamilyKey family);

        [OperationContract]
        [SkipQueue]
        InstrumentKey[] GetSelectableInstruments(string fittingSessionId, FamilyKey family);

        [OperationContract]
        [SkipQueue]
        FilterResult GetFilteredFeatureOverview(string fittingSessionId, InstrumentFilter filter);

        /// <summary>
        /// The style narrows the family to one form before the instrument with the highest fitting
        /// level is picked.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        InstrumentKey GetInstrumentWithMaxFittingLevel(string fittingSessionId, FamilyKey family, string style);

        [OperationContract]
        [SkipQueue]
        Sideable<InstrumentSummary> GetSideableInstrumentSummary(InstrumentKey instrumentKey);

        /// <summary>
        /// Takes only instrument keys and no session ID, so the answer depends only on the two
        /// instruments.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        CofittableStatus AreCofittable(InstrumentKey instrument1, InstrumentKey instrument2);

        /// <summary>
        /// Answers for one strict side within the given session.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        bool InstrumentWillBeUpdated(string fittingSessionId, InstrumentKey instrument,
            StrictSide side);

        [OperationContract]
        [SkipQueue]
        FittingRangeData[] GetFittingRanges(HipcConfiguration instrument);

        /// <summary>
        /// One activation code serves both activating and deactivating, and the result says which
        /// took effect.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        ActivateInstrumentsResult ActivateDeactivateInstruments(string activationCode);

        [OperationContract]
        [SkipQueue]
        string[] GetInstrumentCapabilities(HipcConfiguration hipcConfiguration);

        [OperationContract]
        [SkipQueue]
        DevelopmentModelConflictDetails GetInstrumentConflictDetails(HipcConfiguration instrument);

        [OperationContract]
        [SkipQueue]
        bool IsDevelopmentModel(HipcConfiguration hipcConfiguration);

        /// <summary>
        /// The fitting level may be left out. The optional default of null applies only to direct
        /// callers, because remote calls always carry the parameter.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        double GetFittingLevelValue(HipcConfiguration instrumentKey, string fittingLevel = null);

        [OperationContract]
        [SkipQueue]
        bool HasPowerFittingLevel(HipcConfiguration instrument);
        [OperationContract]
        [SkipQueue]
        bool HasSuperPowerFittingLevel(HipcConfiguration instrument);

        /// <summary>
        /// Retrieves all available fitting levels for the specified instrument by name.
        /// Warning: the underlying data is inconsistent, so the resulting values require additional post processing!
        /// </summary>
        /// <param name="instrument">Instrument for which the fitting levels are required</param>
        /// <returns>Ordered list of all available fitting levels by name</returns>
        [OperationContract]
        [SkipQueue]
        string[] GetAvailableFittingLevels(HipcConfiguration instrument);

        /// <summary>
        /// Sets the serial number to the instrument currently selected for the specifed side. An event gets triggered by the
        /// functional capability layer that will provide the instrument configuration for this serial number
        /// </summary>
        /// <param name="fittingSessionId">ID of the fitting session</param>
        /// <param name="serialNumber">Serial number of the instrument for the specifed side</param>
        /// <param name="side">Side on which the instrument is used</param>
        [OperationContract(IsOneWay = true)]
        void SetSerialNumber(string fittingSessionId, string serialNumber, StrictSide side);

        /// <summary>
        /// Takes a configuration rather than a session ID, so the answer depends only on the
        /// instrument.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        bool IsDetectableOnly(HipcConfiguration instrument);

        /// <summary>
        /// Compares internal model names as plain strings, without any session context.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        bool AreInstrumentsInTheSameFamilyGroup(string internalInstrumentModel1, string internalInstrumentModel2);

        /// <summary>
        /// Callers can tell a fixable mismatch from an unfixable one and act on the difference.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        PricePointsCompatibilityStatus CheckPricePointsCompatibility(InstrumentKey instrument1, InstrumentKey instrument2);
    }

    /// <summary>
    /// The values are explicit, and 1 is not used. Keep each number fixed when adding members, so
    /// that existing values keep their meaning.
    /// </summary>
    public enum PricePointsCompatibilityStatus
    {
        /// <summary>
        /// Zero is the default for an uninitialised field, so a status that was never set reads as
        /// Unknown.
        /// </summary>
        Unknown = 0,
        FamilyGroupMismatch = 2,
        UnfixablePricePointMismatch = 3,
        FixablePricePointMismatch = 4,
        PricePointsAligned = 5,
        // Names callers use
        Same = PricePointsAligned,
        Compatible = FixablePricePointMismatch,
        DifferentFamilyGroup = FamilyGroupMismatch,
        Different = UnfixablePricePointMismatch,
        // 179's price-point notifications: the mismatch a demo-flex instrument can fix (235's CheckPricePointsCompatibility
        // returns Compatible only when a demo-flex instrument's possible price points leave a common one)
        MismatchingPricePointIsInDemoFlex = FixablePricePointMismatch,
    }
}
