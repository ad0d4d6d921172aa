namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

using Galmeria.Phoenix;

/// <summary>
/// Global settings for prescribed adaptation.
/// </summary>
public interface IPrescribedAdaptationManagerGlobalSettings
{
    /// <summary>
    /// Gets the prescribed start step.
    /// </summary>
    Sideable<double?> PrescribedStartStep { get; }
}
