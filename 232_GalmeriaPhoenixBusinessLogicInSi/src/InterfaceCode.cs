using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine
{
    public sealed class InSituAudiometryBounds
    {
        public double[] Frequencies { get; }

        public double[] UpperLimit { get; }

        public double[] LowerLimit { get; }

        /// <summary>
        /// Min() and Max() are recomputed on each access and throw InvalidOperationException when
        /// Frequencies is empty.
        /// </summary>
        public double MinimumFrequency => Frequencies.Min();

        public double MaximumFrequency => Frequencies.Max();

        /// <summary>
        /// The three arrays are stored as given, with no length or null checks; UpperLimit and
        /// LowerLimit are read by index alongside Frequencies.
        /// </summary>
        public InSituAudiometryBounds(double[] frequencies, double[] upper, double[] lower)
        {
            Frequencies = frequencies;
            UpperLimit = upper;
            LowerLimit = lower;
        }
    }
    public interface IInSituAudiometryEngine
    {
        // Removes the available IISM audiogram for the supplied side and session
        void RemoveInSituAudiogram(SessionData session, Galmeria.Phoenix.StrictSide side);

        // Gets the InSituAudiometry bounds for the given session and side
        InSituAudiometryBounds GetInSituAudiometryBounds(SessionData session, Galmeria.Phoenix.StrictSide side);

        // Gets the safety level
        double GetInSituAudiometrySafetyLevel();

        // Checks if In Situ Audiometry is available given a Hipc instrument key
        bool IsInSituAudiometryAvailable(Galmeria.Phoenix.HipcConfiguration instrumentKey);
    }
}
