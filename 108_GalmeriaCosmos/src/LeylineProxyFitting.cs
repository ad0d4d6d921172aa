/*
 * Adapts a device protocol and a proxy link protocol to the IFittingDevice and
 * IConnectionKickerClient interfaces. The constructor subscribes to power, battery, neckloop and
 * link-status notifications and re-raises them as the public events, turning raw bytes into bools
 * or status objects. Link status comes from the proxy protocol and the other three from the device
 * protocol. The read and command methods make a protocol call, report failure when that call
 * fails, and translate the raw response bytes into the interface's enums and types. Nearlink
 * traffic goes to a LeylineProxyNearlinkFitting built on the same device protocol, which
 * GetFitting returns.
 */
#pragma warning disable 0169,0168,0117,0067,0219

namespace Galmeria.Cosmos
{
    class LeylineProxyFitting : IFittingDevice, IConnectionKickerClient
    {
        /// <summary>
        /// Created once in the constructor around the device protocol and handed out unchanged by
        /// GetFitting.
        /// </summary>
        protected LeylineProxyNearlinkFitting m_NearlinkFitting;
        protected LeylineProxyProtocol m_ProxyProtocol;
        protected LeylineProtocol m_DeviceProtocol;

        public LeylineProxyFitting(LeylineProxyProtocol proxy, LeylineProtocol leyline)
        {
            m_ProxyProtocol = proxy;
            m_DeviceProtocol = leyline;
            m_NearlinkFitting = new LeylineProxyNearlinkFitting(leyline);
            // Power, battery and neckloop notifications come from the device protocol, while link
            // status below comes from the proxy protocol.
            leyline.ApplicationBatteryStatusChanged += new LeylineProtocol.ApplicationBatteryStatusChangedEvent(BatteryStatusChanged);
            leyline.ApplicationOnOffChanged += new LeylineProtocol.ApplicationOnOffChangedEvent(OnOffChanged);
            leyline.NearlinkNeckloopChanged += new LeylineProtocol.NearlinkNeckloopChangedEvent(NeckloopStatusChanged);
            proxy.BtControlLinkStatusChanged += new LeylineProxyProtocolCore.BtControlLinkStatusChangedEvent(ConnectionStatusChanged);
        }

        private void OnOffChanged(byte On, byte Off)
        {
            if (PowerChanged != null)
            {
                // Any nonzero On byte counts as powered on, and the Off byte is ignored.
                PowerChanged(On != 0);
            }
        }
        private void BatteryStatusChanged(byte BatteryState, byte BatteryLevel)
        {
            BatteryStatus status = new BatteryStatus();
            status.batteryLevel = BatteryLevel;
            status.batteryState = (BatteryStatus.EBatteryState)BatteryState;
            // A level of 101 is taken to mean no level is available; the raw 101 still stays in
            // batteryLevel, so readers must check batteryLevelAvailable first.
            if (BatteryLevel == 101)
            {
                status.batteryLevelAvailable = false;
            }
            else
            {
                status.batteryLevelAvailable = true;
            }
            if (BatteryChanged != null)
            {
                BatteryChanged(status);
            }
        }
        private void NeckloopStatusChanged(byte connected)
        {
            if (NeckloopChanged != null)
            {
                NeckloopChanged(connected != 0);
            }
        }

        private void ConnectionStatusChanged(byte connected)
        {
            DeviceConnection status = new DeviceConnection();
            status.connected = connected != 0;
            // The notification carries only a connected flag, so quality is set to a fixed 50;
            // ReadConnectionStatus returns the quality the proxy actually reports.
            status.linkQuality = 50;
            if (ConnectionChanged != null)
            {
                ConnectionChanged(status);
            }
        }

        public event BatteryChanged BatteryChanged;
        public event NeckloopChanged NeckloopChanged;
        public event PowerChanged PowerChanged;
        public event ConnectionChanged ConnectionChanged;


        #region IFittingDevice Members

        public string GetTransportName()
        {
            return "Bluetooth";
        }

        public bool ReadBatteryStatus(out BatteryStatus BatteryStatus)
        {
            // Left null when the protocol call fails, so callers must check the return value
            // before using it.
            BatteryStatus = null;

            byte batteryState, batteryLevel, batteryLevelAvailable;
            if (!m_DeviceProtocol.ApplicationReadBatteryStatus(out batteryState, out batteryLevel, out batteryLevelAvailable))
                return false;

            BatteryStatus = new BatteryStatus();
            BatteryStatus.batteryState = (BatteryStatus.EBatteryState)batteryState;
            BatteryStatus.batteryLevel = batteryLevel;
            // Here availability comes from a separate flag and only the value 1 counts, unlike the
            // event path, which tests the level for 101.
            if (batteryLevelAvailable == 1)
                BatteryStatus.batteryLevelAvailable = true;
            else
                BatteryStatus.batteryLevelAvailable = false;

            return true;
        }

        public bool ReadConnectionStatus(out Galmeria.Cosmos.DeviceConnection status)
        {
            // Allocated before the call, so a caller gets a default object rather than null even
            // when false is returned.
            status = new Galmeria.Cosmos.DeviceConnection();
            byte connected, quality;
            if (!m_ProxyProtocol.BtControlGetLinkStatus(out connected, out quality))
                return false;
            status.linkQuality = quality;
            status.connected = connected != 0;
            return true;
        }

        public bool ReadNeckloopStatus(out bool connected)
        {
            byte nl;
            if (!m_DeviceProtocol.NearlinkIsNeckloopConnected(out nl))
            {
                connected = false;
                return false;
            }
            else
            {
                connected = nl != 0;
                return true;
            }
        }

        public bool IsOn(out bool on)
        {
            byte o;
            bool ret = m_DeviceProtocol.ApplicationIsOn(out o);
            // Only 1 means on; on failure o holds whatever the protocol left in it, so the
            // returned flag must be checked first.
            on = o == 1;
            return ret;
        }

        public bool IsOff(out bool off)
        {
            byte o;
            bool ret = m_DeviceProtocol.ApplicationIsOff(out o);
            off = o == 1;
            return ret;
        }



        public IFittingNearlink GetFitting()
        {
            return m_NearlinkFitting;
        }

        public bool GetSerialNumber(out int serial)
        {
            byte[] BDAddr;
            byte btStatus;
            uint serialNumber;
            bool ret = m_ProxyProtocol.BtControlIsPaired(out btStatus, out serialNumber, out BDAddr);
            // A successful call with a nonzero btStatus yields serial 0 while still returning
            // true, so callers must treat 0 as "no serial" and not rely on the return value alone.
            if (!ret || btStatus != 0)
            {
                serial = 0;
                return ret;
            }
            // The unsigned value is reinterpreted as int, so serials above int.MaxValue come out
            // negative.
            serial = (int)serialNumber;
            return ret;
        }

        public void ConnectionKick(out EConnectionKickStatus Status)
        {
            byte rsp;
            // Failed is reported only when the protocol call itself fails; a device answer of 0
            // maps to NotSupported, 1 to Executed and anything else to Unknown.
            if (!m_DeviceProtocol.ApplicationConnectionKick(out rsp))
            {
                Status = EConnectionKickStatus.Failed;
                return;
            }

            switch (rsp)
            {
                case 0:
                    Status = EConnectionKickStatus.NotSupported;
                    break;
                case 1:
                    Status = EConnectionKickStatus.Executed;
                    break;
                default:
                    Status = EConnectionKickStatus.Unknown;
                    break;
            }

        }

        public bool Connect(out EConnectStatus ConnectStatus)
        {
            byte status;
            byte connect = 1;
            bool ret;

            ret = m_DeviceProtocol.ApplicationConnect(connect, out status);

            // Preset so the out parameter is assigned on the early return; false comes back only
            // when the call fails, while a device answer of 2 or any unlisted code returns true
            // with Failed.
            ConnectStatus = EConnectStatus.Failed;
            if (!ret) return false;

            switch (status)
            {
                case 0:
                    ConnectStatus = EConnectStatus.NotSupported;
                    break;
                case 1:
                    ConnectStatus = EConnectStatus.Executed;
                    break;
                case 2:
                    ConnectStatus = EConnectStatus.Failed;
                    break;
                default:
                    ConnectStatus = EConnectStatus.Failed;
                    break;
            }

            return true;
        }

        public bool Disconnect()
        {
            byte rsp;
            // The response byte is discarded; only whether the call went through is reported.
            return m_DeviceProtocol.ApplicationDisconnect(out rsp);
        }

        public bool GetStatus(out string error)
        {
            error = null;

            byte status;
            bool ret = m_ProxyProtocol.BtControlGetDeviceStatus(out status);
            if (!ret)
            {
                error = "Nautilus call BtControlGetDeviceStatus failed";
                return false;
            }
            else
            {
                // A nonzero self-test code fills error but the method still returns true, e.g.
                // code 3 gives true with a message ending in 3, so callers must inspect error as
                // well as the result.
                if (status != 0)
                {
                    error = "FittingLINK dongle self-test error code "+status;
                }
            }
            return ret;
        }

        #endregion
    }
}
