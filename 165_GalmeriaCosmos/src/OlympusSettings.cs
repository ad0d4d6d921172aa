/*
 * Exports a settings implementation for an Olympus device, where each low-level operation is one
 * call to the protocol object taken from the injected device. The operations are open, close,
 * single and array read and write, collection size, firmware version and factory restore. Each
 * override reports "Communication failed" through Error and returns false when the protocol call
 * itself fails. Open, close and collection-size also reject a returned status other than 1, while
 * single and array read and write pass the status back unchecked. The ISettings members are
 * explicit implementations that forward to inherited methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// MEF exports this class under the contract name "Olympus" as an ISettings, so an importer
    /// must ask for that name to receive this implementation.
    /// </summary>
    [Export("Olympus", typeof(ISettings))]
    public class OlympusSettings : CommonSettings, ISettings
    {
        #region Contants

        const UInt32 WRITE_CAPACITY = 64;
        const UInt32 FETCH_CAPACITY = 64;

        #endregion

        #region Private variables

        OlympusDevice m_Device;

        private SettingsDefinitionFile m_SettingsDefinitionFile = new SettingsDefinitionFile();
        private String m_ErrorMessage = String.Empty;

        #endregion

        /// <summary>
        /// MEF uses this constructor and supplies the OlympusDevice; every protocol call below goes
        /// through m_Device, so a null device would make each Interface method throw
        /// NullReferenceException.
        /// </summary>
        [ImportingConstructor]
        public OlympusSettings([Import] OlympusDevice device)
            : base()
        {
            m_Device = device;
        }

        #region Overridden Methods
        public override Boolean InterfaceOpen(Byte TargetKey)
        {
            Byte Status;
            // Two failure levels are checked: a false return means the exchange itself failed,
            // while a Status other than 1 means the device answered but did not accept the open.
            if (!m_Device.GetOlympusProtocol().SettingsInterfaceOpen(TargetKey, out Status))
            {
                Error("Communication failed");
                return false;
            }
            if (Status != 1)
            {
                Error("SettingsInterfaceOpen status failed");
                return false;
            }
            return true;
        }

        public override Boolean InterfaceClose(Byte TargetKey)
        {
            Byte Status;
            if (!m_Device.GetOlympusProtocol().SettingsInterfaceClose(TargetKey, out Status))
            {
                Error("Communication failed");
                return false;
            }
            if (Status != 1)
            {
                Error("SettingsInterfaceClose status failed");
                return false;
            }
            return true;
        }

        public override Boolean InterfaceRead(SettingsDefinitionFile.SettingDefinition Setting, out Int32 Value, out Byte Status)
        {
            Value = 0;
            Status = 0;

            // Unlike open and close, Status is not inspected here, so a completed exchange returns
            // true whatever status the device reports; callers must judge Status themselves.
            if (!m_Device.GetOlympusProtocol().SettingsInterfaceRead(Setting.GetTarget(),
                                                                     Setting.GetCollection(),
                                                                     Setting.GetKey(),
                                                                     out Value,
                                                                     out Status))
            {
                Error("Communication failed");
                return false;
            }

            return true;
        }

        public override Boolean InterfaceReadArray(SettingsDefinitionFile.SettingDefinition Setting, UInt32 Offset, UInt32 Count, out Int32[] Value, out Byte Status)
        {
            Value = null;
            Status = 0;

            // The UInt16 casts are unchecked by default, so an Offset or Count above 65535 keeps
            // only its low 16 bits; for example, Offset 70000 is sent as 4464.
            if (!m_Device.GetOlympusProtocol().SettingsInterfaceReadArray(Setting.GetTarget(),
                                                                     Setting.GetCollection(),
                                                                     Setting.GetKey(),
                                                                     (UInt16)Offset,
                                                                     (UInt16)Count,
                                                                     out Value,
                                                                     out Status))
            {
                Error("Communication failed");
                return false;
            }

            return true;
        }

        public override Boolean InterfaceWrite(SettingsDefinitionFile.SettingDefinition Setting, Int32 Value, out Byte Status)
        {
            Status = 0;

            if (!m_Device.GetOlympusProtocol().SettingsInterfaceWrite(Setting.GetTarget(),
                                                                      Setting.GetCollection(),
                                                                      Setting.GetKey(),
                                                                      Value,
                                                                      out Status))
            {
                Error("Communication failed");
                return false;
            }

            return true;
        }

        public override Boolean InterfaceWriteArray(SettingsDefinitionFile.SettingDefinition Setting, UInt32 Offset, UInt32 Count, Int32[] Value, out Byte Status)
        {
            Status = 0;

            // The same 16-bit narrowing applies to Offset and Count here; Count and the Value
            // array are passed through exactly as given, and Status is returned to the caller
            // without being checked.
            if (!m_Device.GetOlympusProtocol().SettingsInterfaceWriteArray(Setting.GetTarget(),
                                                                      Setting.GetCollection(),
                                                                      Setting.GetKey(),
                                                                      (UInt16)Offset,
                                                                      (UInt16)Count,
                                                                      Value,
                                                                      out Status))
            {
                Error("Communication failed");
                return false;
            }

            return true;
        }

        public override Boolean InterfaceReadCollectionSize(Byte TargetKey, Byte CollectionKey, out UInt32 Size, out Byte Status)
        {
            Status = 0;
            Size = 0;

            // On a status other than 1 the method returns false, but Size still holds whatever the
            // protocol wrote, so callers should disregard Size whenever false comes back.
            if (!m_Device.GetOlympusProtocol().SettingsInterfaceReadCollectionSize(TargetKey, CollectionKey, out Size, out Status))
            {
                Error("Communication failed");
                return false;
            }
            if (Status != 1)
            {
                Error("ReadCollectionSize failed - status failed");
                return false;
            }
            return true;
        }

        public override Boolean GetDeviceFirmwareVersion(SettingsFile settingsFile)
        {
            // The device name is set before the version query, so if the query fails, settingsFile
            // carries this name but keeps its previous version string.
            settingsFile.m_sDevice = "Luna";
            Version fwVersion;
            // The cast throws InvalidCastException if the injected device is not a CosmosDevice;
            // Version.ToString gives the dotted form, such as "2.1.0" for a three-part version.
            if (((CosmosDevice)m_Device).GetFirmwareVersion(out fwVersion))
            {
                settingsFile.m_sVersion = fwVersion.ToString();
            }
            else
            {
                Error("Communication failed");
                return false;
            }

            return true;
        }
        #endregion

        public Boolean RestoreFactorySettings()
        {
            Byte Status = 0;
            // Failure here is not reported through Error, so the caller only sees false and cannot
            // tell a failed exchange from a Status other than 1.
            if (m_Device.GetOlympusProtocol().SettingsInterfaceRestoreFactory(out Status) && (Status == 1))
            {
                return true;
            }
            return false;
        }

        #region Inteface

        /// <summary>
        /// These explicit ISettings members only forward to the inherited methods of the same name.
        /// They are reachable only through an ISettings reference and add no behavior of their own.
        /// </summary>
        Boolean ISettings.LoadDefinition(string sPath, string sDevice)
        {
            return LoadDefinition(sPath, sDevice);
        }


        Boolean ISettings.WriteSetting(string sKey, string sValue)
        {
            return WriteSetting(sKey, sValue);
        }

        Boolean ISettings.ReadSetting(string key, out string sValue)
        {
            return ReadSetting(key, out sValue);
        }

        Boolean ISettings.WriteSettingsFile(string sPath)
        {
            return WriteSettingsFile(sPath);
        }
        
        Boolean ISettings.ReadSettingsFile(string sPath)
        {
            return ReadSettingsFile(sPath);
        }
        
        String ISettings.GetLastError()
        {
            return GetLastError();
        }

        void ISettings.ReconnectNotification()
        {
            ReconnectNotification();
        }

        List<String> ISettings.GetSettingsList()
        {
            return GetSettingsList();
        }

        Boolean ISettings.LoadNewSettingDefinition(string sPath, string sDevice, string fwversion)
        {
            return LoadNewSettingDefinition(sPath, sDevice, fwversion);
        }
        #endregion
    }
}
