using System;
using System.Collections.Generic;
using Galmeria.Cosmos;

namespace Galmeria.Cosmos
{
    #region OlympusProtocol class
    //-----------------------------------------------------------------------------------------------
    // OlympusProtocol class
    //-----------------------------------------------------------------------------------------------
    public partial class OlympusProtocol : NautilusProtocol
    {
        /// <summary>
        /// The public method to call the AuroraConnection_LinksBLE_SystemModeChange command
        /// </summary>
        /// <param name="Mode">Shall contain the requested PIF2 system mode.
/// </param> 
/// <param name="Status">Shall contain ENR_STATUS_OK (0x00) - The command has been accepted and the requested PIF2 system mode change. The status command must be checked to ensure the new system mode has been reached.ENR_STATUS_NOT_READY (0x03) - This command is not valid in the current PIF2 system mode.ENR_STATUS_HARDWARE_ERROR (0x04) - Error writing system mode to EEPROM, or error changing PIF2 system mode.
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraConnectionLinksBLESystemModeChange(byte Mode, out byte Status)
        {
            // Every out value is set before the first return, as C# requires. A caller that gets
            // false sees Status as 0, so 0 here does not mean ENR_STATUS_OK was received.
            Status = 0;
            // The same opcode array both frames the request and is handed to SendAndReceive, so
            // the reply can be matched to this command.
            byte[] opCode = Opcodes_AuroraConnectionLinksBLESystemModeChange;
            // The reply is exactly one status byte.
            int retLen = 1;

            // The frame starts with the opcode; the single Mode byte follows it.
            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Mode);

            ByteStream retBytes;
            // False here means the exchange itself failed. Status stays at its default of 0.
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            // A reply shorter than expected makes GetByte throw. That exception is turned into a
            // false return rather than passed to the caller.
            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            // True only means a status byte arrived. The caller must still check Status, and then
            // poll the chip status to confirm the new system mode was reached.
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraConnection_HI_SendBasicControlCommand command
        /// </summary>
        /// <param name="CommandID">The Command ID for the basic control command, see Command ID Values for more details.
/// </param> 
/// <param name="CommandParameter">Parameter for the basic control command, see Command ID Values for more details.
/// </param> 
/// <param name="Status">Shall contain ENR_STATUS_OK (0x00) - The command was successfully received and passed to the PIF2  
/// ENR_STATUS_HARDWARE_ERROR (0x04) - Error passing the command to the PIF2ENR_STATUS_UNRECOGNISED_PARAMETER (0x06) - The Command ID parameter not recognized.ENR_STATUS_NO_RESOURCES (0x07) - All internal buffers are full, data not sent
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraConnectionHISendBasicControlCommand(byte CommandID, byte CommandParameter, out byte Status)
        {
            // Status defaults to 0 so that it is assigned on every early return.
            Status = 0;
            byte[] opCode = Opcodes_AuroraConnectionHISendBasicControlCommand;
            // The reply is exactly one status byte, even when the command ID is rejected (status
            // 0x06).
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            // The order on the wire is CommandID and then CommandParameter. Swapping these two
            // lines changes the meaning of the command.
            sendBytes.Put(CommandID);
            sendBytes.Put(CommandParameter);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            // True means only that a status byte was read. Status 0x07 (buffers full) means the
            // command was not sent and may need retrying.
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraConnection_Info_AuroraFWVersion command
        /// </summary>
/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraConnectionInfoAuroraFWVersion(out object handle)
        {
            // This command has no payload; the frame is the opcode alone.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraConnectionInfoAuroraFWVersion);

            // Send does not wait for a reply. The version arrives later and is tracked through the
            // returned handle.
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraConnection_DebugOutput command
        /// </summary>
        /// <param name="Enable">Enable (1) or disable (0) the HID output of debug messages.
/// </param> 

/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraConnectionDebugOutput(byte Enable)
        {
            // This command expects no reply bytes, so there is no status to parse.
            byte[] opCode = Opcodes_AuroraConnectionDebugOutput;
            int retLen = 0;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Enable);

            ByteStream retBytes;
            // With a reply length of 0, success depends only on the exchange completing.
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraAudio_Info_Version command
        /// </summary>
        /// <param name="Version">Version number of the interface
/// </param> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioInfoVersion(byte Version, out object handle)
        {
            // This is a send-only request. Any response is matched later through the handle.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioInfoVersion);
            // The caller's interface version travels as a single byte after the opcode.
            sendBytes.Put(Version);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraAudio_Info_Compatibility command
        /// </summary>
        /// <param name="Version">Version required for backward compatibility with some older firmware 
/// versions
/// </param> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioInfoCompatibility(byte Version, out object handle)
        {
            // This is a send-only request. The compatibility answer comes back asynchronously
            // through the handle.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioInfoCompatibility);
            sendBytes.Put(Version);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraAudio_Audio_Reset command
        /// </summary>
/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioAudioReset(out object handle)
        {
            // A bare opcode with no parameters. It resets the audio engine and does not wait for
            // completion.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioAudioReset);

            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// One of the three commands to configure the audio engine. To be used when an I2S input signal is available from PIF2-Application, e.g. from BTW component or from a wireless speech processor. After an AuroraAudio_Audio_SetupAudioInput command it is required to send a 
/// AuroraAudio_Audio_MixerOutConfig command followed by an 
/// AuroraAudio_Audio_Play command to start the audio engine. 
/// The I2S configuration shall use 16-bit slots, quadrature 
/// input data pattern, 32 bit-clocks per frame, 9.6 MHz 
/// serial data bit rate - see 
/// AuroraAudio_Audio_StartOutputI2S command for more details. 
/// This configuration shall not be changed during 
/// operation.
/// </summary>
        /// <param name="I2SConfig">Configuration for I2S data input 0, referred to as OD in ADRF6780 
/// specification.
/// </param> 
/// <param name="I2SWidth">Configuration for I2S data input 1, referred to as ID in ADRF6780 
/// specification,
/// </param> 
/// <param name="I2SOffset">Configuration for I2S word input, referred to as IR in ADRF6780 
/// specification,
/// </param> 
/// <param name="TelecoilConfig">Configuration for telecoil,
/// </param> 
/// <param name="MicConfig">Configuration for external analogue microphone,
/// </param> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioAudioSetupAudioInput(byte I2SConfig, byte I2SWidth, byte I2SOffset, byte TelecoilConfig, byte MicConfig, out object handle)
        {
            // This is the first of three required steps: SetupAudioInput, then MixerOutConfig,
            // then Play. Sending Play without the first two does not start the engine as
            // configured.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioAudioSetupAudioInput);
            // The five configuration bytes go out in a fixed order: I2S config, width, offset,
            // telecoil, mic. The device reads them by position.
            sendBytes.Put(I2SConfig);
            sendBytes.Put(I2SWidth);
            sendBytes.Put(I2SOffset);
            sendBytes.Put(TelecoilConfig);
            sendBytes.Put(MicConfig);
            // Only acceptance of the send is reported. Configuration errors surface later through
            // the audio engine event queue.
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clear configuration for audio input switch. Can be used to deactivate PIF2 output. 
/// </summary> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioAudioClearAudioInput(out object handle)
        {
            // A bare opcode. It clears the input switch, which can be used to deactivate the PIF2
            // output.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioAudioClearAudioInput);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This command shall be used after an AuroraAudio_Audio_SetupAudioInput command in order to set the level for the different audio inputs and then start the audio engine - see AuroraAudio_Audio_Play for more details.  
/// </summary>
        /// <param name="MixerOutput">Mixer Output,
/// </param> 
/// <param name="InGain0">Gain for input 0 in Q8 format,
/// </param> 
/// <param name="InGain1">Gain for input 1 in Q8 format,
/// </param> 
/// <param name="InGain2">Gain for input 2 in Q8 format,
/// </param> 
/// <param name="InGain3">Gain for input 3 in Q8 format,
/// </param> 
/// <param name="SideToneGain">SideTone Gain Value in Q8 format. Coefficient "1" gives 0 dB gain for 
/// side tone
/// </param> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioAudioMixerOutConfig(byte MixerOutput, uint InGain0, uint InGain1, uint InGain2, uint InGain3, uint SideToneGain, out object handle)
        {
            // This is step two of the audio setup sequence. It must follow SetupAudioInput and
            // come before Play.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioAudioMixerOutConfig);
            // The mixer output selector is one byte. Each gain that follows is written with a uint
            // overload.
            sendBytes.Put(MixerOutput);
            // The gains are in Q8 fixed point. A value of 256 (0x100) is a coefficient of 1.0,
            // i.e. 0 dB; 128 is 0.5, about -6 dB.
            sendBytes.Put(InGain0);
            sendBytes.Put(InGain1);
            sendBytes.Put(InGain2);
            sendBytes.Put(InGain3);
            // SideToneGain uses the same Q8 scale. 256 gives a 0 dB side tone, and 0 silences it.
            sendBytes.Put(SideToneGain);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This command is to be used after an 
        /// AuroraAudio_Audio_SetupAudioInput and 
        /// AuroraAudio_Audio_MixerOutConfig commands, in 
        /// order to start the audio engine for I2S input. Default 
        /// sample rate after Play is (external phone) 12 kHz with 
        /// 16 kHz upsample for microphone mode. For I2S/I2S 
        /// mode (speech processor), sample rate is defined by 
        /// the I2S rate.
/// </summary> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioAudioPlay(out object handle)
        {
            // This is the final step of the sequence. By default it runs at 12 kHz, with 16 kHz
            // upsampling in microphone mode. In I2S/I2S mode the I2S clock sets the rate.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioAudioPlay);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This command can be used to mute the I2S output while the engine is still running - see AuroraAudio_Audio_StartOutputI2S for more details.
/// </summary> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioAudioMute(out object handle)
        {
            // Mutes the I2S output while the engine keeps running. This is the faster way to
            // silence output compared with StopOutputI2S.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioAudioMute);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This is to be used to setup the I2S output format of the PIF2 while the Audio Engine is running. Configuration is applied at the next 9th bit-clock before the audio data. It is 9 bit-clocks before the signal available to the following device.  The I2S MODE effected by this command shall be mixer-input 3 only. The I2S configuration shall use 16-bit slots, quadrature output data pattern, 32 bit-clocks per frame, 9.6 MHz serial data bit rate. A small I2S configuration dictionary is provided in Table 23 - I2S Config Dictionary. 
/// </summary>
        /// <param name="I2SConfig">Configuration for I2S data output 0, referred to as DS in ADRF6780 
/// specification,
/// </param> 
/// <param name="I2SWidth">Configuration for I2S data output 1, referred to as DA in ADRF6780 
/// specification,
/// </param> 
/// <param name="I2SOffset">Configuration for I2S word output, referred to as SR in ADRF6780 
/// specification,
/// </param> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioAudioStartOutputI2S(byte I2SConfig, byte I2SWidth, byte I2SOffset, out object handle)
        {
            // Applies only while the engine is running. The new format takes effect at the next
            // 9th bit-clock before the audio data.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioAudioStartOutputI2S);
            // The three format bytes go in a fixed order: config, width, offset. The layout
            // mirrors the input setup command.
            sendBytes.Put(I2SConfig);
            sendBytes.Put(I2SWidth);
            sendBytes.Put(I2SOffset);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This command can be used to mute and deactivate the I2S output while the engine is still running. Output muting, as done by the AuroraAudio_Audio_MuteI2S command, is faster than the I2S deactivation done by this command; due to automatic mute of output path done after this command.
/// </summary> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioAudioStopOutputI2S(out object handle)
        {
            // Deactivates I2S output. Because muting is applied automatically after this command,
            // it takes longer than a plain mute.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioAudioStopOutputI2S);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This is to be used to send audio to PIF1/BLE encoder while the Audio Engine is running.  A small BTW link dictionary is provided in Table 24 - BTW Link Dictionary. 
/// </summary>
        /// <param name="Content">Content type to be received and decoded by the PIF1
/// </param> 
/// <param name="Codec">Codec required to decode the audio at the PIF1
/// </param> 
/// <param name="Rate">Sampling rate required to decode the audio at the PIF1
/// </param> 
/// <param name="Channels">Number of audio data channels (currently shall be 1)
/// </param> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioAudioStartOutputOBLE(byte Content, byte Codec, byte Rate, byte Channels, out object handle)
        {
            // Starts PIF1/BLE output on a running engine. The four descriptor bytes must be in the
            // order content, codec, rate, channels.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioAudioStartOutputOBLE);
            sendBytes.Put(Content);
            sendBytes.Put(Codec);
            sendBytes.Put(Rate);
            // Channels is passed through unchanged. The interface currently expects 1 here.
            sendBytes.Put(Channels);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This command can be used to deactivate the PIF1/BLE output while the engine is still running.
/// </summary> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioAudioStopOutputOBLE(out object handle)
        {
            // Stops only the PIF1/BLE output. The engine and any other outputs keep running.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioAudioStopOutputOBLE);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This parameter-less command is used to enable the streaming of decoded audio output from the PIF2 audio engine to the Data Diversion Chain (DDC), while the Audio Engine is running.
/// </summary> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioAudioStartOutputDDC(out object handle)
        {
            // A bare opcode. It starts streaming decoded audio to the Data Diversion Chain and
            // requires the engine to be running.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioAudioStartOutputDDC);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This parameter-less command is used to disable the streaming of decoded audio output from the PIF2 audio engine to the Data Diversion Chain (DDC), while the Audio Engine is running.
/// </summary> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioAudioStopOutputDDC(out object handle)
        {
            // A bare opcode that stops the Data Diversion Chain stream started by StartOutputDDC.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioAudioStopOutputDDC);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This command can be used to set the audio engine sample rate while the engine is running. Note that this command can only be used in the digital I2S input path with an I2S input source.
/// </summary>
        /// <param name="SampleRate">Audio Sample rate in Hz
/// </param> 
/// <param name="Mode">Mode = 0 - Audio Engine upsamples/downsamples input audio to 
/// the specified sample rate.
/// Mode = 1 - Audio Engine expects input audio sampled at the 
/// specified rate and does not perform upsample or 
/// downsample.
/// </param> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioAudioSetSampleRate(ushort SampleRate, byte Mode, out object handle)
        {
            // Valid only on the digital I2S input path with an I2S source.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioAudioSetSampleRate);
            // The sample rate in Hz is sent as a ushort, so rates up to 65535 Hz fit. For example,
            // 16000 selects 16 kHz.
            sendBytes.Put(SampleRate);
            // Mode 0 makes the engine resample the input to SampleRate. Mode 1 means the input is
            // already at that rate and no resampling is done.
            sendBytes.Put(Mode);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pops the next event off of the queue. Event codes are documented in the audio engine section of the PIF2 Communications specification.
/// </summary> 
/// <param name="ErrorCode">An audio engine event code, or 0xff if the event queue is empty.
/// </param> 

/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraAudioAudioGetErrorEventCode(out byte ErrorCode, out byte Status)
        {
            // Both outputs default to 0. On failure ErrorCode is 0, which is not the 0xff "queue
            // empty" marker, so callers must check the return value first.
            ErrorCode = 0;
            Status = 0;
            byte[] opCode = Opcodes_AuroraAudioAudioGetErrorEventCode;
            // The reply is two bytes: the event code first, then the status.
            int retLen = 2;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                // Each call pops one event. To drain the queue, loop until ErrorCode reads 0xff.
                ErrorCode = retBytes.GetByte();
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This command sets the content of the output data streams. 
/// </summary>
        /// <param name="Content">A content identifier, as taken from the PIF1 Content 
/// dictionary.
/// </param> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraAudioAudioSetOutputContent(ushort Content, out object handle)
        {
            // The content identifier is two bytes, written with the ushort overload.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraAudioAudioSetOutputContent);
            sendBytes.Put(Content);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraAudio_DebugOutput command
        /// </summary>
        /// <param name="Enable">Enable (1) or disable (0) the HID output of debug messages.
/// </param> 

/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraAudioDebugOutput(byte Enable)
        {
            // No reply payload is expected, so there is nothing to parse after the exchange.
            byte[] opCode = Opcodes_AuroraAudioDebugOutput;
            int retLen = 0;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Enable);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_ReadChipId command
        /// </summary> 
/// <param name="Status">Current AURORA command execution status
/// </param> 
/// <param name="SpiRevision">SPI protocol version which the system comprises.
/// </param> 
/// <param name="SpiCompatibility">The earliest version of the SPI protocol which this system can be 
/// backwards compatible with from a host side point of view.
/// </param> 
/// <param name="ChipFamily">Chip family identifier
/// </param> 
/// <param name="ChipRevision">Chip revision identifier
/// </param> 
/// <param name="NvramFileNo">Current version of the active NVRAM filing system configuration the 
/// system comprises of.
/// [31:16] Unused
/// [15:0] Current version of the active NVRAM filing system configuration the 
/// system comprises of.
/// </param> 
/// <param name="IfFwVersion">Version of the interface FW that the device contains.
/// [31:24] Interface major version number
/// [23:16] Interface minor version number
/// [14:0] Embedded bugfix version number
/// </param> 
/// <param name="IfFwState">State of the Interface firmware
/// [31:16] Unused
/// [15:0] 0=Normal
/// 1=Degraded
/// 2=Uninitialised
/// 3-65535=Unused
/// </param> 
/// <param name="AccessCount">Number of scheduler accesses since reset
/// </param> 
/// <param name="FwVersion">Version of the LM FW that the device contains
/// [31:24] System major version number
/// [23:16] System minor version number
/// [15:0] Embedded bugfix version number (16bits)
/// </param> 
/// <param name="FwState0">State of the firmware bank 0.  Bank 0 is used for production firmware.
/// [31:16] Unused
/// [15:0] 0=Normal
/// 1=Degraded
/// 2=Uninitialised
/// 3=Invalid Identifier (production only)
/// 4=Already running (production only)
/// 5=Towards bank1 recovery (production only)
/// 6=Invalid Size (production only)
/// 7-65535=Unused
/// </param>
/// <param name="FwState1">State of the firmware bank 1.  Bank 1 is used for test firmware.
/// [31:16] Unused
/// [15:0] 0=Normal
/// 1=Degraded
/// 2=Uninitialised
/// 3=Invalid Identifier (production only)
/// 4=Already running (production only)
/// 5=Towards bank1 recovery (production only)
/// 6=Invalid Size (production only)
/// 7-65535=Unused
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraReadChipId(out byte Status, out byte SpiRevision, out byte SpiCompatibility, out byte ChipFamily, out byte ChipRevision, out byte NvramFileNo, out byte IfFwVersion, out byte IfFwState, out byte AccessCount, out byte FwVersion, out byte FwState0, out byte FwState1)
        {
            // All twelve outputs are zeroed first, so any early return leaves defined values.
            Status = 0;
            SpiRevision = 0;
            SpiCompatibility = 0;
            ChipFamily = 0;
            ChipRevision = 0;
            NvramFileNo = 0;
            IfFwVersion = 0;
            IfFwState = 0;
            AccessCount = 0;
            FwVersion = 0;
            FwState0 = 0;
            FwState1 = 0;
            byte[] opCode = Opcodes_AuroraReadChipId;
            // The reply is 12 single-byte fields: status, SPI revision, SPI compatibility, family,
            // revision, NVRAM file number, interface firmware version, interface firmware state,
            // access count, firmware version, bank 0 state and bank 1 state.
            int retLen = 12;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                // The fields are read in wire order. Reordering these lines would shift every
                // value by one field.
                Status = retBytes.GetByte();
                SpiRevision = retBytes.GetByte();
                SpiCompatibility = retBytes.GetByte();
                ChipFamily = retBytes.GetByte();
                ChipRevision = retBytes.GetByte();
                NvramFileNo = retBytes.GetByte();
                // Each value is read as one byte. Any wider register layout described in the
                // parameter docs is not reconstructed here.
                IfFwVersion = retBytes.GetByte();
                IfFwState = retBytes.GetByte();
                AccessCount = retBytes.GetByte();
                FwVersion = retBytes.GetByte();
                FwState0 = retBytes.GetByte();
                FwState1 = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_ReadStatus command
        /// </summary> 
/// <param name="StatusRegister0">Status interrupt register 0.
/// Bits 31-28 Reserved.
/// Bit 27 Reserved.
/// Bit 26 CMD_BUFFER_EMPTY Indicates the PIF2 command buffer 
/// is empty.
/// Bit 25 CMD_BUFFER_HALF Indicates the PIF2 has less than half 
/// its command buffer used.
/// Bit 24 CMD_BUFFER_NOT_FULL Indicates the PIF2 has space in the 
/// command buffer.
/// Bit 23 TX_BUFFER_EVERYTHING Indicates the PIF2 has available 
/// transmit buffer.
/// Bit 22 TX_BUFFER_ENOUGH (Reserved) Indicates the 
/// PIF2 has enough free transmit buffer 
/// for a at least a full sized command.
/// Bit 21 TX_BUFFER_MIN (Reserved) Indicates the PIF2 has 
/// enough free transmit buffer for a at 
/// least a header plus 1 byte.
/// Bit 20 TX_BUFFER_NOT_FULL (Reserved) Indicates the PIF2 has 
/// some free transmit buffer.
/// Bit 19 TX_BUFFER_EMPTY (Reserved) Indicates the PIF2 
/// transmit buffer is completely empty.
/// Bit 18 MESSAGE_PENDING Indicates the PIF2 has a queued 
/// message waiting to be sent.
/// Bit 17 TX_INTERRUPT Indicates the PIF2 is pending a platform 
/// tx interrupt.
/// Bit 16 Reserved.
/// Bits 15-12 Reserved Bits.
/// Bit 11 Reserved.
/// Bits 10-3 Reserved.
/// Bit 2 AUDIO_ENG Indicates event flags for audio engine.
/// Bit 1 PIF1_CMD_DONE Indicates events for the PIF1 command.
/// Bit 0 SYS Indicates event flags for the PIF2 system 
/// state.
/// </param>
/// <param name="StatusRegister1">Status interrupt register 1.
/// Bits 31-28 Reserved.
/// Bit 27 Reserved.
/// Bit 26 Reserved  PIF2.
/// Bit 25 Reserved.
/// Bit 24 Reserved.
/// Bit 23 Reserved.
/// Bit 22 Reserved.
/// Bit 21 Reserved.
/// Bit 20 Reserved.
/// Bit 19 Reserved.
/// Bit 18 TEST_ERROR Error status in the PIF2 test mode.
/// Bit 17 Reserved.
/// Bit 16 Reserved.
/// Bits 15-12 Reserved.
/// Bit 11 Reserved.
/// Bits 10-3 Reserved.
/// Bit 2 Reserved.
/// Bits 1-0 Reserved.
/// </param> 
/// <param name="Status">Current AURORA command execution status
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraReadStatus(out uint StatusRegister0, out uint StatusRegister1, out byte Status)
        {
            StatusRegister0 = 0;
            StatusRegister1 = 0;
            Status = 0;
            byte[] opCode = Opcodes_AuroraReadStatus;
            // Nine bytes: two 4-byte status registers followed by one status byte (4 + 4 + 1).
            int retLen = 9;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                // GetUInt consumes four bytes, so StatusRegister1 begins at offset 4 and Status at
                // offset 8.
                StatusRegister0 = retBytes.GetUInt();
                StatusRegister1 = retBytes.GetUInt();
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_WriteClearInterrupt command
        /// </summary>
        /// <param name="Mask">Interrupt mask
/// </param> 
/// <param name="Status">Current AURORA command execution status
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraWriteClearInterrupt(uint Mask, out byte Status)
        {
            Status = 0;
            // Writes a 32-bit mask that selects which interrupt bits to clear.
            byte[] opCode = Opcodes_AuroraWriteClearInterrupt;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            // The mask is written as a full uint, so all 32 bits reach the device.
            sendBytes.Put(Mask);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_WriteCmdDataWritten command
        /// </summary>
        /// <param name="Fifo">Command FIFO target
/// </param> 
/// <param name="Size">Number of bytes written
/// </param> 
/// <param name="Status">Current AURORA command execution status
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraWriteCmdDataWritten(byte Fifo, byte Size, out byte Status)
        {
            Status = 0;
            // Reports how many bytes were written into a command FIFO. Fifo and Size are one byte
            // each, which limits Size to 255.
            byte[] opCode = Opcodes_AuroraWriteCmdDataWritten;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Fifo);
            sendBytes.Put(Size);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_WriteReqFreeSize command
        /// </summary>
        /// <param name="Fifo">FIFO target
/// </param> 
/// <param name="Status">Current AURORA command execution status
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraWriteReqFreeSize(byte Fifo, out byte Status)
        {
            Status = 0;
            // Asks how much space is free in the given FIFO. Only a status byte comes back, so the
            // size itself is not returned by this call.
            byte[] opCode = Opcodes_AuroraWriteReqFreeSize;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Fifo);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_WriteReqMaxSize command
        /// </summary>
        /// <param name="Fifo">FIFO target
/// </param> 
/// <param name="Status">Current AURORA command execution status
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraWriteReqMaxSize(byte Fifo, out byte Status)
        {
            Status = 0;
            // Queries the maximum size for the given FIFO. As with the free-size request, the
            // reply holds only a status byte.
            byte[] opCode = Opcodes_AuroraWriteReqMaxSize;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Fifo);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_WriteFifo command
        /// </summary>
        /// <param name="Fifo">FIFO target
/// </param> 
/// <param name="Size">Message size
/// </param> 
/// <param name="Data">Message content
/// </param> 
/// <param name="Status">Current AURORA command execution status
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraWriteFifo(byte Fifo, byte Size, byte[] Data, out byte Status)
        {
            Status = 0;
            // The data field has a fixed width of 128 bytes whatever Size says. Size tells the
            // device how many of those bytes are meaningful.
            byte[] opCode = Opcodes_AuroraWriteFifo;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Fifo);
            sendBytes.Put(Size);
            // The count of 128 here must match the field width the device expects for this opcode.
            sendBytes.Put(Data, 128);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_ReadFifo command
        /// </summary>
        /// <param name="Fifo">FIFO target
/// </param> 
/// <param name="Size">Number of bytes to read
/// </param> 
/// <param name="Data">Data read
/// </param> 
/// <param name="Status">Current AURORA command execution status
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraReadFifo(byte Fifo, byte Size, out byte[] Data, out byte Status)
        {
            Data = null;
            Status = 0;
            byte[] opCode = Opcodes_AuroraReadFifo;
            // The expected reply length comes from a shared constant rather than a literal. It
            // must cover the 128 data bytes plus the trailing status byte, 129 in total.
            int retLen = LengthRecv_AuroraReadFifo;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Fifo);
            sendBytes.Put(Size);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                // The data block comes before the status byte in this reply. A fixed 128 bytes is
                // taken, whatever Size was requested.
                Data = retBytes.GetByte(128);
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_Start command
        /// </summary>
        /// <param name="Status">Current AURORA command execution status
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraStart(out byte Status)
        {
            Status = 0;
            // Takes no parameters; the reply is a single status byte.
            byte[] opCode = Opcodes_AuroraStart;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_Stop command
        /// </summary>
        /// <param name="Status">Current AURORA command execution status
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraStop(out byte Status)
        {
            Status = 0;
            // Takes no parameters; the reply is a single status byte.
            byte[] opCode = Opcodes_AuroraStop;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_WriteMessage command
        /// </summary>
        /// <param name="Size">Size of the payload
/// </param> 
/// <param name="Data">Payload data
/// </param> 
/// <param name="Status">Current AURORA command execution status
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraWriteMessage(byte Size, byte[] Data, out byte Status)
        {
            Status = 0;
            // Like WriteFifo but with no FIFO selector: a size byte followed by a fixed 128-byte
            // payload field.
            byte[] opCode = Opcodes_AuroraWriteMessage;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Size);
            // The payload field width of 128 is fixed. Size marks how much of it is valid.
            sendBytes.Put(Data, 128);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_WriteEndpoint command
        /// </summary>
        /// <param name="Endpoint">Endpoint number
/// </param> 
/// <param name="Size">Size of the payload
/// </param> 
/// <param name="Payload">Payload contents
/// </param> 
/// <param name="Status">Responce status to the host
/// </param> 
/// <param name="Error">SPI error to the host
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraWriteEndpoint(byte Endpoint, byte Size, byte[] Payload, out byte Status, out byte Error)
        {
            Status = 0;
            Error = 0;
            byte[] opCode = Opcodes_AuroraWriteEndpoint;
            // Two reply bytes: the response status, then the SPI error code.
            int retLen = 2;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Endpoint);
            sendBytes.Put(Size);
            // The endpoint payload field is 123 bytes, narrower than the FIFO fields. The endpoint
            // and size header bytes come first.
            sendBytes.Put(Payload, 123);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
                Error = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_ReadEndpoint command
        /// </summary> 
/// <param name="Endpoint">Endpoint number
/// </param> 
/// <param name="Size">Size of the payload
/// </param> 
/// <param name="Payload">payload contents
/// </param> 
/// <param name="Status">Responce status to the host
/// </param> 
/// <param name="NextStatus">Submission status of the next transaction to take place
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraReadEndpoint(out byte Endpoint, out byte Size, out byte[] Payload, out byte Status, out byte NextStatus)
        {
            Endpoint = 0;
            Size = 0;
            Payload = null;
            Status = 0;
            NextStatus = 0;
            byte[] opCode = Opcodes_AuroraReadEndpoint;
            // The reply length comes from a shared constant. The fields read below take 1 + 1 +
            // 123 + 1 + 1 = 127 bytes.
            int retLen = LengthRecv_AuroraReadEndpoint;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                // The endpoint and size in the reply describe what the device delivered, not
                // anything the caller asked for, because the request has no parameters.
                Endpoint = retBytes.GetByte();
                Size = retBytes.GetByte();
                // A fixed 123 bytes is taken. Size says how many of them hold payload.
                Payload = retBytes.GetByte(123);
                Status = retBytes.GetByte();
                // NextStatus reports whether another transaction is already queued, which tells
                // the caller whether to read again.
                NextStatus = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_SetSpiBitRate command
        /// </summary>
        /// <param name="SpiBitRate">SPI bus datarate in Hz
/// </param> 
/// <param name="Status">Current AURORA command execution status
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraSetSpiBitRate(uint SpiBitRate, out byte Status)
        {
            Status = 0;
            // The SPI bit rate is sent as a 32-bit value in Hz, for example 9600000 for 9.6 MHz.
            byte[] opCode = Opcodes_AuroraSetSpiBitRate;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(SpiBitRate);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_SetSpiResetEnable command
        /// </summary>
        /// <param name="SpiResetEnable">SPI reset enable - Reset generated on CS pin in low power mode
/// </param> 
/// <param name="Status">Current AURORA command execution status
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraSetSpiResetEnable(byte SpiResetEnable, out byte Status)
        {
            Status = 0;
            // A single enable byte. When enabled, the CS pin generates a reset in low power mode.
            byte[] opCode = Opcodes_AuroraSetSpiResetEnable;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(SpiResetEnable);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the Aurora_SpiReset command
        /// </summary>
        /// <param name="Status">Current AURORA command execution status
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraSpiReset(out byte Status)
        {
            Status = 0;
            // Takes no parameters and replies with one status byte. The SPI link may be reset by
            // this command.
            byte[] opCode = Opcodes_AuroraSpiReset;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraSystem_GetStatus command
        /// </summary>
        /// <param name="Status">Current AURORA command execution status
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraSystemGetStatus(out byte Status)
        {
            Status = 0;
            // Takes no parameters and replies with one status byte.
            byte[] opCode = Opcodes_AuroraSystemGetStatus;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraSystem_Info_Version command
        /// </summary>
        /// <param name="Version">Version number of the interface
/// </param> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraSystemInfoVersion(byte Version, out object handle)
        {
            // This is a send-only request. The reply is tracked through the handle.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraSystemInfoVersion);
            sendBytes.Put(Version);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraSystem_TestEcho command
        /// </summary>
        /// <param name="ResponseSize">Number of bytes for response message.
/// </param> 
/// <param name="DataSize">Number of bytes sent in the command.
/// </param> 
/// <param name="Data">Input data to be echoed back in the response.
/// </param> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraSystemTestEcho(byte ResponseSize, byte DataSize, byte[] Data, out object handle)
        {
            // The two size bytes come before the data: the requested response length first, then
            // the number of data bytes sent.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraSystemTestEcho);
            sendBytes.Put(ResponseSize);
            sendBytes.Put(DataSize);
            // The echo data field is 119 bytes wide. DataSize marks the valid portion.
            sendBytes.Put(Data, 119);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2Open command
        /// </summary> 
/// <param name="Status">Status of PIF2 firmware
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2Open(out byte Status)
        {
            Status = 0;
            // Takes no parameters and replies with one PIF2 firmware status byte.
            byte[] opCode = Opcodes_Pif2Open;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2Close command
        /// </summary> 

/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2Close()
        {
            // No reply payload is expected. Success depends only on the exchange completing.
            byte[] opCode = Opcodes_Pif2Close;
            int retLen = 0;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2ControlCommand command
        /// </summary>
        /// <param name="Command">Command to be sent to PIF2 firmware
/// </param> 
/// <param name="Boot">Used with the PIF2 reset command to indicate whether the reset 
/// should be to hold in a bug-loader mode, or whether it should run 
/// main.
/// </param> 
/// <param name="Status">Status of PIF2 firmware
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2ControlCommand(byte Command, byte Boot, out byte Status)
        {
            Status = 0;
            byte[] opCode = Opcodes_Pif2ControlCommand;
            // The command byte comes before the boot selector. Boot only matters for the reset
            // command.
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Command);
            sendBytes.Put(Boot);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2GetId command
        /// </summary> 
/// <param name="Status">Status of PIF2 firmware
/// </param> 
/// <param name="Data">&lt;Required&gt;
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2GetId(out byte Status, out byte[] Data)
        {
            Status = 0;
            Data = null;
            byte[] opCode = Opcodes_Pif2GetId;
            // Twelve bytes: one status byte followed by an 11-byte identifier (1 + 11).
            int retLen = 12;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
                Data = retBytes.GetByte(11);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2GetStatus command
        /// </summary>
        /// <param name="Status">A low-level PIF2 firmware status code.
/// </param> 
/// <param name="Pif2Status">PIF2 status code.
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2GetStatus(out byte Status, out byte Pif2Status)
        {
            Status = 0;
            Pif2Status = 0;
            byte[] opCode = Opcodes_Pif2GetStatus;
            // Two bytes: the low-level firmware status first, then the PIF2 status.
            int retLen = 2;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
                Pif2Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2ReadNvramRaw command
        /// </summary>
        /// <param name="Address">&lt;Required&gt;
/// </param> 
/// <param name="Length">&lt;Required&gt;
/// </param> 
/// <param name="Status">Status of PIF2 firmware
/// </param> 
/// <param name="Data">&lt;Required&gt;
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2ReadNvramRaw(uint Address, ushort Length, out byte Status, out byte[] Data)
        {
            Status = 0;
            Data = null;
            byte[] opCode = Opcodes_Pif2ReadNvramRaw;
            // A fixed reply length of 257 is requested, whatever Length is.
            int retLen = 257;

            ByteStream sendBytes = new ByteStream(opCode);
            // The address is a 32-bit uint and the length a 16-bit ushort, in that order.
            sendBytes.Put(Address);
            sendBytes.Put(Length);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
                // The data count comes from LengthRecv_FsmActiveStateNames, not from the Length
                // argument.
                Data = retBytes.GetByte(LengthRecv_FsmActiveStateNames);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2WriteNvramRaw command
        /// </summary>
        /// <param name="Address">&lt;Required&gt;
/// </param> 
/// <param name="Length">&lt;Required&gt;
/// </param> 
/// <param name="Data">&lt;Required&gt;
/// </param> 
/// <param name="Status">Status of PIF2 firmware
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2WriteNvramRaw(uint Address, ushort Length, byte[] Data, out byte Status)
        {
            Status = 0;
            byte[] opCode = Opcodes_Pif2WriteNvramRaw;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Address);
            sendBytes.Put(Length);
            // The data field width comes from LengthRecv_FsmActiveStateNames, not from Length.
            sendBytes.Put(Data, LengthRecv_FsmActiveStateNames);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2WriteFileData command
        /// </summary>
        /// <param name="File">&lt;Required&gt;
/// </param> 
/// <param name="Offset">&lt;Required&gt;
/// </param> 
/// <param name="Length">&lt;Required&gt;
/// </param> 
/// <param name="Data">&lt;Required&gt;
/// </param> 
/// <param name="Status">Status of PIF2 firmware
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2WriteFileData(ushort File, ushort Offset, ushort Length, byte[] Data, out byte Status)
        {
            Status = 0;
            byte[] opCode = Opcodes_Pif2WriteFileData;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            // File, Offset and Length are each two bytes, so an offset cannot exceed 65535 within
            // a file.
            sendBytes.Put(File);
            sendBytes.Put(Offset);
            sendBytes.Put(Length);
            sendBytes.Put(Data, LengthRecv_FsmActiveStateNames);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2ReadFileData command
        /// </summary>
        /// <param name="File">&lt;Required&gt;
/// </param> 
/// <param name="Offset">&lt;Required&gt;
/// </param> 
/// <param name="Length">&lt;Required&gt;
/// </param> 
/// <param name="Status">Status of PIF2 firmware
/// </param> 
/// <param name="Data">&lt;Required&gt;
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2ReadFileData(ushort File, ushort Offset, ushort Length, out byte Status, out byte[] Data)
        {
            Status = 0;
            Data = null;
            byte[] opCode = Opcodes_Pif2ReadFileData;
            // A fixed reply length of 257 is requested. Status is read first, then the data block.
            int retLen = 257;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(File);
            sendBytes.Put(Offset);
            sendBytes.Put(Length);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
                Data = retBytes.GetByte(LengthRecv_FsmActiveStateNames);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2WriteRamData command
        /// </summary>
        /// <param name="RouteLength">&lt;Required&gt;
/// </param> 
/// <param name="Route">&lt;Required&gt;
/// </param> 
/// <param name="Offset">&lt;Required&gt;
/// </param> 
/// <param name="Length">&lt;Required&gt;
/// </param> 
/// <param name="Data">&lt;Required&gt;
/// </param> 
/// <param name="Status">Status of PIF2 firmware
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2WriteRamData(byte RouteLength, byte[] Route, ushort Offset, ushort Length, byte[] Data, out byte Status)
        {
            Status = 0;
            byte[] opCode = Opcodes_Pif2WriteRamData;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(RouteLength);
            // The route field is a fixed 16 bytes. RouteLength says how many route bytes are
            // meaningful.
            sendBytes.Put(Route, 16);
            sendBytes.Put(Offset);
            sendBytes.Put(Length);
            // The data field width comes from LengthRecv_FsmActiveStateNames, as in the other PIF2
            // writes.
            sendBytes.Put(Data, LengthRecv_FsmActiveStateNames);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2ReadRamData command
        /// </summary>
        /// <param name="RouteLength">&lt;Required&gt;
/// </param> 
/// <param name="Route">&lt;Required&gt;
/// </param> 
/// <param name="Offset">&lt;Required&gt;
/// </param> 
/// <param name="Length">&lt;Required&gt;
/// </param> 
/// <param name="Status">Status of PIF2 firmware
/// </param> 
/// <param name="Data">&lt;Required&gt;
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2ReadRamData(byte RouteLength, byte[] Route, ushort Offset, ushort Length, out byte Status, out byte[] Data)
        {
            Status = 0;
            Data = null;
            byte[] opCode = Opcodes_Pif2ReadRamData;
            // Same layout as WriteRamData, without the data field. The reply is status followed by
            // data.
            int retLen = 257;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(RouteLength);
            sendBytes.Put(Route, 16);
            sendBytes.Put(Offset);
            sendBytes.Put(Length);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
                Data = retBytes.GetByte(LengthRecv_FsmActiveStateNames);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2WriteProtect command
        /// </summary>
        /// <param name="Enable">&lt;Required&gt;
/// </param> 
/// <param name="Status">Status of PIF2 firmware
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2WriteProtect(byte Enable, out byte Status)
        {
            Status = 0;
            byte[] opCode = Opcodes_Pif2WriteProtect;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            // A single enable byte that controls write protection. The reply is one status byte.
            sendBytes.Put(Enable);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2CheckFileCrc command
        /// </summary>
        /// <param name="File">&lt;Required&gt;
/// </param> 
/// <param name="Status">Status of PIF2 firmware
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2CheckFileCrc(ushort File, out byte Status)
        {
            Status = 0;
            byte[] opCode = Opcodes_Pif2CheckFileCrc;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            // The file number is two bytes. The reply carries only a status byte, which gives the
            // CRC check result.
            sendBytes.Put(File);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2GetFileInfo command
        /// </summary>
        /// <param name="File">&lt;Required&gt;
/// </param> 
/// <param name="Status">Status of PIF2 firmware
/// </param> 
/// <param name="Type">&lt;Required&gt;
/// </param> 
/// <param name="Size">&lt;Required&gt;
/// </param> 
/// <param name="Address">&lt;Required&gt;
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2GetFileInfo(ushort File, out byte Status, out byte Type, out ushort Size, out uint Address)
        {
            Status = 0;
            Type = 0;
            Size = 0;
            Address = 0;
            byte[] opCode = Opcodes_Pif2GetFileInfo;
            // Eight bytes: status, type, a 2-byte size and a 4-byte address (1 + 1 + 2 + 4).
            int retLen = 8;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(File);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
                Type = retBytes.GetByte();
                // GetUShort consumes two bytes, so the address starts at offset 4.
                Size = retBytes.GetUShort();
                Address = retBytes.GetUInt();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2GetFileSystemInfo command
        /// </summary> 
/// <param name="Status">Status of PIF2 firmware
/// </param> 
/// <param name="Version">&lt;Required&gt;
/// </param> 
/// <param name="Revision">&lt;Required&gt;
/// </param> 
/// <param name="Files">&lt;Required&gt;
/// </param> 
/// <param name="NvRamSize">&lt;Required&gt;
/// </param> 
/// <param name="PageSize">&lt;Required&gt;
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2GetFileSystemInfo(out byte Status, out byte Version, out byte Revision, out ushort Files, out byte NvRamSize, out byte PageSize)
        {
            Status = 0;
            Version = 0;
            Revision = 0;
            Files = 0;
            NvRamSize = 0;
            PageSize = 0;
            byte[] opCode = Opcodes_Pif2GetFileSystemInfo;
            // Seven bytes: status, version, revision, a 2-byte file count, NVRAM size and page
            // size (1 + 1 + 1 + 2 + 1 + 1).
            int retLen = 7;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
                Version = retBytes.GetByte();
                Revision = retBytes.GetByte();
                Files = retBytes.GetUShort();
                NvRamSize = retBytes.GetByte();
                PageSize = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2GetTargetParams command
        /// </summary> 
/// <param name="Status">Status of PIF2 firmware
/// </param> 
/// <param name="CyclicMemSize">&lt;Required&gt;
/// </param> 
/// <param name="NSequences">&lt;Required&gt;
/// </param> 
/// <param name="ScratchpadSize">&lt;Required&gt;
/// </param> 
/// <param name="TxBufferSize">&lt;Required&gt;
/// </param> 
/// <param name="RxBufferSize">&lt;Required&gt;
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2GetTargetParams(out byte Status, out ushort CyclicMemSize, out byte NSequences, out ushort ScratchpadSize, out ushort TxBufferSize, out ushort RxBufferSize)
        {
            Status = 0;
            CyclicMemSize = 0;
            NSequences = 0;
            ScratchpadSize = 0;
            TxBufferSize = 0;
            RxBufferSize = 0;
            byte[] opCode = Opcodes_Pif2GetTargetParams;
            // The reply length comes from a shared constant. The fields read below total 1 + 2 + 1
            // + 2 + 2 + 2 = 10 bytes.
            int retLen = LengthRecv_Pif2GetTargetParams;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
                // One-byte and two-byte fields alternate here. Changing the read order would
                // misalign every field after it.
                CyclicMemSize = retBytes.GetUShort();
                NSequences = retBytes.GetByte();
                ScratchpadSize = retBytes.GetUShort();
                TxBufferSize = retBytes.GetUShort();
                RxBufferSize = retBytes.GetUShort();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2ClearOpQueue command
        /// </summary>
        /// <param name="Status">Status of PIF2 firmware
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2ClearOpQueue(out byte Status)
        {
            Status = 0;
            byte[] opCode = Opcodes_Pif2ClearOpQueue;
            // Takes no parameters and replies with one status byte.
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2GetLastFwOpStatus command
        /// </summary>
        /// <param name="Status">Status of PIF2 firmware
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2GetLastFwOpStatus(out byte Status)
        {
            Status = 0;
            byte[] opCode = Opcodes_Pif2GetLastFwOpStatus;
            // Reports the status of the previous firmware operation as a single byte.
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2I2CRead command
        /// </summary>
        /// <param name="Length">&lt;Required&gt;
/// </param> 
/// <param name="Data">&lt;Required&gt;
/// </param> 
/// <param name="Status">Status of PIF2 firmware
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2I2CRead(ushort Length, out byte[] Data, out byte Status)
        {
            Data = null;
            Status = 0;
            byte[] opCode = Opcodes_Pif2I2CRead;
            // A fixed reply length of 257 is requested. Unlike the NVRAM and file reads, the data
            // here comes before the status.
            int retLen = 257;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Length);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                // The data is read first and the status byte last, so these two lines must stay in
                // this order.
                Data = retBytes.GetByte(LengthRecv_FsmActiveStateNames);
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2I2CWrite command
        /// </summary>
        /// <param name="Length">&lt;Required&gt;
/// </param> 
/// <param name="Data">&lt;Required&gt;
/// </param> 
/// <param name="Status">Status of PIF2 firmware
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2I2CWrite(ushort Length, byte[] Data, out byte Status)
        {
            Status = 0;
            byte[] opCode = Opcodes_Pif2I2CWrite;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Length);
            // The data field width comes from LengthRecv_FsmActiveStateNames, not from the Length
            // argument.
            sendBytes.Put(Data, LengthRecv_FsmActiveStateNames);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the PIF2I2CWriteRead command
        /// </summary>
        /// <param name="WriteLength">&lt;Required&gt;
/// </param> 
/// <param name="ReadLength">&lt;Required&gt;
/// </param> 
/// <param name="Data">&lt;Required&gt;
/// </param> 
/// <param name="Response">&lt;Required&gt;
/// </param> 
/// <param name="Status">Status of PIF2 firmware
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool Pif2I2CWriteRead(ushort WriteLength, ushort ReadLength, byte[] Data, out byte[] Response, out byte Status)
        {
            Response = null;
            Status = 0;
            byte[] opCode = Opcodes_Pif2I2CWriteRead;
            // Both lengths are sent before the data: write length first, then read length.
            int retLen = 257;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(WriteLength);
            sendBytes.Put(ReadLength);
            sendBytes.Put(Data, LengthRecv_FsmActiveStateNames);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                // As in Pif2I2CRead, the response data comes before the status byte.
                Response = retBytes.GetByte(LengthRecv_FsmActiveStateNames);
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraDTMTest_StartTxTest command
        /// </summary>
        /// <param name="fref_tx">Boolean: flag to indicate whether TONE signal should 
/// be output (TRUE) or whether PRBS data should be output 
/// (FALSE)
/// </param> 
/// <param name="payload_length">UINT8:  Length of Bluetooth packet payload
/// </param> 
/// <param name="payload_pattern">UINT8:  Pattern of data to be sent in Bluetooth packet 
/// payload
/// </param> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraDTMTestStartTxTest(byte fref_tx, byte payload_length, byte payload_pattern, out object handle)
        {
            // The three test bytes are sent in order: TX reference flag, payload length, payload
            // pattern. fref_tx selects a tone or PRBS data.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraDTMTestStartTxTest);
            sendBytes.Put(fref_tx);
            sendBytes.Put(payload_length);
            sendBytes.Put(payload_pattern);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraDTMTest_StartRxTest command
        /// </summary>
        /// <param name="fref_rx">Boolean: flag to indicate whether received data should be 
/// passed to or requested from test application or whether 
/// it should be bit-compared within gecko
/// </param> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraDTMTestStartRxTest(byte fref_rx, out object handle)
        {
            // A single flag byte selects where received data goes: to the test application, or
            // bit-compared on the device.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraDTMTestStartRxTest);
            sendBytes.Put(fref_rx);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraDTMTest_EndTest command
        /// </summary> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraDTMTestEndTest(out object handle)
        {
            // A bare opcode that ends the running DTM test. Any result arrives later through the
            // handle.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraDTMTestEndTest);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraDTMTest_SetGeckoParameters command
        /// </summary>
        /// <param name="Inf_tx">RF Center Frequency of TX Device in Bluetooth MHz 
/// (Inf - Inf=0 is RF Channel 0, Frequency is 2402MHz, Inf=1 is 
/// RF Channel 1, Frequency is 2404MHz...)
/// </param> 
/// <param name="Inf_rx">RF Center Frequency of RX Device in Bluetooth MHz 
/// (Inf - Inf=0 is RF Channel 0, Frequency is 2402MHz, Inf=1 is 
/// RF Channel 1, Frequency is 2404MHz...)
/// </param> 
/// <param name="MaxPacketSize">Maximum payload size for TX or RX Bluetooth packet. 
/// Selected value must be valid for chosen Bluetooth PHY type.
/// </param> 
/// <param name="Tx_rf_bank">Memory bank to use for TX transactions. 0=Flash 1=RAM
/// </param> 
/// <param name="Rx_rf_bank">Memory bank to use for RX transactions. 0=Flash 1=RAM
/// </param> 
/// <param name="AccessAddr">Byte Array: 
/// The access address that the device needs to use
/// </param> 
/// <param name="PreambleType">UINT8: 
/// The LE 1 Mbps PHY preamble type that is used when in DTM mode.
/// </param> 
/// <param name="PreambleLength">UINT8: 
/// The LE 1 Mbps PHY preamble length that is used when in DTM mode.
/// </param> 
/// <param name="PreamblePattern">UINT8: 
/// The LE 1 Mbps PHY preamble pattern that is used when in DTM mode.
/// </param> 
/// <param name="Ext_PA_power_mode">Select external PA power mode
/// 0 = use default value(23dBm)
/// 1..11 = mode 1..11 (lowest mode has minimum current consumption/radiated power, 
/// highest mode has maximum consumption and radiated power)
/// </param> 
/// <param name="Status">Bluetooth stack response to the DTM testing command
/// </param>
/// <returns>True if send and receive are successful and parameters return ok</returns>
        public virtual bool AuroraDTMTestSetGeckoParameters(byte Inf_tx, byte Inf_rx, byte MaxPacketSize, byte Tx_rf_bank, byte Rx_rf_bank, byte[] AccessAddr, byte PreambleType, byte PreambleLength, byte PreamblePattern, byte Ext_PA_power_mode, out byte Status)
        {
            Status = 0;
            byte[] opCode = Opcodes_AuroraDTMTestSetGeckoParameters;
            // This is the only DTM command that waits for a reply: one status byte from the
            // Bluetooth stack.
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            // Channel numbers follow 2402 + 2·Inf MHz, so Inf 0 is 2402 MHz and Inf 10 is 2422
            // MHz.
            sendBytes.Put(Inf_tx);
            sendBytes.Put(Inf_rx);
            sendBytes.Put(MaxPacketSize);
            sendBytes.Put(Tx_rf_bank);
            sendBytes.Put(Rx_rf_bank);
            // The access address field is a fixed 4 bytes and sits between the bank bytes and the
            // preamble bytes.
            sendBytes.Put(AccessAddr, 4);
            sendBytes.Put(PreambleType);
            sendBytes.Put(PreambleLength);
            sendBytes.Put(PreamblePattern);
            // Power mode 0 selects the default. Modes 1 to 11 step up from lowest to highest
            // current and radiated power.
            sendBytes.Put(Ext_PA_power_mode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraDTMTest_Start command
        /// </summary> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraDTMTestStart(out object handle)
        {
            // A bare opcode. Parameters are expected to be set beforehand with SetGeckoParameters.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraDTMTestStart);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public method to call the AuroraDTMTest_Stop command
        /// </summary> 

/// <returns>True if send is accepted.
/// </returns>
        public virtual bool AuroraDTMTestStop(out object handle)
        {
            // A bare opcode that stops DTM mode. Completion is tracked through the handle.
            ByteStream sendBytes = new ByteStream(Opcodes_AuroraDTMTestStop);
            if (false == Send(sendBytes, out handle))
            {
                return false;
            }
            return true;
        }
    }
    #endregion
}
