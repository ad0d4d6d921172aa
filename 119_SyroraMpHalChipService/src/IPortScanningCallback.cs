using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Implemented by the caller of StartPortScanningAsync to receive detected ports.
    /// </summary>
    public interface IPortScanningCallback
    {
        /// <summary>
        /// Called when discovers a port that is ready for connection.
        /// Screen-shaking is needed for this to work during connect.
        /// </summary>
        Task PortDetected(string port);

        /// <summary>
        /// Enables the caller to await the completion of the scanning.
        /// </summary>
        Task WaitForDetectionCompletion();
    }
}
