/*
 * Parameter sets for IBLEConnection: ConnectionParams goes to ConnectAsync, and
 * ConnectionParamsUpdate goes to ConnectionParametersUpdateAsync and arrives in
 * ConnectionParamsUpdateEventArgs. Timing fields are raw ushort values, with no unit conversion or
 * range checks here.
 */
namespace Galmeria.Cosmos
{
    public struct ConnectionParams
    {
        public ushort ScanInterval;
        public ushort ScanWindow;
        public BdAddrType OwnAddress;
        public ushort ConnIntervalMin;
        public ushort ConnIntervalMax;
        public ushort ConnLatency;
        public ushort SupervisionTimeout;
        public ushort ConnLatencyMax;
        public ushort SupervisionTimeoutMin;
        public ushort SupervisionTimeoutMax;
        public ushort ConnectionAttemptTimeout;
    }

    public struct ConnectionParamsUpdate
    {
        public ushort ConnIntervalMin;
        public ushort ConnIntervalMax;
        public ushort ConnLatency;
        public ushort SupervisionTimeout;
        public ushort ConnEventMin;
        public ushort ConnEventMax;
    }
}
