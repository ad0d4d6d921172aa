namespace Syrora.SoundStudio.Localization
{
    /// <summary>
    /// Keeps every resource set on the current UI culture; resolving it once starts that.
    /// </summary>
    public interface IResourcesManager
    {
    }
}
