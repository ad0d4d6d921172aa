/*
 * Implements a settings plugin, exported through MEF, that reads and writes persistent-store keys
 * on the injected device. It uses a BccmdClient and Ps pair for each device access. A primary
 * definition file loaded by LoadDefinition is needed before any single-setting read or write. A
 * second definition loaded by LoadNewSettingDefinition must have the same keys in the same order
 * as the primary. Once it is valid, it replaces the primary for key lookups, value conversion,
 * file parsing and listing. Every device access first switches to service mode through
 * SetServiceMode, then calls RestoreMode with the mode found. Failures return false, and most of
 * them also store a message that GetLastError returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Cosmos plugin for Leyline softdevice settings
    /// </summary>
    [Export("LeylineProxy", typeof(ISettings))]
    public class LeylineProxySettings : ISettings
    {
        /// <summary>
        /// Set once by the importing constructor. IsOpen, the mode calls, the firmware query and
        /// csrbc on this device back every operation below.
        /// </summary>
        LeylineProxyDevice m_Device;
        /// <summary>
        /// Primary definition. Single-setting reads and writes, and ReadSettingsFile, refuse to run
        /// unless it is valid. It is cleared whenever a load or device-name check fails.
        /// </summary>
        readonly SettingsDefinitionFile m_SettingsDefinitionFile = new SettingsDefinitionFile();
        /// <summary>
        /// Optional overriding definition. When IsValid is true, its setting definitions are used
        /// in place of the primary's. It is cleared whenever any check in LoadNewSettingDefinition
        /// rejects it.
        /// </summary>
        readonly SettingsDefinitionFile m_NewSettingsDefinitionFile = new SettingsDefinitionFile();
        /// <summary>
        /// Holds only the most recent message. A later successful call does not reset it, so
        /// GetLastError can return an error from an earlier call.
        /// </summary>
        string m_ErrorMessage = string.Empty;

        /// <summary>
        /// MEF builds the plugin with the exported LeylineProxyDevice, which is kept for the
        /// plugin's lifetime.
        /// </summary>
        [ImportingConstructor]
        public LeylineProxySettings([Import] LeylineProxyDevice device)
            : base()
        {
            m_Device = device;
        }

        /// <summary>
        /// Returns false without touching the mode when the device is not open or the switch fails.
        /// Returns true without switching when the device already reports service mode. currentMode
        /// carries the mode found, so the caller can pass it to RestoreMode afterwards.
        /// </summary>
        bool SetServiceMode(out EDeviceMode currentMode)
        {
            // An out parameter must be assigned on every path, including the early return below.
            currentMode = (EDeviceMode)255;

            if (!m_Device.IsOpen)
                return false;

            m_Device.GetDeviceMode(out currentMode);
            if (currentMode != EDeviceMode.ServiceMode)
                if (!m_Device.RunServiceMode(true))
                    return false;
            return true;
        }
        /// <summary>
        /// Switches back only when the device started in application mode. Any other starting mode,
        /// including service mode, leaves the device in service mode.
        /// </summary>
        void RestoreMode(EDeviceMode currentMode)
        {
            // go back to original mode?
            if (currentMode == EDeviceMode.ApplicationMode)
                m_Device.RunApplicationMode(true);
        }
        #region ISettings Members
        /// <summary>
        /// returns true when settings definitions are loaded
        /// </summary>
        public bool LoadDefinition(string sPath, string sDevice)
        {
            // Loading alone is not enough: the file must also name the device "LeylineProxy".
            if (m_SettingsDefinitionFile.LoadSettingsDefFile(sPath))
            {
                if (m_SettingsDefinitionFile.GetDevice() != "LeylineProxy")
                {
                    Error("Settings definition file is not for device 'LeylineProxy' but for '" + m_SettingsDefinitionFile.GetDevice() + "'");
                    // Clearing makes sure a definition for another device is not kept as the
                    // primary.
                    m_SettingsDefinitionFile.Clear();
                    return false;
                }
                return true;
            }
            // Joins each loader error with a trailing space, so errors "a" and "b" give "a b ".
            string Stmp = string.Empty;
            foreach (string s in m_SettingsDefinitionFile.GetErrorList())
            {
                Stmp += (s + " ");
            }
            Error("Failed to load settings definition file: " + Stmp);
            m_SettingsDefinitionFile.Clear();
            return false;
        }

        /// <summary>
        /// returns true when new settings definitions are loaded
        /// </summary>
        public bool LoadNewSettingDefinition(string sPath, string sDevice, string fwVersion)
        {
            // Same load and device-name checks as LoadDefinition, plus a comparison against the
            // primary definition, which should already be loaded.
            if (m_NewSettingsDefinitionFile.LoadSettingsDefFile(sPath))
            {
                if (m_NewSettingsDefinitionFile.GetDevice() != "LeylineProxy")
                {
                    Error("Settings definition file is not for device 'LeylineProxy' but for '" + m_NewSettingsDefinitionFile.GetDevice() + "'");
                    m_NewSettingsDefinitionFile.Clear();
                    return false;
                }

                // A firmware mismatch only records a message and loading continues. The method can
                // still return true, and GetLastError will then report this mismatch.
                if (m_NewSettingsDefinitionFile.FwVersion != fwVersion)
                {
                    Error("'Firmware version of New Settings definition file '" + m_NewSettingsDefinitionFile.FwVersion + "' is different from the device firmware version '" + 
                        fwVersion);
                }

                SettingsDefinitionFile.SettingsMap settings = m_SettingsDefinitionFile.GetSettingsMap();
                SettingsDefinitionFile.SettingsMap newsettings = m_NewSettingsDefinitionFile.GetSettingsMap();
                // The new map must hold exactly as many settings as the primary map.
                if (settings.GetNumberOfSettings() != newsettings.GetNumberOfSettings())
                {
                    Error("Cannot write new settings for Settings definition file '" + sDevice + "'");
                    m_NewSettingsDefinitionFile.Clear();
                    return false;
                }

                // Walks both maps in enumeration order and compares keys pairwise. For example,
                // primary keys A,B and new keys B,A fail at the first step even though the sets
                // match. Because the counts are already equal, both enumerators run out together.
                IEnumerator<KeyValuePair<string, SettingsDefinitionFile.SettingDefinition>> iter1 = settings.GetEnumerator();
                IEnumerator<KeyValuePair<string, SettingsDefinitionFile.SettingDefinition>> iter2 = newsettings.GetEnumerator();
                while (iter1.MoveNext() && iter2.MoveNext())
                {
                    if (iter1.Current.Key != iter2.Current.Key)
                    {
                        Error("Cannot write new settings for Settings definition file for '" + sDevice + "'");
                        m_NewSettingsDefinitionFile.Clear();
                        return false;
                    }
                }
                // The new definition stays loaded. From here on it overrides the primary in all
                // lookups.
                return true;
            }
            string Stmp = string.Empty;
            foreach (string s in m_NewSettingsDefinitionFile.GetErrorList())
            {
                Stmp += (s + " ");
            }
            Error("Failed to load settings definition file: " + Stmp);
            m_NewSettingsDefinitionFile.Clear();
            return false;
        }

        /// <summary>
        /// Write ps settings to device using the loaded settings definition file
        /// </summary>
        public bool WriteSetting(string sKey, string sValue)
        {
            // Trimming happens before the empty check, so a value of only spaces is rejected as
            // empty.
            sValue = sValue.Trim();
            if (!m_SettingsDefinitionFile.IsValid())
            {
                Error("No settings definition file loaded");
                return false;
            }
            SettingsDefinitionFile.SettingDefinition settingsdef;
            // The key must exist in the primary map, even when a new definition is loaded.
            settingsdef = m_SettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);
            if (null == settingsdef)
            {
                Error("key not found in setting definition");
                return false;
            }

            if (sValue == string.Empty)
            {
                Error("Value must be a non-empty string");
                return false;
            }

            // The conversion below uses the new definition's rules for the key when one is valid.
            if (m_NewSettingsDefinitionFile.IsValid())
            {
                settingsdef = m_NewSettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);                
            }
            int[] aValue = null;
            // The definition parses the text into one int per element. The array overload then
            // repeats the validity and key checks before touching the device.
            if (!settingsdef.Convert(sValue, out aValue))
            {
                Error("Could not convert value string to value array");
                return false;
            }
            return WriteSetting(sKey, aValue);
        }
        /// <summary>
        /// Write ps settings to device using the loaded settings definition file
        /// </summary>
        /// <param name="sKey">The key of the ps setting</param>
        /// <param name="aValue">An integer array containing the new value of the setting. Note that the type of
        /// the values (uint8, uint16 or uint32 can differ per ps key)</param>
        /// <returns>true when sending succeeded</returns>
        bool WriteSetting(string sKey, int[] aValue)
        {
            if (!m_SettingsDefinitionFile.IsValid())
            {
                Error("No settings definition file loaded");
                return false;
            }
            SettingsDefinitionFile.SettingDefinition settingsdef;
            settingsdef = m_SettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);
            // Here the new definition's entry replaces the primary's before the null check, so the
            // key must exist in whichever definition is in effect.
            if (m_NewSettingsDefinitionFile.IsValid())
            {
                settingsdef = m_NewSettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);
            }
            if (null == settingsdef)
            {
                Error("key not found in setting definition");
                return false;
            }

            // Count() on an array gives its length, so both null and zero-length arrays are
            // rejected.
            if (aValue == null || aValue.Count() == 0)
            {
                Error("Value must be a non-empty array");
                return false;
            }

            EDeviceMode currentmode;
            // Service mode is entered before opening the BccmdClient. A failure here returns false
            // without recording a message.
            if (!SetServiceMode(out currentmode))
                return false;

            // The finally block restores the mode after a successful write, a caught exception, or
            // the return inside the using block.
            try
            {
                using (BccmdClient bccmd = new BccmdClient(m_Device.csrbc))
                {
                    Ps ps = new Ps(bccmd);
                    // Each int is narrowed to ushort. In the default unchecked context, 70000
                    // becomes 4464.
                    ps.Write(settingsdef.GetKey(), Array.ConvertAll<int, ushort>(aValue, item => (ushort)item), Ps.Stores.Combined);
                    return true;
                }
            }
            catch
            {
                // Any exception becomes false without calling Error, so GetLastError keeps its
                // previous message.
                return false;
            }
            finally
            {
                RestoreMode(currentmode);
            }
        }
        /// <summary>
        /// Read ps settings from device using the loaded settings definition file
        /// </summary>
        /// <param name="sKey">The key of the ps setting</param>
        /// <param name="sValue"> A string which contains the value of the setting in Hex representation
        /// String value may differ per key which depends on type of the value and the number of index levels</param>
        public bool ReadSetting(string sKey, out string sValue)
        {
            // sValue is empty on every failure path.
            sValue = string.Empty;
            if (!m_SettingsDefinitionFile.IsValid())
            {
                Error("No settings definition file loaded");
                return false;
            }
            SettingsDefinitionFile.SettingDefinition settingsdef = m_SettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);
            if (m_NewSettingsDefinitionFile.IsValid())
            {
                settingsdef = m_NewSettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);
            }
            if (null == settingsdef)
            {
                Error("key not found in setting definition");
                return false;
            }

            int[] aValue = null;
            // The overload repeats the definition checks, switches to service mode and reads the
            // device.
            bool read = ReadSetting(sKey, out aValue);
            if (read)
            {
                // Conversion uses the same definition selected above, which is the new one when it
                // is valid.
                sValue = settingsdef.Convert(aValue);
            }
            return read;
        }
        /// <summary>
        /// Read ps settings from device using the loaded settings definition file
        /// </summary>
        /// <param name="sKey">The key of the ps setting</param>
        /// <param name="aValue">An Int array of values which contains the value of the ps setting</param>
        bool ReadSetting(string sKey, out int[] aValue)
        {
            // aValue stays null on every failure path.
            aValue = null;
            if (!m_SettingsDefinitionFile.IsValid())
            {
                Error("No settings definition file loaded");
                return false;
            }
            SettingsDefinitionFile.SettingDefinition settingsdef = m_SettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);
            if (m_NewSettingsDefinitionFile.IsValid())
            {
                settingsdef = m_NewSettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);
            }
            if (null == settingsdef)
            {
                Error("key not found in setting definition");
                return false;
            }

            EDeviceMode currentmode;
            // The finally block below only runs once this switch has succeeded.
            if (!SetServiceMode(out currentmode))
                return false;

            try
            {
                using (BccmdClient bccmd = new BccmdClient(m_Device.csrbc))
                {
                    Ps ps = new Ps(bccmd);
                    ushort[] aResult = ps.Read(settingsdef.GetKey(), Ps.Stores.Combined);
                    // The element count must match the definition. For example, a definition count
                    // of 2 rejects a 3-element result, and RestoreMode still runs.
                    if (aResult.Length != settingsdef.GetCount())
                    {
                        return false;
                    }
                    // Widening ushort to int keeps every value, so 0xFFFF becomes 65535.
                    aValue = Array.ConvertAll<ushort, int>(aResult, item => item);
                    return true;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                RestoreMode(currentmode);
            }
        }
        /// <summary>
        /// Write settings to the device using the loaded settings definition and a settingsfile
        /// Only settings in the file will be written. All other settings towards the device will remain unchanged
        /// </summary>
        public bool WriteSettingsFile(string sPath)
        {
            SettingsFile settingsFile = new SettingsFile();

            // A valid new definition is used to parse the file. In that case the primary
            // definition is not checked at all.
            if (m_NewSettingsDefinitionFile.IsValid())
            {
                if (!settingsFile.Load(sPath, m_NewSettingsDefinitionFile))
                {
                    Error("settingsFile:" + settingsFile.m_ErrorMessage);
                    return false;
                }
            }
            else
            {
                if (!m_SettingsDefinitionFile.IsValid())
                {
                    Error("No settings definition file loaded");
                    return false;
                }

                if (!settingsFile.Load(sPath, m_SettingsDefinitionFile))
                {
                    Error("settingsFile:" + settingsFile.m_ErrorMessage);
                    return false;
                }
            }

            EDeviceMode currentmode;
            // One mode switch covers all writes in the file. Each setting still opens its own
            // BccmdClient.
            if (!SetServiceMode(out currentmode))
                return false;

            bool success = true;
            // Visits every setting of every collection of every target in the file.
            foreach (KeyValuePair<byte, SettingsFile.CTargetInstance> targetList in settingsFile.m_TargetInstanceList)
            {
                foreach (KeyValuePair<byte, SettingsFile.CCollectionInstance> collectList in targetList.Value.m_CollectionList)
                {
                    foreach (KeyValuePair<ushort, SettingsFile.CSettingsInstance> settingsList in collectList.Value.m_SettingsList)
                    {
                        SettingsFile.CSettingsInstance settings = settingsList.Value;
                        // Check whether the setting that is going to be written in device
                        // firmware realy exists or not.
                        bool bFoundKey = false;
                        // FwDependant and ExistingOnly both probe the key with Size. If Size
                        // throws, the key counts as absent and is skipped without affecting
                        // success.
                        if (settings.m_eCondition == SettingsFile.CSettingItem.ECondition.FwDependant)
                        {
                            try
                            {
                                using (BccmdClient bccmd = new BccmdClient(m_Device.csrbc))
                                {
                                    Ps ps = new Ps(bccmd);
                                    ps.Size(settings.m_iKey, Ps.Stores.Combined);
                                    bFoundKey = true;
                                }
                            }
                            catch
                            {
                            }
                        }
                        else if (settings.m_eCondition == SettingsFile.CSettingItem.ECondition.ExistingOnly)
                        {
                            // Conider this as already existing only for now
                            try
                            {
                                using (BccmdClient bccmd = new BccmdClient(m_Device.csrbc))
                                {
                                    Ps ps = new Ps(bccmd);
                                    ps.Size(settings.m_iKey, Ps.Stores.Combined);
                                    bFoundKey = true;
                                }
                            }
                            catch
                            {
                            }

                        }
                        else if (settings.m_eCondition == SettingsFile.CSettingItem.ECondition.None)
                        {
                            // Settings with condition None are written without a probe. Settings
                            // with any other condition are never written.
                            bFoundKey = true;
                        }

                        // Write to ps settings that exists
                        if (bFoundKey)
                        {
                            // A failed write sets success to false but does not stop the loop, so
                            // the remaining settings are still written.
                            try
                            {
                                using (BccmdClient bccmd = new BccmdClient(m_Device.csrbc))
                                {
                                    Ps ps = new Ps(bccmd);
                                    ps.Write(settings.m_iKey, Array.ConvertAll<int, ushort>(settings.m_aValues, item => (ushort)item), Ps.Stores.Combined);
                                }
                            }
                            catch
                            {
                                success = false;
                            }
                        }
                    }
                }
            }            
            // The mode is restored once, after all settings have been attempted.
            RestoreMode(currentmode);
            // False means at least one write threw. Skipped settings do not count as failures.
            return success;
        }

        /// <summary>
        /// Reads settings from the device using the loaded settings definition file and stores them in the file
        /// </summary>
        public bool ReadSettingsFile(string sPath)
        {
            // The primary must be valid even when the new definition supplies the target list.
            if (!m_SettingsDefinitionFile.IsValid())
            {
                Error("No settings definition file loaded");
                return false;
            }

            SettingsFile settingsFile = new SettingsFile();
            settingsFile.m_sDevice = "LeylineProxy";
            Version fwVersion;
            // The firmware version is read before switching modes and is stored as the file's
            // version. If the query fails, nothing is read and no file is saved.
            if (m_Device.GetFirmwareVersion(out fwVersion))
            {
                settingsFile.m_sVersion = fwVersion.ToString();
            }
            else
            {
                Error("Communication failed");
                return false;
            }

            EDeviceMode currentmode;
            if (!SetServiceMode(out currentmode))
                return false;

            bool success = true;
            // The new definition's structure is used when it is valid.
            List<SettingsDefinitionFile.CSettingsDefinitionTarget> targetList = m_SettingsDefinitionFile.m_TargetList;
            if (m_NewSettingsDefinitionFile.IsValid())
            {
                targetList = m_NewSettingsDefinitionFile.m_TargetList;
            }
            foreach (SettingsDefinitionFile.CSettingsDefinitionTarget defTargetList in targetList)
            {
                // Mirrors each definition target and collection in the output, even when none of
                // its reads succeed.
                SettingsFile.CSettingsTarget fileTarget = new SettingsFile.CSettingsTarget();
                fileTarget.m_sId = defTargetList.m_sId;
                settingsFile.m_TargetList.Add(fileTarget);

                foreach (SettingsDefinitionFile.CSettingsDefinitionCollection defCollectList in defTargetList.m_CollectionList)
                {
                    SettingsFile.CSettingsCollection fileCollect = new SettingsFile.CSettingsCollection();
                    fileCollect.m_sId = defCollectList.m_sId;
                    fileTarget.m_CollectionList.Add(fileCollect);

                    foreach (SettingsDefinitionFile.SettingDefinition defSettingsList in defCollectList.m_SettingsList)
                    {
                        SettingsFile.CSettingItem fileSettings = new SettingsFile.CSettingItem();
                        fileSettings.m_sId = defSettingsList.GetId();
                        fileSettings.m_iCount = (int)defSettingsList.GetCount();
                        // Starts empty, so a setting whose read throws is still saved, with an
                        // empty value.
                        fileSettings.m_sValue = string.Empty;
                        fileCollect.m_SettingsList.Add(fileSettings);
                        try
                        {
                            using (BccmdClient bccmd = new BccmdClient(m_Device.csrbc))
                            {
                                Ps ps = new Ps(bccmd);
                                ushort[] values = ps.Read(defSettingsList.GetKey(), Ps.Stores.Combined);
                                // Raw ushort values are widened to int and formatted with the
                                // setting's definition.
                                fileSettings.m_sValue = defSettingsList.Convert(Array.ConvertAll<ushort, int>(values, item => item));
                            }
                        }
                        catch
                        {
                            // A failed read marks the result false, but the remaining settings are
                            // still read.
                            success = false;
                        }
                    }
                }
            }
            // The mode is restored before saving, and the file is saved even when some reads
            // failed.
            RestoreMode(currentmode);
            if (!settingsFile.Save(sPath))
                return false;
            return success;        
        }
        /// <summary>
        /// returns the last error
        /// </summary>
        public string GetLastError()
        {
            // Returns whatever Error last stored, or an empty string if nothing has failed yet.
            return m_ErrorMessage;
        }
        /// <summary>
        /// store the error
        /// </summary>
        void Error(string sError)
        {
            // Overwrites any earlier message. Only one message is kept.
            m_ErrorMessage = sError;
        }
        /// <summary>
        /// restores all ps settings to factory default
        /// </summary>
        public bool RestoreFactorySettings()
        {
            // Always throws, so callers get an exception rather than a false return.
            throw new System.NotImplementedException("RestoreFactorySettings is not implemented");
        }

        /// <summary>
        /// Does nothing on reconnect. The device reference and both loaded definitions are kept as
        /// they are.
        /// </summary>
        public void ReconnectNotification()
        {
        }

        /// <summary>
        /// gets all settings of the setting file
        /// </summary>
        public List<string> GetSettingsList()
        {
            // Each entry is target, collection and setting ids joined by dots. For example, target
            // "T", collection "C" and setting "S" give "T.C.S".
            List<string> settings = new List<string>();

            // Falls back to the primary list without checking that the primary definition is
            // valid.
            List<SettingsDefinitionFile.CSettingsDefinitionTarget> targetList = m_SettingsDefinitionFile.m_TargetList;
            if (m_NewSettingsDefinitionFile.IsValid())
            {
                targetList = m_NewSettingsDefinitionFile.m_TargetList;
            }
            foreach (SettingsDefinitionFile.CSettingsDefinitionTarget defTargetList in targetList)
            {
                foreach (SettingsDefinitionFile.CSettingsDefinitionCollection defCollectList in defTargetList.m_CollectionList)
                {
                    foreach (SettingsDefinitionFile.SettingDefinition defSettingsList in defCollectList.m_SettingsList)
                    {
                         settings.Add(defTargetList.m_sId + "." + defCollectList.m_sId + "." + defSettingsList.GetId());
                    }
                }
            }
            return settings;
        }

        #endregion
    }
}
