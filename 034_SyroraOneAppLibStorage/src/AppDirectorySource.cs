/*
 * Exposes the MAUI app data and cache directory paths, read once when the instance is created.
 */
using Syrora.OneApp.Lib.Storage.Contracts;
using Microsoft.Maui.Storage;

namespace Syrora.OneApp.Lib.Storage;

public sealed class AppDirectorySource : IAppDirectorySource
{
  public string AppDataDirectory { get; } = FileSystem.AppDataDirectory;
  public string AppCacheDirectory { get; } = FileSystem.CacheDirectory;
}
