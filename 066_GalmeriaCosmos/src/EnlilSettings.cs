/*
 * Exported through MEF under the "Enlil" contract as an ISettings implementation, this class is
 * built by composition with an imported EnlilDevice and turns generic settings operations into
 * calls on that device's protocol object. Each Interface override makes one protocol call and
 * reports "Communication failed" through Error when that call returns false. Open, Close and
 * ReadCollectionSize also treat any status other than 1 as failure, while the read and write
 * variants hand the status back to the caller unchecked. The explicit ISettings members only
 * forward to same-named members reached from CommonSettings, and RestoreFactorySettings chains a
 * factory restore with a boot reset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Galmeria.Cosmos
{
    //------------------------------------------------------------------------------
    // Device library for Enlil 
    //------------------------------------------------------------------------------
    [Export("Enlil", typeof(ISettings))]

    internal class EnlilSettings : CommonSettings, ISettings
    {
        // Device object reference.
        EnlilDevice m_Device = null;
        private SettingsDefinitionFile m_SettingsDefinitionFile = new SettingsDefinitionFile();
        private string m_ErrorMessage = string.Empty;

        //------------------------------------------------------------------
        // Constructor - called by composition.
        //------------------------------------------------------------------
        [ImportingConstructor]
        public EnlilSettings([Import] EnlilDevice device)
        {
            // Every method below reaches the device through m_Device.GetProtocol(), so this
            // reference must be set before any settings call is made.
            m_Device = device;
        }

        //------------------------------------------------------------------
        // Settings Interface Open Method.
        //------------------------------------------------------------------
        public override bool InterfaceOpen(byte TargetKey)
        {
            byte Status;

            // A false return means the exchange itself failed; only when it succeeds does Status
            // carry the device's answer.
            if (!m_Device.GetProtocol().SettingsInterfaceOpen(TargetKey, out Status))
            {
                Error("Communication failed");
                return (false);
            }
            // Only a status of exactly 1 counts as success; 0 or any other value fails the open
            // even though communication worked.
            if (Status != 1) 
            {
                Error("SettingsInterfaceOpen status failed");
                return (false);
            }

            return (true);
        }

        //------------------------------------------------------------------
        // Settings Interface Close Method.
        //------------------------------------------------------------------
        public override bool InterfaceClose(byte TargetKey)
        {
            byte Status;

            // Close follows the same two-stage check as open: first transport success, then a
            // status of 1.
            if (!m_Device.GetProtocol().SettingsInterfaceClose(TargetKey, out Status))
            {
                Error("Communication failed");
                return (false);
            }
            if (Status != 1)
            {
                Error("SettingsInterfaceClose status failed");
                return (false);
            }

            return (true);
        }

        //------------------------------------------------------------------
        // Settings Interface Read Method.
        //------------------------------------------------------------------
        public override bool InterfaceRead(SettingsDefinitionFile.SettingDefinition Setting, out int Value, out byte Status)
        {
            // The protocol call assigns both out values again, so these zeros are not what the
            // caller sees after the call.
            Value = 0;
            Status = 0;

            // Target, collection and key together address the setting on the device; Status is
            // passed back unchecked, so the caller must inspect it even when true is returned.
            if (!m_Device.GetProtocol().SettingsInterfaceRead(Setting.GetTarget(),
                    Setting.GetCollection(), Setting.GetKey(), out Value,  out Status))
            {
                Error("Communication failed");
                return (false);
            }

            return(true);
        }

        //------------------------------------------------------------------
        // Settings Interface Read Array Method.
        //------------------------------------------------------------------
        public override bool InterfaceReadArray(SettingsDefinitionFile.SettingDefinition Setting, uint Offset, uint Count, out int[] Value, out byte Status)
        {
            Value = null;
            Status = 0;

            // Offset and Count are narrowed to ushort; in the default unchecked context values
            // above 65535 wrap, so a Count of 70000 is sent as 4464 (70000 - 65536).
            if (!m_Device.GetProtocol().SettingsInterfaceReadArray(Setting.GetTarget(), Setting.GetCollection(),
                Setting.GetKey(), (ushort)Offset, (ushort)Count, out Value, out Status))
            {
                Error("Communication failed");
                return (false);
            }

            return (true);
        }

        //------------------------------------------------------------------
        // Settings Interface Write Method.
        //------------------------------------------------------------------
        public override bool InterfaceWrite(SettingsDefinitionFile.SettingDefinition Setting, int Value, out byte Status)
        {
            // As with the read methods, a true return only means the message got through, and the
            // caller decides from Status whether the write was accepted.
            Status = 0;

            if (!m_Device.GetProtocol().SettingsInterfaceWrite(Setting.GetTarget(),
                    Setting.GetCollection(), Setting.GetKey(), Value, out Status))
            {
                Error("Communication failed");
                return (false);
            }
            return (true);
        }

        //------------------------------------------------------------------
        // Settings Interface Write Array Method.
        //------------------------------------------------------------------
        public override bool InterfaceWriteArray(SettingsDefinitionFile.SettingDefinition Setting, uint Offset, uint Count, int[] Value, out byte Status)
        {
            Status = 0;

            // The same ushort narrowing as the array read applies here, and the Value array is
            // passed on as given with the narrowed Count.
            if (!m_Device.GetProtocol().SettingsInterfaceWriteArray(Setting.GetTarget(), Setting.GetCollection(),
                Setting.GetKey(), (ushort)Offset, (ushort)Count, Value, out Status))
            {
                Error("Communication failed");
                return (false);
            }

            return (true);
        }

        //------------------------------------------------------------------
        // Settings Interface Read Collection Size Method.
        //------------------------------------------------------------------
        public override bool InterfaceReadCollectionSize(byte TargetKey, byte CollectionKey, out uint Size, out byte Status)
        {
            Status = 0;
            Size = 0;

            // Size comes from the protocol call and is only meaningful when both the call succeeds
            // and the status check below passes.
            if (!m_Device.GetProtocol().SettingsInterfaceReadCollectionSize(TargetKey, CollectionKey, out Size, out Status))
            {
                Error("Communication failed");
                return (false);
            }

            if (Status != 1)
            {
                Error("ReadCollectionSize failed - status failed");
                return (false);
            }

            return (true);
        }

        //------------------------------------------------------------------
        // Reads device firmware version.
        //------------------------------------------------------------------
        public override bool GetDeviceFirmwareVersion(SettingsFile settingsFile)
        {
            // The device name is written before the version read, so it stays set in settingsFile
            // even when the read fails.
            settingsFile.m_sDevice = "Enlil";
            System.Version FirmwareVersion;
            // The firmware version is obtained through the CosmosDevice view of the device rather
            // than through the settings protocol.
            if (((CosmosDevice)m_Device).GetFirmwareVersion(out FirmwareVersion)) {
                // Version.ToString joins only the components that are defined, so a version built
                // as 1.2.3 is stored as "1.2.3".
                settingsFile.m_sVersion = FirmwareVersion.ToString();
            }
            else {
                Error("Communication failed");
                return (false);
            }
            return (true);
        }
        /// <summary>
        ///     Restore all settings to default values.
        /// </summary>
        /// <returns>true if successful, false if failed.</returns>
        public bool RestoreFactorySettings()
        {
            byte status;

            // A communication failure here returns false without recording any message.
            if (!m_Device.GetProtocol().SettingsInterfaceRestoreFactory(out status))
            {
                return false;
            }
            if (status != 1)
            {
                // This path stores its message in m_ErrorMessage directly instead of going through
                // Error like the Interface methods.
                m_ErrorMessage = "EnlilSettings: SettingsInterfaceRestoreFactory did not return a successful status value.";
                return false;
            }

            // The boot reset is sent only after the restore reported status 1; its bool return is
            // discarded, so only the status value decides the result.
            m_Device.GetProtocol().BootReset(out status);
            if (status != 1)
            {
                return false;
            }

            return true;
        }

        //------------------------------------------------------------------
        // Load Settings Definition File helper function.
        //------------------------------------------------------------------
        bool ISettings.LoadDefinition(string sPath, string sDevice)
        {
            // An explicit interface member cannot be called by its simple name, so this call binds
            // to the accessible LoadDefinition member rather than back to itself; the same holds
            // for every forwarding member below.
            return(LoadDefinition(sPath, sDevice));
        }

        //------------------------------------------------------------------
        // Write Setting helper function - used to directly set a value.
        // Main use is for ini file.
        //------------------------------------------------------------------
        bool ISettings.WriteSetting(string sKey, string sValue)
        {
            // Takes the key and value as strings and returns the forwarded result unchanged.
            return(WriteSetting(sKey, sValue));
        }

        //------------------------------------------------------------------
        // Read Setting helper function - used to directly read a value.
        // Main use is for ini file.
        //------------------------------------------------------------------
        bool ISettings.ReadSetting(string key, out string sValue)
        {
            // The value comes back as a string through the out parameter.
            return(ReadSetting(key, out sValue));
        }
        
        //------------------------------------------------------------------
        // Write configuration helper function - settings file.
        //------------------------------------------------------------------
        bool ISettings.WriteSettingsFile(string sPath)
        {
            // Writes to the settings file at sPath via the forwarded member.
            return(WriteSettingsFile(sPath));
        }

        //------------------------------------------------------------------
        // Read configuration helper function - settings file.
        //------------------------------------------------------------------
        bool ISettings.ReadSettingsFile(string sPath)
        {
            // Reads from the settings file at sPath via the forwarded member.
            return(ReadSettingsFile(sPath));
        }
        //------------------------------------------------------------------
        // Get last error.
        //------------------------------------------------------------------
        string ISettings.GetLastError()
        {
            // Returns whatever the forwarded GetLastError member reports.
            return(GetLastError());
        }

        void ISettings.ReconnectNotification()
        {
            // Passes the reconnect notice on with no extra handling.
            ReconnectNotification();
        }

        List<string> ISettings.GetSettingsList()
        {
            // Returns the list produced by the forwarded member as is.
            return(GetSettingsList());
        }

        bool ISettings.LoadNewSettingDefinition(string sPath, string sDevice, string fwversion)
        {
            // Adds a firmware version string to the path and device name used by LoadDefinition.
            return(LoadNewSettingDefinition(sPath, sDevice, fwversion));
        }
    }
}
