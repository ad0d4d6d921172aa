/*
 * Zips the given files to one path, with an optional password.
 */
namespace Syrora.OneApp.Lib.Diagnostics.AppLogging.Export;

public interface IZipFiles
{
    void ZipFile(string[] filesPath, string zipFilePath, string password = "");
}
