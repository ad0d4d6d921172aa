/*
 * Loads a settings definition for a device, then reads and writes settings as string key/value
 * pairs and saves or loads them as files. Most calls return only a bool, so GetLastError carries
 * the failure text.
 */
using System.Collections.Generic;

namespace Galmeria.Cosmos
{
    public interface ISettings
    {
        bool LoadDefinition(string sPath, string sDevice);
        bool WriteSetting(string sKey, string sValue);
        bool ReadSetting(string key, out string sValue);
        bool WriteSettingsFile(string sPath);
        bool ReadSettingsFile(string sPath);
        bool RestoreFactorySettings();
        string GetLastError();
        void ReconnectNotification();
        List<string> GetSettingsList();
        bool LoadNewSettingDefinition(string sPath, string sDevice, string fwversion);
    }
}
