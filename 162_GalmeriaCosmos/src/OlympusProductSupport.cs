/*
 * Builds the BLE bonding list for an Aurora device. LoadBLEBondingList starts Aurora SPI and polls
 * the system status every second until it reads 2, giving up after 15 seconds. It then requests
 * the firmware version and waits up to 10 seconds for FWVersionResp to store it and signal m_Ev.
 * Finally it stops SPI, reads the bonding-data setting as space-separated decimal bytes, and
 * parses those bytes according to the firmware version into m_BLEBondingList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace Galmeria.Cosmos
{
    /// <summary>Provides product specific data/methods.</summary>
    public class OlympusProductSupport : IDeveloperProductSupport
    {
        private OlympusDevice m_Device;

        private const int MAX_AURORA_FW_WAIT_TIME_MS = 10000;
        private const int MAX_AURORA_BOOT_TIME_MS = 15000;
        private const string BONDING_DATA_SETTING_PATH = @"Aurora.Application.bonding_data";
        private const int AURORA_SYSTEM_STATUS_READY = 2;

        private byte m_FwVersionMajor;
        private byte m_FwVersionMinor;
        /// <summary>
        /// Auto-reset signal from FWVersionResp to LoadBLEBondingList; one Set releases exactly one
        /// wait.
        /// </summary>
        private System.Threading.AutoResetEvent m_Ev = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Null until LoadBLEBondingList reaches the parse step, which assigns it through the out
        /// parameter.
        /// </summary>
        private List<PeerData> m_BLEBondingList;

        /// <summary>C'tor.</summary>
        public OlympusProductSupport(OlympusDevice device)
        {
            m_Device = device;
        }

        public System.Collections.Generic.List<PeerData> GetBLEBondingList
        {
            get
            {
                return m_BLEBondingList;
            }
        }

        public async Task<bool> LoadBLEBondingList()
        {
            // FW version
            m_Device.Aurora.GetAuroraSpi.Start();

            // Cancelled after the boot timeout so the polling task stops at its next check instead
            // of running on after the method has returned.
            CancellationTokenSource readyCts = new CancellationTokenSource();
            Task auroraReadyTask = Task.Run(() => {
                byte Status;
                do
                {
                    m_Device.Aurora.GetAuroraSpi.ReadSystemStatus(out Status);
                    Thread.Sleep(1000);
                } while (Status != AURORA_SYSTEM_STATUS_READY && !readyCts.IsCancellationRequested);
                });

            // Whichever task finishes first decides: if the 15-second delay wins, polling is
            // cancelled, SPI is stopped and the load fails.
            if (await Task.WhenAny(auroraReadyTask, Task.Delay(MAX_AURORA_BOOT_TIME_MS)) != auroraReadyTask)
            {
                readyCts.Cancel();
                m_Device.Aurora.GetAuroraSpi.Stop();
                return false;
            }

            m_Device.GetOlympusProtocol().AuroraConnectionInfoAuroraFWVersionRsp += FWVersionResp;
            object handle;
            m_Device.GetOlympusProtocol().AuroraConnectionInfoAuroraFWVersion(out handle);
            // The wait result is ignored; on a timeout, parsing uses whatever version the fields
            // already held (zero before any response).
            m_Ev.WaitOne(MAX_AURORA_FW_WAIT_TIME_MS);
            m_Device.GetOlympusProtocol().AuroraConnectionInfoAuroraFWVersionRsp -= FWVersionResp;
            m_Device.Aurora.GetAuroraSpi.Stop();

            // Read bonding data
            byte[] BondingData;
            if (GetBondingData(out BondingData))
                if (AuroraBondingData.Parse(m_FwVersionMajor, m_FwVersionMinor, BondingData, out m_BLEBondingList))
                    return true;

            return false;
        }

        private void FWVersionResp(byte major, byte minor, byte revision, byte status, object handle)
        {
            m_FwVersionMajor = major;
            m_FwVersionMinor = minor;
            m_Ev.Set();
        }

        /// <summary>
        /// Parses decimal tokens separated by single spaces; "12 0 255" gives {12, 0, 255}. Any
        /// token outside 0 to 255, or an empty token from a double or trailing space, returns false
        /// with the bytes parsed so far.
        /// </summary>
        private bool GetBytes(string str, out byte[] bytes)
        {
            string[] split = str.Split(' ');
            List<byte> list = new List<byte>();

            foreach (string byteStr in split)
            {
                byte oneByte;
                if (!byte.TryParse(byteStr, out oneByte))
                {
                    bytes = list.ToArray();
                    return false;
                }
                list.Add(oneByte);
            }

            bytes = list.ToArray();
            return true;
        }

        /// <summary>
        /// Fails with null data when the device has no settings store or the setting cannot be
        /// read.
        /// </summary>
        private bool GetBondingData(out byte[] data)
        {
            string str = "";
            if ((m_Device.Settings == null) || !m_Device.Settings.ReadSetting(BONDING_DATA_SETTING_PATH, out str))
            {
                data = null;
                return false;
            }
            return GetBytes(str, out data);
        }

    }
}
