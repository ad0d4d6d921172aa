using System.IO;

namespace Galmeria.Cosmos
{
    partial class LunaAudioConfigurations
    {
        /// <summary>
        /// Brings the Aurora up for audio: opens its control state machine, requests a boot,
        /// waits until it is ready, opens the Bt control state machine and resets and opens the
        /// audio manager. The handlers are subscribed first so the replies are recorded.
        /// </summary>
        public bool AudioManagerInitialize(TextWriter output)
        {
            byte Status;
            object oHandle;
            Initialize();

            output.WriteLine("Opening the Aurora control state machine.");
            if (!m_LunaDevice.GetProtocol().AuroraControlFSMOpen(out Status) || Status == 0)
            {
                output.WriteLine("Failed to open the Aurora control state machine.");
                return false;
            }
            if (!m_LunaDevice.GetProtocol().AuroraControlFSMRequestBoot(out Status) || Status == 0)
            {
                output.WriteLine("Failed to request the Aurora boot.");
                return false;
            }
            if (!AC_ApplyConfig_WaitForReady(m_LunaDevice.GetProtocol().AuroraControlFSMIsReady, 10, 2000, output))
            {
                return false;
            }

            output.WriteLine("Opening the Bt control state machine.");
            if (!m_LunaDevice.GetProtocol().BtControlFSMOpen(out Status) || Status == 0)
            {
                output.WriteLine("Failed to open the Bt control state machine.");
                return false;
            }

            bool result = m_LunaDevice.GetProtocol().AudioManagerReset(out oHandle);
            WaitAndCheckResponse("AudioManagerReset", result, ref m_AudioManagerResetStatus);
            result = m_LunaDevice.GetProtocol().AudioManagerOpen(out oHandle);
            WaitAndCheckResponse("AudioManagerOpen", result, ref m_AudioManagerOpenStatus);
            return true;
        }

        /// <summary>
        /// Asks the Aurora to connect to the hearing instrument and waits until it is connected.
        /// </summary>
        public bool AudioManagerConnectHI(TextWriter output)
        {
            byte Status;
            output.WriteLine("Connecting to the HI.");
            if (!m_LunaDevice.GetProtocol().AuroraControlFSMRequestConnectHI(out Status) || Status == 0)
            {
                output.WriteLine("Failed to request the HI connection.");
                return false;
            }
            return AC_ApplyConfig_WaitForReady(m_LunaDevice.GetProtocol().AuroraControlFSMIsConnected, 30, 1000, output);
        }

        /// <summary>
        /// Closes the audio manager and sends the Aurora control and Bt control state machines to
        /// their Close state; every step is tried even when an earlier one fails.
        /// </summary>
        private bool CloseStateMachines(TextWriter output)
        {
            byte Status;
            object oHandle;
            bool bSuccess = true;

            output.WriteLine("Closing the AudioManager.");
            if (!m_LunaDevice.GetProtocol().AudioManagerClose(out oHandle))
            {
                output.WriteLine("Failed to close the AudioManager.");
                bSuccess = false;
            }
            output.WriteLine("Sending AuroraControl to the Close state.");
            if (!m_LunaDevice.GetProtocol().AuroraControlFSMClose(out Status) || Status == 0)
            {
                output.WriteLine("Failed to Close AuroraControl.");
                bSuccess = false;
            }
            output.WriteLine("Sending BtControl to the Close state.");
            if (!m_LunaDevice.GetProtocol().BtControlFSMClose(out Status) || Status == 0)
            {
                output.WriteLine("Failed to Close BtControl.");
                bSuccess = false;
            }
            CleanUp();
            return bSuccess;
        }
    }

    public partial class LunaDeveloper
    {
        private partial class LunaAudioConfiguration
        {
            /// <summary>
            /// Sends the Aurora control and the Bt control state machines to their Close state. A
            /// zero status means the close was refused; both are tried either way.
            /// </summary>
            private bool CloseStateMachines()
            {
                byte Status;
                bool bSucceeded = true;

                m_WriteStatus("Sending AuroraControl to the Close state.");
                if (!m_Device.GetProtocol().AuroraControlFSMClose(out Status) || Status == 0)
                {
                    m_WriteStatus("Failed to Close AuroraControl.");
                    bSucceeded = false;
                }

                m_WriteStatus("Sending BtControl to the Close state.");
                if (!m_Device.GetProtocol().BtControlFSMClose(out Status) || Status == 0)
                {
                    m_WriteStatus("Failed to Close BtControl.");
                    bSucceeded = false;
                }

                return bSucceeded;
            }
        }
    }
}
