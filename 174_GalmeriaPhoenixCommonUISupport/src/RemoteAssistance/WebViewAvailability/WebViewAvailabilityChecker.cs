/*
 * Reports availability from a version string read from the registry. The "pv" value is tried under
 * two local-machine keys and then one current-user key. The first usable string counts as
 * available only if it parses as a Version no lower than oldestSupportedVersion. Exported as a
 * singleton.
 */
using System;
using Galmeria.Phoenix.CommonUI.Support.DocumentLauncherHelpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.RemoteAssistance.WebViewAvailability
{
  [Export(typeof(IWebViewAvailabilityChecker), IsSingleton = true)]
  public class WebViewAvailabilityChecker : IWebViewAvailabilityChecker
  {
    private readonly Lazy<IRegistryAccess> registryAccess;

    private static readonly string keyCurrentUser = @"Software\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
    private static readonly string keyLocalMachine64 = @"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
    private static readonly string keyLocalMachine32 = @"SOFTWARE\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
    private static readonly string versionKey = @"pv";

    private static readonly Version oldestSupportedVersion = new Version(102, 0, 1245, 22);

    [ImportingConstructor]
    public WebViewAvailabilityChecker(Lazy<IRegistryAccess> registryAccess)
    {
      this.registryAccess = registryAccess;
    }

    public bool IsAvailable()
    {
      var version = GetVersion();
      if (version == null)
      {
        return false;
      }

      return IsVersionSupported(version);
    }

    public string GetVersion()
    {
      // The ?? chain stops at the first key that yields a version, so a machine-wide entry wins
      // over a per-user one.
      return GetVersion(RegistryScope.LocalMachine, keyLocalMachine64) ??
             GetVersion(RegistryScope.LocalMachine, keyLocalMachine32) ??
             GetVersion(RegistryScope.CurrentUser, keyCurrentUser);
    }

    private string GetVersion(RegistryScope scope, string key)
    {
      var result = registryAccess.Value.GetRegistryValue(scope, key, versionKey);
      if (result.IsNullOrEmpty() || result.Equals("0.0.0.0"))
      {
        return null;
      }

      return result;
    }

    private bool IsVersionSupported(string version)
    {
      // Versions compare component by component, so 102.0.1245.30 passes while 101.9.9999.0 fails.
      // An unparseable string counts as unsupported.
      return Version.TryParse(version, out var parsedVersion) && parsedVersion >= oldestSupportedVersion;
    }
  }
}
