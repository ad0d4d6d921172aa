using System.Collections.Generic;
using System.Text;

#pragma warning disable 1591

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	/// <summary>
	/// Common library class to compose the Job (and JobFile objects)
	/// </summary>
	public static class DownloadJobFactory
	{
		/// <summary>
		/// Creates the download job object from the params.
		/// </summary>
		/// <param name="serverUri">Product Server URI</param>
		/// <param name="destination">destination folder</param>
		/// <param name="files">The product file list (relative URLs to be composed with ProductServerURI).</param>
		/// <returns>Download Job</returns>
		public static DownloadJob CreateDownloadJob(string serverUri, string destination, IList<string> files)
		{
		    return CreateDownloadJob(serverUri, destination, files, null);
		}

        /// <summary>
        /// Creates the download job object from the params.
        /// </summary>
        /// <param name="serverUri">Product Server URI</param>
        /// <param name="destination">destination folder</param>
        /// <param name="files">The product file list (relative URLs to be composed with ProductServerURI).</param>
        /// <param name="signatures">file signatures</param>
        /// <returns>Download Job</returns>
        public static DownloadJob CreateDownloadJob(string serverUri, string destination, IList<string> files, IList<string> signatures)
        {
            // One entry per input file; a null file list throws here before any job is built.
            DownloadJobFile[] destinationFiles = new DownloadJobFile[files.Count];
            int index = 0;

            foreach (string file in files)
            {
                DownloadJobFile d2;
                d2 = default(DownloadJobFile);
                d2.FileName = file;

                // Signatures pair with files by position; files beyond the signature list, or with
                // a null list, keep a null Sign. Extra signatures are ignored.
                if (signatures != null && signatures.Count > index)
                {
                    // The signature text is stored as its ASCII bytes, so any non-ASCII character
                    // becomes '?'.
                    d2.Sign = Encoding.ASCII.GetBytes(signatures[index]);
                }

                // The array is filled in the list's order, so file N keeps signature N.
                destinationFiles[index++] = d2;
            }

            DownloadJob newDownloadJob = new DownloadJob(destination, destinationFiles, serverUri);
            return newDownloadJob;
        }
	}
}
