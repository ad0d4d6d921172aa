using Himsa.IMC2.DataDefinitions;
using System.Linq;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    /// <summary>
    /// Converts information from IMC2DataReadyEventArgs and RemActivityState into RemProgressData and stores the data for subsequent retrieval.
    /// Information from Progressing events and from RemActivityState is merged.
    /// </summary>
    public interface IRemProgressDataConverter
    {
        /// <summary>
        /// Converts the RemActivityState, a measured curve and the Progressing information to RemProgressData.<br />
        /// Saves the new RemProgressData and returns it.
        /// </summary>
        /// <param name="eventArgs">The measurement data.</param>
        /// <param name="remActivityState">The RemActivityState (state machine) containing the RemActivityType based on received IMC2 event.</param>
        /// <param name="requestedInputLevel">The requested input level.</param>
        /// <param name="activitySide">The side of REM system on which the measurement is conducted.</param>
        /// <param name="setLastCurve"></param>
        void SetProgressData(IMC2DataReadyEventArgs eventArgs, RemActivityState remActivityState, int requestedInputLevel, TSide activitySide, bool setLastCurve = false);

        /// <summary>
        /// Resets the stored progress data of measurement, tube calibration or equalization.
        /// </summary>
        void ClearProgressData();

        /// <summary>
        /// Creates a RemActivityState with empty progress data.
        /// </summary>
        /// <returns>Returns RemActivityState</returns>
        RemActivityState CreateEmptyRemData(TSide? side);
    }
}
