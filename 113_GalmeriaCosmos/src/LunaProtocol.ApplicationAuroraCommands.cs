/*
 * Wraps Luna protocol device commands as virtual methods that each put an opcode and then the
 * method's arguments into a new ByteStream and hand it to the transport inherited from
 * NautilusProtocol. Two transport paths are used. SendAndReceive is given the opcode and the
 * number of reply bytes the method expects, and the method then reads those bytes back in a fixed
 * order inside a try/catch. Send yields a handle that is passed out to the caller unread. Every
 * out value is set to 0 or null before any call, so a false return leaves those defaults or a
 * partly read reply. Arguments are written in parameter order, arrays with a fixed count set by
 * each method, and the methods keep no fields of their own.
 */
using System;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Luna Protocol API Commands.
    /// The command functions return 'false' when the operation fails, otherwise 'true'. APIs with "Get" in their
    /// name have return values which are passed as parameters.
    /// </summary>
    public partial class LunaProtocol : NautilusProtocol
    {

        /// <summary>
        /// Sends twelve single-byte I2S settings for the tone generator in the listed order, then
        /// reads back one status byte. The reply size of 1 given to SendAndReceive must match the
        /// single GetByte below.
        /// </summary>
        public virtual bool ToneGeneratorCSRConfigI2S(byte SYNC_RATE, byte MASTER_MODE, byte JSTFY_FORMAT, byte LFT_JSTFY_DLY, byte CHNL_PLRTY, byte AUDIO_ATTEN_ENABLE, byte AUDIO_ATTEN, byte JSTFY_RES, byte CROP_ENABLE, byte BITS_PER_SAMPLE, byte TX_START_SAMPLE, byte RX_START_SAMPLE, out byte Status )
        {
            // Status is an out parameter and must be assigned before any return. A false result
            // therefore leaves it at 0, which callers must not take as a device answer.
            Status = 0;
            // The opcode seeds the request stream and is handed again to SendAndReceive together
            // with the expected reply size.
            var request = LunaProtocol.Opcodes_ToneGeneratorCSRConfigI2S;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            // Fields are sent by position with no tags. Swapping any two Put calls changes what
            // the device receives, even though the request keeps the same twelve values.
            requestBS.Put( SYNC_RATE );
            requestBS.Put( MASTER_MODE );
            requestBS.Put( JSTFY_FORMAT );
            requestBS.Put( LFT_JSTFY_DLY );
            requestBS.Put( CHNL_PLRTY );
            requestBS.Put( AUDIO_ATTEN_ENABLE );
            requestBS.Put( AUDIO_ATTEN );
            requestBS.Put( JSTFY_RES );
            requestBS.Put( CROP_ENABLE );
            requestBS.Put( BITS_PER_SAMPLE );
            requestBS.Put( TX_START_SAMPLE );
            requestBS.Put( RX_START_SAMPLE );
            ByteStream responsetBS;
            // A transport failure returns false before the reply is touched, so responsetBS is
            // never read when SendAndReceive fails.
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            // Any exception raised while reading the reply is caught and reported as false, and
            // Status keeps its 0 in that case.
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Starts a sine tone from three one-byte arguments (interface, frequency, amplitude) and
        /// returns the device's one-byte status. No value is checked here, so any byte is sent as
        /// given.
        /// </summary>
        public virtual bool ToneGeneratorCSRWaveformSineStart( byte OutputInterface, byte Frequency, byte Amplitude, out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_ToneGeneratorCSRWaveformSineStart;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            requestBS.Put( OutputInterface );
            requestBS.Put( Frequency );
            requestBS.Put( Amplitude );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Counterpart to the sine start: it sends the bare opcode with no payload and reads a
        /// single status byte.
        /// </summary>
        public virtual bool ToneGeneratorCSRWaveformSineStop( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_ToneGeneratorCSRWaveformSineStop;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Sends the enable and reboot flags and expects no reply payload. With a block size of 0
        /// nothing is parsed, so the result depends only on whether SendAndReceive succeeds.
        /// </summary>
        public virtual bool ApplicationCsrTestMode( byte Enable, byte Reboot )
        {
            var request = LunaProtocol.Opcodes_ApplicationCsrTestMode;
            int responseBlockSize = 0;
            var requestBS = new ByteStream( request );
            requestBS.Put( Enable );
            requestBS.Put( Reboot );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            return true;
        }


        /// <summary>
        /// Same two-byte request shape as ApplicationCsrTestMode under a different opcode. Both
        /// flags are forwarded without validation.
        /// </summary>
        public virtual bool ApplicationAuroraTestMode( byte Enable, byte Reboot )
        {
            var request = LunaProtocol.Opcodes_ApplicationAuroraTestMode;
            int responseBlockSize = 0;
            var requestBS = new ByteStream( request );
            requestBS.Put( Enable );
            requestBS.Put( Reboot );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            return true;
        }


        /// <summary>
        /// Forwards a one-byte test type and reads nothing back. A true result only says the
        /// exchange completed; it carries no test outcome.
        /// </summary>
        public virtual bool ApplicationCsrSelfTest( byte Type )
        {
            var request = LunaProtocol.Opcodes_ApplicationCsrSelfTest;
            int responseBlockSize = 0;
            var requestBS = new ByteStream( request );
            requestBS.Put( Type );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            return true;
        }


        /// <summary>
        /// Reads a fixed ten-byte block of counters. EventCounts stays null on any failure, so
        /// callers must check the return value before indexing it.
        /// </summary>
        public virtual bool ApplicationGetButtonEventCounts( out byte[] EventCounts )
        {
            EventCounts = null;
            var request = LunaProtocol.Opcodes_ApplicationGetButtonEventCounts;
            // This 10 must match the count given to GetByte below. If the two differ, the read no
            // longer matches the size of the requested reply.
            int responseBlockSize = 10;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                // Returns the ten bytes as one array in reply order. No per-entry decoding happens
                // here.
                EventCounts = responsetBS.GetByte( 10 );
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Sends the bare opcode with no payload and expects an empty reply.
        /// </summary>
        public virtual bool ApplicationClearButtonEventCounts()
        {
            var request = LunaProtocol.Opcodes_ApplicationClearButtonEventCounts;
            int responseBlockSize = 0;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            return true;
        }


        /// <summary>
        /// Reads a count byte followed by a fixed table of 64 unsigned values. NumEventTimes is
        /// returned separately and does not limit how many values are read.
        /// </summary>
        public virtual bool ApplicationReadEventTimes( out byte NumEventTimes, out uint[] EventTimes )
        {
            NumEventTimes = 0;
            EventTimes = null;
            var request = LunaProtocol.Opcodes_ApplicationReadEventTimes;
            // 257 matches one count byte plus 64 four-byte values (1 + 64 × 4 = 257), which is the
            // layout parsed in the try block.
            int responseBlockSize = 257;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                // The count byte must be read first because the stream is consumed in sequence.
                // Reading the table first would shift every value by one byte.
                NumEventTimes = responsetBS.GetByte();
                // Exactly 64 values are requested whatever NumEventTimes holds. For example, a
                // count of 3 still yields a 64-entry array.
                EventTimes = responsetBS.GetUInt( 64 );
            }
            catch
            {
                // If the table read throws after the count was read, NumEventTimes keeps that
                // count while EventTimes stays null. Both must be ignored when false is returned.
                return false;
            }
            return true;
        }


        /// <summary>
        /// Payload-free command with an empty reply. It pairs with ApplicationReadEventTimes, but
        /// neither method tracks the other.
        /// </summary>
        public virtual bool ApplicationResetEventTimes()
        {
            var request = LunaProtocol.Opcodes_ApplicationResetEventTimes;
            int responseBlockSize = 0;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            return true;
        }


        /// <summary>
        /// Returns one raw charging-status byte, or 0 on failure. Its encoding is not interpreted
        /// here.
        /// </summary>
        public virtual bool TestModuleGetBatteryChargingStatus( out byte ChargingStatus )
        {
            ChargingStatus = 0;
            var request = LunaProtocol.Opcodes_TestModuleGetBatteryChargingStatus;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                ChargingStatus = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Reads one byte into Level with no range check, so any value from 0 to 255 is passed
        /// through unchanged.
        /// </summary>
        public virtual bool TestModuleGetBatteryPercentage( out byte Level )
        {
            Level = 0;
            var request = LunaProtocol.Opcodes_TestModuleGetBatteryPercentage;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Level = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// The parameter named Status is an input here. Its byte is the whole request payload, and
        /// no reply bytes are read.
        /// </summary>
        public virtual bool TestModuleSetBatteryChargerControl( byte Status )
        {
            var request = LunaProtocol.Opcodes_TestModuleSetBatteryChargerControl;
            int responseBlockSize = 0;
            var requestBS = new ByteStream( request );
            requestBS.Put( Status );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free command with an empty reply. The return value reflects only the transport
        /// exchange.
        /// </summary>
        public virtual bool TestModuleBluecoreFillPs()
        {
            var request = LunaProtocol.Opcodes_TestModuleBluecoreFillPs;
            int responseBlockSize = 0;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            return true;
        }


        /// <summary>
        /// Forwards the Enable byte as given. A nonzero value is not turned into 1 before sending.
        /// </summary>
        public virtual bool TestModuleSetProfiling( byte Enable )
        {
            var request = LunaProtocol.Opcodes_TestModuleSetProfiling;
            int responseBlockSize = 0;
            var requestBS = new ByteStream( request );
            requestBS.Put( Enable );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            return true;
        }


        /// <summary>
        /// The count is one unsigned byte, so it ranges from 0 to 255 and is 0 when the call fails.
        /// </summary>
        public virtual bool TestModuleGetNoOfConnectedHIs( out byte Count )
        {
            Count = 0;
            var request = LunaProtocol.Opcodes_TestModuleGetNoOfConnectedHIs;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Count = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Bare opcode with an empty reply. True means only that SendAndReceive succeeded.
        /// </summary>
        public virtual bool TestModuleLastNumberRedial()
        {
            var request = LunaProtocol.Opcodes_TestModuleLastNumberRedial;
            int responseBlockSize = 0;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            return true;
        }


        /// <summary>
        /// Uses Send rather than SendAndReceive, so no reply size is given and no reply bytes are
        /// parsed. The handle Send produces is handed back to the caller unchanged.
        /// </summary>
        public virtual bool AuroraAudioInfoVersion( byte Version, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioInfoVersion;
            var requestBS = new ByteStream( request );
            requestBS.Put( Version );
            // Send must assign handle because it is an out argument, so the caller gets a value
            // for it even when false is returned.
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Same shape as AuroraAudioInfoVersion under another opcode: one Version byte, and nothing
        /// is read back here.
        /// </summary>
        public virtual bool AuroraAudioInfoCompatibility( byte Version, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioInfoCompatibility;
            var requestBS = new ByteStream( request );
            requestBS.Put( Version );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send. The caller receives only the handle and the success flag.
        /// </summary>
        public virtual bool AuroraAudioAudioReset( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioAudioReset;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Packs five one-byte input settings in the listed order. Width and offset sit between the
        /// I2S config byte and the telecoil and mic bytes, so mixing up arguments at a call site
        /// changes what each field means to the receiver.
        /// </summary>
        public virtual bool AuroraAudioAudioSetupAudioInput( byte I2SConfig, byte I2SWidth, byte I2SOffset, byte TelecoilConfig, byte MicConfig, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioAudioSetupAudioInput;
            var requestBS = new ByteStream( request );
            requestBS.Put( I2SConfig );
            requestBS.Put( I2SWidth );
            requestBS.Put( I2SOffset );
            requestBS.Put( TelecoilConfig );
            requestBS.Put( MicConfig );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send that clears what AuroraAudioAudioSetupAudioInput configured. Nothing
        /// here checks that a setup was sent first.
        /// </summary>
        public virtual bool AuroraAudioAudioClearAudioInput( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioAudioClearAudioInput;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Writes the mixer output selector as a byte, then five gains through the uint overload of
        /// Put. The gains are not scaled or clamped here.
        /// </summary>
        public virtual bool AuroraAudioAudioMixerOutConfig( byte MixerOutput, uint InGain0, uint InGain1, uint InGain2, uint InGain3, uint SideToneGain, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioAudioMixerOutConfig;
            var requestBS = new ByteStream( request );
            requestBS.Put( MixerOutput );
            // The four input gains come before the side-tone gain, and the receiver tells them
            // apart only by position.
            requestBS.Put( InGain0 );
            requestBS.Put( InGain1 );
            requestBS.Put( InGain2 );
            requestBS.Put( InGain3 );
            requestBS.Put( SideToneGain );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send. No playback state is read back.
        /// </summary>
        public virtual bool AuroraAudioAudioPlay( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioAudioPlay;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send under the mute opcode. No unmute parameter exists in this request.
        /// </summary>
        public virtual bool AuroraAudioAudioMute( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioAudioMute;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Sends the same config, width and offset trio that AuroraAudioAudioSetupAudioInput starts
        /// with, under the output opcode.
        /// </summary>
        public virtual bool AuroraAudioAudioStartOutputI2S( byte I2SConfig, byte I2SWidth, byte I2SOffset, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioAudioStartOutputI2S;
            var requestBS = new ByteStream( request );
            requestBS.Put( I2SConfig );
            requestBS.Put( I2SWidth );
            requestBS.Put( I2SOffset );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send that pairs with AuroraAudioAudioStartOutputI2S.
        /// </summary>
        public virtual bool AuroraAudioAudioStopOutputI2S( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioAudioStopOutputI2S;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Four one-byte settings in the order content, codec, rate, channels. Rate is a single
        /// byte here, unlike the ushort SampleRate of AuroraAudioAudioSetSampleRate.
        /// </summary>
        public virtual bool AuroraAudioAudioStartOutputOBLE( byte Content, byte Codec, byte Rate, byte Channels, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioAudioStartOutputOBLE;
            var requestBS = new ByteStream( request );
            requestBS.Put( Content );
            requestBS.Put( Codec );
            requestBS.Put( Rate );
            requestBS.Put( Channels );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send that pairs with AuroraAudioAudioStartOutputOBLE.
        /// </summary>
        public virtual bool AuroraAudioAudioStopOutputOBLE( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioAudioStopOutputOBLE;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Neither DDC method carries a payload; start and stop differ only in opcode.
        /// </summary>
        public virtual bool AuroraAudioAudioStartOutputDDC( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioAudioStartOutputDDC;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send under the DDC stop opcode.
        /// </summary>
        public virtual bool AuroraAudioAudioStopOutputDDC( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioAudioStopOutputDDC;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// SampleRate is written through the ushort overload of Put before the Mode byte, so rates
        /// above 65535 cannot be expressed.
        /// </summary>
        public virtual bool AuroraAudioAudioSetSampleRate( ushort SampleRate, byte Mode, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioAudioSetSampleRate;
            var requestBS = new ByteStream( request );
            requestBS.Put( SampleRate );
            requestBS.Put( Mode );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// One of the few audio commands that uses SendAndReceive. It expects two reply bytes, read
        /// as error code then status.
        /// </summary>
        public virtual bool AuroraAudioAudioGetErrorEventCode( out byte ErrorCode, out byte Status )
        {
            ErrorCode = 0;
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraAudioAudioGetErrorEventCode;
            // 2 here matches the two GetByte calls in the try block.
            int responseBlockSize = 2;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                // The two reads must stay in this order to match the reply layout. If the second
                // read throws, ErrorCode keeps the value already read while false is returned.
                ErrorCode = responsetBS.GetByte();
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Content is a ushort here, wider than the byte Content taken by
        /// AuroraAudioAudioStartOutputOBLE, and is written through the ushort overload.
        /// </summary>
        public virtual bool AuroraAudioAudioSetOutputContent( ushort Content, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioAudioSetOutputContent;
            var requestBS = new ByteStream( request );
            requestBS.Put( Content );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Uses SendAndReceive with a zero-size reply, so unlike the Send-based audio commands
        /// around it, it hands back no handle.
        /// </summary>
        public virtual bool AuroraAudioDebugOutput( byte Enable )
        {
            var request = LunaProtocol.Opcodes_AuroraAudioDebugOutput;
            int responseBlockSize = 0;
            var requestBS = new ByteStream( request );
            requestBS.Put( Enable );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            return true;
        }


        /// <summary>
        /// Sends an absolute volume byte and reads one status byte.
        /// </summary>
        public virtual bool AuroraConnectionMicVolChange( byte Volume, out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraConnectionMicVolChange;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            requestBS.Put( Volume );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// The relative variant takes a signed short, so negative steps can be expressed. It is
        /// written through the short overload of Put rather than as a byte.
        /// </summary>
        public virtual bool AuroraConnectionMicVolChangeRel( short Volume, out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraConnectionMicVolChangeRel;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            requestBS.Put( Volume );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Payload-free request with a one-byte status reply.
        /// </summary>
        public virtual bool AuroraConnectionMasterStart( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraConnectionMasterStart;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Payload-free request with one status byte back.
        /// </summary>
        public virtual bool AuroraConnectionLinksBLEStart( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraConnectionLinksBLEStart;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Mirror of AuroraConnectionLinksBLEStart under the stop opcode.
        /// </summary>
        public virtual bool AuroraConnectionLinksBLEStop( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraConnectionLinksBLEStop;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <param name="DeviceTypeListSize">Maximum size is 5.</param>
        public virtual bool AuroraConnectionLinksBLEPairingEnable( byte DeviceTypeListSize, byte[] DeviceTypeList, out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraConnectionLinksBLEPairingEnable;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            // The size byte goes first, then the list is written with a fixed count of 5. The
            // request always carries five list bytes whatever DeviceTypeListSize says; a size of 2
            // still sends five list bytes after it.
            requestBS.Put( DeviceTypeListSize );
            requestBS.Put( DeviceTypeList, 5 );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Payload-free request with one status byte back, which is 0 if the call fails.
        /// </summary>
        public virtual bool AuroraConnectionLinksBLEPairingClear( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraConnectionLinksBLEPairingClear;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Forwards the Mode byte unchecked and reads one status byte.
        /// </summary>
        public virtual bool AuroraConnectionLinksBLESystemModeChange( byte Mode, out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraConnectionLinksBLESystemModeChange;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            requestBS.Put( Mode );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Sends a command ID followed by exactly one parameter byte. Commands that need more than
        /// one parameter byte cannot be expressed through this method.
        /// </summary>
        public virtual bool AuroraConnectionHISendBasicControlCommand( byte CommandID, byte CommandParameter, out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraConnectionHISendBasicControlCommand;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            requestBS.Put( CommandID );
            requestBS.Put( CommandParameter );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Payload-free Send. The firmware version is not parsed here, and the caller gets only the
        /// handle.
        /// </summary>
        public virtual bool AuroraConnectionInfoAuroraFWVersion( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraConnectionInfoAuroraFWVersion;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Same zero-reply SendAndReceive shape as AuroraAudioDebugOutput, under the connection
        /// opcode.
        /// </summary>
        public virtual bool AuroraConnectionDebugOutput( byte Enable )
        {
            var request = LunaProtocol.Opcodes_AuroraConnectionDebugOutput;
            int responseBlockSize = 0;
            var requestBS = new ByteStream( request );
            requestBS.Put( Enable );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            return true;
        }


        /// <summary>
        /// One Version byte sent through Send; nothing is read back.
        /// </summary>
        public virtual bool AuroraSettingsInfoVersion( byte Version, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsInfoVersion;
            var requestBS = new ByteStream( request );
            requestBS.Put( Version );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Only the I2S width is sent to start the loopback.
        /// </summary>
        public virtual bool AuroraSettingsStartI2sLoopBack( byte I2sWidth, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsStartI2sLoopBack;
            var requestBS = new ByteStream( request );
            requestBS.Put( I2sWidth );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send that pairs with AuroraSettingsStartI2sLoopBack.
        /// </summary>
        public virtual bool AuroraSettingsStopI2sLoopBack( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsStopI2sLoopBack;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Start and Stop carry no payload and differ only in opcode.
        /// </summary>
        public virtual bool AuroraSettingsStart( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsStart;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send. Nothing here checks that AuroraSettingsStart was sent first.
        /// </summary>
        public virtual bool AuroraSettingsStop( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsStop;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Writes exactly six bytes from BdAddr through the counted array overload. The count is
        /// fixed here and not taken from the array length.
        /// </summary>
        public virtual bool AuroraSettingsWriteBdAddr( byte[] BdAddr, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsWriteBdAddr;
            var requestBS = new ByteStream( request );
            requestBS.Put( BdAddr, 6 );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send. Neither this method nor AuroraSettingsReadBdAddr tracks whether the
        /// other was called.
        /// </summary>
        public virtual bool AuroraSettingsPreReadBdAddr( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsPreReadBdAddr;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// No address bytes are read here; the caller gets only the Send handle.
        /// </summary>
        public virtual bool AuroraSettingsReadBdAddr( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsReadBdAddr;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// frefcal is a signed int written through the int overload of Put, followed by the two
        /// byte settings, so negative calibration values are sent as given.
        /// </summary>
        public virtual bool AuroraSettingsCommitRF3FrequencyTrim( int frefcal, byte fref_tx, byte fref_external, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsCommitRF3FrequencyTrim;
            var requestBS = new ByteStream( request );
            requestBS.Put( frefcal );
            requestBS.Put( fref_tx );
            requestBS.Put( fref_external );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Exactly four bytes of DtmAutoTest are written. The fixed count, not the array length,
        /// sets the payload size.
        /// </summary>
        public virtual bool AuroraSettingsCommitDtmAutoTest( byte[] DtmAutoTest, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsCommitDtmAutoTest;
            var requestBS = new ByteStream( request );
            requestBS.Put( DtmAutoTest, 4 );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send. It differs from AuroraSettingsDisableContinuousTx only in opcode.
        /// </summary>
        public virtual bool AuroraSettingsEnableContinuousTx( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsEnableContinuousTx;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send that pairs with AuroraSettingsEnableContinuousTx.
        /// </summary>
        public virtual bool AuroraSettingsDisableContinuousTx( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsDisableContinuousTx;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send that begins the match calibration.
        /// AuroraSettingsStopMicCalibrationAndCommit is its counterpart.
        /// </summary>
        public virtual bool AuroraSettingsStartMicMatchCalibration( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsStartMicMatchCalibration;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Carries one LastBand byte. The method does not check that a calibration was started
        /// first.
        /// </summary>
        public virtual bool AuroraSettingsStopMicCalibrationAndCommit( byte LastBand, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsStopMicCalibrationAndCommit;
            var requestBS = new ByteStream( request );
            requestBS.Put( LastBand );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Exactly two CoexValues bytes are written, and the fixed count sets the payload size.
        /// </summary>
        public virtual bool AuroraSettingsEnableBoundaryScan( byte[] CoexValues, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsEnableBoundaryScan;
            var requestBS = new ByteStream( request );
            requestBS.Put( CoexValues, 2 );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Thirteen bytes are taken from GeckoValues; the count is fixed here.
        /// </summary>
        public virtual bool AuroraSettingsSetGeckoDefaultParameters( byte[] GeckoValues, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsSetGeckoDefaultParameters;
            var requestBS = new ByteStream( request );
            requestBS.Put( GeckoValues, 13 );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Mixes scalars and an array in the order PaSettings, two PinSetup bytes, Direction,
        /// Value. The two array bytes sit between PaSettings and Direction.
        /// </summary>
        public virtual bool AuroraSettingsUpdatePaRegister( byte PaSettings, byte[] PinSetup, byte Direction, byte Value, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsUpdatePaRegister;
            var requestBS = new ByteStream( request );
            requestBS.Put( PaSettings );
            requestBS.Put( PinSetup, 2 );
            requestBS.Put( Direction );
            requestBS.Put( Value );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Four one-byte settings in the order width, sample rate, offset, mic channel. Width comes
        /// first here, while the audio input setup starts with a config byte.
        /// </summary>
        public virtual bool AuroraSettingsStartMICtoI2S( byte I2sWidth, byte I2sSampleRate, byte I2sOffset, byte MicChannel, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsStartMICtoI2S;
            var requestBS = new ByteStream( request );
            requestBS.Put( I2sWidth );
            requestBS.Put( I2sSampleRate );
            requestBS.Put( I2sOffset );
            requestBS.Put( MicChannel );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send that pairs with AuroraSettingsStartMICtoI2S.
        /// </summary>
        public virtual bool AuroraSettingsStopMICtoI2S( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsStopMICtoI2S;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// TargetValue is written through the uint overload of Put with no scaling or range check.
        /// </summary>
        public virtual bool AuroraSettingsStartMicLevelCalibration( uint TargetValue, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsStartMicLevelCalibration;
            var requestBS = new ByteStream( request );
            requestBS.Put( TargetValue );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send that ends the level calibration started by
        /// AuroraSettingsStartMicLevelCalibration.
        /// </summary>
        public virtual bool AuroraSettingsStopMicLevelCalibrationAndCommit( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsStopMicLevelCalibrationAndCommit;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Two single bytes followed by exactly three Gain bytes from the array.
        /// </summary>
        public virtual bool AuroraSettingsConfigureAudioSPI( byte MicConfig, byte OutputDriver, byte[] Gain, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsConfigureAudioSPI;
            var requestBS = new ByteStream( request );
            requestBS.Put( MicConfig );
            requestBS.Put( OutputDriver );
            requestBS.Put( Gain, 3 );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Both coex arguments are single bytes here, while AuroraSettingsEnableBoundaryScan takes
        /// its coex values as a two-byte array.
        /// </summary>
        public virtual bool AuroraSettingsControlCoexPins( byte CoexDirections, byte CoexValues, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsControlCoexPins;
            var requestBS = new ByteStream( request );
            requestBS.Put( CoexDirections );
            requestBS.Put( CoexValues );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Sends the band index. No result is parsed here; only the Send handle is returned.
        /// </summary>
        public virtual bool AuroraSettingsReadMicMatchBandXCalibResult( byte Band, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsReadMicMatchBandXCalibResult;
            var requestBS = new ByteStream( request );
            requestBS.Put( Band );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Payload-free Send. The result named in the method is not read here.
        /// </summary>
        public virtual bool AuroraSettingsReadMicLevelCalibResult( out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsReadMicLevelCalibResult;
            var requestBS = new ByteStream( request );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// Same pattern as the band read, with an IDX byte choosing the entry.
        /// </summary>
        public virtual bool AuroraSettingsReadMicLevelIDXCalibResult( byte IDX, out object handle )
        {
            var request = LunaProtocol.Opcodes_AuroraSettingsReadMicLevelIDXCalibResult;
            var requestBS = new ByteStream( request );
            requestBS.Put( IDX );
            if( !Send( requestBS, out handle ) )
                return false;
            return true;
        }


        /// <summary>
        /// The FSM methods from here on share one shape: a payload-free request, one status byte
        /// back, and Status 0 with false on any failure. Only the opcode differs.
        /// </summary>
        public virtual bool AuroraControlFSMOpen( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraControlFSMOpen;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Closing counterpart to AuroraControlFSMOpen; it makes one exchange and reads one status
        /// byte.
        /// </summary>
        public virtual bool AuroraControlFSMClose( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraControlFSMClose;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Each request method makes a single exchange and does not loop or wait for the requested
        /// transition.
        /// </summary>
        public virtual bool AuroraControlFSMRequestBoot( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraControlFSMRequestBoot;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// One exchange and one status byte. Seeing a change after AuroraControlFSMRequestBoot
        /// takes repeated calls by the caller.
        /// </summary>
        public virtual bool AuroraControlFSMIsReady( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraControlFSMIsReady;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Request-style call with the same reply layout as the Is-style queries.
        /// </summary>
        public virtual bool AuroraControlFSMRequestConnectHI( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraControlFSMRequestConnectHI;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Query that pairs with AuroraControlFSMRequestConnectHI. Its status byte is returned raw.
        /// </summary>
        public virtual bool AuroraControlFSMIsConnected( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraControlFSMIsConnected;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Request-style call; the status byte only reports the device's reply to the request.
        /// </summary>
        public virtual bool AuroraControlFSMRequestOff( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraControlFSMRequestOff;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Query that pairs with AuroraControlFSMRequestOff.
        /// </summary>
        public virtual bool AuroraControlFSMIsOff( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraControlFSMIsOff;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Query that pairs with AuroraControlFSMOpen. Like the other queries, it does not cache
        /// its answer.
        /// </summary>
        public virtual bool AuroraControlFSMIsOpen( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_AuroraControlFSMIsOpen;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Same FSM shape as the Aurora control methods, under the Bt opcodes.
        /// </summary>
        public virtual bool BtControlFSMOpen( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_BtControlFSMOpen;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Closing counterpart to BtControlFSMOpen, with one status byte back and 0 on failure.
        /// </summary>
        public virtual bool BtControlFSMClose( out byte Status )
        {
            Status = 0;
            var request = LunaProtocol.Opcodes_BtControlFSMClose;
            int responseBlockSize = 1;
            var requestBS = new ByteStream( request );
            ByteStream responsetBS;
            if( !SendAndReceive( requestBS, out responsetBS, request, responseBlockSize ) )
                return false;
            try
            {
                Status = responsetBS.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
