using System.Text;
using Galmeria.Office.DataProvider;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// The compression library and text encoding the Noah file sections use.
    /// </summary>
    public class EnvironmentConfiguration : IEnvironmentConfiguration
    {
        private static readonly EnvironmentConfiguration instance = new EnvironmentConfiguration();

        private EnvironmentConfiguration()
        {
            Encoding = Encoding.UTF8;
        }

        public static EnvironmentConfiguration Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The office's compression library unless one is set.
        /// </summary>
        public ICompressionLibrary CompressionLibrary
        {
            get { return compressionLibrary ?? (compressionLibrary = new XceedManagedCompressionLibrary()); }
            set { compressionLibrary = value; }
        }

        private ICompressionLibrary compressionLibrary;

        public Encoding Encoding { get; set; }
    }
}
