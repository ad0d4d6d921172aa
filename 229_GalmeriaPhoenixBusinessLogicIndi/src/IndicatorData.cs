namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
    /// <summary>
    /// Describes how one indicator is demonstrated on the device and for how long.
    /// </summary>
    public class IndicatorData
    {
        /// <summary>
        /// Gets the indicator name defined in the HAL.
        /// Example: "AudioIndicator.SpeakerDeviceIdentifier"
        /// </summary>
        public string HalIndicatorName { get; }

        /// <summary>
        /// Gets the time the indicator should demonstrate for.
        /// </summary>
        public int Time { get; }

        /// <summary>
        /// Gets a value indicating whether the value is visual or audio.
        /// </summary>
        public bool IsVisual { get; }

        /// <summary>
        /// Gets a value indicating whether the indicator will need to be stopped or will stop on its own.
        /// </summary>
        public bool ForceStop { get; }

        /// <summary>
        /// Time is passed to Task.Delay as milliseconds; ForceStop only has effect for visual
        /// indicators.
        /// </summary>
        public IndicatorData(string halIndicatorName, int time, bool isVisual, bool forceStop)
        {
            this.HalIndicatorName = halIndicatorName;
            this.Time = time;
            this.IsVisual = isVisual;
            this.ForceStop = forceStop;
        }
    }
}
