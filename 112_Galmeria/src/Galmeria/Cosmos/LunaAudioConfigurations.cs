/*
 * Drives an audio manager on a Luna device through its protocol object, and asks a human operator
 * to confirm steps. Initialize subscribes six response handlers. Each handler stores a status byte
 * and then signals the one shared m_ResponseEvent. Every command therefore follows the same
 * pattern: send, wait on that event with a timeout, then test the stored status, where zero means
 * failure. Initialize must run before any command is sent, and CleanUp removes the handlers again.
 * Operator answers come in through UserConfirm into a nullable flag, which CheckUserConfirmation
 * polls.
 */
using System;
using System.Threading;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using LibProtocolLib = LunaDevice;
using LunaDevice;
using CosmosInterfaces;

namespace Galmeria.Cosmos
{
    partial class LunaAudioConfigurations : OlympusTest
    {
        public enum EI2SConfig
        {
            ASAI_I2SConfig_Disable = 0,
            ASAI_I2SConfig_Left = 1,
            ASAI_I2SConfig_Right = 2,
            ASAI_I2SConfig_Mono = 3,
            ASAI_I2SConfig_Stereo = 4,
            ASAI_I2SConfig_Mono_Bidirectional = 5,
            ASAI_I2SConfig_Stereo_Bidirectional = 6
        };

        public enum EMicConfig
        {
            ASAI_MicConfig_Disable = 0,
            ASAI_MicConfig_PassThrough = 1,
            ASAI_MicConfig_Dir = 2,
            ASAI_MicConfig_Omni = 3,
            ASAI_MicConfig_Enhanced_Omni = 4,
            ASAI_MicConfig_Mic1 = 5,
            ASAI_MicConfig_Mic2 = 6
        };

        public enum ETelecoilConfig
        {

            ASAI_TelecoilConfig_Disable = 0,
            ASAI_TelecoilConfig_Passthrough = 1,
            ASAI_TelecoilConfig_Auto_Level_Control = 2
        };

        public enum EBCI2SInConfig
        {
            BC_I2S_IN_CONFIG_OFF = 0,
            BC_I2S_IN_CONFIG_MIC = 1,
        };

        public enum EBCI2SOutConfig
        {
            BC_I2S_OUT_CONFIG_OFF = 0,
            BC_I2S_OUT_CONFIG_AUX = 1,
            BC_I2S_OUT_CONFIG_A2DP = 2,
            BC_I2S_OUT_CONFIG_TV = 3,
            BC_I2S_OUT_CONFIG_PHONE = 4,
            BC_I2S_OUT_CONFIG_ROUTEREQ = 5
        };

        public enum EMode
        {
            ASSR_Mode_Synchronous = 0,
            ASSR_Mode_ASynchronous = 1
        };

        public enum ERate
        {
            ASOO_Rate_20000 = 0,
            ASOO_Rate_25000 = 1
        };

        public enum ECodec
        {
            ASOO_Codec_None = 0,
            ASOO_Codec_G722 = 1,
            ASOO_Codec_CELT = 2
        };

        /// <summary>
        /// Values are explicit and not in declaration order. 8 and 10 equal the content literals
        /// passed in the same argument position to AudioManagerConfigure below, for the MIC and
        /// JACK paths respectively.
        /// </summary>
        public enum EContent
        {
            ASOO_Content_Phone = 8,
            ASOO_Content_TV = 16,
            ASOO_Content_Remote_Mic = 17,
            ASOO_Content_Wide_Band_Speech = 18,
            ASOO_Content_Line_Input = 19,
            ASOO_Content_A2DP = 10,
            ASOO_Content_Telecoil = 11,
            ASOO_Content_FM = 12,
        };

        public enum EChannels
        {
            ASOO_Channels_Mono = 1,
            ASOO_Channels_Stereo = 2
        };

        public enum EI2SRate
        {
            I2SRate_BC_DEFAULT = 0,
        };

        /// <summary>
        /// Holds one complete audio configuration. The defaults are G722 codec, stereo channels,
        /// A2DP content and asynchronous sample-rate conversion. Every other enum field starts at
        /// its zero value.
        /// </summary>
        public class LunaAudioConfigurationData
        {
            public CACAMI2SConfig.EI2SConfig m_I2SConfig;
            public CACAMBCI2SInConfig.EBCI2SInConfig m_BCI2SIn;
            public CACAMBCI2SOutConfig.EBCI2SOutConfig m_BCI2SOut;
            public CACAMMicConfig.EMicConfig m_AuroraMicConfig;
            public CACAMTelecoilConfig.ETelecoilConfig m_AuroraTelecoilConfig;
            public CACAMOBLECodec.EOBLECodec m_AuroraOBLECodec = CACAMOBLECodec.EOBLECodec.OBLE_CODEC_G722;
            public CACAMOBLEChannels.EOBLEChannels m_AuroraOBLEChannels = CACAMOBLEChannels.EOBLEChannels.OBLE_CHANNELS_STEREO;
            public CACAMOBLEContent.EOBLEContent m_AuroraOBLEContent = CACAMOBLEContent.EOBLEContent.OBLE_CONTENT_A2DP;
            /// <summary>
            /// Fifteen gain slots, the same length as the gain arrays passed to
            /// AudioManagerConfigure. Entries are expected in the fixed-point form that MixerGain
            /// produces.
            /// </summary>
            public uint[] m_iAuroraMixerGains = new uint[15];
            public string m_sName = "";
            public string m_ROUTEREQPAR = "";
            public CACAMOBLEOut.EOBLEOutputStatus m_bAuroraOBLEOut;
            public CACAMI2SOut.EI2SOutputStatus m_bAuroraI2SOut;
            public CACAMDDCOut.EDDCOutputStatus m_bAuroraDDCOut;
            public CACAMOBLERate.EOBLERate m_AuroraOBLERate;
            public CACAMSRateConvMode.ESRateConvMode m_SampleRateConversionMode = CACAMSRateConvMode.ESRateConvMode.SAMPLE_RATE_CONVERSION_ASYNCHRONOUS;
            public LunaAudioConfigurationData()
            {
            }
        };

        /// <summary>
        /// Polled by AC_ApplyConfig_WaitForReady. Only the out Status is examined, and a value of 1
        /// means ready; the bool the call returns is ignored.
        /// </summary>
        private delegate bool IsReadyCommandDelegate(out byte Status);

        private LunaDevice m_LunaDevice;
        private byte m_AudioManagerRequestStatus;
        /// <summary>
        /// Together with TimeBetweenRetries this gives 10 rounds of 2000 ms, so a device that never
        /// becomes ready costs about 20 seconds of sleeping.
        /// </summary>
        private const int NumberOfWaitForReadyRetries = 10;
        private const int TimeBetweenRetries = 2000;
        /// <summary>
        /// These values select a case in AudioManagerApplyElements. Any other value matches no
        /// case, which leaves bSuccess false, so WaitAndCheckResponse throws "Failed to send
        /// AudioManagerConfigure."
        /// </summary>
        private const int MIC1_TO_PHONE = 1;
        private const int MIC2_TO_PHONE = 2;
        private const int JACK_TO_OBLE = 3;
        /// <summary>
        /// null means the operator has not answered yet, true is yes and false is no.
        /// CheckUserConfirmation resets it to null once it has consumed an answer.
        /// </summary>
        private bool? bUserConfirm = null;
        public byte m_AudioManagerOpenStatus;
        public byte m_AudioManagerCloseStatus;
        public byte m_AudioManagerResetStatus;
        public byte m_AudioManagerConfigureStatus;
        public byte m_AudioManagerStopStatus;
        /// <summary>
        /// Collects the description of every check the operator answered with no.
        /// </summary>
        public StringBuilder szErrorMessage = new StringBuilder();
        /// <summary>
        /// Milliseconds each command waits for its response, which is 20 seconds.
        /// </summary>
        public const int m_ResponseTimeout = 20000;
        /// <summary>
        /// Shared by all six response handlers. As an AutoResetEvent, one Set releases one WaitOne
        /// and then resets. A Set that arrives while nobody is waiting stays pending until the next
        /// WaitOne consumes it.
        /// </summary>
        public AutoResetEvent m_ResponseEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set only by UserConfirm, and only when the answer is yes.
        /// </summary>
        public AutoResetEvent m_YesButton = new AutoResetEvent(false);

        /// <summary>
        /// The base class receives the device as an OlympusDevice. The typed reference is kept so
        /// GetProtocol and the Luna-specific events are reachable.
        /// </summary>
        public LunaAudioConfigurations(LunaDevice device)
            : base((OlympusDevice)device)
        {
            m_LunaDevice = device;
        }

        /// <summary>
        /// Always true, so this test always involves the operator.
        /// </summary>
        public bool RequiresUserConfirm
        {
            get { return true; }
        }

        /// <summary>
        /// Records the operator's answer for the polling loop in CheckUserConfirmation. A stored
        /// answer is consumed by the next check even if it was given before that check started.
        /// </summary>
        public void UserConfirm(bool value)
        {
            bUserConfirm = value;
            if (value)
            {
                m_YesButton.Set();
            }
        }

        /// <summary>
        /// Prints the prompt, then polls bUserConfirm every 100 ms until an answer or cancellation
        /// arrives. Yes returns true. No logs the description to szErrorMessage and returns false.
        /// Cancellation at any point returns true, overriding any answer, so callers carry on as if
        /// confirmed.
        /// </summary>
        public bool CheckUserConfirmation(string description, TextWriter output)
        {
            bool cancel = false;
            bool confirm = false;
            // On cancellation the method returns before printing the prompt.
            if (context.CancellationPending)
            {
                return true;
            }
            output.WriteLine(description);
            do
            {
                if (bUserConfirm.HasValue)
                {
                    if (bUserConfirm.Value)
                    {
                        confirm = true;
                    }
                    else
                    {
                        cancel = true;
                    }
                    // Clears the answer so the next check needs a fresh one.
                    bUserConfirm = null;
                }
                else
                {
                    Thread.Sleep(100);
                }
                if (context.CancellationPending)
                {
                    cancel = true;
                }
            }
            while (!confirm && !cancel);
            // A no that arrives together with cancellation still returns true and is not logged.
            if (context.CancellationPending)
            {
                return true;
            }
            if (confirm == false)
            {
                szErrorMessage.AppendLine(description);
            }
            return confirm;
        }

        /// <summary>
        /// Every response handler follows the same order: write the status, then Set. The waiting
        /// thread wakes only after the new status is in place.
        /// </summary>
        public void AudioManagerOpenResponse(byte Status, object handle)
        {
            m_AudioManagerOpenStatus = Status;
            m_ResponseEvent.Set();
        }

        public void AudioManagerCloseResponse(byte Status, object handle)
        {
            m_AudioManagerCloseStatus = Status;
            m_ResponseEvent.Set();
        }

        public void AudioManagerResetResponse(byte Status, object handle)
        {
            m_AudioManagerResetStatus = Status;
            m_ResponseEvent.Set();
        }

        public void AudioManagerConfigureResponse(byte Status, object handle)
        {
            m_AudioManagerConfigureStatus = Status;
            m_ResponseEvent.Set();
        }

        /// <summary>
        /// Private, but still reachable by the protocol because Initialize subscribes it as a
        /// delegate.
        /// </summary>
        private void AudioManagerRequestResponse(byte Status, object handle)
        {
            m_AudioManagerRequestStatus = Status;
            m_ResponseEvent.Set();
        }

        public void AudioManagerStopResponse(byte Status, object handle)
        {
            m_AudioManagerStopStatus = Status;
            m_ResponseEvent.Set();
        }

        /// <summary>
        /// Converts a linear gain into fixed point by multiplying by 0x80000 (524288), which is 19
        /// fractional bits. For example, 1 becomes 524288 and 0.5 becomes 262144.
        /// </summary>
        public uint MixerGain(double Gain)
        {
            return (uint)(Gain * ((double)(Int32)(0x00080000)));
        }

        /// <summary>
        /// Must run before any command that waits on m_ResponseEvent; otherwise no handler sets it
        /// and each wait times out. Calling it twice adds every handler twice.
        /// </summary>
        public void Initialize()
        {
            m_LunaDevice.GetProtocol().AudioManagerOpenRsp += new LunaProtocol.AudioManagerOpenResponse(AudioManagerOpenResponse);
            m_LunaDevice.GetProtocol().AudioManagerCloseRsp += new LunaProtocol.AudioManagerCloseResponse(AudioManagerCloseResponse);
            m_LunaDevice.GetProtocol().AudioManagerResetRsp += new LunaProtocol.AudioManagerResetResponse(AudioManagerResetResponse);
            m_LunaDevice.GetProtocol().AudioManagerConfigureRsp += new LunaProtocol.AudioManagerConfigureResponse(AudioManagerConfigureResponse);
            m_LunaDevice.GetProtocol().AudioManagerRequestRsp += new LunaProtocol.AudioManagerRequestResponse(AudioManagerRequestResponse);
            m_LunaDevice.GetProtocol().AudioManagerStopRsp += new LunaProtocol.AudioManagerStopResponse(AudioManagerStopResponse);
        }

        /// <summary>
        /// Removing a freshly created delegate works because delegate equality compares the target
        /// object and the method. Each removal undoes one matching subscription from Initialize.
        /// </summary>
        public void CleanUp()
        {
            m_LunaDevice.GetProtocol().AudioManagerOpenRsp -= new LunaProtocol.AudioManagerOpenResponse(AudioManagerOpenResponse);
            m_LunaDevice.GetProtocol().AudioManagerCloseRsp -= new LunaProtocol.AudioManagerCloseResponse(AudioManagerCloseResponse);
            m_LunaDevice.GetProtocol().AudioManagerResetRsp -= new LunaProtocol.AudioManagerResetResponse(AudioManagerResetResponse);
            m_LunaDevice.GetProtocol().AudioManagerConfigureRsp -= new LunaProtocol.AudioManagerConfigureResponse(AudioManagerConfigureResponse);
            m_LunaDevice.GetProtocol().AudioManagerRequestRsp -= new LunaProtocol.AudioManagerRequestResponse(AudioManagerRequestResponse);
            m_LunaDevice.GetProtocol().AudioManagerStopRsp -= new LunaProtocol.AudioManagerStopResponse(AudioManagerStopResponse);
        }

        /// <summary>
        /// Runs three checks in order: the send result, a reply within m_ResponseTimeout, and a
        /// non-zero status. Each failure unsubscribes all handlers and then throws. StatusByte is
        /// passed by ref, so it is read after the wait and sees the value the handler just wrote.
        /// </summary>
        public void WaitAndCheckResponse(string CommandName, bool bNautilusStatus, ref byte StatusByte)
        {
            if (!bNautilusStatus)
            {
                CleanUp();
                throw new Exception("Failed to send " + CommandName + ".");
            }
            if (!m_ResponseEvent.WaitOne(m_ResponseTimeout))
            {
                CleanUp();
                throw new Exception("Did not receive a response from " + CommandName + ".");
            }
            if (0 == StatusByte)
            {
                CleanUp();
                throw new Exception(CommandName + " returned failure.");
            }
        }

        /// <summary>
        /// Wait for the 'IsReady' call to return 'Ready', for a maximum amount of time.
        /// </summary>
        /// <param name="IsReadyCommand">A call to be invoked until it returns 'Ready'</param>
        /// <param name="NumberOfRetries">Number of times IsReady is to be called</param>
        /// <param name="WaitingTimeBetweenRetries">The amount of time between retries</param>
        /// <returns>True if IsReady returned 'Ready' within the maximum amount of time. False if it did not.</returns>
        private bool AC_ApplyConfig_WaitForReady(IsReadyCommandDelegate IsReadyCommand, int NumberOfRetries, int WaitingTimeBetweenRetries, TextWriter output)
        {
            byte Status;
            // Rounds are printed zero-based, from "Waiting round: 0/10" to "9/10". The sleep also
            // follows the last unready round before the method gives up.
            for (int RoundNumber = 0; RoundNumber < NumberOfRetries; RoundNumber++)
            {
                output.WriteLine("Waiting round: " + RoundNumber + "/" + NumberOfRetries);
                IsReadyCommand(out Status);
                if (1 == Status)
                {
                    output.WriteLine("Ready!");
                    return true;
                }
                else
                {
                    Thread.Sleep(WaitingTimeBetweenRetries);
                }
            }
            output.WriteLine("Not ready in time!");
            return false;
        }

        /// <summary>
        /// Resets the audio manager, puts the device into pairing mode, then asks the operator to
        /// confirm the phone pairing. When AudioManagerInitialize reports failure, the handlers are
        /// only unsubscribed and execution still continues to pairing.
        /// </summary>
        public bool AudioManagerInitializeAndConnectPhone(TextWriter output)
        {
            byte Status;
            bool bSuccess = true;
            output.WriteLine("Resetting the AudioManager.");
            if (!AudioManagerInitialize(output))
            {
                CleanUp();
            }
            // A status of 0 from the pairing call aborts with an exception rather than returning
            // false.
            m_LunaDevice.GetProtocol().BtControlFSMPairing(out Status);
            if (0 == Status)
            {
                output.WriteLine("Failed to initialize Audio-clip in pairing mode.");
                bSuccess = false;
                throw new Exception("Failed to initialize Audio-clip in pairing mode.");
            }
            //wait for user input
            if (bSuccess == true)
            {
                // CheckUserConfirmation returns true on cancellation, so a cancelled run prints
                // "Pairing Finished" and returns true.
                output.WriteLine("Now try to pair the phone with Audio Clip. Confirm pairing by pressing the 'Yes' or 'No' button.");
                if (!CheckUserConfirmation("Check if Audio Clip is connected properly", output))
                {
                    output.WriteLine("Unable to pair with Cellphone");
                    bSuccess = false;
                    CleanUp();
                }
                else output.WriteLine("Pairing Finished");
            }          
            return bSuccess;
        }

        /// <summary>
        /// Asks the operator to judge the recording. The method's result is exactly that answer,
        /// with cancellation counting as true.
        /// </summary>
        public bool AudioManagerCheckAudio(TextWriter output)
        {
            if (!CheckUserConfirmation("Check for Audio Recording",output))
            {
                output.WriteLine("Audio is not Received Properly");
                return false;
            }
            else
            {
                output.WriteLine("Audio Received and Recorded Properly");
                return true;
            }
        }

        /// <summary>
        /// Sends open, request with argument 1, then configure, waiting on the shared event after
        /// each one. A timeout or zero status in the first two steps returns false without CleanUp.
        /// Problems with configure throw through WaitAndCheckResponse, which calls CleanUp first.
        /// oHandle is overwritten by each call and never read.
        /// </summary>
        public bool AudioManagerApplyElements(TextWriter output, int AudioConfigPath)
        {
            bool bSuccess = false;
            object oHandle;
            output.WriteLine("Opening the AudioManager.");
            m_LunaDevice.GetProtocol().AudioManagerOpen(out oHandle);            
            // WaitOne gives up after m_ResponseTimeout; any of the six Rsp handlers sets the same
            // event, so a reply to a different command also releases this wait.
            if (!m_ResponseEvent.WaitOne(m_ResponseTimeout))
            {
               return false;
            }
            // Status 0 means the open failed. The status field is read only after the event fired,
            // so it holds this reply's value or an earlier one.
            if (0 == m_AudioManagerOpenStatus)
            {
                output.WriteLine("ERROR: Failed to open the AudioManager.");
                return false;
            }
          
            output.WriteLine("Turning on the AudioManager.");
            m_LunaDevice.GetProtocol().AudioManagerRequest((byte)1, out oHandle);                                
            if (!m_ResponseEvent.WaitOne(m_ResponseTimeout))
            {
                return false;
            }
            if (0 == m_AudioManagerRequestStatus)
            {
                output.WriteLine("ERROR: Failed to turn on the AudioManager.");
                return false;
            }
            output.WriteLine("Starting the selected audio configuration.");            
            // Only 1, 2 and 3 configure anything. For any other value bSuccess stays false and the
            // configure check below throws.
            switch (AudioConfigPath)
            {
                case MIC1_TO_PHONE:
                    {                        
                        // The name carries an explicit NUL terminator. Gain slots 5 and 11 get
                        // MixerGain(1), which is 524288, and the other thirteen slots are 0.
                        bSuccess = m_LunaDevice.GetProtocol().AudioManagerConfigure
                            (
                            "MIC1 to Phone\0".ToCharArray(),
                            (byte)LibProtocolLib.CACAMAudioSourceType.Source_Mic1,
                            (byte)LibProtocolLib.CACAMAudioClipEntity.Entity_none,
                            (byte)LibProtocolLib.CACAMChannelOutBinding.ChannelOut_Phone,
                            "".ToCharArray(),
                            (byte)LibProtocolLib.CACAMAudioSourceType.Source_Mic1,
                            (byte)LibProtocolLib.CACAMAudioClipEntity.Entity_none,
                            (byte)LibProtocolLib.CACAMAudioClipEntity.Entity_none,
                            1,
                            0, 
                            8, //Content
                            1,
                            0,
                            2, //Stereo
                            new uint[15] { 
                                0, 0, 0, 0, 0,
                                (uint)MixerGain(0x0000000001),
                                0, 0, 0, 0, 0,
                                (uint)MixerGain(0x0000000001),
                                0, 0, 0 },
                            0,  //OBLE Out status.
                            out oHandle);
                        break;

                    }
                // Identical to the MIC1 path except that both source arguments are Source_Mic2.
                case MIC2_TO_PHONE:
                    {                        
                        bSuccess = m_LunaDevice.GetProtocol().AudioManagerConfigure(
                            "MIC2 to Phone\0".ToCharArray(),
                            (byte)LibProtocolLib.CACAMAudioSourceType.Source_Mic2,
                            (byte)LibProtocolLib.CACAMAudioClipEntity.Entity_none,
                            (byte)LibProtocolLib.CACAMChannelOutBinding.ChannelOut_Phone,
                            "".ToCharArray(),
                            (byte)LibProtocolLib.CACAMAudioSourceType.Source_Mic2,
                            (byte)LibProtocolLib.CACAMAudioClipEntity.Entity_none,
                            (byte)LibProtocolLib.CACAMAudioClipEntity.Entity_none,
                            1,
                            0,
                            8,
                            1,
                            0,
                            2,
                            new uint[15] { 
                                0, 0, 0, 0, 0,
                                (uint)MixerGain(0x0000000001),
                                0, 0, 0, 0, 0,
                                (uint)MixerGain(0x0000000001),
                                0, 0, 0 },
                            0,
                            out oHandle);
                        break;
                    }
                case JACK_TO_OBLE:
                        // This call's argument list differs from the MIC paths. The sixth argument
                        // is an entity rather than a source, the content position holds 10, and
                        // the final status argument is 1. Gain slots 0 and 6 get MixerGain(0.5),
                        // which is 262144, and all others are 0.
                        bSuccess = m_LunaDevice.GetProtocol().AudioManagerConfigure(
                            "JACK to OBLE\0".ToCharArray(),
                            (byte)LibProtocolLib.CACAMAudioSourceType.Source_Remote_Jack_Left,
                            (byte)LibProtocolLib.CACAMAudioClipEntity.Entity_none,
                            (byte)LibProtocolLib.CACAMChannelOutBinding.ChannelOut_OBLE,
                            "".ToCharArray(),
                            (byte)LibProtocolLib.CACAMAudioClipEntity.Entity_none,
                            (byte)LibProtocolLib.CACAMAudioClipEntity.Entity_none,
                            1,
                            0,
                            0,
                            10,
                            1,
                            0,
                            2,
                            new uint[] {
                                (uint)MixerGain(0.5), 0, 0, 0, 0,
                                0,
                                (uint)MixerGain(0.5), 0, 0, 0, 0,
                                0,
                                0, 0, 0 },
                            1,
                            out oHandle);                        
                        break;
            }                       
            // bSuccess here is the send result of the chosen configure call. On any failure this
            // throws instead of returning, so the method returns false only from the open and
            // request steps above.
            WaitAndCheckResponse("AudioManagerConfigure", bSuccess, ref m_AudioManagerConfigureStatus);                      
            return bSuccess;            
        }

        /// <summary>
        /// Hands the whole shutdown to CloseStateMachines and returns its result unchanged.
        /// </summary>
        public bool AudioManagerShutdown(TextWriter output)
        {            
            bool bSuccess = CloseStateMachines(output);
            return bSuccess;
        }       
    }
}
