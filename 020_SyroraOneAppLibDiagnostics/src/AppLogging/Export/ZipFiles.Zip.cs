using ICSharpCode.SharpZipLib.Zip;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging.Export;

public sealed partial class ZipFiles
{
    /// <summary>
    /// Writes the files flat into a new archive, replacing any archive already at that path. With a
    /// password every entry is AES-256 encrypted.
    /// </summary>
    public void ZipFile(string[] filesPath, string zipFilePath, string password = "")
    {
        if (_fileEditor.CheckFileExists(zipFilePath))
        {
            _fileEditor.DeleteFileFromPath(zipFilePath);
        }

        using var zipStream = new ZipOutputStream(File.Create(zipFilePath));
        zipStream.SetLevel(CompressionLevel);
        if (!string.IsNullOrEmpty(password))
        {
            zipStream.Password = password;
        }

        foreach (var filePath in filesPath)
        {
            var entry = new ZipEntry(Path.GetFileName(filePath)) { DateTime = File.GetLastWriteTime(filePath) };
            if (!string.IsNullOrEmpty(password))
            {
                entry.AESKeySize = 256;
            }

            zipStream.PutNextEntry(entry);
            // The log file may still be open for writing by the logger, so it is read shared.
            using (var source = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                source.CopyTo(zipStream);
            }

            zipStream.CloseEntry();
        }

        zipStream.Finish();
    }
}
