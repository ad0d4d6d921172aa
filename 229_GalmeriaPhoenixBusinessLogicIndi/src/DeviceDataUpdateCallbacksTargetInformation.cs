/*
 * Carries what one upload needs: the fitting session id used in broker events, the medium
 * connection id that filters callbacks and keys unregistration, the connection string, and the
 * per-side port names that are seeded as update states.
 */
namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
    public readonly struct DeviceDataUpdateCallbacksTargetInformation
    {
        public string FittingSessionId { get; }

        public string MediumConnectionId { get; }

        public string MediumConnectionString { get; }
        
        public Sideable<string> Ports { get; }

        public DeviceDataUpdateCallbacksTargetInformation(string fittingSessionId, string mediumConnectionId, string mediumConnectionString, Sideable<string> ports)
        {
            this.FittingSessionId = fittingSessionId;
            this.MediumConnectionId = mediumConnectionId;
            this.MediumConnectionString = mediumConnectionString;
            this.Ports = ports;
        }
    }
}
