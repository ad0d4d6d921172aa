namespace Syrora.MpConfig
{
    using System;

    /// <summary>
    /// Base type for information objects
    /// </summary>
    public class ErrorInformation
    {
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the exception.
        /// </summary>
        public Exception Exception { get; set; }
    }

    /// <summary>
    /// Describes a package
    /// </summary>
    public class PackageDescription
    {
        /// <summary>
        /// Gets or sets the name of the package.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the version of the package.
        /// </summary>
        public System.Version Version { get; set; }

        /// <summary>
        /// the URL of the package
        /// </summary>
        public System.Uri PackageUri { get; set; }

        /// <inheritdoc/>
        public override string ToString()
        {
            // The output is quoted, for example 'Foo, version: 1.2'. A null version prints as
            // empty.
            return $"'{this.Name}, version: {this.Version}'";
        }
    }

    /// <summary>
    /// Contains result from a query for a package
    /// </summary>
    public class PackageResult
    {
        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        public PackageAvailabilityStatus Status { get; set; }

        /// <summary>
        /// Gets or sets access to information about the package.
        /// </summary>
        public PackageDescription Package { get; set; }

        /// <summary>
        /// True if the package is installed;otherwise false.
        /// </summary>
        public bool PackageInstalled { get; set; }

        /// <summary>
        /// Gets or sets error information from the download.
        /// </summary>
        public ErrorInformation PackageErrorInformation { get; set; }
    }

    /// <summary>
    /// Information from a query to PCS
    /// </summary>
    public class PcsQueryInformation
    {
        /// <summary>
        /// Gets or sets the schema version.
        /// </summary>
        public string ConfigurationSchemaVersion { get; set; }

        /// <summary>
        /// Gets or sets the update level (release/RC).
        /// </summary>
        public string UpdateLevel { get; set; }

        /// <summary>
        /// Gets or sets the configuration device version.
        /// </summary>
        public string BranchTag { get; set; }

        /// <summary>
        /// Gets or sets the URL used by the query.
        /// </summary>
        public Uri QueryUrl { get; set; }

        /// <summary>
        /// Gets or sets error information from the query.
        /// </summary>
        public ErrorInformation QueryErrorInformation { get; set; }
    }

    /// <summary>
    /// Information from a query to PCS for client configuration
    /// </summary>
    public class ConfigurationQueryInformation : PcsQueryInformation
    {
        /// <summary>
        /// Gets or sets the client ID.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// Gets or sets the client version.
        /// </summary>
        public string ClientVersion { get; set; }
    }

    /// <summary>
    /// Result of an update package query operation.
    /// </summary>
    /// <typeparam name="TResult">The type of the result.</typeparam>
    /// <typeparam name="TInfo">The type of the information.</typeparam>
    public class PackageUpdaterResult<TResult, TInfo>
        where TResult : class
        where TInfo : PcsQueryInformation
    {
        /// <summary>
        /// Gets or sets access to the result data.
        /// </summary>
        public TResult Result { get; set; }

        /// <summary>
        /// Gets or sets additional information from the query.
        /// </summary>
        public TInfo AdditionalInformation { get; set; }

        /// <summary>
        /// True if the download succeeded; otherwise false.
        /// </summary>
        public bool Succeeded { get; set; }
    }
}
