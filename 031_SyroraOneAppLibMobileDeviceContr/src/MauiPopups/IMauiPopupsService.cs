namespace Syrora.OneApp.Lib.MobileDevice.Contracts.MauiPopups;

/// <summary>
/// A Service for showing popups, using MAUI DisplayAlert etc
/// </summary>
public interface IMauiPopupsService
{
    /// <summary>
    /// Display an alert to the user.
    /// </summary>
    /// <param name="title">The alert title.</param>
    /// <param name="message">The alert message.</param>
    /// <param name="accept">The alert confirmation button.</param>
    /// <param name="cancel">The alert cancellation button.</param>
    /// <returns>Task which when complete returns true if the user accepted the alert.</returns>
    Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel);

    /// <summary>
    /// Display an alert prompt to the user.
    /// </summary>
    /// <param name="title">The prompt title.</param>
    /// <param name="message">The prompt message.</param>
    /// <param name="accept">The prompt confirmation button.</param>
    /// <param name="cancel">The prompt cancellation button.</param>
    /// <param name="placeholder">Text to be displayed when the prompt is empty.</param>
    /// <returns>Task which when complete returns entered text if the user accepted the prompt.</returns>
    Task<string?> DisplayPromptAsync(string title, string message, string accept, string cancel, string? placeholder = null);
}
