namespace Syrora.SoundStudio.UI.Pages.Scenes.Library
{
    /// <summary>How the scene tiles are sorted.</summary>
    public enum TileSortingMode
    {
        LastUse,
        Title,
    }

    /// <summary>Which scene tiles are shown.</summary>
    public enum TileFilterMode
    {
        Recent,
        Favorites,
        Custom,
    }

    /// <summary>The playing state a scene tile shows.</summary>
    public enum SceneTileState
    {
        Normal,
        Playing,
        Paused,
    }
}
