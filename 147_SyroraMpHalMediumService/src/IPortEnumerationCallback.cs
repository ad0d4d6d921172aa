/*
 * Receives each port found during a scan, plus an optional device name.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService
{
    public interface IPortEnumerationCallback
    {
        Task PortDetected(string port, string gapDeviceName = "");

        Task WaitForDetectionCompletion();
    }
}
