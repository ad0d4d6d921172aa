/*
 * Implements IZipFiles with a file editor dependency and a fixed compression level of 6.
 */
using System.IO.Compression;
using Syrora.OneApp.Lib.Storage.Contracts.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging.Export;

public sealed partial class ZipFiles : IZipFiles
{
    private readonly IFileEditor _fileEditor;

    public ZipFiles(IFileEditor fileEditor)
    {
        _fileEditor = fileEditor;
    }

    private const int CompressionLevel = 6;
}
