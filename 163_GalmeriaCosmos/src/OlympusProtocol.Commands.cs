using System;
using System.Linq;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// This class describes the communication of Nautilus compliant devices.
    /// </summary>
    public partial class OlympusProtocol : NautilusProtocol
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OlympusProtocol"/> class.
        /// </summary>
        /// <param name="e">The e.</param>
        public OlympusProtocol(ProtocolEndpoint e)
            : base(e)
        {
        }

        /// <summary>
        /// Returns the Nautilus protocol version implemented by this protocol.
        /// </summary>
        /// <returns>The Nautilus protocol version.</returns>
        public byte PROTOCOL_VERSION_NAUTILUS()
        {
            return 1;
        }

        /// <summary>
        /// Returns the major protocol version implemented by this protocol.
        /// </summary>
        /// <returns>The major protocol version.</returns>
        public byte PROTOCOL_VERSION_MAJOR()
        {
            return 0;
        }

        /// <summary>
        /// Returns the minor protocol version implemented by this protocol.
        /// </summary>
        /// <returns>The minor protocol version.</returns>
        public byte PROTOCOL_VERSION_MINOR()
        {
            return 0;
        }

        /// <summary>
        /// Executes a hardware reset of the audio processing unit.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AudioManagerReset(out object handle)
        {
            // Like the other handle-based requests, this only sends the frame. The result comes
            // back through the handle, and nothing is parsed here.
            ByteStream r = new ByteStream(Opcodes_AudioManagerReset);
            
            // send frame and wait for response
            if (!Send(r, out handle))
            {
                // A false return means the frame was not sent. In that case handle is whatever
                // Send set.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts the audio processing unit. All API is expected to be available with completion of this request.
        /// </summary>
        /// <param name="Config">The configuration selection: 0 - aurora result mode; 1 - Simulation mode (triggers OE frameworks debug mechanism)</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AudioManagerStart(byte Config, out object handle)
        {
            // Config is one byte. 0 selects result mode and 1 selects simulation mode, as listed
            // in the summary.
            ByteStream r = new ByteStream(Opcodes_AudioManagerStart);

            // serialize request
            r.Put(Config);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops the processing unit and powers down.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AudioManagerStop(out object handle)
        {
            ByteStream r = new ByteStream(Opcodes_AudioManagerStop);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the status of the audio subsystem.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool AudioManagerMute(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            // The commands that report a status expect a reply of exactly one byte, which carries
            // the Status value.
            byte[] opcode = Opcodes_AudioManagerMute;
            // This must equal the number of bytes read below. A mismatch would make the exchange
            // fail or leave bytes unread.
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                // If the send fails, Status keeps its reset value 0, which is also the success
                // code. Callers must check the return value before trusting Status.
                return false;
            }

            // deserialize response
            try
            {
                // If the reply is shorter than expected, GetByte throws. The catch turns that into
                // a false return.
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Returns the status of the audio subsystem.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool AudioManagerPlay(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_AudioManagerPlay;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Returns the status of the audio subsystem.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool AudioManagerReady(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_AudioManagerReady;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Configures the complete audio framework.
        /// </summary>
        /// <param name="Name">Configuration ID string.</param>
        /// <param name="I2SConfig">BC Clock Config/SRI Clock Output.</param>
        /// <param name="BCI2SIn">BC CLK Divider.</param>
        /// <param name="BCI2SOut">BC LRCLK Divider.</param>
        /// <param name="ROUTEREQPAR">Value of ROUTEREQ Pin in potentiometric mode.</param>
        /// <param name="MicConfig">Microphone routing selection.</param>
        /// <param name="TelecoilConfig">Telecoil routing selection.</param>
        /// <param name="OBLEOut">OBLE routing selection.</param>
        /// <param name="I2SOut">I2S routing selection.</param>
        /// <param name="DDCOut">DDC routing selection.</param>
        /// <param name="OBLEContent">OBLE IC identifier.</param>
        /// <param name="OBLECodec">OBLE IC identifier.</param>
        /// <param name="OBLERate">OBLE IC identifier.</param>
        /// <param name="OBLEChannels">OBLE IC identifier.</param>
        /// <param name="MixerGains">Mixer matrix settings.</param>
        /// <param name="SRateConvMode">SRC_Out setting.</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AudioManagerConfigure(char[] Name, byte I2SConfig, byte BCI2SIn, byte BCI2SOut, char[] ROUTEREQPAR, byte MicConfig, byte TelecoilConfig, byte OBLEOut, byte I2SOut, byte DDCOut, byte OBLEContent, byte OBLECodec, byte OBLERate, byte OBLEChannels, uint[] MixerGains, byte SRateConvMode, out object handle)
        {
            // The request is a fixed layout with no length or tag per field, so the order and
            // widths of the Put calls below are the wire format. Reordering, dropping or resizing
            // any field shifts every later field.
            ByteStream r = new ByteStream(Opcodes_AudioManagerConfigure);

            // serialize request
            r.Put(Name, 16);
            r.Put(I2SConfig);
            r.Put(BCI2SIn);
            r.Put(BCI2SOut);
            // ROUTEREQPAR always takes 48 character slots and sits between the byte fields, so its
            // width sets the offset of MicConfig and everything after it.
            r.Put(ROUTEREQPAR, 48);
            r.Put(MicConfig);
            r.Put(TelecoilConfig);
            r.Put(OBLEOut);
            r.Put(I2SOut);
            r.Put(DDCOut);
            r.Put(OBLEContent);
            r.Put(OBLECodec);
            r.Put(OBLERate);
            r.Put(OBLEChannels);
            // MixerGains is always written as 15 entries. The matrix must be filled to that count,
            // because the following SRateConvMode field is placed straight after it.
            r.Put(MixerGains, 15);
            // This is the last field. Taking the field counts in order gives 16 name chars, 3
            // bytes, 48 route chars, 9 bytes, 15 gains and 1 byte.
            r.Put(SRateConvMode);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Switches the audio subsystem routing to the digital head-set.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AudioManagerOpen(out object handle)
        {
            ByteStream r = new ByteStream(Opcodes_AudioManagerOpen);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes the audio subsystem and restores the last state.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AudioManagerClose(out object handle)
        {
            ByteStream r = new ByteStream(Opcodes_AudioManagerClose);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method is for request adjustments of the audiomanager.
        /// </summary>
        /// <param name="Command">The adjustment request, e.g. 1 = set all global gain (gain in dB is added to the offset).</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AudioManagerRequest(byte Command, out object handle)
        {
            // Command is passed through unchecked. The device decides what each value means, for
            // example 1 for setting the global gain.
            ByteStream r = new ByteStream(Opcodes_AudioManagerRequest);

            // serialize request
            r.Put(Command);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Request FSM to leave idle state for open state.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool AuroraControlFSMOpen(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            // The Aurora FSM commands share one shape: an opcode with no payload, and a one-byte
            // status in reply.
            byte[] opcode = Opcodes_AuroraControlFSMOpen;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Request FSM to leave open state for idle state.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool AuroraControlFSMClose(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            // Close is the counterpart of Open. The state it leaves for is chosen by the device,
            // not by this host code.
            byte[] opcode = Opcodes_AuroraControlFSMClose;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Requests ROM boot and enables chip.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool AuroraControlFSMRequestBoot(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            // Per its summary, this boot request is what enables the chip. Queries such as IsReady
            // are expected to follow it.
            byte[] opcode = Opcodes_AuroraControlFSMRequestBoot;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Returns the status of the chip.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool AuroraControlFSMIsReady(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_AuroraControlFSMIsReady;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Requests HI connection (HI must power up before).
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool AuroraControlFSMRequestConnectHI(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            // The summary requires the HI to be powered before this call. The host does not check
            // that.
            byte[] opcode = Opcodes_AuroraControlFSMRequestConnectHI;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Returns the status of the connection with HI.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool AuroraControlFSMIsConnected(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_AuroraControlFSMIsConnected;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Requests the power off sequence.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool AuroraControlFSMRequestOff(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_AuroraControlFSMRequestOff;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Returns the status of the power down state.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool AuroraControlFSMIsOff(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_AuroraControlFSMIsOff;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Returns the status of the open state.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool AuroraControlFSMIsOpen(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_AuroraControlFSMIsOpen;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Write hardware version.
        /// </summary>
        /// <param name="Version">3 - CD RevD, 4 - CD RevE.</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsInfoVersion(byte Version, out object handle)
        {
            // Version is sent as one byte. The summary lists 3 and 4 as the known values.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsInfoVersion);

            // serialize request
            r.Put(Version);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Activates I2S loop back Tx from RX path (I2S configuration has to be separately activated).
        /// </summary>
        /// <param name="I2sWidth">0 - 8 Bit, 1 - 16 Bit, 2 - 24 Bit, 3 - 32 Bit.</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsStartI2sLoopBack(byte I2sWidth, out object handle)
        {
            // I2sWidth is a code, not a bit count: 0 means 8 bits, 1 means 16, 2 means 24 and 3
            // means 32.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsStartI2sLoopBack);

            // serialize request
            r.Put(I2sWidth);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deactivates I2S loop back Tx from RX path.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsStopI2sLoopBack(out object handle)
        {
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsStopI2sLoopBack);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets and Mutes the audio frame when HI FSM is in open state.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsStart(out object handle)
        {
            // Per the summaries, Start and Stop gate access to the audio frame only while the HI
            // FSM is open.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsStart);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disables access to the audio frame when HI FSM is in open state.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsStop(out object handle)
        {
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsStop);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Programs the BD ADDR.
        /// </summary>
        /// <param name="BdAddr">BD ADDR in internal format, last byte in MSB.</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsWriteBdAddr(byte[] BdAddr, out object handle)
        {
            // The BD ADDR is always sent as 6 bytes, in the device's internal order with the last
            // byte in the MSB. The caller's array must already be in that order.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsWriteBdAddr);

            // serialize request
            r.Put(BdAddr, 6);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads BD ADDR in its current mode. So the command can be called no matter if the BD ADDR has been read already.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsPreReadBdAddr(out object handle)
        {
            // PreRead reads the address in whichever mode is current, so it can be repeated.
            // ReadBdAddr reads it in platform mode.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsPreReadBdAddr);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads BD ADDR in the platform mode.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsReadBdAddr(out object handle)
        {
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsReadBdAddr);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Programs RF Trim values.
        /// </summary>
        /// <param name="frefcal">Calibration value to be programmed.</param>
        /// <param name="fref_tx">FREF_TX on/off.</param>
        /// <param name="fref_external">FREF_EXTERNAL on/off.</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsCommitRF3FrequencyTrim(Int32 frefcal, byte fref_tx, byte fref_external, out object handle)
        {
            // The trim is one Int32 followed by two on/off bytes. frefcal is signed, so negative
            // values go out as they are.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsCommitRF3FrequencyTrim);

            // serialize request
            r.Put(frefcal);
            r.Put(fref_tx);
            r.Put(fref_external);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Programs DTM auto test values.
        /// </summary>
        /// <param name="DtmAutoTest">DTM auto test values.</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsCommitDtmAutoTest(byte[] DtmAutoTest, out object handle)
        {
            // The DTM auto-test block is fixed at 4 bytes.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsCommitDtmAutoTest);

            // serialize request
            r.Put(DtmAutoTest, 4);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts continious TX burst for RF Trim using DTM.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsEnableContinuousTx(out object handle)
        {
            // Per the summaries, continuous TX runs until DisableContinuousTx is sent. Pair the
            // two calls so the radio is not left transmitting.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsEnableContinuousTx);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops continious TX burst for RF Trim.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsDisableContinuousTx(out object handle)
        {
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsDisableContinuousTx);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Start mic calibration.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsStartMicMatchCalibration(out object handle)
        {
            // The mic match calibration runs between this Start and StopMicCalibrationAndCommit.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsStartMicMatchCalibration);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stop mic calibration.
        /// </summary>
        /// <param name="LastBand">true if this is the last band.</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsStopMicCalibrationAndCommit(byte LastBand, out object handle)
        {
            // LastBand is sent as a byte. A nonzero value marks the final band, so the commit step
            // covers all bands.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsStopMicCalibrationAndCommit);

            // serialize request
            r.Put(LastBand);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Start ANT based erase sequence.
        /// </summary>
        /// <param name="CoexValues">Coex GPIO settings.</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsEnableBoundaryScan(byte[] CoexValues, out object handle)
        {
            // The coex GPIO settings are fixed at 2 bytes.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsEnableBoundaryScan);

            // serialize request
            r.Put(CoexValues, 2);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Set the default nodes shipped with the Scoot audio gecko file.
        /// </summary>
        /// <param name="GeckoValues">Nodes to setting from the Gecko Header file Boot_Scoot(_ME.h).</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsSetGeckoDefaultParameters(byte[] GeckoValues, out object handle)
        {
            // The Gecko default parameters are always sent as 13 bytes.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsSetGeckoDefaultParameters);

            // serialize request
            r.Put(GeckoValues, 13);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// PA support if connected to GPIO pins.
        /// </summary>
        /// <param name="PaSettings">0 - PA not connected, 1 - PA through direct GPIO access, 2 - PA through debugger.</param>
        /// <param name="PinSetup">Pinsetup if PAEnable is 1.</param>
        /// <param name="Direction">PA direction pin.</param>
        /// <param name="Value">PA pin state.</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsUpdatePaRegister(byte PaSettings, byte[] PinSetup, byte Direction, byte Value, out object handle)
        {
            // PaSettings comes first. The two PinSetup bytes follow, then the direction and the
            // pin value.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsUpdatePaRegister);

            // serialize request
            r.Put(PaSettings);
            r.Put(PinSetup, 2);
            r.Put(Direction);
            r.Put(Value);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts I2S Tx from left or right MIC IN.
        /// </summary>
        /// <param name="I2sWidth">0 - 8 Bit, 1 - 16 Bit, 2 - 24 Bit, 3 - 32 Bit.</param>
        /// <param name="I2sSampleRate">8000, 16000, 20000 or 44100 kHz.</param>
        /// <param name="I2sOffset">Offset of the I2S frame.</param>
        /// <param name="MicChannel">0 - Left MIC, 1 - Right MIC.</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsStartMICtoI2S(byte I2sWidth, byte I2sSampleRate, byte I2sOffset, byte MicChannel, out object handle)
        {
            // The four settings are single bytes, so I2sSampleRate cannot carry a rate such as
            // 44100 directly. It is sent as the byte the caller gives.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsStartMICtoI2S);

            // serialize request
            r.Put(I2sWidth);
            r.Put(I2sSampleRate);
            r.Put(I2sOffset);
            r.Put(MicChannel);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops I2S Tx from left or right MIC IN.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsStopMICtoI2S(out object handle)
        {
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsStopMICtoI2S);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Start mic calibration.
        /// </summary>
        /// <param name="TargetValue">The target digital value.</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsStartMicLevelCalibration(uint TargetValue, out object handle)
        {
            // TargetValue is the digital level that mic level calibration aims for, sent as one
            // uint.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsStartMicLevelCalibration);

            // serialize request
            r.Put(TargetValue);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stop mic calibration.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsStopMicLevelCalibrationAndCommit(out object handle)
        {
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsStopMicLevelCalibrationAndCommit);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Configures audio output route.
        /// </summary>
        /// <param name="MicConfig">Mic routing.</param>
        /// <param name="OutputDriver">Speaker output.</param>
        /// <param name="Gain">Bit0: (0:6db switch off / 1:6dB switch on), Bit1: (0:PGA -30 to 0dB / 1:PGA 0 to 30dB), Bit2: (0 PGA=-30 to +30 Continous / 1:PGA = -30, -20, -10, 0dB steps).</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsConfigureAudioSPI(byte MicConfig, byte OutputDriver, byte[] Gain, out object handle)
        {
            // Gain is always 3 bytes. Bit 0 switches the 6 dB stage, bit 1 selects the PGA range,
            // and bit 2 selects continuous or stepped PGA.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsConfigureAudioSPI);

            // serialize request
            r.Put(MicConfig);
            r.Put(OutputDriver);
            r.Put(Gain, 3);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Enables COEX_A0, COEX_A1, COEX_A2, COEX_A4 pins.
        /// </summary>
        /// <param name="CoexDirections">Sets the direction of the pin [1 = output, 0 = intput].</param>
        /// <param name="CoexValues">Sets the value of the pin.</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsControlCoexPins(byte CoexDirections, byte CoexValues, out object handle)
        {
            // CoexDirections and CoexValues are one byte each. A 1 in a direction bit makes that
            // pin an output.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsControlCoexPins);

            // serialize request
            r.Put(CoexDirections);
            r.Put(CoexValues);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads back a single frequency in MIC matching for debugging.
        /// </summary>
        /// <param name="Band">Number of MIC matching band to be read back.</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsReadMicMatchBandXCalibResult(byte Band, out object handle)
        {
            // Band selects one MIC matching band, so bands are read back one at a time.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsReadMicMatchBandXCalibResult);

            // serialize request
            r.Put(Band);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads MIC level.
        /// </summary>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsReadMicLevelCalibResult(out object handle)
        {
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsReadMicLevelCalibResult);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads back a gain idx calibration result.
        /// </summary>
        /// <param name="IDX">Gain index.</param>
        /// <param name="handle">Response handle of request frame.</param>
        /// <returns></returns>
        public virtual bool AuroraSettingsReadMicLevelIDXCalibResult(byte IDX, out object handle)
        {
            // IDX selects which gain index result the device reports.
            ByteStream r = new ByteStream(Opcodes_AuroraSettingsReadMicLevelIDXCalibResult);

            // serialize request
            r.Put(IDX);

            // send frame and wait for response
            if (!Send(r, out handle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Just pings.
        /// </summary>
        /// <returns></returns>
        public virtual bool InfoPing()
        {
            byte[] opcode = Opcodes_InfoPing;
            // A ping expects no reply payload. Success only means the device answered the opcode.
            int lengthRecv = 0;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the device's vendor name.
        /// </summary>
        /// <param name="VendorName">Name of the vendor.</param>
        /// <returns></returns>
        public virtual bool InfoVendor(out char[] VendorName)
        {
            // reset out value
            VendorName = null;
            byte[] opcode = Opcodes_InfoVendor;
            // The vendor name is a fixed 16 characters. Shorter names arrive padded, and the array
            // is not trimmed.
            int lengthRecv = 16;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                // If the read fails, VendorName stays null rather than partial.
                VendorName = rsp.GetChar(16);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Gets the device's product name.
        /// </summary>
        /// <param name="ProductName">Name of the product.</param>
        /// <returns></returns>
        public virtual bool InfoProduct(out char[] ProductName)
        {
            // reset out value
            ProductName = null;
            byte[] opcode = Opcodes_InfoProduct;
            int lengthRecv = 16;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                ProductName = rsp.GetChar(16);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Returns the device's current version.
        /// </summary>
        /// <param name="Mode">The mode.</param>
        /// <param name="Major">The major.</param>
        /// <param name="Minor">The minor.</param>
        /// <param name="Build">The build.</param>
        /// <returns></returns>
        public virtual bool InfoVersion(out byte Mode, out byte Major, out byte Minor, out byte Build)
        {
            // reset out value
            Mode = (byte)0;
            Major = (byte)0;
            Minor = (byte)0;
            Build = (byte)0;
            // The reply is 4 single bytes, read in the order Mode, Major, Minor, Build.
            byte[] opcode = Opcodes_InfoVersion;
            int lengthRecv = 4;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Mode = (byte)rsp.GetByte();
                Major = (byte)rsp.GetByte();
                Minor = (byte)rsp.GetByte();
                Build = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Gets the board name.
        /// </summary>
        /// <param name="BoardName">Name of the board.</param>
        /// <returns></returns>
        public virtual bool InfoBoard(out char[] BoardName)
        {
            // reset out value
            BoardName = null;
            byte[] opcode = Opcodes_InfoBoard;
            // The board name is 32 characters, twice the width of the vendor and product names.
            int lengthRecv = 32;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                BoardName = rsp.GetChar(32);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Reads the Unique Identifier.
        /// </summary>
        /// <param name="Id">The Id.</param>
        /// <returns></returns>
        public virtual bool InfoReadUniqueId(out byte[] Id)
        {
            // reset out value
            Id = null;
            byte[] opcode = Opcodes_InfoReadUniqueId;
            int lengthRecv = 16;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                // The unique ID is returned as raw bytes, not characters, because its 16 bytes are
                // an identifier and not text.
                Id = rsp.GetByte(16);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Writes the Unique Identifier.
        /// </summary>
        /// <param name="Id">The Id.</param>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool InfoWriteUniqueId(byte[] Id, out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_InfoWriteUniqueId;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);

            // serialize request
            r.Put(Id, 16);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Firmware name, setup at build time.
        /// </summary>
        /// <param name="Name">The name.</param>
        /// <returns></returns>
        public virtual bool InfoName(out char[] Name)
        {
            // reset out value
            Name = null;
            byte[] opcode = Opcodes_InfoName;
            int lengthRecv = 32;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Name = rsp.GetChar(32);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Returns the version of the nautilus API and the product API.
        /// </summary>
        /// <param name="Nautilus">The nautilus.</param>
        /// <param name="Major">The major.</param>
        /// <param name="Minor">The minor.</param>
        /// <returns></returns>
        public virtual bool InfoProtocolVersion(out byte Nautilus, out byte Major, out byte Minor)
        {
            // reset out value
            Nautilus = (byte)0;
            Major = (byte)0;
            Minor = (byte)0;
            byte[] opcode = Opcodes_InfoProtocolVersion;
            // These three bytes can be compared with PROTOCOL_VERSION_NAUTILUS,
            // PROTOCOL_VERSION_MAJOR and PROTOCOL_VERSION_MINOR.
            int lengthRecv = 3;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Nautilus = (byte)rsp.GetByte();
                Major = (byte)rsp.GetByte();
                Minor = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Gets the bootloader version info.
        /// </summary>
        /// <param name="Major">The major.</param>
        /// <param name="Minor">The minor.</param>
        /// <param name="Build">The build.</param>
        /// <returns></returns>
        public virtual bool InfoBootloaderVersion(out byte Major, out byte Minor, out byte Build)
        {
            // reset out value
            Major = (byte)0;
            Minor = (byte)0;
            Build = (byte)0;
            byte[] opcode = Opcodes_InfoBootloaderVersion;
            int lengthRecv = 3;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Major = (byte)rsp.GetByte();
                Minor = (byte)rsp.GetByte();
                Build = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Gets the build information.
        /// </summary>
        /// <param name="Id">GIT hash index.</param>
        /// <param name="Date">Build date.</param>
        /// <param name="Time">Build time.</param>
        /// <param name="Description">GIT description.</param>
        /// <returns></returns>
        public virtual bool InfoBuild(out char[] Id, out char[] Date, out char[] Time, out char[] Description)
        {
            // reset out values
            Id = null;
            Date = null;
            Time = null;
            Description = null;
            byte[] opcode = Opcodes_InfoBuild;
            // The reply length comes from a shared constant. It must cover the four fields read
            // below: 16 + 16 + 16 + 32 = 80 characters.
            int lengthRecv = LengthRecv_InfoBuild;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                // The reads must follow the device order: Id, then Date, then Time, then
                // Description.
                Id = rsp.GetChar(16);
                Date = rsp.GetChar(16);
                Time = rsp.GetChar(16);
                Description = rsp.GetChar(32);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Resets the device immediately.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BootReset(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            // BootReset resets the device immediately, so the status byte may be the last reply
            // before the link drops.
            byte[] opcode = Opcodes_BootReset;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Requests execution of program image 0 (0:normal / 1:fallback / 2:firmware update).
        /// </summary>
        /// <param name="Mode">The mode.</param>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BootRunImage(byte Mode, out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BootRunImage;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);

            // serialize request
            r.Put(Mode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Verifies the image with the flash stored integrity check value.
        /// </summary>
        /// <param name="Mode">The mode.</param>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BootVerifyImage(byte Mode, out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BootVerifyImage;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);

            // serialize request
            r.Put(Mode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Request execution of code on a RAM location. Warning: Executable code has to be in RAM.
        /// </summary>
        /// <param name="Address">The address.</param>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BootRunAddress(uint Address, out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BootRunAddress;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);

            // serialize request
            r.Put(Address);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Verify an image loaded to a RAM location (dedidacted by the address) with the stored integrity check value.
        /// </summary>
        /// <param name="Address">The address.</param>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BootVerifyAddress(uint Address, out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BootVerifyAddress;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);

            // serialize request
            r.Put(Address);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Reads the boot flags which are stored in the EEPROM.
        /// </summary>
        /// <param name="BootIndex">The boot Index.</param>
        /// <param name="Executables">Compact form of eight image Indexes (5 bits per index) inside a 40 bit value.</param>
        /// <param name="BackdoorEnabled">if set to <c>true</c> [backdoor enabled].</param>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BootReadBootFlags(out uint BootIndex, out uint[] Executables, out byte BackdoorEnabled, out byte Status)
        {
            // reset out value
            BootIndex = (uint)0;
            Executables = null;
            BackdoorEnabled = (byte)0;
            Status = (byte)0;
            byte[] opcode = Opcodes_BootReadBootFlags;
            // The reply length comes from a shared constant. It must match the fields below: one
            // uint, 12 uints, then two bytes.
            int lengthRecv = LengthRecv_BootReadBootFlags;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                BootIndex = (uint)rsp.GetUInt();
                // Executables is read as 12 uints. Writing it back needs the same count.
                Executables = rsp.GetUInt(12);
                BackdoorEnabled = (byte)rsp.GetByte();
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Writes the boot flags which are stored in the EEPROM.
        /// </summary>
        /// <param name="BootIndex">The boot Index.</param>
        /// <param name="Executables">Compact form of eight image Indexes (5 bits per index) inside a 40 bit value.</param>
        /// <param name="BackdoorEnabled">if set to <c>true</c> [backdoor enabled].</param>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BootWriteBootFlags(uint BootIndex, uint[] Executables, byte BackdoorEnabled, out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BootWriteBootFlags;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);

            // serialize request
            r.Put(BootIndex);
            // Executables is always written as 12 uints, to match the layout that
            // BootReadBootFlags reads.
            r.Put(Executables, 12);
            r.Put(BackdoorEnabled);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Requests execution of program image (previously set active) passing arguments.
        /// </summary>
        /// <param name="Mode">0:normal / 1:fallback / 2:firmware update.</param>
        /// <param name="Args">Zero terminated string. Just like argv[1] on PC.</param>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BootRunImageArgs(byte Mode, char[] Args, out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BootRunImageArgs;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);

            // serialize request
            r.Put(Mode);
            // Args always takes 230 character slots after the one-byte Mode. Per the summary it is
            // zero terminated, so one of the 230 slots goes to the terminator.
            r.Put(Args, 230);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Request FSM to leave idle state for open state.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BtControlFSMOpen(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BtControlFSMOpen;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Request FSM to leave open state for idle state.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BtControlFSMClose(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BtControlFSMClose;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Request FSM to boot up.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BtControlFSMRequestBoot(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BtControlFSMRequestBoot;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Returns status of idle state (only non pairing).
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BtControlFSMIsIdle(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BtControlFSMIsIdle;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Switch the basic rate on in idle state.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BtControlFSMOn(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BtControlFSMOn;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Switch the basic rate off in idle state.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BtControlFSMOff(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BtControlFSMOff;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Returns status of Bluetooth on (returns 1 for all available configurations).
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BtControlFSMIsOn(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BtControlFSMIsOn;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Returns status of pairing mode.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BtControlFSMPairing(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BtControlFSMPairing;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Clears all pairings.
        /// </summary>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BtControlFSMClearPairings(out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_BtControlFSMClearPairings;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Switch configurations.
        /// </summary>
        /// <param name="Command">0: Basic rate; 1: Basic rate + Low energy stack; 2: Bluetooth off.</param>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool BtControlFSMConfigure(byte Command, out byte Status)
        {
            // reset out value
            Status = (byte)0;
            // Command selects the configuration: 0 basic rate, 1 basic rate plus low energy, 2
            // Bluetooth off.
            byte[] opcode = Opcodes_BtControlFSMConfigure;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);

            // serialize request
            r.Put(Command);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Clear a specific Pairing.
        /// </summary>
        /// <param name="Addr">Addr: Zero terminated string of the desired "headset" Bluetooth Address in hex value.</param>
        /// <returns></returns>
        public virtual bool BtControlFSMClearPairing(char[] Addr)
        {
            byte[] opcode = Opcodes_BtControlFSMClearPairing;
            // This command expects no reply payload. Only the exchange itself decides the result,
            // and no status is returned.
            int lengthRecv = 0;
            ByteStream r = new ByteStream(opcode);

            // serialize request
            r.Put(Addr, 12);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the count of buttons available on the device.
        /// </summary>
        /// <param name="Count">The count.</param>
        /// <returns></returns>
        public virtual bool ButtonCount(out uint Count)
        {
            // reset out value
            Count = (uint)0;
            byte[] opcode = Opcodes_ButtonCount;
            // The count comes back as a 4-byte uint.
            int lengthRecv = 4;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Count = (uint)rsp.GetUInt();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Returns information about a particular button.
        /// </summary>
        /// <param name="Id">The Id.</param>
        /// <param name="Input">The input.</param>
        /// <param name="Stimuli">The stimuli.</param>
        /// <param name="Mode">The mode.</param>
        /// <param name="Type">The type.</param>
        /// <param name="Descriptor">The descriptor.</param>
        /// <returns></returns>
        public virtual bool ButtonGet(uint Id, out int Input, out int Stimuli, out byte Mode, out char[] Type, out char[] Descriptor)
        {
            // reset out values
            Input = 0;
            Stimuli = 0;
            Mode = (byte)0;
            Type = null;
            Descriptor = null;
            byte[] opcode = Opcodes_ButtonGet;
            // The reply length comes from a shared constant. It must cover two ints, one byte and
            // two 16-character fields.
            int lengthRecv = LengthRecv_ButtonGet;
            ByteStream r = new ByteStream(opcode);

            // serialize request
            r.Put(Id);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                // The field order is fixed: Input, Stimuli, Mode, Type, then Descriptor.
                Input = rsp.GetInt();
                Stimuli = rsp.GetInt();
                Mode = (byte)rsp.GetByte();
                Type = rsp.GetChar(16);
                Descriptor = rsp.GetChar(16);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Sets the specified button's properties.
        /// </summary>
        /// <param name="Id">The Id.</param>
        /// <param name="Stimuli">The stimuli.</param>
        /// <param name="Mode">The mode.</param>
        /// <param name="Status">Success (0) or not (<>0).</param>
        /// <returns></returns>
        public virtual bool ButtonSet(uint Id, int Stimuli, byte Mode, out byte Status)
        {
            // reset out value
            Status = (byte)0;
            byte[] opcode = Opcodes_ButtonSet;
            int lengthRecv = 1;
            ByteStream r = new ByteStream(opcode);

            // serialize request
            r.Put(Id);
            r.Put(Stimuli);
            r.Put(Mode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Status = (byte)rsp.GetByte();
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Sets multiple button properties at once, Serial Number is cable Byte 0.
        /// </summary>
        /// <param name="Count">The count.</param>
        /// <param name="Id">The Id.</param>
        /// <param name="Stimuli">The stimuli.</param>
        /// <param name="Mode">The mode.</param>
        /// <param name="Status">Success (0) or not (<>0) for each button: 0-3.</param>
        /// <returns></returns>
        public virtual bool ButtonSetMultiple(byte Count, uint[] Id, int[] Stimuli, byte[] Mode, out byte[] Status)
        {
            // reset out value
            Status = null;
            byte[] opcode = Opcodes_ButtonSetMultiple;
            // There is one status byte for each of the 4 slots, whatever Count says.
            int lengthRecv = 4;
            ByteStream r = new ByteStream(opcode);

            // serialize request
            r.Put(Count);
            r.Put(Id, 4);
            r.Put(Stimuli, 4);
            r.Put(Mode, 4);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                // Status[i] belongs to button slot i, from 0 to 3.
                Status = (byte[])rsp.GetByte(4);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Returns the number of state machines available.
        /// </summary>
        /// <param name="Count">The number of state machines available.</param>
        /// <returns></returns>
        public virtual bool FsmCount(out ushort Count)
        {
            // reset out value
            Count = (ushort)0;
            byte[] opcode = Opcodes_FsmCount;
            // The count comes back as a 2-byte ushort, unlike ButtonCount, which uses a uint.
            int lengthRecv = 2;
            ByteStream r = new ByteStream(opcode);
            ByteStream rsp;

            // Send request and wait for response
            if (!SendAndReceive(r, out rsp, opcode, lengthRecv))
            {
                return false;
            }

            // deserialize response
            try
            {
                Count = (ushort)rsp.GetUShort();
            }
            catch { return false; }

            return true;
        }
    }
}
