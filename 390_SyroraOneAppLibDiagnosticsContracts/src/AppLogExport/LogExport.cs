namespace Syrora.OneApp.Lib.Diagnostics.Contracts.AppLogExport;

/// <summary>
/// Packs the log files written from <see cref="LogExportRequest.StartTime"/> on into one zip file.
/// </summary>
public interface ILogsPackageExporter
{
    /// <returns>The path of the package, or null when there was nothing to pack or it could not be made.</returns>
    Task<string?> ExportLogPackage(LogExportRequest request);
}

/// <param name="StartTime">The earliest log time to include.</param>
/// <param name="Offset">How far before <paramref name="StartTime"/> files are still taken.</param>
/// <param name="FileName">The package's file name, after its time stamp.</param>
/// <param name="Encrypted">Zip with a random password that is added RSA-encrypted beside the logs.</param>
public sealed record LogExportRequest(DateTime StartTime, TimeSpan Offset, string FileName, bool Encrypted);
