/*
 * Builds a zip of recent log files in the app data directory and returns its path, or null when
 * nothing could be packaged. The request chooses between a plain zip and an encrypted package. The
 * encrypted package contains a password-protected zip of the logs, plus a text file holding that
 * password encrypted with RSA under a key from the lazily created key provider. Both are wrapped
 * in an outer zip that has no password. The file name always starts with the request's start time.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts.AppLogExport;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.IO;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging.Export;

public sealed class LogsPackageExporter : ILogsPackageExporter
{
    private readonly ILogFilesProvider _logFilesProvider;
    private readonly IAppDirectorySource _appDirectorySource;
    private readonly IZipFiles _zipFiles;
    private readonly IRsaEncrypt _rsaEncrypt;
    private readonly IFileEditor _fileEditor;
    private readonly IPasswordProvider _passwordProvider;
    /// <summary>
    /// Lazy defers creating the key provider, and so its capability client, until an encrypted
    /// export actually needs a key.
    /// </summary>
    private readonly Lazy<IEncryptionKeyProvider> _encryptionKeyProvider;

    private const int ZipPasswordLength = 32;
    private const string AppLogsZipFileName = "AppLogs.zip";
    private const string AppLogsPasswordFileName = "Password.txt";

    public LogsPackageExporter(ILogFilesProvider logFilesProvider, IAppDirectorySource appDirectorySource, IZipFiles zipFiles, IRsaEncrypt rsaEncrypt, IFileEditor fileEditor, IPasswordProvider passwordProvider, Lazy<IEncryptionKeyProvider> encryptionKeyProvider)
    {
        _logFilesProvider = logFilesProvider;
        _appDirectorySource = appDirectorySource;
        _zipFiles = zipFiles;
        _rsaEncrypt = rsaEncrypt;
        _fileEditor = fileEditor;
        _passwordProvider = passwordProvider;
        _encryptionKeyProvider = encryptionKeyProvider;
    }

    public Task<string?> ExportLogPackage(LogExportRequest request)
    {
        var fileName = FormatFileName(request.StartTime, request.FileName);
        // Both branches receive the same time-prefixed name, so the returned path ends in the same
        // name whether or not encryption was chosen.
        return request.Encrypted ? ZipLogsWithEncryption(request.StartTime, request.Offset, fileName) : ZipLogs(request.StartTime, request.Offset, fileName);
    }

    private async Task<string?> ZipLogsWithEncryption(DateTime startTime, TimeSpan offset, string zipFileName)
    {
        var logsFilePath = _logFilesProvider.GetLogFilePaths(startTime, offset);
        // No matching log files means no package; null is returned before any file is created.
        if (logsFilePath.IsNullOrEmpty())
        {
            return null;
        }

        var zipDestination = Path.Combine(_appDirectorySource.AppDataDirectory, AppLogsZipFileName);
        var passwordFilePath = Path.Combine(_appDirectorySource.AppDataDirectory, AppLogsPasswordFileName);
        var finalZipFilePath = Path.Combine(_appDirectorySource.AppDataDirectory, zipFileName);
        
        // A fresh 32-character password is made for each export, so each package has its own key.
        var zipPassword = _passwordProvider.GeneratePassword(ZipPasswordLength);
        
        // A missing or empty public key aborts the export before any zip or password file is
        // written, so no temporary files are left behind.
        if(await _encryptionKeyProvider.Value.GetPublicEncryptionKey() is not { } encryptionKey || string.IsNullOrEmpty(encryptionKey))
        {
            return null;
        }
        
        // RsaEncrypt returns an empty string when the key cannot be parsed or encryption fails,
        // and that case aborts the export here as well.
        if(_rsaEncrypt.EncryptBytes(zipPassword, encryptionKey) is not { } passwordEncrypted || string.IsNullOrEmpty(passwordEncrypted))
        {
            return null;
        }

        // The inner zip and the password file use fixed names in the app data directory; both must
        // exist before the outer zip is built from them.
        _zipFiles.ZipFile(logsFilePath, zipDestination, zipPassword);
        _fileEditor.SaveStringToFile(passwordFilePath, passwordEncrypted);
        
        // The outer zip gets the empty default password, so only the inner log archive is
        // protected, and only someone holding the private key can recover its password.
        _zipFiles.ZipFile([zipDestination, passwordFilePath], finalZipFilePath);
        
        // The temporary inner zip and password file are deleted once packed, leaving only the
        // final package on disk.
        _fileEditor.DeleteFileFromPath(zipDestination);
        _fileEditor.DeleteFileFromPath(passwordFilePath);
        // A missing output file after zipping is reported as null instead of a path.
        return _fileEditor.CheckFileExists(finalZipFilePath) ? finalZipFilePath : null;
    }

    /// <summary>
    /// Works synchronously and wraps its result in a completed task so both branches share one
    /// return type.
    /// </summary>
    private Task<string?> ZipLogs(DateTime startTime, TimeSpan offset, string zipFileName)
    {
        var logsFilePath = _logFilesProvider.GetLogFilePaths(startTime, offset);
        if (logsFilePath.IsNullOrEmpty())
        {
            return Task.FromResult<string?>(null);
        }
        
        var zipDestination = Path.Combine(_appDirectorySource.AppDataDirectory, zipFileName);

        _zipFiles.ZipFile(logsFilePath, zipDestination);
        return !_fileEditor.CheckFileExists(zipDestination) ? Task.FromResult<string?>(null) : Task.FromResult<string?>(zipDestination);
    }
    
    private string FormatFileName(DateTime time, string fileName)
    {
        // The name is the day, month and four-digit year joined by dashes, an underscore, the
        // hour, minute and second joined by colons, another underscore, then the requested name.
        return $"{time:dd-MM-yyyy_HH:mm:ss}_{fileName}";
    }
}
