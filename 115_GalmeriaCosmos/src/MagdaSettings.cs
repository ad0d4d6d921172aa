/*
 * Supplies the device side of settings handled by CommonSettings: each Interface override forwards
 * its request to the protocol object of the injected MagdaDevice and records a transport failure
 * through Error. MEF exports the class as an ISettings under the contract name "Magda" and
 * supplies the device through the importing constructor. Open, close and collection-size calls
 * also treat a non-success device status as failure. The read and write calls return true after
 * any completed exchange and hand the status back to the caller. The explicit ISettings members
 * only delegate to the inherited CommonSettings methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Galmeria.Cosmos;
using CosmosInterfaces;

namespace Galmeria.Cosmos
{
    [Export("Magda", typeof(ISettings))]
    class MagdaSettings : CommonSettings, ISettings
    {
        private const UInt32 WRITE_CAPACITY = 64;
        private const UInt32 FETCH_CAPACITY = 64;

        /// <summary>
        /// Set once by the constructor; every protocol exchange and the firmware query go through
        /// this device.
        /// </summary>
        MagdaDevice m_Device;
        SettingsDefinitionFile m_SettingsDefinitionFile = new SettingsDefinitionFile();
        string m_ErrorMessage = String.Empty;

        /// <summary>
        /// MEF calls this constructor with the MagdaDevice export; base() runs the CommonSettings
        /// setup before the device is stored.
        /// </summary>
        [ImportingConstructor]
        public MagdaSettings([Import] MagdaDevice device)
            : base()
        {
            m_Device = device;
        }

        public override Boolean InterfaceOpen(Byte TargetKey)
        {
            Byte Status;

            // There are two failure layers: a false return means the exchange itself failed, while
            // Status carries the device's own answer to a completed exchange.
            if (m_Device.GetProtocol().SettingsInterfaceOpen(TargetKey, out Status) == false)
            {
                Error("Communication failed");
                return false;
            }

            if (Status != (Byte)SettingsInterface.StatusSuccess)
            {
                Error("SettingsInterfaceOpen status failed");
                return false;
            }

            return true;
        }

        public override Boolean InterfaceClose(Byte TargetKey)
        {
            Byte Status;

            if (m_Device.GetProtocol().SettingsInterfaceClose(TargetKey, out Status) == false)
            {
                Error("Communication failed");
                return false;
            }

            if (Status != (Byte)SettingsInterface.StatusSuccess)
            {
                Error("SettingsInterfaceClose status failed");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike InterfaceOpen, this method never checks Status, so a true result only means the
        /// exchange completed. The caller must compare Status with StatusSuccess before trusting
        /// Value.
        /// </summary>
        public override Boolean InterfaceRead(SettingsDefinitionFile.SettingDefinition Setting, out Int32 Value, out Byte Status)
        {
            Value = 0;
            Status = 0;

            if (m_Device.GetProtocol().SettingsInterfaceRead(Setting.GetTarget(), Setting.GetCollection(), Setting.GetKey(), out Value, out Status) == false)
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

            // Offset and Count are narrowed to UInt16 before sending, so in an unchecked context
            // larger values wrap, for example an Offset of 65536 is sent as 0. Status is returned
            // unchecked, as in InterfaceRead.
            if (m_Device.GetProtocol().SettingsInterfaceReadArray(Setting.GetTarget(), Setting.GetCollection(), Setting.GetKey(), (UInt16)Offset, (UInt16)Count, out Value, out Status) == false)
            {
                Error("Communication failed");
                return false;
            }

            return true;
        }

        public override Boolean InterfaceWrite(SettingsDefinitionFile.SettingDefinition Setting, Int32 Value, out Byte Status)
        {
            Status = 0;

            if (m_Device.GetProtocol().SettingsInterfaceWrite(Setting.GetTarget(), Setting.GetCollection(), Setting.GetKey(), Value, out Status) == false)
            {
                Error("Communication failed");
                return false;
            }

            return true;
        }

        public override Boolean InterfaceWriteArray(SettingsDefinitionFile.SettingDefinition Setting, UInt32 Offset, UInt32 Count, Int32[] Value, out Byte Status)
        {
            Status = 0;

            // The same UInt16 narrowing applies here, and only a transport failure makes the
            // method return false. A device-side rejection comes back through Status.
            if (m_Device.GetProtocol().SettingsInterfaceWriteArray(Setting.GetTarget(), Setting.GetCollection(), Setting.GetKey(), (UInt16)Offset, (UInt16)Count, Value, out Status) == false)
            {
                Error("Communication failed");
                return false;
            }

            return true;
        }

        //-----------------------------------------------------------------------------

        public override Boolean InterfaceReadCollectionSize(Byte TargetKey, Byte CollectionKey, out UInt32 Size, out Byte Status)
        {
            Status = 0;
            Size = 0;

            if (m_Device.GetProtocol().SettingsInterfaceReadCollectionSize(TargetKey, CollectionKey, out Size, out Status) == false)
            {
                Error("Communication failed");
                return false;
            }

            // Size counts as valid only when this method returns true, because a completed
            // exchange with a bad status is also reported as failure.
            if (Status != (Byte)SettingsInterface.StatusSuccess)
            {
                Error("ReadCollectionSize failed - status failed");
                return false;
            }

            return true;
        }

        public override Boolean GetDeviceFirmwareVersion(SettingsFile settingsFile)
        {
            bool bStatus;

            bStatus = true;

            // The device name is set before the firmware query, so it is filled in even when the
            // query fails.
            settingsFile.m_sDevice = "Magda";

            Version VersionCommon;

            // The call goes through a cast to CosmosDevice to reach GetFirmwareVersion. m_sVersion
            // is written only on success, so after a failure it keeps whatever it held before.
            if (((CosmosDevice)m_Device).GetFirmwareVersion(out VersionCommon))
            {
                settingsFile.m_sVersion = VersionCommon.ToString();
            }
            else
            {
                Error("Communication failed");
                bStatus = false;
            }

            return bStatus;
        }

        public Boolean RestoreFactorySettings()
        {
            Byte Status;

            // The && short-circuits, so Status is compared only after the exchange completed.
            // Neither failure path calls Error, so GetLastError will not describe a failed
            // restore.
            if (((m_Device.GetProtocol().SettingsInterfaceRestoreFactory(out Status)) == true) &&
            (Status == (Byte)SettingsInterface.StatusSuccess))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// These explicit implementations let callers that hold only an ISettings reach the
        /// inherited CommonSettings behaviour.
        /// </summary>
        bool ISettings.LoadDefinition(string sPath, string sDevice)
        {
            return LoadDefinition(sPath, sDevice);
        }

        bool ISettings.WriteSetting(string sKey, string sValue)
        {
            return WriteSetting(sKey, sValue);
        }

        bool ISettings.ReadSetting(string key, out string sValue) => ReadSetting(key, out sValue);

        bool ISettings.WriteSettingsFile(string sPath)
        {
            return WriteSettingsFile(sPath);
        }

        //-----------------------------------------------------------------------------

        bool ISettings.ReadSettingsFile(string sPath)
        {
            return ReadSettingsFile(sPath);
        }

        //-----------------------------------------------------------------------------

        string ISettings.GetLastError()
        {
            return GetLastError();
        }

        //-----------------------------------------------------------------------------

        void ISettings.ReconnectNotification()
        {
            ReconnectNotification();
        }

        //-----------------------------------------------------------------------------

        List<string> ISettings.GetSettingsList()
        {
            return GetSettingsList();
        }

        //-----------------------------------------------------------------------------

        bool ISettings.LoadNewSettingDefinition(string sPath, string sDevice, string fwversion)
        {
            // The base qualifier calls the CommonSettings version directly rather than any
            // override in this class.
            return base.LoadNewSettingDefinition(sPath, sDevice, fwversion);
        }
    }
}
