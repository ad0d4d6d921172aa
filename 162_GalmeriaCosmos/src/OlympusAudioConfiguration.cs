/*
 * Drives a device's audio setup through its protocol object. A configuration list is walked
 * element by element, and each element goes, by its runtime type, to an overload that sends one
 * request. That overload then blocks on a shared AutoResetEvent until the matching response
 * handler records a status byte and sets the event. The public entry points subscribe the response
 * handlers before any request and unsubscribe them afterwards. Aurora settings actions sit between
 * a start and a stop request, audio manager entries merge into one configure request, and BT
 * command lists go out as text lines whose replies are read up to a delimiter byte.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Threading;

namespace Galmeria.Cosmos
{
	public partial class OlympusAudioConfiguration : IDeveloperAudioConfiguration
	{

//////////////////////////////////////////////////////////
        //		CONSTRUCTION / DESTRUCTION		//
        //////////////////////////////////////////////////////////
        public OlympusAudioConfiguration (OlympusDevice device)
        {
            m_Device = device;
            // Starts with a sink that drops every message, so status calls work before
            // SetWriteStatusDelegate installs a real one.
            m_WriteStatus = WriteStatusSink;
        }


        //////////////////////////////////////////////////////////
        //		PUBLIC INTERFACE			//
        //////////////////////////////////////////////////////////
        private void Initialize()
        {
			// Every request waits on m_ResponseEvent, and only these handlers set it, so this must
			// run before any request is sent. The seven Aurora settings events share one handler
			// and one status field; that works because each caller waits for its answer before it
			// sends the next request.
			m_Device.GetOlympusProtocol().AudioManagerOpenRsp += new OlympusProtocol.AudioManagerOpenResponse (AudioManagerOpenResponse);
			m_Device.GetOlympusProtocol().AudioManagerCloseRsp += new OlympusProtocol.AudioManagerCloseResponse (AudioManagerCloseResponse);
			m_Device.GetOlympusProtocol().AudioManagerResetRsp += new OlympusProtocol.AudioManagerResetResponse (AudioManagerResetResponse);
			m_Device.GetOlympusProtocol().AudioManagerConfigureRsp += new OlympusProtocol.AudioManagerConfigureResponse (AudioManagerConfigureResponse);
			m_Device.GetOlympusProtocol().AudioManagerRequestRsp += new OlympusProtocol.AudioManagerRequestResponse (AudioManagerRequestResponse);
			m_Device.GetOlympusProtocol ().AuroraSettingsStartRsp += new OlympusProtocol.AuroraSettingsStartResponse(AuroraSettingsStatusResponse);
			m_Device.GetOlympusProtocol ().AuroraSettingsStopRsp += new OlympusProtocol.AuroraSettingsStopResponse(AuroraSettingsStatusResponse);
			m_Device.GetOlympusProtocol ().AuroraSettingsStartI2sLoopBackRsp += new OlympusProtocol.AuroraSettingsStartI2sLoopBackResponse(AuroraSettingsStatusResponse);
			m_Device.GetOlympusProtocol ().AuroraSettingsStopI2sLoopBackRsp += new OlympusProtocol.AuroraSettingsStopI2sLoopBackResponse(AuroraSettingsStatusResponse);
			m_Device.GetOlympusProtocol ().AuroraSettingsStartMICtoI2SRsp += new OlympusProtocol.AuroraSettingsStartMICtoI2SResponse(AuroraSettingsStatusResponse);
			m_Device.GetOlympusProtocol ().AuroraSettingsStopMICtoI2SRsp += new OlympusProtocol.AuroraSettingsStopMICtoI2SResponse(AuroraSettingsStatusResponse);
			m_Device.GetOlympusProtocol ().AuroraSettingsConfigureAudioSPIRsp += new OlympusProtocol.AuroraSettingsConfigureAudioSPIResponse(AuroraSettingsStatusResponse);
        }
		private void CleanUp()
		{
			// Removal with a newly built delegate still works because delegates compare equal by
			// target and method. Without this step, the next Initialize would add a second copy of
			// each handler.
			m_Device.GetOlympusProtocol().AudioManagerOpenRsp -= new OlympusProtocol.AudioManagerOpenResponse (AudioManagerOpenResponse);
			m_Device.GetOlympusProtocol().AudioManagerCloseRsp -= new OlympusProtocol.AudioManagerCloseResponse (AudioManagerCloseResponse);
			m_Device.GetOlympusProtocol().AudioManagerResetRsp -= new OlympusProtocol.AudioManagerResetResponse (AudioManagerResetResponse);
			m_Device.GetOlympusProtocol().AudioManagerConfigureRsp -= new OlympusProtocol.AudioManagerConfigureResponse (AudioManagerConfigureResponse);
			m_Device.GetOlympusProtocol().AudioManagerRequestRsp -= new OlympusProtocol.AudioManagerRequestResponse (AudioManagerRequestResponse);

			m_Device.GetOlympusProtocol ().AuroraSettingsStartRsp -= new OlympusProtocol.AuroraSettingsStartResponse(AuroraSettingsStatusResponse);
			m_Device.GetOlympusProtocol ().AuroraSettingsStopRsp -= new OlympusProtocol.AuroraSettingsStopResponse(AuroraSettingsStatusResponse);
			m_Device.GetOlympusProtocol ().AuroraSettingsStartI2sLoopBackRsp -= new OlympusProtocol.AuroraSettingsStartI2sLoopBackResponse(AuroraSettingsStatusResponse);
			m_Device.GetOlympusProtocol ().AuroraSettingsStopI2sLoopBackRsp -= new OlympusProtocol.AuroraSettingsStopI2sLoopBackResponse(AuroraSettingsStatusResponse);
			m_Device.GetOlympusProtocol ().AuroraSettingsStartMICtoI2SRsp -= new OlympusProtocol.AuroraSettingsStartMICtoI2SResponse(AuroraSettingsStatusResponse);
			m_Device.GetOlympusProtocol ().AuroraSettingsStopMICtoI2SRsp -= new OlympusProtocol.AuroraSettingsStopMICtoI2SResponse(AuroraSettingsStatusResponse);
			m_Device.GetOlympusProtocol ().AuroraSettingsConfigureAudioSPIRsp -= new OlympusProtocol.AuroraSettingsConfigureAudioSPIResponse(AuroraSettingsStatusResponse);
		}

        /// <summary>
        /// Default sink: it drops the message.
        /// </summary>
        private void WriteStatusSink(string Message)
        {
        }
			
		/// <summary>
		/// Each handler stores its status byte before it sets the event, so the waiting thread
		/// reads the new value once WaitOne returns.
		/// </summary>
		private void AudioManagerOpenResponse(byte Status, object handle)
		{
			m_AudioManagerOpenStatus = Status;
			m_ResponseEvent.Set ();
		}
		private void AudioManagerCloseResponse(byte Status, object handle)
		{
			m_AudioManagerCloseStatus = Status;
			m_ResponseEvent.Set ();
		}
		private void AudioManagerResetResponse(byte Status, object handle)
		{
			m_AudioManagerResetStatus = Status;
			m_ResponseEvent.Set ();
		}
		private void AudioManagerStartResponse(byte Status, object handle)
		{
			m_AudioManagerStartStatus = Status;
			m_ResponseEvent.Set ();
		}
		private void AudioManagerConfigureResponse(byte Status, object handle)
		{
			m_AudioManagerConfigureStatus = Status;
			m_ResponseEvent.Set ();
		}
		private void AudioManagerRequestResponse(byte Status, object handle){
			m_AudioManagerRequestStatus = Status;
			m_ResponseEvent.Set ();
		}

		/// <summary>
		/// Shared by every Aurora settings response; each caller reads status 0 as failure.
		/// </summary>
		private void AuroraSettingsStatusResponse(byte Status, object handle)
		{
			m_AuroraSettingStatus = Status;
			m_ResponseEvent.Set ();
		}

		public bool CloseInterfaces()
		{
			m_WriteStatus("Sending BtControl to the Close state.");
			byte Length;
			// Success is judged only by the length this call returns: zero means failure. No
			// response event is awaited here.
			m_Device.GetOlympusProtocol().BtControlFSMClose(out Length);

			if (Length == 0)
			{
				m_WriteStatus("Failed to Close BtControl.");
				return false;
			}
			else
			{
				m_WriteStatus("BtControl closed successfully. USART interface is free now.");
				m_WriteStatus("Note: You are not able to receive Bt Notifications in Audio Manager anymore.");
			}
			
			return true;
		}

		public bool ResetAudioConfiguration ()
		{
			// Subscribes before CloseStateMachines so that any responses its requests wait for
			// reach a handler.
			Initialize ();


			// The result is kept rather than returned at once, so CleanUp still runs on failure.
			bool bSucceeded = CloseStateMachines ();
			if (!bSucceeded)
				m_WriteStatus ("Failed to close all the state machines.");


			CleanUp ();
			
			return bSucceeded;
		}

		public bool ApplyAudioConfiguration(CACConfig AudioConfiguration)
		{
			// Handlers stay subscribed for the whole list and are removed on both return paths
			// below.
			Initialize ();

			dynamic csConfElement;
			// Assigning to dynamic makes the AC_ApplyConfigElement call bind at runtime to the
			// overload for the element's actual type. An element type with no matching overload
			// fails at runtime; it is not skipped.
			foreach (var confElement in AudioConfiguration.m_ConfigList)
			{
				csConfElement = confElement;

				// Processing stops at the first element that fails; later elements are not
				// applied.
				if (!AC_ApplyConfigElement (csConfElement)) {
					CleanUp ();
					return false;
				}
			}
			
			CleanUp ();
			return true;
		}

        public void SetWriteStatusDelegate(WriteStatusDelegateType WriteStatusDelegate)
        {
            // The delegate is invoked without a null check, so passing null makes later status
            // calls throw NullReferenceException.
            m_WriteStatus = WriteStatusDelegate;
        }

        //////////////////////////////////////////////////////////
        //		PRIVATE DELEGATIONS / PROPERTIES	//
        //////////////////////////////////////////////////////////
		private bool AC_ApplyConfigElement(CACAuroraConfig AuroraConfig)
		{
			object Length;
			// Every request below follows one pattern. A send that returns false is reported as a
			// com error, a wait that times out returns false with no message, and status 0 means
			// the device refused.
			if (!m_Device.GetOlympusProtocol ().AuroraSettingsStart (out Length)) {
				m_WriteStatus ("Com error");
				return false;
			}

			// This waits until one of the response handlers sets the event, or until the response
			// timeout elapses. The AutoResetEvent clears itself after
			// releasing this single waiter.
			if (!m_ResponseEvent.WaitOne(m_ResponseTimeout))
			{
				return false;
			}

			// The event can be set by any subscribed handler, but only
			// AuroraSettingsStatusResponse writes m_AuroraSettingStatus.
			if (m_AuroraSettingStatus == 0)
			{
				m_WriteStatus("ERROR: Failed to start the aurora.");
				return false;
			}


			bool bSucceeded = true;
			dynamic csAuroraAction;
			// Actions run in list order, each sent to its overload by runtime type. The loop
			// breaks at the first failure, so later actions are skipped.
			foreach (var auroraAction in AuroraConfig.m_AuroraActions)
			{
				csAuroraAction = auroraAction;
				bSucceeded = AC_ExecuteAuroraAction(csAuroraAction);
				if(!bSucceeded)
					break;
			}



			// The stop request is sent even after an action has failed. The method then returns
			// the action result, or false if the stop itself fails.
			if (!m_Device.GetOlympusProtocol ().AuroraSettingsStop (out Length)) {
				m_WriteStatus ("Com error");
				return false;
			}

			if (!m_ResponseEvent.WaitOne(m_ResponseTimeout))
			{
				return false;
			}

			if (m_AuroraSettingStatus == 0)
			{
				m_WriteStatus("ERROR: Failed to stop the aurora.");
				return false;
			}

			return bSucceeded;
		}
		private bool AC_ExecuteAuroraAction(CACAuroraStartI2sLoopback StartConf)
		{		
			object Length;
			byte btI2SWidth = 0;
			// Both the bare number and the _BITS spelling map to width codes 1 to 5; for example,
			// "24" or "24_BITS" gives 4. Any other string leaves 0, which this table never
			// produces.
			switch (StartConf.I2sWidth) {
			case "12":
			case "12_BITS":
				btI2SWidth = (byte)1;
				break;
			case "16":
			case "16_BITS":
				btI2SWidth = (byte)2;
				break;
			case "20":
			case "20_BITS":
				btI2SWidth = (byte)3;
				break;
			case "24":
			case "24_BITS":
				btI2SWidth = (byte)4;
				break;
			case "32":
			case "32_BITS":
				btI2SWidth = (byte)5;
				break;
			}

			// Length is received but not read here or in the other action overloads.
			if (!m_Device.GetOlympusProtocol ().AuroraSettingsStartI2sLoopBack (btI2SWidth, out Length)) {
				m_WriteStatus ("Com error");
				return false;
			}

			if (!m_ResponseEvent.WaitOne(m_ResponseTimeout))
			{
				return false;
			}

			if (m_AuroraSettingStatus == 0)
			{
				m_WriteStatus("ERROR: Failed to start Aurora loopback.");
				return false;
			}

			return true;
		}
		private bool AC_ExecuteAuroraAction(CACAuroraStopI2sLoopback StopConf)
		{		
			object Length;

			// Nothing is taken from StopConf. The overload exists so the dynamic dispatch in
			// AC_ApplyConfigElement has a target for this action type.
			if (!m_Device.GetOlympusProtocol ().AuroraSettingsStopI2sLoopBack (out Length)) {
				m_WriteStatus ("Com error");
				return false;
			}

			if (!m_ResponseEvent.WaitOne(m_ResponseTimeout))
			{
				return false;
			}

			if (m_AuroraSettingStatus == 0)
			{
				m_WriteStatus("ERROR: Failed to stop Aurora loopback.");
				return false;
			}

			return true;
		}
		private bool AC_ExecuteAuroraAction(CACAuroraStartMicToI2s MicConf)
		{		
			object Length;
			byte btI2SWidth = 0;
			byte btI2SSampleRate = 0;
			byte btMicInput = 0;
			byte btI2SOffset = 0;

			// Width codes start at 0 in this table, so 16 bits is 0 here but 2 in the loopback
			// table. An unmatched string also gives 0, the same code as 16 bits.
			switch (MicConf.I2sWidth) {
			case "16":
			case "16_BITS":
				btI2SWidth = (byte)0;
				break;
			case "24":
			case "24_BITS":
				btI2SWidth = (byte)1;
				break;
			case "32":
			case "32_BITS":
				btI2SWidth = (byte)2;
				break;
			}

			// Sample rate codes 0 to 4 run from 8 to 48 kHz; for example, "44.1" or "44_1_KHZ"
			// gives 3. An unmatched string gives 0, the 8 kHz code.
			switch (MicConf.I2sSampleRate) {
			case "8":
			case "8_KHZ":
				btI2SSampleRate = (byte)0;
				break;
			case "16":
			case "16_KHZ":
				btI2SSampleRate = (byte)1;
				break;
			case "32":
			case "32_KHZ":
				btI2SSampleRate = (byte)2;
				break;
			case "44.1":
			case "44_1_KHZ":
				btI2SSampleRate = (byte)3;
				break;
			case "48":
			case "48_KHZ":
				btI2SSampleRate = (byte)4;
				break;
			}

			// Channel codes are zero-based: "2" or "MIC2" gives 1. An unmatched string gives 0,
			// the same code as the first microphone.
			switch (MicConf.MicChannel) {
			case "1":
			case "MIC1":
				btMicInput = (byte)0;
				break;
			case "2":
			case "MIC2":
				btMicInput = (byte)1;
				break;
			case "3":
			case "MIC3":
				btMicInput = (byte)2;
				break;
			}

			// Convert.ToByte throws OverflowException for values outside 0 to 255, and a
			// non-numeric string throws FormatException. Either one escapes this method.
			btI2SOffset = Convert.ToByte (MicConf.I2sOffset);

			// The argument order puts the offset before the microphone input, which differs from
			// the order in which the values were derived above.
			if (!m_Device.GetOlympusProtocol ().AuroraSettingsStartMICtoI2S (btI2SWidth, btI2SSampleRate, btI2SOffset, btMicInput, out Length)) {
				m_WriteStatus ("Com error");
				return false;
			}

			if (!m_ResponseEvent.WaitOne(m_ResponseTimeout))
			{
				return false;
			}

			if (m_AuroraSettingStatus == 0)
			{
				m_WriteStatus("ERROR: Failed to start mic to I2s");
				return false;
			}

			return true;
		}
		private bool AC_ExecuteAuroraAction(CACAuroraStopMicToI2s StopMicConf)
		{		
			object Length;

			if (!m_Device.GetOlympusProtocol ().AuroraSettingsStopMICtoI2S (out Length)) {
				m_WriteStatus ("Com error");
				return false;
			}

			if (!m_ResponseEvent.WaitOne(m_ResponseTimeout))
			{
				return false;
			}

			if (m_AuroraSettingStatus == 0)
			{
				m_WriteStatus("ERROR: Failed to stop mic to I2S.");
				return false;
			}

			return true;
		}
		private bool AC_ExecuteAuroraAction(CACAuroraConfigAudioSpi SpiConf)
		{		
			object Length;
			byte tstrMicConfig = 0;
			byte tstrOutputDriver = 0;
			uint audioGainUint;
			byte[] audioGain;

			// Unmatched microphone or output driver strings leave 0, the same code as "NONE".
			switch (SpiConf.MicConfig) {
			case "NONE":
				tstrMicConfig = (byte)0;
				break;
			case "FRONT_MIC":
				tstrMicConfig = (byte)1;
				break;
			case "REAR_MIC":
				tstrMicConfig = (byte)2;
				break;
			case "BOTH_MICS":
				tstrMicConfig = (byte)3;
				break;
			case "TELECOIL":
				tstrMicConfig = (byte)4;
				break;
			case "DAI":
				tstrMicConfig = (byte)5;
				break;
			}

			switch (SpiConf.OutputDriver) {
			case "NONE":
				tstrOutputDriver = (byte)0;
				break;
			case "STANDARD":
				tstrOutputDriver = (byte)1;
				break;
			case "LOW_POWER":
				tstrOutputDriver = (byte)2;
				break;
			}

			// The gain is packed as its low 24 bits in big-endian order: byte i takes the value
			// shifted right by 16, 8, then 0. For a gain of 70000 (0x011170) the array is 0x01,
			// 0x11, 0x70. Bits above the 24th are dropped.
			audioGainUint = Convert.ToUInt32 (SpiConf.Gain);
			audioGain = new byte[3];
			for (int i = 0; i < 3; i++)
				audioGain [i] = (byte)(0xFF & (audioGainUint >> (8 * (2 - i))));

			if (!m_Device.GetOlympusProtocol ().AuroraSettingsConfigureAudioSPI (tstrMicConfig, tstrOutputDriver, audioGain, out Length)) {
				m_WriteStatus ("Com error");
				return false;
			}

			if (!m_ResponseEvent.WaitOne(m_ResponseTimeout))
			{
				return false;
			}

			if (m_AuroraSettingStatus == 0)
			{
				m_WriteStatus("ERROR: Failed to configure audio Spi.");
				return false;
			}

			return true;
		}


		private bool AC_SendTextStreamCommand(byte iDevice, string sCmd, string sNewLineChars, ushort iResponseLines, int iWriteTimeOut, int iReadTimeOut)
		{
			// The line ending is appended here, so callers pass the bare command text.
			bool bSucceeded = AC_TextStreamWrite (iDevice, sCmd + sNewLineChars, iWriteTimeOut);
			if (!bSucceeded)
				return false;

			//read the number of response lines expected
			while (iResponseLines-- > 0) {
				// sCmd is reused as the read target, so each reply overwrites the command text and
				// replies are discarded. With zero response lines the loop body never runs and
				// only the write counts.
				if (!AC_TextStreamReadLine (iDevice, out sCmd, iReadTimeOut)) {
					m_WriteStatus ("Failed to read a command response!");
					return false;
				}
			}

			return true;
		}
		private bool AC_TextStreamWrite(byte iDevice, string Data, int iWriteTimeOut)
		{
			ushort TempLength = 0;
			int Length = 0;
			byte Status;

			// Each char becomes one byte, and Convert.ToByte throws for chars above 255. Because
			// of that, Data.Length equals the byte count compared in the loop below.
			byte[] sBytes = Data.ToCharArray ().Select (c => Convert.ToByte (c)).ToArray ();

			// One timer bounds the whole write across all chunks, not each chunk.
			OneShotTimer Timer = new OneShotTimer (iWriteTimeOut);
			Timer.Start ();

			// Partial writes are resumed. For example, for 10 bytes where the device accepts 6,
			// the next call sends the 4 bytes from index 6 with length 4.
			while( Length < Data.Length && !Timer.m_bElapsed)
			{
				// The slice starts at the running total in Length.
				bool bSucceeded = m_Device.GetOlympusProtocol ().TextStreamWrite (iDevice, sBytes.Skip (Length).ToArray (), (ushort)(Data.Length - Length), out TempLength, out Status);
				// The accepted count is added before the failure check, though on failure the
				// method returns false at once anyway.
				Length += TempLength;

				if (!bSucceeded)
				{
					return false;
				}

				// The short sleep runs only while bytes remain, so a complete write returns
				// without delay.
				if (Length < Data.Length)
					Thread.Sleep (1);
			}

			// Reaching this point with bytes left means the timer elapsed first.
			if (Length < Data.Length)
				return false;

			return true;
		}
		private bool AC_TextStreamReadLine(byte iDevice, out string Data, int iReadTimeOut)
		{
			ushort Length = 0;
			byte Status;
			// This initial array is replaced by the buffer returned through the TextStreamRead out
			// parameter.
			byte[] buffer = new byte[64];
			StringBuilder tempData = new StringBuilder ();

			bool bWaitForReady = false;

			ushort MaxReadLength;
			byte[] aiCarriedData = null;
			OneShotTimer Timer = new OneShotTimer (iReadTimeOut);
			Timer.Start ();

			while(!bWaitForReady && !Timer.m_bElapsed)
			{
				// Reamining read data from the previous read operation
				if (m_aiRemainingReadData != null) {
					
					// Bytes held back from the previous call are placed in front of this read. The
					// request size shrinks so the combined data stays within 64 bytes; for
					// example, 10 carried bytes lead to a request for 54.
					aiCarriedData = m_aiRemainingReadData;
					MaxReadLength = (ushort)(64 - m_aiRemainingReadData.Length);
					m_aiRemainingReadData = null;
				} else {
					MaxReadLength = 64;
				}

				if (!m_Device.GetOlympusProtocol ().TextStreamRead (iDevice, MaxReadLength, out buffer, out Length, out Status)) {
					// On a protocol failure, whatever text has been collected is still returned
					// through Data.
					Data = tempData.ToString ();
					return false;
				}

				if (aiCarriedData != null) {
					buffer = aiCarriedData.Concat (buffer.Take (Length)).ToArray ();
					// After merging, Length covers the carried bytes plus the new ones, so the
					// checks below treat them as one read.
					Length = (ushort)buffer.Length;
					aiCarriedData = null;
				}

				// The line ends at the byte whose value equals NumberOfWaitForReadyRetries. Only
				// the first Length bytes are searched because the returned buffer can hold more
				// than was read.
				bWaitForReady = buffer.Take (Length).Contains ((byte)NumberOfWaitForReadyRetries);

				// Collect the contents of the byte buffer until we encounter
				// a 'wait for ready' command
				if (!bWaitForReady) {
					// With no delimiter, the whole chunk is kept and reading continues after a
					// short sleep until the timer elapses.
					tempData.Append (Encoding.ASCII.GetString (buffer.Take (Length).ToArray ()));
					Thread.Sleep (1);
				}
				else
				{
					// In case the text buffer contains more data than just the 'wait for ready' command...
					int idx = Array.IndexOf(buffer, (byte)NumberOfWaitForReadyRetries);
					// Text up to and including the delimiter goes into this line. The bytes after
					// it stay in m_aiRemainingReadData for the next call; that array is empty, not
					// null, when the delimiter was the last byte.
					tempData.Append (Encoding.ASCII.GetString (buffer.Take (idx + 1).ToArray ()));
					m_aiRemainingReadData = buffer.Skip (idx + 1).ToArray ();	// ... then store the remaining bytes in a seperate array for the next read operation
				}
			}
			Data = tempData.ToString ();

			// True only when a delimiter was found and the timer had not yet elapsed at this
			// check. Text collected on failure is still handed back.
			if (bWaitForReady && !Timer.m_bElapsed)
				return true;
			else
				return false;
		}

		private bool AC_Wait(string TimeString)
		{
			int Time;
			try
			{
				// Any parse failure, including an empty string or a number too large for an int,
				// is turned into a false result with a message.
				Time = int.Parse(TimeString);
			}catch
			{
				m_WriteStatus("The <WAIT> time value is not an integer!");
				return false;
			}
			// The value is in milliseconds.
			Thread.Sleep(Time);
			return true;
		}

		private bool AC_ExecuteBTCommand(CACBTCommand BTCommand)
		{ 
			// BT commands end in CR LF and use the 500 ms BT write and read timeouts. The reply
			// count comes from the command entry.
			if (!AC_SendTextStreamCommand (BT_DEVICE, BTCommand.Command, "\r\n", BTCommand.ResponseLines, iMAX_BT_WRITE_TIMEOUT, iMAX_BT_READ_TIMEOUT)) {
				m_WriteStatus ("BT Command failed: " + BTCommand);
				return false;
			}

			return true;
		}
		private bool AC_ExecuteBTCommand(CACBTWait BTWait)
		{ 
			// The BT wait element reuses AC_Wait, so its time string follows the same integer
			// rules.
			return AC_Wait(BTWait.Time);
		}


		private bool AC_ApplyConfigElement(CACBTConfig BTConfig)
		{
			byte Status;

			// The Bluecore reset comes first, before the text stream for BT_DEVICE is enabled.
			m_Device.ResetBluecore ();

			if (!m_Device.GetOlympusProtocol ().TextStreamEnable (BT_DEVICE, TEXTSTREAM_ENABLE_ENABLE_ENABLE, out Status))
			{
				m_WriteStatus ("Could not write BT Commands since a DSP Textstream enable call failed!");
				return false;
			}

			dynamic csBTCommand;
			foreach (var BTCommand in BTConfig.m_BTCommandList) {
				csBTCommand = BTCommand;
				// Dynamic dispatch picks the overload for a text command or a wait by the
				// element's runtime type. The first failure ends the list.
				if (!AC_ExecuteBTCommand (csBTCommand)) {
					return false;
				}
			}

			// The stream is disabled again once every command has succeeded.
			if (!m_Device.GetOlympusProtocol ().TextStreamEnable (BT_DEVICE, TEXTSTREAM_ENABLE_ENABLE_DISABLE, out Status))
			{
				m_WriteStatus ("Could not write BT Commands since a BT Textstream disable call failed!");
				return false;
			}
			return true;
		}



        private bool AC_ApplyConfig_WaitForReady(IsReadyCommandDelegate IsReadyCommand, int NumberOfRetries, int WaitingTimeBetweenRetries)
        {
            // Polls up to NumberOfRetries times, and a status of exactly 1 counts as ready. With
            // ten retries 2000 ms apart, the wait can last about 20 s, because the sleep also
            // follows the last failed poll. Zero retries returns false without polling.
            for (int i = 0; i < NumberOfRetries; i++)
            {
                m_WriteStatus("Waiting round: " + i + "/" + NumberOfRetries);
                byte CurrentStatus;
                IsReadyCommand(out CurrentStatus);

                if (CurrentStatus == 1)
                {
                    m_WriteStatus("Ready!");
                    return true;
                }

                Thread.Sleep(WaitingTimeBetweenRetries);
            }

            m_WriteStatus("Not ready in time!");
            return false;
        }


		private bool AC_ExecuteAMAction(CACAMConfigure Configuration)
		{ 
			object Length;
			// Every entry updates one accumulated object, so a later entry of the same kind
			// overwrites an earlier one. Fields no entry touches keep their defaults.
			LunaAudioConfigurationData tempConfigData = new LunaAudioConfigurationData();

			foreach (var configEntry in Configuration.AMConfigurationData)
			{

				// Dispatch is by the entry's runtime type. Passing the data by ref lets each
				// overload update the accumulated value.
				if (!AC_ExecuteAMConfigureAction ((dynamic)configEntry, ref tempConfigData))
					return false;
			}

			// WriteString name must be null terminated!
			char[] cName = (tempConfigData.m_sName + "\0").ToCharArray ();
			// Both strings get the null terminator the comment above requires. An empty name
			// becomes a single null char.
			char[] cRouteReqPar = (tempConfigData.m_ROUTEREQPAR + "\0").ToCharArray ();

			// Success here is judged only by the response status awaited below, not by the value
			// this call returns.
			m_Device.GetOlympusProtocol().AudioManagerConfigure(
				cName,
				(byte)tempConfigData.m_I2SConfig,
				(byte)tempConfigData.m_BCI2SIn,
				(byte)tempConfigData.m_BCI2SOut,
				cRouteReqPar,
				(byte)tempConfigData.m_AuroraMicConfig,
				(byte)tempConfigData.m_AuroraTelecoilConfig,
				(byte)tempConfigData.m_bAuroraOBLEOut,
				(byte)tempConfigData.m_bAuroraI2SOut,
				(byte)tempConfigData.m_bAuroraDDCOut,
				(byte)tempConfigData.m_AuroraOBLEContent,
				(byte)tempConfigData.m_AuroraOBLECodec,
				(byte)tempConfigData.m_AuroraOBLERate,
				(byte)tempConfigData.m_AuroraOBLEChannels,
				(uint[])tempConfigData.m_iAuroraMixerGains,
				(byte)tempConfigData.m_SampleRateConversionMode,
				out Length);

			// The configure request gets a fixed 20000 ms wait, longer than the 2000 ms used for
			// the Aurora requests.
			if (!m_ResponseEvent.WaitOne (20000)) {
				m_WriteStatus ("ERROR: The configure command timed out.");
				return false;
			}

			if (m_AudioManagerConfigureStatus == 0)
			{
				m_WriteStatus("ERROR: Failed to configure the AudioManager.");
				return false;
			}

			return true;
		}
		public class OlympusAudioConfigurationData
		{
			/// <summary>
			/// Defaults: OBLE content NOT_USED, codec CVSDOUT, mono channels and HIGH sample rate
			/// conversion. The other enum fields start at their zero value.
			/// </summary>
			public string m_sName = "";
			public string m_ROUTEREQPAR = "";
			public CACAMI2SConfig.EI2SConfig m_I2SConfig;
			public CACAMBCI2SInConfig.EBCI2SInConfig m_BCI2SIn;
			public CACAMBCI2SOutConfig.EBCI2SOutConfig m_BCI2SOut;
			public CACAMMicConfig.EMicConfig m_AuroraMicConfig;
			public CACAMTelecoilConfig.ETelecoilConfig m_AuroraTelecoilConfig;
			public CACAMOBLEOut.EOBLEOutputStatus m_bAuroraOBLEOut;
			public CACAMI2SOut.EI2SOutputStatus m_bAuroraI2SOut;
			public CACAMDDCOut.EDDCOutputStatus m_bAuroraDDCOut;
			public CACAMOBLEContent.EOBLEContent m_AuroraOBLEContent = CACAMOBLEContent.EOBLEContent.NOT_USED;
			public CACAMOBLECodec.EOBLECodec m_AuroraOBLECodec = CACAMOBLECodec.EOBLECodec.CVSDOUT;
			public CACAMOBLERate.EOBLERate m_AuroraOBLERate;
			public CACAMOBLEChannels.EOBLEChannels m_AuroraOBLEChannels = CACAMOBLEChannels.EOBLEChannels.MONO;
			/// <summary>
			/// The 15 gain slots hold three outputs of five gains each, laid out as the mixer
			/// action indexes them.
			/// </summary>
			public UInt32[] m_iAuroraMixerGains = new UInt32[15];
			public CACAMSRateConvMode.ESRateConvMode m_SampleRateConversionMode = CACAMSRateConvMode.ESRateConvMode.HIGH;
		}
		/// <summary>
		/// Each configure overload copies one setting into the accumulated data. The BCI2S output
		/// overload also sets the ROUTEREQPAR string.
		/// </summary>
		private bool AC_ExecuteAMConfigureAction(CACAMI2SConfig I2SConfig, ref LunaAudioConfigurationData Configuration)
		{
			Configuration.m_I2SConfig = I2SConfig.I2SConfig;
			return true;
		}
		private bool AC_ExecuteAMConfigureAction(CACAMBCI2SInConfig BCI2SInConfig, ref LunaAudioConfigurationData Configuration)
		{
			Configuration.m_BCI2SIn = BCI2SInConfig.BCI2SInConfig;
			return true;
		}
		private bool AC_ExecuteAMConfigureAction(CACAMBCI2SOutConfig BCI2SOutConfig, ref LunaAudioConfigurationData Configuration)
		{
			Configuration.m_BCI2SOut = BCI2SOutConfig.BCI2SOutConfig;
			Configuration.m_ROUTEREQPAR = BCI2SOutConfig.ROUTEREQPAR;
			return true;
		}
		private bool AC_ExecuteAMConfigureAction(CACAMMicConfig MicConfig, ref LunaAudioConfigurationData Configuration)
		{
			Configuration.m_AuroraMicConfig = MicConfig.MicConfig;
			return true;
		}
		private bool AC_ExecuteAMConfigureAction(CACAMTelecoilConfig TelecoilConfig, ref LunaAudioConfigurationData Configuration)
		{
			Configuration.m_AuroraTelecoilConfig = TelecoilConfig.TelecoilConfig;
			return true;
		}
		private bool AC_ExecuteAMConfigureAction(CACAMOBLEOut OBLEOut, ref LunaAudioConfigurationData Configuration)
		{
			Configuration.m_bAuroraOBLEOut = OBLEOut.OBLEOut;
			return true;
		}
		private bool AC_ExecuteAMConfigureAction(CACAMI2SOut I2SOut, ref LunaAudioConfigurationData Configuration)
		{
			Configuration.m_bAuroraI2SOut = I2SOut.I2SOut;
			return true;
		}
		private bool AC_ExecuteAMConfigureAction(CACAMDDCOut DDCOut, ref LunaAudioConfigurationData Configuration)
		{
			Configuration.m_bAuroraDDCOut = DDCOut.DDCOut;
			return true;
		}
		private bool AC_ExecuteAMConfigureAction(CACAMOBLEContent Content, ref LunaAudioConfigurationData Configuration)
		{
			Configuration.m_AuroraOBLEContent = Content.OBLEContent;
			return true;
		}
		private bool AC_ExecuteAMConfigureAction(CACAMOBLECodec Codec, ref LunaAudioConfigurationData Configuration)
		{
			Configuration.m_AuroraOBLECodec = Codec.OBLECodec;
			return true;
		}
		private bool AC_ExecuteAMConfigureAction(CACAMOBLERate Rate, ref LunaAudioConfigurationData Configuration)
		{
			Configuration.m_AuroraOBLERate = Rate.OBLERate;
			return true;
		}
		private bool AC_ExecuteAMConfigureAction(CACAMOBLEChannels Channels, ref LunaAudioConfigurationData Configuration)
		{
			Configuration.m_AuroraOBLEChannels = Channels.OBLEChannels;
			return true;
		}
		private bool AC_ExecuteAMConfigureAction(CACAMMixer Mixer, ref LunaAudioConfigurationData Configuration)
		{
			// Mixer elements are dispatched by runtime type like the other entries. The first one
			// rejected ends the mixer with false.
			foreach (var mixerElement in Mixer.MixerElements) {
				if (!AC_ExecuteAMMixerAction ((dynamic)mixerElement, ref Configuration))
					return false;
			}
			return true;
		}
		private bool AC_ExecuteAMMixerAction(CACAMMixerGains Gains, ref LunaAudioConfigurationData Configuration)
		{
			// Outputs above 2 and more than five gains are rejected. The gains are copied to slot
			// output × 5; for example, output 2 with four gains fills slots 10 to 13.
			// GetFixpointGains must return at least as many values as gains holds, or Array.Copy
			// throws.
			if (Gains.output > 2)
				return false;

			if (Gains.gains.Length > 5)
				return false;

			int index = Gains.output * 5;

			Array.Copy (Gains.GetFixpointGains (), 0, Configuration.m_iAuroraMixerGains, index, Gains.gains.Length);
			return true;
		}
		private bool AC_ExecuteAMConfigureAction(CACAMSRateConvMode SRateConvMode, ref LunaAudioConfigurationData Configuration)
		{
			Configuration.m_SampleRateConversionMode = SRateConvMode.SRateConvMode;
			return true;
		}
		private bool AC_ExecuteAMAction(CACAMWait Wait)
		{ 
			int Time;
			// A bad time string returns false with no status message, unlike AC_Wait.
			if (!int.TryParse (Wait.Time, out Time))
				return false;

			Thread.Sleep (Time);
			return true;
		}


		/// <summary>
		/// One event serves every request, and each sender waits for its answer before sending the
		/// next request. It starts unsignalled.
		/// </summary>
		private AutoResetEvent m_ResponseEvent = new AutoResetEvent (false);
		private delegate bool IsReadyCommandDelegate (out byte Status);

		private OlympusDevice m_Device;
		private WriteStatusDelegateType m_WriteStatus;


		/// <summary>
		/// Each field is written by its response handler and read after the event wait. Zero is
		/// treated as failure.
		/// </summary>
		private byte m_AudioManagerOpenStatus;
		private byte m_AudioManagerCloseStatus;
		private byte m_AudioManagerResetStatus;
		private byte m_AudioManagerStartStatus;
		private byte m_AudioManagerConfigureStatus;
		private byte m_AudioManagerRequestStatus;
		private byte m_AuroraSettingStatus;

		/// <summary>
		/// In milliseconds. Every Aurora settings request waits this long for its response.
		/// </summary>
		private const int m_ResponseTimeout = 2000;

		// Textstream (BT) defines
		private const byte BT_DEVICE = 0;

		/// <summary>
		/// Values passed to TextStreamEnable: 1 enables the BT stream and 0 disables it.
		/// </summary>
		private const byte TEXTSTREAM_ENABLE_ENABLE_DISABLE = (byte)0;
		private const byte TEXTSTREAM_ENABLE_ENABLE_ENABLE = (byte)1;

		//byte array to store remaining read data
		private byte[] m_aiRemainingReadData;

		/// <summary>
		/// Millisecond limits used by the BT command path for the whole write and for each reply
		/// line.
		/// </summary>
		private const int iMAX_BT_READ_TIMEOUT = 500;
		private const int iMAX_BT_WRITE_TIMEOUT = 500;

		private const int iMAX_DSP_READ_TIMEOUT = 500;
		private const int iMAX_DSP_WRITE_TIMEOUT = 500;

		/// <summary>
		/// This value is also the byte that AC_TextStreamReadLine treats as the end of a reply
		/// line.
		/// </summary>
		private const int NumberOfWaitForReadyRetries = 10;
		private const int TimeBetweenRetries = 2000;

    }
}
