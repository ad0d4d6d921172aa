namespace Syrora.SoundStudio.Player
{
    /// <summary>
    /// The audio file kinds a user sound can be imported from.
    /// </summary>
    public interface ISupportedAudioFormats
    {
        string[] SupportedExtensions { get; }

        string[] SupportedFilesFilter { get; }
    }
}
