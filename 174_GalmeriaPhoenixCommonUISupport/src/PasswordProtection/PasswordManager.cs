/*
 * Default password manager, which keeps the password and protection status as preferences in the
 * Password category and reads each session's data protection from the session manager. The lazily
 * resolved services are protected so the fixed-password subclass can reuse them. The virtual
 * members are where that subclass replaces the editable password with fixed ones.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.PasswordProtection
{
  [Export(typeof(IPasswordManager), IsSingleton = true)]
  internal class PasswordManager : IPasswordManager
  {
    protected Lazy<IPreferenceManager> PreferenceManager { get; }
    protected Lazy<ISessionManager> SessionManager { get; }
    protected Lazy<IPhoenixStringResolver> StringResolver { get; }
    public virtual bool IsPreferencePasswordEditable { get; } = true;

    private readonly PreferencePath protectionStatusPath = new PreferencePath
    {
      Category = "Password",
      Element = "ProtectionStatus"
    };
    
    private readonly PreferencePath passwordPath = new PreferencePath
    {
      Category = "Password",
      Element = "Password"
    };

    [ImportingConstructor]
    public PasswordManager(Lazy<ISessionManager> sessionManager, Lazy<IPreferenceManager> preferenceManager, Lazy<IPhoenixStringResolver> stringResolver)
    {
      SessionManager = sessionManager;
      PreferenceManager = preferenceManager;
      StringResolver = stringResolver;
    }

    /// <summary>
    /// Despite its name, this reads the ProtectionStatus preference as T.
    /// </summary>
    public T PreferenceDueDate<T>() => PreferenceManager.Value.GetPreference<T>(protectionStatusPath);

    public virtual string InitialPreferencePasswordToShow() => PreferenceManager.Value.GetPreference<string>(passwordPath);

    public virtual bool ValidatePreferencePassword(string actualShownPreferencePassword, out string validatedPassword)
    {
      // The shown text is validated as it is and handed back as the password to store.
      validatedPassword = actualShownPreferencePassword;
      return ValidatePassword(validatedPassword);
    }

    public virtual DataProtection PasswordData(string sessionId) => SessionManager.Value.GetSessionSummary(sessionId).DataProtection;

    public virtual bool IsInstrumentPasswordValid(string instrumentPassword)
    {
      string hcpPassword = PreferenceManager.Value.GetPreference<string>(passwordPath);
      // A blank configured password rejects every instrument password, even an empty one.
      return !string.IsNullOrWhiteSpace(hcpPassword) && instrumentPassword == hcpPassword;
    }

    public void SetPasswordDataToInstruments(string sessionId, Sideable<bool> newState)
    {
      SessionManager.Value.SetDataProtection(sessionId, newState);
    }

    public void SetPasswordDueDatesToInstruments(string sessionId, Sideable<DateTime> dueDates)
    {
      SessionManager.Value.SetDataProtectionDueDate(sessionId, dueDates);
    }

    public virtual string PasswordTooltip(string sessionId)
    {
      string hintWithPlaceholder = StringResolver.Value.GetString("String.SaveAndExit.Command.PasswordHint.Description.Format(Password)");
      string password = PasswordData(sessionId).Password;
      // The resolved text is a format string whose placeholder receives the session's current
      // password.
      return string.Format(CultureInfo.InvariantCulture, hintWithPlaceholder, password);
    }

    /// <summary>
    /// Returns true only when it pushed new side states. If the protection status is not the
    /// default and the session already carries the configured password, the update is skipped.
    /// Otherwise, if the session has protection enabled, a default status turns both sides off and
    /// any other status re-sends the current side states.
    /// </summary>
    public bool UpdatePasswordDataToInstrumentsIfEnabled<T>(string sessionId) where T : IConvertible
    {
      DataProtection currentData = PasswordData(sessionId);
      string configuredPassword = PreferenceManager.Value.GetPreference<string>(passwordPath);

      T configuredProtectionStatus = PreferenceManager.Value.GetPreference<T>(protectionStatusPath);
      T defaultProtectionStatus = PreferenceManager.Value.GetPreferenceDefault<T>(protectionStatusPath);
      bool hasDefaultProtectionStatus = configuredProtectionStatus.Equals(defaultProtectionStatus);
      if (!hasDefaultProtectionStatus && currentData.Password == configuredPassword)
      {
        return false;
      }
      
      if (currentData.IsEnabled)
      {
        Sideable<bool> sideState = hasDefaultProtectionStatus == true ? new Sideable<bool> { Left = false, Right = false } : currentData.IsSideEnabled;
        SetPasswordDataToInstruments(sessionId, sideState);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Passes only 4 to 8 characters that are all decimal digits (NumberStyles.None allows no sign
    /// or spaces) with a value above zero. For example, "0123" passes as 123, while "0000" and
    /// "12a4" fail. Eight digits always fit in an int.
    /// </summary>
    protected bool ValidatePassword(string password)
    {
      return
        password != null
        && IsLengthOfPasswordValid(password.Length)
        && PasswordCanBeParsedToInteger(password, out int parsedPassword)
        && IntegerLargerThanZero(parsedPassword);
    }

    private static bool IsLengthOfPasswordValid(int passwordLength)
    {
      return passwordLength >= 4 && passwordLength <= 8;
    }

    private static bool PasswordCanBeParsedToInteger(string password, out int parsedPassword)
    {
      return int.TryParse(password, NumberStyles.None, NumberFormatInfo.InvariantInfo, out parsedPassword);
    }

    private static bool IntegerLargerThanZero(int parsedPassword)
    {
      return parsedPassword > 0;
    }
  }
}
