namespace Syrora.MpConfig.Core
{
    /// <summary>
    /// This interface should be implemented to provide a key-value-pair based method for storing configuration entries needed for the configuration service.
    /// Note that this service is just a get-provider; there is no Set method as that is dependent on the specific implementation.
    /// </summary>
    public interface IServiceConfigurationProvider
    {
        /// <summary>
        /// Get the value of a key
        /// </summary>
        /// <param name="key">Name of the key to search for</param>
        /// <returns>Value of the key. May be null if not found</returns>
        string LookupValue(string key);
    }
}
