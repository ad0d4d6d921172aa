namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Setup;

/// <summary>
/// The app's bundled assets where no Android asset manager exists: the files in the program's
/// "Assets" folder.
/// </summary>
internal sealed class BundledAssets
{
    public static BundledAssets Instance { get; } = new(Path.Combine(AppContext.BaseDirectory, "Assets"));

    private readonly string _directory;

    private BundledAssets(string directory)
    {
        _directory = directory;
    }

    public string[] List(string path)
    {
        var directory = Path.Combine(_directory, path);
        return Directory.Exists(directory) ? Directory.GetFiles(directory).Select(Path.GetFileName).ToArray() : [];
    }

    public Stream Open(string fileName) => File.OpenRead(Path.Combine(_directory, fileName));
}
