namespace Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager
{
    using System.ServiceModel;
    // using Galmeria.Phoenix.CoreContracts.Data;

    [ServiceContract]
    public interface IFeedbackMeasurementManager
    {
        /// <summary>
        /// SkipQueue marks read-only queries; the one-way commands below lack it.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        MeasurementState GetState(string fittingSessionId);

        /// <summary>
        /// Refresh GetState result. It will invoke an asynchronous refresh of GetState result. If earlier obtained state is
        /// no valid anymore, it will be updated with a notification.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RefreshState(string fittingSessionId);

        /// <summary>
        /// Gives the level range for one rating, so clients can map a GetNoiseLevel reading onto
        /// Good, Fair or Poor.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        NoiseRatingConfiguration GetNoiseLevelConfiguration(string fittingSessionId, NoiseRating rating);

        /// <summary>
        /// Get the last available acoustic noise level (dBA) for this instrument
        /// </summary>
        [OperationContract]
        [SkipQueue]
        Result<double, NoiseLevelError> GetNoiseLevel(string fittingSessionId);

        /// <summary>
        /// Progress of the running measurement, polled while Status is Measuring.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        int GetMeasurementProgress(string fittingSessionId);

        [OperationContract]
        [SkipQueue]
        bool CanStart(string fittingSessionId, StrictSide[] sides);

        /// <summary>
        /// One-way, so the caller gets no reply or fault; check CanStart first and follow progress
        /// through GetState.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Start(string fittingSessionId, StrictSide[] sides);

        [OperationContract]
        [SkipQueue]
        bool CanAbort(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void Abort(string fittingSessionId);

        [OperationContract]
        [SkipQueue]
        bool CanAccept(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void Accept(string fittingSessionId);

        /// <summary>
        /// refSessionId names the session whose measurement is restored for the given sides.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        bool CanRevert(string fittingSessionId, string refSessionId, StrictSide[] sides);

        [OperationContract(IsOneWay = true)]
        void Revert(string fittingSessionId, string refSessionId, StrictSide[] sides);

        [OperationContract]
        [SkipQueue]
        bool IsAvailable(string fittingSessionId);
    }

    /// <summary>
    /// Good covers the quietest levels and Poor the loudest; Any applies no rating.
    /// </summary>
    public enum NoiseRating
    {
        /// <summary>
        /// No noise rating.
        /// </summary>
        Any,

        /// <summary>
        /// Measurement result for everything below "Fair/Good" threshold.
        /// </summary>
        Good,

        /// <summary>
        /// Measurement result for everything between "Fair/Good" and "Fair/Poor" thresholds.
        /// </summary>
        Fair,

        /// <summary>
        /// Measurement result for everything that is not Good or Fair.
        /// </summary>
        Poor,
        Low,
        // the ratings 179's feedback manager reads from the configuration (the indicator's range and its safe level)
        Normal,
        Safe,
        Minimum,
    }

    /// <summary>
    /// Undefined marks a result with no quality assigned; the other values follow NoiseRating's
    /// names.
    /// </summary>
    public enum MeasurementQuality
    {
        Undefined,

        /// <summary>
        /// measurement is qualified as Good
        /// </summary>
        Good,

        /// <summary>
        /// measurement is qualified as Fair
        /// </summary>
        Fair,

        /// <summary>
        /// measurement is qualified as Poor
        /// </summary>
        Poor,
        Ok,
        TooNoisy,
        TooMuchNoise,
        TooLittleNoise,
        NotPerformed,
        // 179's feedback manager: a result with too much noise, and a failed one it leaves out (own value)
        NoiseTooHigh = TooMuchNoise,
        Error,
    }

    /// <summary>
    /// Error returned by GetNoiseLevel in place of a level when none can be read.
    /// </summary>
    public enum NoiseLevelError
    {
        MissingSession,

        ConnectionMediumNotFound,

        InstrumentPersistenceIsOutOfSync,
        SessionNotFound = MissingSession,
        NoConnection = ConnectionMediumNotFound,
        InstrumentSettingsUnsaved = InstrumentPersistenceIsOutOfSync,
        // 179's noise level indicator keeps its last reading on a failed noise level reading (own value)
        NoiseLevelFail,
    }
}
