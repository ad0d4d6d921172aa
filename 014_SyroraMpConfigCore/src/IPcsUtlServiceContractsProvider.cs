namespace Syrora.MpConfig.Core
{
    using System.IO;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    /// <summary>
    /// Interface for client software communicating with the Syrora.MpConfig.Service
    /// wishing to retrieve UTL service contracts as these are necessary for cochlear implant bi-direction communication via HTEM.
    /// The returned streams are expected to be decompressed/unzipped, i.e., if the retrieved artefacts are in a zipped format, they need to be unzipped by the callee.
    /// Streams should always be closed and disposed in the end of a using statement within the callee.
    /// </summary>
    public interface IPcsUtlServiceContractsProvider
    {
        /// <summary>
        /// Gets the UTL service contracts installed with the latest configuration update release.
        /// </summary>
        Task<XElement> GetInstalledUtlServiceContracts();

        /// <summary>
        /// Get a utl service contract from the collection of installed packages.
        /// </summary>
        /// <param name="contractName">Name of the utl service contract to retrieve.</param>
        /// <param name="contractVersion">Version of the utl service contract to retrieve.</param>
        /// <returns>Stream containing the requested utl service contract.</returns>
        Task<Stream> GetUtlServiceContractAsync(string contractName, System.Version contractVersion);
        
        /// <summary>
        /// Will check if a given package exists in the PCS.
        /// </summary>
        /// <param name="contractName">Name of the package to check for existence.</param>
        /// <param name="contractVersion">Version of the package to check for existence.</param>
        /// <returns>True if the package exists, otherwise false.</returns>
        Task<bool> PackageExists(string contractName, System.Version contractVersion);
    }
}
