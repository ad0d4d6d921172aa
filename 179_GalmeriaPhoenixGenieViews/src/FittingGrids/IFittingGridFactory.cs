namespace Galmeria.Phoenix.GenieViews.FittingGrids;

/// <summary>
/// Provides  a creation of a grid with a given name
/// </summary>
public interface IFittingGridFactory
{
    /// <summary>
    /// Create a grid instance with a specified name.
    /// </summary>
    /// <param name="trimmerConfigType">Name of the grid to create.</param>
    /// <returns>Instance of requested grid</returns>
    FittingGrid Create(GridName trimmerConfigType);
}
