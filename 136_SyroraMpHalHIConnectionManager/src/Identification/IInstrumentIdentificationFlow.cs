/*
 * Declares one link in a chain of identification flows that runs for a port, exposes a settable
 * detection flag and points to the next flow.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.HIConnectionManager.Identification
{
    public interface IInstrumentIdentificationFlow
    {
        bool InstrumentDetected { get; set; }

        Task ExecuteAsync(string port);

        IInstrumentIdentificationFlow NextFlow { get; set; }
    }
}
