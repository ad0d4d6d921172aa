namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds;

/// <summary>
/// Provides  a creation of a grid with a given name
/// </summary>
public interface ITinnitusGridFactory
{
    /// <summary>
    /// Create a grid instance with a specified name.
    /// </summary>
    /// <param name="trimmerConfigType">Name of the grid to create.</param>
    /// <returns>Instance of requested grid</returns>
    TinnitusGrid Create(GridName trimmerConfigType);
}
