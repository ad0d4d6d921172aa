namespace Galmeria.Cosmos
{
    /// <summary>
    /// Told when the device's transport to the host goes up or down.
    /// </summary>
    public interface ITransportChanged
    {
        void TransportChanged(object sender, bool state);
    }
}
