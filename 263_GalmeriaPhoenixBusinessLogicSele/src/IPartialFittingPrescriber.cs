namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine;

/// <summary>
/// A service which allows to prescribe respecting to partial fitting.
/// </summary>
public interface IPartialFittingPrescriber
{
    /// <summary>
    /// Prescribes partial fitting in the specified session data object.
    /// </summary>
    /// <param name="sessionData">Session data.</param>
    /// <param name="newSelection">New instrument selection information.</param>
    /// <param name="instrumentOrFittingLevelChanged">Value indicating if instrument or fitting level are changed for each side.</param>
    void PrescribeFitting(SessionData sessionData, Sideable<SelectedInstrument> newSelection, Sideable<bool> instrumentOrFittingLevelChanged);
}
