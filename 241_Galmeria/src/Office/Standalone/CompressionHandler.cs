using System;
using System.Collections.Generic;
using System.Globalization;

namespace Galmeria.Office.Standalone
{
	/// <summary>
	/// This class compresses and decompresses strings of text to and from same, with a header attached and verified afterwards that identifies which compression method and encoding was used.
	/// The purpose of this is to ensure that the proper encoding and compression method is always used in the communication with an external storage. It also allows for easy addition or removal of new variations of encoding and compression methods as well as easy changes of which to use by default.
	/// </summary>
	internal class CompressionHandler
	{
		/// <summary>
		/// Builds a compressor for every format so stored data in any format can be decompressed,
		/// whichever format new data is compressed with.
		/// </summary>
		public CompressionHandler(CompressionFormat formatForCompression)
		{
			// Prepare the use of all defined compression formats
			foreach (CompressionFormat format in Enum.GetValues(typeof(CompressionFormat)))
			{
				switch (format)
				{
					case CompressionFormat.None:
						dataCompressors[format] = new CompressorBase();
						break;

					case CompressionFormat.Deflate:
						dataCompressors[format] = new DotNetDeflateCompressor();
						break;

					case CompressionFormat.GZip:
						dataCompressors[format] = new DotNetGzipCompressor();
						break;

					// Adding a value to CompressionFormat without a case here makes every
					// construction fail.
					default:
						throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "Compression format '{0}' out of range.", format));
				}
			}
			// Set compressor to be used for compression (decompression must always work for any compression that can be done)
			activeDataCompressor = dataCompressors[formatForCompression];
		}


		private readonly IDataCompressor activeDataCompressor;

		private readonly Dictionary<CompressionFormat, IDataCompressor> dataCompressors = new Dictionary<CompressionFormat, IDataCompressor>();


		/// <summary>
		/// Compress the text with the active compressor and attach a standard header.
		/// </summary>
		/// <param name="uncompressed">Text to compress.</param>
		/// <returns>Compressed text with header.</returns>
		public string Compress(string uncompressed)
		{
			// The header records the active compressor, so Decompress can later pick the matching
			// one.
			string compressedText = activeDataCompressor.Compress(uncompressed);
			return CompressionInfo.AssembleCompressedData(activeDataCompressor, compressedText);
		}


		/// <summary>
		/// Decompress data verifying that the right method and encoding was used before returning the text.
		/// The compressor is chosen by the format named in the header.
		/// </summary>
		/// <param name="compressedWithHeader">Compressed data with header.</param>
		/// <returns>Uncompressed text.</returns>
		public string Decompress(string compressedWithHeader)
		{
			try
			{
				CompressionInfo compressionInfo = new CompressionInfo(compressedWithHeader);
				// The format named in the header chooses the compressor, not the one set for
				// compression.
				return dataCompressors[compressionInfo.Format].Decompress(compressionInfo.Data);
			}
			catch (InvalidOperationException e)
			{
				// Only InvalidOperationException is turned into InvalidDataException; other
				// exceptions from parsing or decompression pass through unchanged.
				throw new System.IO.InvalidDataException("Compression header or footer was invalid.",e);
			}
		}
	}
}
