/*
 * Reads the Version value from a fixed registry key under HKEY_LOCAL_MACHINE and stores it as the
 * collector's Value.
 */
using System;
using Microsoft.Win32;

namespace Galmeria.Genesis.SoftwareUpdater.UpdateController
{
  internal class NoahVersionCollector : Collector
  {
    private const string KeyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\HIMSA\Installationinfo\Noah\v4";
    private const string ValueName = "Version";

    public override void Collect()
    {
      var noahVersion = Registry.GetValue(KeyName, ValueName, null);
      // A missing key or value yields null here, so Value is left untouched.
      if (noahVersion != null)
      {
        this.Value = (string)noahVersion;
      }
    }
  }
}
