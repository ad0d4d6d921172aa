namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>
    /// Represents the properties of a Noah server.
    /// </summary>
    public interface INoahProperties
    {
        /// <summary>
        /// Gets the maximum size of the fast view blob in bytes.
        /// </summary>
        int? MaxFastViewBlobSize { get; }

        /// <summary>
        /// Gets the server machine name. This information is typically used to identify the server in a multiple server environment.
        /// </summary>
        string ServerMachineName { get; }

        /// <summary>
        /// Gets the server version.
        /// </summary>
        INoahVersion ServerVersion { get; }
    }
}
