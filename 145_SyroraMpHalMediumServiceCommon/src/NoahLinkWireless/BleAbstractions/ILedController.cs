/*
 * Drives the LEDs for each instrument side from a controller state, and separately signals whether
 * detection is running.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions
{
    public interface ILedController
    {
        Task UpdateAsync(InstrumentSide side, ControllerState state);
        Task SetDetectionStateAsync(bool isDetecting);
    }
}
