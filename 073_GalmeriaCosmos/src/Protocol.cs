namespace Galmeria.Cosmos
{
    /// <summary>
    /// Reply status of the Orbis settings interface commands.
    /// </summary>
    internal static class Protocol
    {
        internal enum RESPONSE_STATUS : byte
        {
            STATUS_OK = 1,
        }
    }
}
