/*
 * Manages preference and instrument password protection for a session. It supplies the initial
 * preference password to show, validates a user's edit and returns the validated password through
 * an out parameter, and reads protection data and tooltips. It also writes per-side enable flags
 * and due dates to instruments. The due-date getter is generic, and the conditional instrument
 * update takes a type argument that must be IConvertible.
 */
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.CommonUI.Support.PasswordProtection
{
  public interface IPasswordManager
  {
    public bool IsPreferencePasswordEditable { get; }

    public T PreferenceDueDate<T>();                      // Preference dueDate (client).
    public string InitialPreferencePasswordToShow();                        // Preference password to display via UC.
    public bool ValidatePreferencePassword(string actualShownPreferencePassword,  out string validatedPassword);
    public DataProtection PasswordData(string sessionId);                   // Data to visualize for the instruments.
    public bool IsInstrumentPasswordValid(string instrumentPassword);

    public void SetPasswordDataToInstruments(string sessionId, Sideable<bool> newState);
    public void SetPasswordDueDatesToInstruments(string sessionId, Sideable<DateTime> dueDate);
    public string PasswordTooltip(string sessionId);

    public bool UpdatePasswordDataToInstrumentsIfEnabled<T>(string sessionId) where T : IConvertible;
  }
}
