/*
 * Password manager used when the Password preference configuration lists fixed passwords. The
 * constructor reads that list once and keeps every option's Id as an accepted instrument password.
 * It picks as current the Id whose Label parses to the highest number. The preference password is
 * shown masked and cannot be edited, and validation and session data use the current password
 * instead of user input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.PasswordProtection
{
  [Export(new []{ typeof(IPasswordManager) }, IsSingleton = true)]
  internal class FixedPasswordManager : PasswordManager
  {
    private const string PasswordPreferenceGroupName = "Password";
    private readonly List<string> passwords;
    private readonly string currentPassword;

    [ImportingConstructor]
    public FixedPasswordManager(Lazy<ISessionManager> sessionManager,
      Lazy<IPreferenceManager> preferenceManager,
      Lazy<IPhoenixStringResolver> stringResolver)
        : base (sessionManager, preferenceManager, stringResolver)
    {
      IList<PreferenceOption> passwordOptions = PasswordManagerFactory.GetFixedPasswords(preferenceManager.Value.LoadConfiguration(PasswordPreferenceGroupName));
      // Labels are parsed as invariant-culture floats, so between labels "1.5" and "2.0" the
      // option labelled "2.0" supplies the Id. With no options, currentPassword stays null.
      currentPassword = passwordOptions.OrderByDescending(x => ConvertReleaseToFloat(x.Label)).FirstOrDefault()?.Id;
      passwords = passwordOptions.Select(x => x.Id).ToList();
    }

    public override bool IsPreferencePasswordEditable { get; } = false;

    public override string InitialPreferencePasswordToShow()
    {
      return "********";
    }

    public override bool ValidatePreferencePassword(string actualShownPreferencePassword, out string validatedPassword)
    {
      // The shown text is ignored, so the result depends only on whether the current fixed
      // password passes the base class's digit and length rules.
      validatedPassword = currentPassword;
      return ValidatePassword(validatedPassword);
    }

    public override DataProtection PasswordData(string sessionId)
    {
      DataProtection dataProtection = SessionManager.Value.GetSessionSummary(sessionId).DataProtection;
      // A null current password is turned into an empty string here.
      dataProtection.Password = currentPassword ?? string.Empty;
      return dataProtection;
    }

    public override bool IsInstrumentPasswordValid(string instrumentPassword)
    {
      // Any configured fixed password is accepted, not just the current one.
      return passwords.Contains(instrumentPassword);
    }

    public override string PasswordTooltip(string sessionId)
    {
      return StringResolver.Value.GetString("String.Preferences.Password.Info");
    }

    private float ConvertReleaseToFloat(string release)
    {
      return float.Parse(release, CultureInfo.InvariantCulture);
    }
  }
}
