using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Threading;

namespace Galmeria.Cosmos
{
    public partial class LunaDeveloper
    {
        private partial class LunaAudioConfiguration : IDeveloperAudioConfiguration
        {
            #region Member Variables
            /// <summary>
            /// Applies scripted Aurora, Bluetooth and AudioManager configurations. All commands
            /// share one response event, so only one command may be outstanding at a time. A
            /// response that arrives late leaves the event set and releases the next wait early.
            /// </summary>
            private LunaDevice m_Device = null;
            
            /// <summary>
            /// Defaults to an empty sink so status messages can be written before
            /// SetWriteStatusDelegate is called. Passing null there makes every later status write
            /// throw NullReferenceException.
            /// </summary>
            private WriteStatusDelegateType m_WriteStatus = null;

            // Status codes for all of the Audio Manager commands.
            private byte m_AudioManagerOpenStatus;
            private byte m_AudioManagerCloseStatus;
            private byte m_AudioManagerResetStatus;
            private byte m_AudioManagerStartStatus;
            private byte m_AudioManagerConfigureStatus;
            private byte m_AudioManagerRequestStatus;
                                                    
            // Status code for the aurora settings
            byte m_AuroraSettingStatus;
            
            // This shouldn't be set too low, tests showed good results with 2000 ms
            private const int m_ResponseTimeout = 2000;
            
            // Auto reset event for the responses to the audio manager commands
            private AutoResetEvent m_ResponseEvent = new AutoResetEvent(false);

            // Bluetooth device (write to bluetooth)
            private const byte BT_DEVICE = 0;

            // Text stream enum
            private const byte TEXTSTREAM_ENABLE_ENABLE_DISABLE = 0;
            private const byte TEXTSTREAM_ENABLE_ENABLE_ENABLE = 1;

            // Leftover location per read operation in to the DSP ..
            private byte[] m_aiRemainingReadData;
            
            // BT data writes have a Timeout
            private const int iMAX_BT_READ_TIMEOUT  = 500;
            private const int iMAX_BT_WRITE_TIMEOUT = 500;
            private const int iMAX_DSP_READ_TIMEOUT = 500;
            private const int iMAX_DSP_WRITE_TIMEOUT = 500;

            // How often shall we check the system state and how much time shall be between each check
            private const int NumberOfWaitForReadyRetries  = 10;
            /// <summary>
            /// With these values a full ready wait lasts up to 10 × 2000 ms = 20 s.
            /// </summary>
            private const int TimeBetweenRetries           = 2000;
            #endregion
            #region Constructor
            public LunaAudioConfiguration(LunaDevice device)
            {
                m_Device = device;

                m_WriteStatus = WriteStatusSink;
            }
            #endregion
            #region Private Methods
            /// <summary>
            /// Events function initialization
            /// This function should be called inside the public interface since it is an event sink
            /// </summary>
            private void Initialize()
            {
                // Response handlers are attached only between Initialize and CleanUp, and every
                // public entry point must pair the two. Each extra Initialize without CleanUp
                // makes every response run its handler once more.
                m_Device.GetProtocol().AudioManagerOpenRsp += AudioManagerOpenResponse;
                m_Device.GetProtocol().AudioManagerCloseRsp += AudioManagerCloseResponse;
                m_Device.GetProtocol().AudioManagerResetRsp += AudioManagerResetResponse;
                
                m_Device.GetProtocol().AudioManagerConfigureRsp += AudioManagerConfigureResponse;
                m_Device.GetProtocol().AudioManagerRequestRsp += AudioManagerRequestResponse;

                // All seven Aurora settings responses share one handler and one status field. That
                // status therefore belongs only to the most recent Aurora command.
                m_Device.GetProtocol().AuroraSettingsStartRsp += AuroraSettingsStatusResponse;
                m_Device.GetProtocol().AuroraSettingsStopRsp += AuroraSettingsStatusResponse;
                m_Device.GetProtocol().AuroraSettingsStartI2sLoopBackRsp += AuroraSettingsStatusResponse;
                m_Device.GetProtocol().AuroraSettingsStopI2sLoopBackRsp += AuroraSettingsStatusResponse;
                m_Device.GetProtocol().AuroraSettingsStartMICtoI2SRsp += AuroraSettingsStatusResponse;
                m_Device.GetProtocol().AuroraSettingsStopMICtoI2SRsp += AuroraSettingsStatusResponse;
                m_Device.GetProtocol().AuroraSettingsConfigureAudioSPIRsp += AuroraSettingsStatusResponse;
            }
            /// <summary>
            /// Events function removal
            /// This function should be called inside the public interface since it is an event sink
            /// </summary>
            private void CleanUp()
            {
                // Must mirror Initialize handler for handler, so that no subscription outlives the
                // public call.
                m_Device.GetProtocol().AudioManagerOpenRsp -= AudioManagerOpenResponse;
                m_Device.GetProtocol().AudioManagerCloseRsp -= AudioManagerCloseResponse;
                m_Device.GetProtocol().AudioManagerResetRsp -= AudioManagerResetResponse;
                
                m_Device.GetProtocol().AudioManagerConfigureRsp -= AudioManagerConfigureResponse;
                m_Device.GetProtocol().AudioManagerRequestRsp -= AudioManagerRequestResponse;

                m_Device.GetProtocol().AuroraSettingsStartRsp -= AuroraSettingsStatusResponse;
                m_Device.GetProtocol().AuroraSettingsStopRsp -= AuroraSettingsStatusResponse;
                m_Device.GetProtocol().AuroraSettingsStartI2sLoopBackRsp -= AuroraSettingsStatusResponse;
                m_Device.GetProtocol().AuroraSettingsStopI2sLoopBackRsp -= AuroraSettingsStatusResponse;
                m_Device.GetProtocol().AuroraSettingsStartMICtoI2SRsp -= AuroraSettingsStatusResponse;
                m_Device.GetProtocol().AuroraSettingsStopMICtoI2SRsp -= AuroraSettingsStatusResponse;
                m_Device.GetProtocol().AuroraSettingsConfigureAudioSPIRsp -= AuroraSettingsStatusResponse;
            }
            /// <summary>
            /// Subscriber for Write responses
            /// </summary>
            /// <param name="Message">String to be written</param>
            private void WriteStatusSink(string Message)
            {
            }
            /// <summary>
            /// Event for Open response
            /// </summary>
            /// <param name="Status">SUCCESS or FAILURE</param>
            /// <param name="handle"></param>
            private void AudioManagerOpenResponse(byte Status, object handle)
            {
                // The status is stored before Set so the waiting thread reads the new value once
                // it wakes. Every handler below keeps the same order.
                m_AudioManagerOpenStatus = Status;
                m_ResponseEvent.Set();
            }
            /// <summary>
            /// Event for Close response
            /// </summary>
            /// <param name="Status">SUCCESS or FAILURE</param>
            /// <param name="handle"></param>
            private void AudioManagerCloseResponse(byte Status, object handle)
            {
                m_AudioManagerCloseStatus = Status;
                m_ResponseEvent.Set();
            }
            /// <summary>
            /// Event for Reset response
            /// </summary>
            /// <param name="Status">SUCCESS or FAILURE</param>
            /// <param name="handle"></param>
            private void AudioManagerResetResponse(byte Status, object handle)
            {
                m_AudioManagerResetStatus = Status;
                m_ResponseEvent.Set();
            }
            /// <summary>
            /// Event for Start response
            /// </summary>
            /// <param name="Status">SUCCESS or FAILURE</param>
            /// <param name="handle"></param>
            private void AudioManagerStartResponse(byte Status, object handle)
            {
                m_AudioManagerStartStatus = Status;
                m_ResponseEvent.Set();
            }

            /// <summary>
            /// Event for configure response
            /// </summary>
            /// <param name="Status">SUCCESS or FAILURE</param>
            /// <param name="handle"></param>
            private void AudioManagerConfigureResponse(byte Status, object handle)
            {
                m_AudioManagerConfigureStatus = Status;
                m_ResponseEvent.Set();
            }
            /// <summary>
            /// Event for request response
            /// </summary>
            /// <param name="Status">ACK - SUCCESS or FAILURE</param>
            /// <param name="handle"></param>
            private void AudioManagerRequestResponse(byte Status, object handle)
            {
                m_AudioManagerRequestStatus = Status;
                m_ResponseEvent.Set();
            }
            /// <summary>
            /// Event for aurora settings commands response
            /// </summary>
            /// <param name="Status">Response ACK/NACK - Success or Failure</param>
            /// <param name="handle"></param>
            private void AuroraSettingsStatusResponse(byte Status, object handle)
            {
                m_AuroraSettingStatus = Status;
                m_ResponseEvent.Set();
            }
            /// <summary>
            /// Closes the BtControl state machine
            /// </summary>
            /// <returns></returns>
            public bool CloseInterfaces()
            {
                m_WriteStatus("Sending BtControl to the Close state.");
                byte SystemResponse;
                // Only SystemResponse is checked: 0 means failure and any other value success. The
                // return value of the call itself is not looked at.
                m_Device.GetProtocol().BtControlFSMClose(out SystemResponse);
                if (SystemResponse == 0)
                {
                    m_WriteStatus("Failed to Close BtControl.");
                    return false;
                }
                m_WriteStatus("BtControl closed successfully. USART interface is free now.");
                m_WriteStatus("Note: You are not able to receive Bt Notifications in Audio Manager anymore.");

                return true;
            }
            /// <summary>
            /// Reset Aurora and the DSP to the Reset state
            /// </summary>
            /// <returns></returns>
            public bool ResetAudioConfiguration()
            {
                // Subscribes before closing so that the close responses reach the handlers.
                // CleanUp runs even when closing fails.
                Initialize();
                
                bool bRes = CloseStateMachines();
                if (!bRes)
                    m_WriteStatus("Failed to close all the state machines.");
                
                CleanUp();

                return bRes;
            }
            /// <summary>
            /// Set audio manager configuration file as defined in prior sections. Lines beginning with “//” are ignored.
            /// Empty lines are also ignored. Any line that has not a valid format as defined above will cause the whole configuration to fail.
            /// Comments shall not been used in any embedded system.
            /// </summary>
            /// <param name="AudioConfiguration">configuration as described above</param>
            /// <returns></returns>
            public bool ApplyAudioConfiguration(CACConfig AudioConfiguration)
            {
                #region Initialize
                Initialize();
                #endregion
                // dynamic picks the AC_ApplyConfigElement overload from each element's runtime
                // type, CACAuroraConfig or CACBTConfig. An element of any other type throws
                // RuntimeBinderException.
                foreach (dynamic Config in AudioConfiguration.m_ConfigList)
                {
                    // The first failing element stops the run, and later elements are not applied.
                    if (!(bool)AC_ApplyConfigElement(Config))
                    {
                        CleanUp();
                        return false;
                    }
                }
                CleanUp();
                return true;
            }
            /// <summary>
            /// Call back for write messages
            /// </summary>
            /// <param name="WriteStatusDelegate"></param>
            public void SetWriteStatusDelegate(WriteStatusDelegateType WriteStatusDelegate)
            {
                m_WriteStatus = WriteStatusDelegate;
            }
            /// <summary>
            /// Execute a aurora configuration
            /// </summary>
            /// <param name="AuroraConfig">Configuration with actions e.g. start i2s loopback etc</param>
            /// <returns>returns true if successfull, otherwise false</returns>
            private bool AC_ApplyConfigElement(CACAuroraConfig AuroraConfig)
            {
                object handle;

                // Every Aurora action runs inside one start/stop settings session.
                if (!m_Device.GetProtocol().AuroraSettingsStart(out handle))
                {
                    m_WriteStatus("Com error");
                    return false;
                }

                // Wait for a response
                if (m_ResponseEvent.WaitOne(m_ResponseTimeout) == false) return false;
                // A status of 0 is failure. Any other value counts as success.
                if (m_AuroraSettingStatus == 0)
                {
                    m_WriteStatus("ERROR: Failed to start the aurora.");
                    return false;
                }

                bool bRes = true;
                // Actions are dispatched on their runtime type. The loop stops at the first
                // failing action, but the session is still stopped below.
                foreach (dynamic AuroraAction in AuroraConfig.m_AuroraActions)
                {
                    bRes = (bool)AC_ExecuteAuroraAction(AuroraAction);
                    if (!bRes)
                        break;
                }

                // Stop runs whether or not the actions succeeded. A stop failure returns false;
                // otherwise the result of the actions is returned.
                if (!m_Device.GetProtocol().AuroraSettingsStop(out handle))
                {
                    m_WriteStatus("Com error");
                    return false;
                }

                // Wait for a response
                if (m_ResponseEvent.WaitOne(m_ResponseTimeout) == false) return false;
                if (m_AuroraSettingStatus == 0)
                {
                    m_WriteStatus("ERROR: Failed to stop the aurora.");
                    return false;
                }
                return bRes;
            }
            /// <summary>
            /// Execute a aurora configuration
            /// </summary>
            /// <param name="StartConf">start configuration as described above</param>
            /// <returns>returns true if successfull, otherwise false</returns>
            private bool AC_ExecuteAuroraAction(CACAuroraStartI2sLoopback StartConf)
            {
                object handle;
                byte I2sWidth = 0;

                // Accepts either the bare number or the _BITS form. An unrecognised string sends
                // 0, which is none of the mapped codes 1..5.
                switch(StartConf.I2sWidth)
                {
                    case "12":
                    case "12_BITS":
                        I2sWidth = 1;
                        break;
                    case "16":
                    case "16_BITS":
                        I2sWidth = 2;
                        break;
                    case "20":
                    case "20_BITS":
                        I2sWidth = 3;
                        break;
                    case "24":
                    case "24_BITS":
                        I2sWidth = 4;
                        break;
                    case "32":
                    case "32_BITS":
                        I2sWidth = 5;
                        break;
                }
                if (!m_Device.GetProtocol().AuroraSettingsStartI2sLoopBack(I2sWidth, out handle))
                {
                      m_WriteStatus("Com error");
                    return false;
                }

                // Wait for a response
                if (m_ResponseEvent.WaitOne(m_ResponseTimeout) == false) return false;
                if (m_AuroraSettingStatus == 0)
                {
                    m_WriteStatus("ERROR: Failed to start Aurora loopback.");
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Execute a aurora configuration
            /// </summary>
            /// <param name="StopConf">stop configuration</param>
            /// <returns>returns true if successfull, otherwise false</returns>
            private bool AC_ExecuteAuroraAction(CACAuroraStopI2sLoopback StopConf)
            {
                object handle;
                if (!m_Device.GetProtocol().AuroraSettingsStopI2sLoopBack(out handle))
                {
                    m_WriteStatus("Com error");
                    return false;
                }

                // Wait for a response
                if (m_ResponseEvent.WaitOne(m_ResponseTimeout) == false) return false;
                if (m_AuroraSettingStatus == 0)
                {
                    m_WriteStatus("ERROR: Failed to stop Aurora loopback.");
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Execute a aurora configuration
            /// </summary>
            /// <param name="MicConf">start configuration</param>
            /// <returns>returns true if successfull, otherwise false</returns>
            private bool AC_ExecuteAuroraAction(CACAuroraStartMicToI2s MicConf)
            {
                object handle;
                byte I2sWidth = 0;
                byte I2sRate = 0;
                byte MicChannel = 0;
                byte Offset = 0;

                // Here the codes start at 0, so an unrecognised width sends the same code as 16
                // bits. In the same way, an unknown rate is sent like 8 kHz and an unknown channel
                // like MIC1.
                switch(MicConf.I2sWidth)
                {
                    case "16":
                    case "16_BITS":
                        I2sWidth = 0;
                        break;
                    case "24":
                    case "24_BITS":
                        I2sWidth = 1;
                        break;
                    case "32":
                    case "32_BITS":
                        I2sWidth = 2;
                        break;
                }

                switch(MicConf.I2sSampleRate)
                {
                    case "8":
                    case "8_KHZ":
                        I2sRate = 0;
                        break;
                    case "16":
                    case "16_KHZ":
                        I2sRate = 1;
                        break;
                    case "32":
                    case "32_KHZ":
                        I2sRate = 2;
                        break;
                    // The 44.1 kHz rate must be written as "44.1" or "44_1_KHZ". "44" alone
                    // matches nothing.
                    case "44.1":
                    case "44_1_KHZ":
                        I2sRate = 3;
                        break;
                    case "48":
                    case "48_KHZ":
                        I2sRate = 4;
                        break;
                }

                switch(MicConf.MicChannel)
                {
                    case "1":
                    case "MIC1":
                        MicChannel = 0;
                        break;
                    case "2":
                    case "MIC2":
                        MicChannel = 1;
                        break;
                }

                // The offset must fit in a byte. Convert.ToByte throws for text that is out of
                // range or not numeric, and the exception leaves this method.
                Offset = Convert.ToByte(MicConf.I2sOffset);

                if (!m_Device.GetProtocol().AuroraSettingsStartMICtoI2S(I2sWidth, I2sRate, Offset, MicChannel, out handle))
                {
                    m_WriteStatus("Com error");
                    return false;
                }
                // Wait for a response
                if (m_ResponseEvent.WaitOne(m_ResponseTimeout) == false) return false;
                if (m_AuroraSettingStatus == 0)
                {
                    m_WriteStatus("ERROR: Failed to start mic to I2s");
                    return false;
                }

                return true;
            }
            /// <summary>
            /// Execute a aurora configuration
            /// </summary>
            /// <param name="StopMicConf">stop configuration</param>
            /// <returns>returns true if successfull, otherwise false</returns>
            private bool AC_ExecuteAuroraAction(CACAuroraStopMicToI2s StopMicConf)
            {
                object handle;
                if (!m_Device.GetProtocol().AuroraSettingsStopMICtoI2S(out handle))
                {
                    m_WriteStatus("Com error");
                    return false;
                }
                // Wait for a response
                if (m_ResponseEvent.WaitOne(m_ResponseTimeout) == false) return false;
                if (m_AuroraSettingStatus == 0)
                {
                    m_WriteStatus("ERROR: Failed to stop mic to I2S.");
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Execute a aurora configuration
            /// </summary>
            /// <param name="SpiConf">audio spi configuration</param>
            /// <returns>returns true if successfull, otherwise false</returns>
            private bool AC_ExecuteAuroraAction(CACAuroraConfigAudioSpi SpiConf)
            {
                object handle;
                byte MicConfig = 0;
                byte OutputDriver = 0;
                UInt32 HWGain;
                byte[] FixGain;

                // An unknown microphone or driver string sends 0, the same code as NONE.
                switch (SpiConf.MicConfig)
                {
                    case "NONE":
                        MicConfig = 0;
                        break;
                    case "FRONT_MIC":
                        MicConfig = 1;
                        break;
                    case "REAR_MIC":
                        MicConfig = 2;
                        break;
                    case "BOTH_MICS":
                        MicConfig = 3;
                        break;
                    case "TELECOIL":
                        MicConfig = 4;
                        break;
                    case "DAI":
                        MicConfig = 5;
                        break;
                }

                switch (SpiConf.OutputDriver)
                {
                    case "NONE":
                        OutputDriver = 0;
                        break;
                    case "STANDARD":
                        OutputDriver = 1;
                        break;
                    case "LOW_POWER":
                        OutputDriver = 2;
                        break;
                }

                // Convert.ToUInt32 throws for negative or non-numeric gain text.
                HWGain = Convert.ToUInt32(SpiConf.Gain);

                FixGain = new byte[3];
                for (int iBytes = 0; iBytes < 3; iBytes++)
                {
                    FixGain[iBytes] = (byte)((UInt32)0xFF & (HWGain >> 8 * (2 - iBytes)));
                }

                if (!m_Device.GetProtocol().AuroraSettingsConfigureAudioSPI(MicConfig, OutputDriver, FixGain, out handle))
                {
                    m_WriteStatus("Com error");
                    return false;
                }

                // Wait for a response
                if (m_ResponseEvent.WaitOne(m_ResponseTimeout) == false) return false;
                if (m_AuroraSettingStatus == 0)
                {
                    m_WriteStatus("ERROR: Failed to configure audio Spi.");
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Enables/Disables a text stream setting
            /// </summary>
            /// <param name="iDevice">Which device has to be encoded into the textstream (Bluetooth or DSP)</param>
            /// <param name="sCmd">Setting which has to be set (e.g. Command)</param>
            /// <param name="sNewLineChars">Which textstream - setup do we do (specify ownto	line characters e.g. \r\n)</param>
            /// <param name="iResponseLines">How many lines of responses are expected before this command will be finished</param>
            /// <param name="iWriteTimeOut">TimeOut asset if we cannot write the requested data in a specified number of ms - connection lost</param>
            /// <param name="iReadTimeOut ">How long shall we wait for the response</param>
            /// <returns>true if everything works fine</returns>
            private bool AC_SendTextStreamCommand(byte iDevice, string sCmd, string sNewLineChars,
                ushort iResponseLines, int iWriteTimeOut, int iReadTimeOut)
            {
                // Read Response
                string sCmdReply;

                // Write the command
                if (!AC_TextStreamWrite(iDevice, sCmd + sNewLineChars, iWriteTimeOut))
                    return false;

                // Wait for the response lines
                while (iResponseLines-- > 0)
                {
                    // Read a single response line
                    if (!AC_TextStreamReadLine(iDevice, out sCmdReply, iReadTimeOut))
                    {
                        // Reply lines are read and discarded, so only their count matters. With
                        // iResponseLines at 0 the command is written and nothing is read.
                        m_WriteStatus("Failed to read a command response!");
                        return false;
                    }
                }

                // Return success
                return true;
            }

            /// <summary>
            /// Write text data to either bluetooth or dsp
            /// Note only one device can be active at the time!!!
            /// </summary>
            /// <param name="iDevice">Which device (see BT_DEVICE_TYPE)</param>
            /// <param name="Data">What we want to write</param>
            /// <param name="iWriteTimeOut">Abort the write command if timeout occurs</param>
            /// <returns>false if someting went wrong</returns>
            private bool AC_TextStreamWrite(byte iDevice, string Data, int iWriteTimeOut)
            {
                // Send the Text Stream Write Command
                ushort written = 0;
                int total      = 0;
                byte status;

                // Each char becomes one byte. Convert.ToByte throws OverflowException for any char
                // above 255, so commands must stay within 8-bit characters.
                byte[] aiStreamWriteData = Data.ToCharArray().Select(c => Convert.ToByte(c)).ToArray();
                
                // The timer counts from here. The loop retries partial writes until every byte is
                // out or the timeout elapses.
                OneShotTimer TimeOut = new OneShotTimer(iWriteTimeOut);
                TimeOut.Start();

                // Do a loop write write all the data or a if a write error occurs
                while ((total < Data.Length) && (TimeOut.m_bElapsed==false))
                {
                    // Write the data to the Textstream	of either Bluetooth/DSP
                    bool bRes = m_Device.GetProtocol().TextStreamWrite(iDevice, aiStreamWriteData.Skip(total).ToArray(), (ushort)(Data.Length - total), out written, out status);
                    
                    // We write a complete array
                    total += written;

                    // Something was wrong..
                    if (!bRes) return false;

                    // Delay only if the first package couldn't be transmitted
                    if (total < Data.Length)
                    {
                        // A 1 ms pause before the rest of a partial write is tried again.
                        Thread.Sleep(1);
                    }
                }

                // Not everything could be written..
                if (total < Data.Length)
                {
                    // The timeout elapsed with bytes still unsent.
                    return false;
                }

                return true;
            }
            /// <summary>
            /// Read data from DSP
            /// Reads a line from DSP via Textstream Read
            /// 1) Reads the Textstream until all data has been read
            /// 2) Will read until a line feed has been found or if the Data.Length has been exceeded
            /// Note only the DSP supports this write command!!!
            /// </summary>
            /// <param name="iDevice">Devie which we want to talk to (only DSP supported)</param>
            /// <param name="Data">Data read from the device</param>
            /// <param name="iReadTimeOut ">ReadTimeout in ms</param>
            /// <returns></returns>
            private bool AC_TextStreamReadLine(byte iDevice, out string Data, int iReadTimeOut)
            {
                ushort read  = 0;
                // Blocks are at most 64 bytes, the text stream read limit.
                byte[] aiStreamReadData = new byte[64];

                // Store all read data
                StringBuilder CompleteData = new StringBuilder();

                byte status;
                bool bDone = false;

                // How much shall we read - by default TextStream is capable to read max 64 bytes at a time
                ushort ToRead;

                // Start Timer
                OneShotTimer TimeOut = new OneShotTimer(iReadTimeOut);
               
                TimeOut.Start();

                // Bytes after the delimiter are kept in m_aiRemainingReadData for the next call.
                // That buffer belongs to the instance, so BT and DSP reads through it share the
                // same leftover data.
                while (!bDone && (TimeOut.m_bElapsed == false))
                {
                    byte[] aiPreviousData = null;
                    // Copy the previous remaining data back to our read bundle
                    if (m_aiRemainingReadData != null)
                    {
                        // Keep previous remaining data for the read block
                        aiPreviousData = m_aiRemainingReadData;

                        // Calculate what is left
                        ToRead = (ushort)(64 - m_aiRemainingReadData.Length);
                        // Leftover bytes reduce the next request, e.g. 10 leftover bytes leave
                        // room to ask for 54 more.
                        m_aiRemainingReadData = null;
                    }
                    else
                    {
                        ToRead = 64;
                    }

                    if (!m_Device.GetProtocol().TextStreamRead(iDevice, ToRead, out aiStreamReadData, out read, out status))
                    {
                        // A failed read still hands back the text gathered so far.
                        Data = CompleteData.ToString();
                        return false;
                    }
                    // Put the previous remaining data in front of the new data
                    if (aiPreviousData != null)
                    {
                        aiStreamReadData = aiPreviousData.Concat(aiStreamReadData.Take(read)).ToArray();
                        read = (ushort)aiStreamReadData.Length;
                    }
                    // Did we read the whole block..
                    bDone = aiStreamReadData.Take(read).Contains((byte)NumberOfWaitForReadyRetries);
                    // Without a delimiter, the whole block is kept and reading continues after a 1
                    // ms pause.
                    if (!bDone)
                    {
                        // If not just copy all read data
                        CompleteData.Append(Encoding.ASCII.GetString(aiStreamReadData.Take(read).ToArray()));
                        Thread.Sleep(1);
                    }
                    else
                    {
                        // Get found position
                        int iIndex = Array.IndexOf(aiStreamReadData, (byte)NumberOfWaitForReadyRetries);

                        // Copy it to our block
                        CompleteData.Append(Encoding.ASCII.GetString(aiStreamReadData.Take(iIndex+1).ToArray()));

                        // Copy the remaining data after the line feed to our left over array for the next round
                        m_aiRemainingReadData = aiStreamReadData.Skip(iIndex + 1).ToArray();
                    }
                }
                Data = CompleteData.ToString();

                // Returns true only if the delimiter was found before the timeout. On false, Data
                // still holds any partial text.
                if (bDone == true && TimeOut.m_bElapsed==false)
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Adds a delay to the configurator
            /// </summary>
            /// <param name="TimeString">Time in ms</param>
            /// <returns></returns>
            private bool AC_Wait(string TimeString)
            {
                int Time;
                // Parse the wait time...
                if (!Int32.TryParse(TimeString, out Time))
                {
                    m_WriteStatus("The <WAIT> time value is not an integer!");
                    return false;
                }
                // Thread.Sleep(-1) waits forever and other negative values throw
                // ArgumentOutOfRangeException, so the wait text should be 0 or positive.
                Thread.Sleep(Time);
                return true;
            }
            /// <summary>
            /// Executes a BT command
            /// </summary>
            /// <param name="BTCommand">Bluetooth command</param>
            /// <returns></returns>
            private bool AC_ExecuteBTCommand(CACBTCommand BTCommand)
            {
                // Every BT command is terminated with CR LF.
                if (!AC_SendTextStreamCommand(BT_DEVICE, BTCommand.Command, "\r\n", BTCommand.ResponseLines, iMAX_BT_READ_TIMEOUT, iMAX_BT_WRITE_TIMEOUT))
                {
                    m_WriteStatus("BT Command failed: " + BTCommand);
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Execute a waiting command
            /// </summary>
            /// <param name="BTWait">waiting times</param>
            /// <returns>returns true if successfull, otherwise false</returns>
            private bool AC_ExecuteBTCommand(CACBTWait BTWait)
            {
                return AC_Wait(BTWait.Time);
            }
            /// <summary>
            /// Applies the bluetooth configuration
            /// </summary>
            /// <param name="BTConfig">BT configuration</param>
            /// <returns>true if successful</returns>
            private bool AC_ApplyConfigElement(CACBTConfig BTConfig)
            {
                // Sends 1 and then 0, 10 ms apart, then waits 1000 ms before the text stream is
                // enabled. The return values of these calls are not checked.
                m_Device.GetProtocol().ServiceBluecoreReset(1);
                Thread.Sleep(10);
                m_Device.GetProtocol().ServiceBluecoreReset(0);
                Thread.Sleep(1000);
                byte status;
                #region Enable Stream
                // Into the command mode
                if (!(m_Device.GetProtocol().TextStreamEnable(BT_DEVICE, TEXTSTREAM_ENABLE_ENABLE_ENABLE, out status)))
                {
                    m_WriteStatus("Could not write BT Commands since a DSP Textstream enable call failed!");
                    return false;
                }
                #endregion
                // Each command is dispatched on its runtime type: a CACBTCommand is sent and a
                // CACBTWait sleeps.
                foreach (dynamic Command in BTConfig.m_BTCommandList)
                {
                    if (!(bool)AC_ExecuteBTCommand(Command))
                        return false;
                }
                #region Disable Stream
                // The stream is disabled only after every command succeeded.
                if (!(m_Device.GetProtocol().TextStreamEnable(BT_DEVICE, TEXTSTREAM_ENABLE_ENABLE_DISABLE, out status)))
                {
                    m_WriteStatus("Could not write BT Commands since a BT Textstream disable call failed!");
                    return false;
                }
                #endregion
                return true;
            }
            /// <summary>
            /// Shape of the status query used by the ready wait.
            /// </summary>
            private delegate bool IsReadyCommandDelegate(out byte Status);
            /// <summary>
            /// Wait for specified time periode for the status
            /// </summary>
            /// <param name="IsReadyCommand">delegate to command for querying the status</param>
            /// <param name="NumberOfRetries">how often shall we retry</param>
            /// <param name="WaitingTimeBetweenRetries">wait between retries</param>
            /// <returns>true if successfull, otherwise false</returns>
            private bool AC_ApplyConfig_WaitForReady(IsReadyCommandDelegate IsReadyCommand,
                int NumberOfRetries, int WaitingTimeBetweenRetries)
            {
                byte Status;
                // Only a status of exactly 1 counts as ready, and the query's return value is
                // ignored. The worst case is NumberOfRetries × WaitingTimeBetweenRetries, e.g. 10
                // × 2000 ms = 20 s.
                for (int iTryCount = 0; iTryCount < NumberOfRetries; iTryCount++)
                {
                    m_WriteStatus("Waiting round: " + iTryCount + @"/" + NumberOfRetries);
                    IsReadyCommand(out Status);
                    if (Status == 1) //Device is in run mode
                    {
                        m_WriteStatus("Ready!");
                        return true;
                    }
                    Thread.Sleep(WaitingTimeBetweenRetries);
                }
                m_WriteStatus("Not ready in time!");
                return false;
            }
            /// <summary>
            /// Execute a configuration of the AudioManager
            /// </summary>
            /// <param name="Configuration">Configuration as described above</param>
            /// <returns>true if successfull, otherwise false</returns>
            private bool AC_ExecuteAMAction(CACAMConfigure Configuration)
            {
                object handle;
                LunaAudioConfigurationData ConfigLuna = new LunaAudioConfigurationData();
                // Configure actions only fill ConfigLuna, each dispatched on its runtime type.
                // Nothing is sent until all of them have succeeded.
                foreach (dynamic Action in (List<object>)Configuration.AMConfigurationData)
                {
                    if (!(bool)AC_ExecuteAMConfigureAction(Action, ref ConfigLuna))
                    {
                        return false;
                    }
                }

                // Both strings are sent with a terminating NUL. An empty name goes out as the NUL
                // alone.
                char[] aiCommand = (ConfigLuna.m_sName+'\0').ToCharArray();
                // This is a comma seperated optional string. E.g. R0U0=POW,R1UO=AUDIO
                char[] aiRouteReq = (ConfigLuna.m_ROUTEREQPAR + '\0').ToCharArray();

                m_Device.GetProtocol().AudioManagerConfigure(aiCommand,
                    (byte)ConfigLuna.m_I2SConfig,
                    (byte)ConfigLuna.m_BCI2SIn,
                    (byte)ConfigLuna.m_BCI2SOut,
                    aiRouteReq,
                    (byte)ConfigLuna.m_AuroraMicConfig,
                    (byte)ConfigLuna.m_AuroraTelecoilConfig,
                    (byte)ConfigLuna.m_bAuroraOBLEOut,
                    (byte)ConfigLuna.m_bAuroraI2SOut,
                    (byte)ConfigLuna.m_bAuroraDDCOut,
                    (byte)ConfigLuna.m_AuroraOBLEContent,
                    (byte)ConfigLuna.m_AuroraOBLECodec,
                    (byte)ConfigLuna.m_AuroraOBLERate,
                    (byte)ConfigLuna.m_AuroraOBLEChannels,
                    ConfigLuna.m_iAuroraMixerGains,
                    (byte)ConfigLuna.m_SampleRateConversionMode,
                    out handle);

                // The configure response gets ten times the normal timeout: 10 × 2000 ms = 20 s.
                if (!m_ResponseEvent.WaitOne(m_ResponseTimeout*10))
                {
                    m_WriteStatus("ERROR: The configure command timed out.");
                    return false;
                }
                // A status of 0 is failure. Any other value is success.
                if (m_AudioManagerConfigureStatus == 0)
                {
                    m_WriteStatus("ERROR: Failed to configure the AudioManager.");
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Data container which matches the commands for the AudioManager command
            /// </summary>
            public class LunaAudioConfigurationData
            {
                /// <summary>
                /// Fields that no action sets keep these defaults. Enum fields without an
                /// initializer stay at their zero value.
                /// </summary>
                public string m_sName = "";
                public CACAMI2SConfig.EI2SConfig m_I2SConfig;
                public CACAMBCI2SInConfig.EBCI2SInConfig m_BCI2SIn;
                public CACAMBCI2SOutConfig.EBCI2SOutConfig m_BCI2SOut;
                public string m_ROUTEREQPAR = "";
                public CACAMMicConfig.EMicConfig m_AuroraMicConfig;
                public CACAMTelecoilConfig.ETelecoilConfig m_AuroraTelecoilConfig;
                public CACAMOBLEOut.EOBLEOutputStatus m_bAuroraOBLEOut;
                public CACAMI2SOut.EI2SOutputStatus m_bAuroraI2SOut;
                public CACAMDDCOut.EDDCOutputStatus m_bAuroraDDCOut;
                public CACAMOBLEContent.EOBLEContent m_AuroraOBLEContent = CACAMOBLEContent.EOBLEContent.BASIC_AUDIO;
                public CACAMOBLECodec.EOBLECodec m_AuroraOBLECodec = CACAMOBLECodec.EOBLECodec.ULAW;
                public CACAMOBLERate.EOBLERate m_AuroraOBLERate;
                public CACAMOBLEChannels.EOBLEChannels m_AuroraOBLEChannels = CACAMOBLEChannels.EOBLEChannels.STEREO;
                /// <summary>
                /// 15 gains = 3 outputs × 5 gains, stored output by output.
                /// </summary>
                public uint[] m_iAuroraMixerGains = new uint[15];
                public CACAMSRateConvMode.ESRateConvMode m_SampleRateConversionMode =
                    CACAMSRateConvMode.ESRateConvMode.SMALL_ROOM_CODECS_ONLY;
            }
            /// <summary>
            /// Configuration for the I2S
            /// </summary>
            /// <param name="I2SConfig">configuration</param>
            /// <param name="Configuration">stored configuration</param>
            /// <returns>true if successfull, otherwise false </returns>
            private bool AC_ExecuteAMConfigureAction(CACAMI2SConfig I2SConfig, ref LunaAudioConfigurationData Configuration)
            {
                Configuration.m_I2SConfig = I2SConfig.I2SConfig;
                return true;
            }
            /// <summary>
            /// Configuration BC I2S in
            /// </summary>
            /// <param name="BCI2SInConfig">configuration</param>
            /// <param name="Configuration">stored configuration</param>
            /// <returns>true if successfull, otherwise false</returns>
            private bool AC_ExecuteAMConfigureAction(CACAMBCI2SInConfig BCI2SInConfig, 
                ref LunaAudioConfigurationData Configuration)
            {
                Configuration.m_BCI2SIn = BCI2SInConfig.BCI2SInConfig;
                return true;
            }
            /// <summary>
            /// Configuration BC I2S out
            /// </summary>
            /// <param name="BCI2SOutConfig">configuration</param>
            /// <param name="Configuration">stored configuration</param>
            /// <returns>true if successfull, otherwise false</returns>
            private bool AC_ExecuteAMConfigureAction(CACAMBCI2SOutConfig BCI2SOutConfig,
                ref LunaAudioConfigurationData Configuration)
            {
                Configuration.m_BCI2SOut = BCI2SOutConfig.BCI2SOutConfig;
                // The route request string comes only with the BC I2S out action. Without that
                // action it stays empty.
                Configuration.m_ROUTEREQPAR = BCI2SOutConfig.ROUTEREQPAR;
                return true;
            }
            /// <summary>
            /// Configuration Microphone
            /// </summary>
            /// <param name="MicConfig">configuration</param>
            /// <param name="Configuration">stored configuration</param>
            /// <returns>true if successfull, otherwise false</returns>
            private bool AC_ExecuteAMConfigureAction(CACAMMicConfig MicConfig,
                ref LunaAudioConfigurationData Configuration)
            {
                Configuration.m_AuroraMicConfig = MicConfig.MicConfig;
                return true;
            }
            private bool AC_ExecuteAMConfigureAction(CACAMTelecoilConfig TelecoilConfig,
                ref LunaAudioConfigurationData Configuration)
            {
                Configuration.m_AuroraTelecoilConfig = TelecoilConfig.TelecoilConfig;
                return true;
            }
            private bool AC_ExecuteAMConfigureAction(CACAMOBLEOut OBLEOut,
                ref LunaAudioConfigurationData Configuration)
            {
                Configuration.m_bAuroraOBLEOut = OBLEOut.OBLEOut;
                return true;
            }
            private bool AC_ExecuteAMConfigureAction(CACAMI2SOut I2SOut,
                ref LunaAudioConfigurationData Configuration)
            {
                Configuration.m_bAuroraI2SOut = I2SOut.I2SOut;
                return true;
            }
            private bool AC_ExecuteAMConfigureAction(CACAMDDCOut DDCOut,
                ref LunaAudioConfigurationData Configuration)
            {
                Configuration.m_bAuroraDDCOut = DDCOut.DDCOut;
                return true;
            }
            private bool AC_ExecuteAMConfigureAction(CACAMOBLEContent Content,
                ref LunaAudioConfigurationData Configuration)
            {
                Configuration.m_AuroraOBLEContent = Content.OBLEContent;
                return true;
            }
            private bool AC_ExecuteAMConfigureAction(CACAMOBLECodec Codec,
                ref LunaAudioConfigurationData Configuration)
            {
                Configuration.m_AuroraOBLECodec = Codec.OBLECodec;
                return true;
            }
            private bool AC_ExecuteAMConfigureAction(CACAMOBLERate Rate,
                ref LunaAudioConfigurationData Configuration)
            {
                Configuration.m_AuroraOBLERate = Rate.OBLERate;
                return true;
            }
            private bool AC_ExecuteAMConfigureAction(CACAMOBLEChannels Channels,
                ref LunaAudioConfigurationData Configuration)
            {
                Configuration.m_AuroraOBLEChannels = Channels.OBLEChannels;
                return true;
            }
            private bool AC_ExecuteAMConfigureAction(CACAMMixer Mixer,
                ref LunaAudioConfigurationData Configuration)
            {
                // Mixer elements are dispatched on their runtime type as well. The first failing
                // element fails the whole configure action.
                foreach (dynamic Action in (List<object>)Mixer.MixerElements)
                {
                    if (!(bool)AC_ExecuteAMMixerAction(Action, ref Configuration))
                    {
                        return false;
                    }
                }
                return true;
            }
            private bool AC_ExecuteAMMixerAction(CACAMMixerGains Gains,
                ref LunaAudioConfigurationData Configuration)
            {
                // Only outputs 0..2 are accepted, with at most 5 gains per output.
                if (Gains.output > 2)
                {
                    return false;
                }
                if (Gains.gains.Length > 5)
                {
                    return false;
                }

                // For example, output 2 writes from index 10 and fills at most indices 10..14.
                // Fewer than 5 gains leave the rest of that output's slots unchanged.
                int iStartIndex = ((int)Gains.output) * 5;
                Array.Copy(Gains.GetFixpointGains(), 0, Configuration.m_iAuroraMixerGains, iStartIndex, Gains.gains.Length);
                return true;
            }
            private bool AC_ExecuteAMConfigureAction(CACAMSRateConvMode SRateConvMode,
                ref LunaAudioConfigurationData Configuration)
            {
                Configuration.m_SampleRateConversionMode = SRateConvMode.SRateConvMode;
                return true;
            }
            private bool AC_ExecuteAMAction(CACAMWait Wait)
            {
                int Time;
                // Unlike AC_Wait, a bad time string fails here without a status message.
                if (!Int32.TryParse(Wait.Time, out Time))
                {
                    return false;
                }
                Thread.Sleep(Time);
                return true;
            }
            #endregion
        }

    }
}
