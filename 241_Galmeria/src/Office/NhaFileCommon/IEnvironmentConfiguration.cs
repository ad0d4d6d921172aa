using System.Text;
using Galmeria.Office.DataProvider;

// This is done due to legacy reason where the file common DLL is used across multiple repositories.
// ReSharper disable once CheckNamespace
namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// Configuration data
    /// </summary>
    public interface IEnvironmentConfiguration
    {
        /// <summary>
        /// Compression Library
        /// </summary>
        ICompressionLibrary CompressionLibrary { get; set; }

        /// <summary>
        /// Encoding.
        /// </summary>
        Encoding Encoding { get; set; }
    }
}
