namespace Syrora.SoundStudio.UI.Pages.AddSound
{
    /// <summary>How the user's sounds are sorted.</summary>
    public enum SoundSortingMode
    {
        Date,
        Name,
    }

    /// <summary>The editing state of one of the user's sounds.</summary>
    public enum UserSoundState
    {
        Default,
        Editing,
        Deleted,
    }
}
