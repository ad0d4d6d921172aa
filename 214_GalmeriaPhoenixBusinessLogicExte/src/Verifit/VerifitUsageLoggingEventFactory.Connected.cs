using System.Linq;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    public static partial class VerifitUsageLoggingEventFactory
    {
        /// <summary>
        /// The device-connected event (called by DeviceCallback when the device connects): model, API version and
        /// the sides with a connected instrument.
        /// </summary>
        public static UsageLoggingEventBase CreateDeviceConnectedEvent(string sessionId, string model, string apiVersion, Sideable<bool> connectedInstruments)
        {
            return new VerifitConnectedEvent(sessionId)
            {
                Model = model,
                ApiVersion = apiVersion,
                ConnectedSides = new[] { StrictSide.Left, StrictSide.Right }
                    .Where(side => side == StrictSide.Left ? connectedInstruments?.Left == true : connectedInstruments?.Right == true)
                    .Select(side => side.ToString())
                    .ToArray()
            };
        }
    }
}
