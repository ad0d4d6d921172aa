// using Galmeria.Phoenix.Boundary;

namespace Galmeria.Phoenix.GenieViews.FittingGraph;

/// <summary>
/// Graph configuration factory
/// </summary>
public interface IGraphConfigurationFactory
{
    /// <summary>
    /// Creates graph configuration for the specified menu in a specified language.
    /// </summary>
    /// <param name="locale">Identifier of a language of a configuration.</param>
    GraphConfiguration Create(string locale);
}
