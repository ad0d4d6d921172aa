namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Detect instrument callbacks.
    /// </summary>
    internal interface IDetectCallbacksFacade
    {
        /// <summary>
        /// Callback when an error occurred during detect.
        /// </summary>
        /// <param name="errorId">Type of the error.</param>
        void DetectError(string errorId);

        /// <summary>
        /// Callback when detect status has changed.
        /// </summary>
        /// <param name="status">Indicates start, abort or completion of detection.</param>
        void DetectStatusChanged(DetectState status);

        /// <summary>
        /// Callback when an instrument has been detected.
        /// </summary>
        /// <param name="instrument">Detected instrument.</param>
        void InstrumentDetected(DetectedInstruments.InstrumentBase instrument);
    }
}
