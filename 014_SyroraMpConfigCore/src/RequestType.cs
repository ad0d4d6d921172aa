namespace Syrora.MpConfig.Core
{
    public enum RequestType
    {
        /// <summary>
        /// Whether a call only asks the service for information or downloads content.
        /// </summary>
        Query,
        Download,

        /// <summary>
        /// A device data update package download (the package providers' name for <see cref="Download"/>).
        /// </summary>
        Ddu = 200,

        /// <summary>
        /// A package document download (the package updaters' name for <see cref="Download"/>).
        /// </summary>
        Package = 201
    }
}
