namespace Galmeria.Phoenix.CommonUI.Preferences;

/// <summary>
/// Interface which provides a resettable behaviour.
/// </summary>
public interface IResettable
{
    /// <summary>
    /// Returns true if the current value is different from the one seen when the dialog
    /// was opened (if the dialog only reset one field) or opened/reset to defalt (if the
    /// dialog offeres a "reset all" functionality).
    /// </summary>
    bool IsDifferentFromStartingValue { get; }

    /// <summary>
    /// Revert to the last non-default value. If current value is already non-default,
    /// reset the field to the one found the last time this dialog was opened/reset to default.
    /// </summary>
    void ResetToStartingValue();

    /// <summary>
    /// Returns true if the curent value is different from the factory default
    /// </summary>
    bool IsDifferentFromFactoryDefault { get; }

    /// <summary>
    /// Reset to the Facory Default value.
    /// </summary>
    void ResetToFactoryDefault();
}
