namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Provides helper functions for handling IO operations.
/// </summary>
public interface IFileSystemHelpers
{
    /// <summary>
    /// Checks for a file behind an interface so tests can replace the check.
    /// </summary>
    bool FileExists(string path);
}
