/*
 * Adapts a LeylineProtocol to the IFittingDevice contract. It turns the protocol's byte status
 * codes into the booleans, enums and objects that callers expect. Every query goes straight to the
 * protocol object imported through MEF. Apart from that object and the nearlink fitting wrapper
 * built on it, the class keeps no device state. Most methods return the protocol call's own
 * success flag and put the decoded answer in an out parameter. The byte that means success differs
 * between calls: 0x01 for settings reads and power state, 0x00 for connect and connection kick.
 */
using System.ComponentModel.Composition;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Exported to MEF under the "Leyline" contract name as an IFittingDevice, and the importing
    /// constructor receives the LeylineProtocol from the container.
    /// </summary>
    [Export("Leyline", typeof(IFittingDevice))]
    class LeylineFitting : IFittingDevice, IConnectionKickerClient
    {
        private LeylineProtocol m_DeviceProtocol;
        /// <summary>
        /// Built once in the constructor on the same protocol object and returned as-is by
        /// GetFitting, so every caller shares one instance and its retry setting.
        /// </summary>
        protected LeylineNearlinkFitting m_NearlinkFitting;

        public event BatteryChanged BatteryChanged;
        public event NeckloopChanged NeckloopChanged;
        public event PowerChanged PowerChanged;
        public event ConnectionChanged ConnectionChanged;

        [ImportingConstructor]
        public LeylineFitting([Import] LeylineProtocol protocol)
        {
            m_DeviceProtocol = protocol;
            m_NearlinkFitting = new LeylineNearlinkFitting(protocol);
        }

        #region IFittingDevice Members

        public IFittingNearlink GetFitting()
        {
            return m_NearlinkFitting;
        }

        public string GetTransportName()
        {
            return "USB";
        }

        public bool ReadBatteryStatus(out BatteryStatus BatteryStatus)
        {
            // Left null unless the protocol read succeeds, so callers must check the return value
            // before using it.
            BatteryStatus = null;
            byte state, level, levelAvailable;
            if (m_DeviceProtocol.ApplicationReadBatteryStatus(out state, out level, out levelAvailable))
            {
                BatteryStatus = new BatteryStatus();
                // The raw state byte is cast straight to the enum with no range check, so a byte
                // with no named member passes through as an unnamed enum value.
                BatteryStatus.batteryState = (BatteryStatus.EBatteryState)state;
                BatteryStatus.batteryLevel = (int)level;
                // Only the exact value 0x01 marks the level as available; 0x00 and any other byte
                // give false.
                if (levelAvailable == 0x01)
                {
                    BatteryStatus.batteryLevelAvailable = true;
                }
                else
                {
                    BatteryStatus.batteryLevelAvailable = false;
                }
                return true;
            }
            return false;
        }

        public bool ReadConnectionStatus(out DeviceConnection status)
        {
            // Reports a connected link at quality 100 without querying the protocol, and always
            // returns true.
            status = new DeviceConnection();
            status.linkQuality = 100;
            status.connected = true;
            return true;
        }

        public bool ReadNeckloopStatus(out bool connected)
        {
            connected = false;
            byte status = 0;

            if (m_DeviceProtocol.NearlinkIsNeckloopConnected(out status))
            {
                connected = status != 0;
                return true;
            }
            return false;
        }

        public bool IsOn(out bool on)
        {
            byte status;

            bool result = m_DeviceProtocol.ApplicationIsOn(out status);
            // on is computed from status whatever the call returned, so it is meaningful only when
            // result is true; status 0x01 gives true, 0x02 gives false. IsOff follows the same
            // pattern with its own protocol call.
            on = status == 0x01;
            return result;
        }


        public bool IsOff(out bool off)
        {
            byte status;

            bool result = m_DeviceProtocol.ApplicationIsOff(out status);
            off = status == 0x01;
            return result;
        }

        public bool GetSerialNumber(out int serial)
        {
            const byte bank = 0;
            const byte file = 0;
            const ushort item = 0;
            byte status;

            // Bank 0 must be opened before file 0, item 0 can be read. Each step needs both a true
            // return and status 0x01, and any failure clears serial to 0 and returns false.
            if (m_DeviceProtocol.SettingsInterfaceOpen(bank, out status)
                && (status == 0x01))
            {
                if (m_DeviceProtocol.SettingsInterfaceRead(bank, file, item, out serial, out status)
                    && (status == 0x01))
                {
                    return true;
                }
            }
            serial = 0;
            return false;
        }

        public void ConnectionKick(out EConnectionKickStatus Status)
        {
            byte status;
            if (m_DeviceProtocol.ApplicationConnectionKick(out status))
            {
                // Here 0x00 means success, unlike the 0x01 success code of the settings calls; a
                // failed protocol call is reported separately as UnableToKick.
                switch (status)
                {
                    case 0x00:
                        Status = EConnectionKickStatus.Successfully;
                        break;
                    case 0x01:
                        Status = EConnectionKickStatus.Blocked;
                        break;
                    default:
                        Status = EConnectionKickStatus.Failed;
                        break;
                }
            }
            else
            {
                Status = EConnectionKickStatus.UnableToKick;
            }
        }

        public bool Connect(out EConnectStatus ConnectStatus)
        {
            byte status;
            byte itemToModify = 0;
            // Returns true whenever the protocol call itself succeeds, even when the decoded
            // status is NotConnected or Error; status 0x02 and any unknown byte both map to Error.
            if (m_DeviceProtocol.ApplicationConnect(itemToModify, out status))
            {
                switch (status)
                {
                    case 0x00:
                        ConnectStatus = EConnectStatus.Successful;
                        break;
                    case 0x01:
                        ConnectStatus = EConnectStatus.NotConnected;
                        break;
                    case 0x02:
                        ConnectStatus = EConnectStatus.Error;
                        break;
                    default:
                        ConnectStatus = EConnectStatus.Error;
                        break;
                }
                return true;
            }
            ConnectStatus = EConnectStatus.Error;
            return false;
        }

        public bool Disconnect()
        {
            byte status;
            // The status byte is discarded, and only the protocol call's success flag is returned.
            return m_DeviceProtocol.ApplicationDisconnect(out status);
        }

        public bool GetStatus(out string error)
        {
            // Stays null when the device is not in safe mode.
            error = null;
            byte isInSafeMode;
            if (!m_DeviceProtocol.ApplicationIsSafeMode(out isInSafeMode))
            {
                error = "Nautilus call ApplicationIsSafeMode failed";
                return false;
            }
            // Any nonzero byte means safe mode. The cause characters become the error text, yet
            // the method still returns true, so a non-null error with a true result means safe
            // mode rather than a failed call.
            if (isInSafeMode != 0)
            {
                char[] cause;
                if (!m_DeviceProtocol.ApplicationSafeModeCause(out cause))
                {
                    error = "Nautilus call ApplicationSafeModeCause failed";
                    return false;
                }
                error = new string(cause);
                return true;
            }
            return true;
        }

        #endregion

    }
}
