/*
 * Chooses the password manager implementation at runtime. If the Password preference configuration
 * has a FixedPassword element with at least one option, the non-editable fixed manager is used;
 * otherwise the editable one is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.PasswordProtection
{
  [Export(new[] { typeof(IPasswordManagerFactory) }, IsSingleton = true)]
  internal class PasswordManagerFactory : IPasswordManagerFactory
  {
    private const string PasswordPreferencesConfigurationName = "Password";
    private const string FixedPasswordPreferenceId = "FixedPassword";
    
    private readonly Lazy<IPreferenceManager> preferenceManager;
    private readonly Lazy<IPasswordManager>[] passwordManagers;

    [ImportingConstructor]
    public PasswordManagerFactory(Lazy<IPreferenceManager> preferenceManager,
    Lazy<IPasswordManager>[] passwordManagers)
    {
      this.preferenceManager = preferenceManager;
      this.passwordManagers = passwordManagers;
    }

    public IPasswordManager CreatePasswordManager()
    {
      bool isHcpPassword = !IsFixedPasswordType();
      // Selection works through IsPreferencePasswordEditable, so the first injected manager whose
      // flag matches wins, and First throws if none matches.
      return passwordManagers.First(x => x.Value.IsPreferencePasswordEditable == isHcpPassword).Value;
    }

    private bool IsFixedPasswordType()
    {
      PreferenceLayout passwordPreferences = preferenceManager.Value.LoadConfiguration(PasswordPreferencesConfigurationName);
      IList<PreferenceOption> passwordOptions = GetFixedPasswords(passwordPreferences);
      return passwordOptions.Any();
    }

    internal static IList<PreferenceOption> GetFixedPasswords(PreferenceLayout preferencesLayout)
    {
      // A missing layout, element list or FixedPassword element yields an empty list rather than
      // null, which callers rely on for Any and OrderByDescending.
      return preferencesLayout?.Elements?.FirstOrDefault(x => x.Id == FixedPasswordPreferenceId)?.Options ?? new List<PreferenceOption>();
    }
  }
}
