using System;

using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.GenieViews.FittingGraph;

/// <summary>
/// Responsible for the providing the fitting graph header
/// </summary>
public interface IGraphHeaderProvider
{
    /// <summary>
    /// Initialize header provider.
    /// </summary>
    void Initialize();

    /// <summary>
    /// Uninitializes header provider.
    /// </summary>
    void Uninitialize();

    /// <summary>
    /// Gets the header.
    /// </summary>
    /// <param name="sessionId">The session identifier.</param>
    /// <param name="side">The side.</param>
    /// <returns> Fitting graph header </returns>
    string GetHeader(string sessionId, StrictSide side);

    /// <summary>
    /// Occurs when update of header is suggested.
    /// </summary>
    event EventHandler HeaderUpdateSuggested;
}
