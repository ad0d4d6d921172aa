using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Galmeria.Cosmos
{
    public partial class LunaDeveloper
    {
        /// <summary>
        /// Reads the stored BLE bonding data from the Aurora and parses it with the Aurora firmware
        /// version.
        /// </summary>
        public class LunaProductSupport : IDeveloperProductSupport
        {
            #region Member Variables

            /// A reasonable time in ms for the AURORA to load 
            /// the FW and respond to a message
            const int MAX_AURORA_FW_WAIT_TIME_MS = 10000;
            /// A reasonable time in ms for AURORA to boot
            const int MAX_AURORA_BOOT_TIME_MS = 15000;

            /// Unique path into AURORA settings containing the bonding data
            const string BONDING_DATA_SETTING_PATH = "Aurora.Application.bonding_data";

            /// Aurora system status indicating ready
            const int AURORA_SYSTEM_STATUS_READY = 2;

            LunaDevice m_Device = null;

            byte m_FwVersionMajor = 0;
            byte m_FwVersionMinor = 0;
            AutoResetEvent m_Ev = new AutoResetEvent(false);
            #endregion

            #region Constructor

            public LunaProductSupport( LunaDevice device )
            {
                m_Device = device;
            }

            #endregion


            #region Public Methods

            /// <summary>
            /// Gets the BLE bonding list read by LoadBLEBondingList
            /// </summary>
            public List<PeerData> GetBLEBondingList
            {
                get{
                    return m_BLEBondingList;
                }
            }

            /// <summary>
            /// Null until LoadBLEBondingList has got as far as parsing.
            /// </summary>
            List<PeerData> m_BLEBondingList = null;
            /// <summary>
            /// Asynchronously awaits the aurora to boot. Then it 
            /// reads bonding data.
            /// </summary>
            /// <returns></returns>
            public async Task<bool> LoadBLEBondingList()
            {
                // Start the Aurora Settings machine
                m_Device.Aurora.GetAuroraSpi.Start();
                // Polls the system status once a second until it reports ready.
                var pollCancel = new CancellationTokenSource();
                var auroraReadyTask = Task.Run(() =>
                {
                    byte systemStatus;
                    do
                    {
                        m_Device.Aurora.GetAuroraSpi.ReadSystemStatus(out systemStatus);
                        Thread.Sleep(1000);
                    }
                    while (systemStatus != AURORA_SYSTEM_STATUS_READY && !pollCancel.IsCancellationRequested);

                    return;
                });

                // If the poll has not finished within 15 s, the load returns false.
                if (await Task.WhenAny(auroraReadyTask, Task.Delay(MAX_AURORA_BOOT_TIME_MS)) != auroraReadyTask)
                {
                    // Time out
                    pollCancel.Cancel();
                    m_Device.Aurora.GetAuroraSpi.Stop();
                    return false;
                }

                // Now we can read aurora's FW info
                m_Device.GetProtocol().AuroraConnectionInfoAuroraFWVersionRsp += FWVersionResp;
                object handle;
                m_Device.GetProtocol().AuroraConnectionInfoAuroraFWVersion( out handle );
                // The firmware version feeds the bonding parser, so it is read first. If no
                // response comes within 10 s, the wait simply ends and the previous version is
                // used, 0.0 at first.
                m_Ev.WaitOne(MAX_AURORA_FW_WAIT_TIME_MS);
                m_Device.GetProtocol().AuroraConnectionInfoAuroraFWVersionRsp -= FWVersionResp;

                // Finally read the bonding data out from the AURORA device
                m_Device.Aurora.GetAuroraSpi.Stop();

                byte[] bytes;
                return GetBondingData( out bytes ) 
                    && AuroraBondingData.Parse( m_FwVersionMajor, m_FwVersionMinor, bytes, out m_BLEBondingList );
            }

            private void FWVersionResp( byte major, byte minor, byte revision, byte status, object handle )
            {
                m_FwVersionMajor = major;
                m_FwVersionMinor = minor;
                // Unblock
                m_Ev.Set();
            }

            #endregion
            #region Private 
            
            private bool GetBytes( string str, out byte[] bytes )
            {
                // Expects decimal byte values separated by single spaces, e.g. "1 23 255" gives
                // {1, 23, 255}. An empty string or a doubled space produces an empty token, which
                // fails to parse.
                var strBytes = str.Split(new char[]{' '});
                List<byte> intByteList = new List<byte>();
                var success = true;

                foreach( var strByte in strBytes )
                {
                    byte intByte;
                    if ( !Byte.TryParse( strByte, out intByte ) )
                    {
                        // On failure, bytes holds the values parsed before the bad token.
                        bytes = intByteList.ToArray();
                        return false;
                    }
                    intByteList.Add( intByte );
                }

                bytes =  intByteList.ToArray();
                return success;
            }
            
            /// <summary>
            /// Reads the bonding data back from the AURORA module
            /// </summary>
            /// <param name="data"></param>
            /// <returns></returns>
            private bool GetBondingData( out byte[] data )
            {
                string setting;
                // Without a settings object or without the setting, data is null and the result is
                // false.
                if ( m_Device.Settings != null
                    && m_Device.Settings.ReadSetting(BONDING_DATA_SETTING_PATH, out setting) )
                {
                    return GetBytes( setting, out data );
                }
                data = null;
                return false;
            }

            #endregion
        }
    }
}
