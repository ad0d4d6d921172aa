/*
 * Wraps each command of the Saga protocol as a method that encodes its arguments into a ByteStream
 * and exchanges it through the NautilusProtocol base. Most methods follow one pattern. They pick
 * the command's opcode bytes and the reply length expected, start a ByteStream with those opcodes,
 * and Put the arguments in wire order. They then call SendAndReceive and read the reply fields in
 * the order they appear on the wire. Some methods call Send instead and pass back a handle without
 * reading any reply here; failure is reported by a false return, and methods are virtual so one
 * command can be overridden alone.
 */
using System;
using System.Threading;

using System.ComponentModel.Composition;


namespace Galmeria.Cosmos
{
  public partial class SagaProtocol : NautilusProtocol
  {
    /// <summary>
    /// Only forwards the endpoint to the NautilusProtocol base constructor; the commands below
    /// reach the device through the base class's Send and SendAndReceive.
    /// </summary>
    public SagaProtocol(ProtocolEndpoint e)
    : base (e)
    { }

    /// <summary>
    /// The three PROTOCOL_VERSION methods return fixed constants, Nautilus 1, major 0, minor 0, and
    /// send nothing to the device. They are not virtual, unlike the commands below, and
    /// InfoProtocolVersion reads the device's own triple in the same order.
    /// </summary>
    public byte PROTOCOL_VERSION_NAUTILUS()
    {
      return 1;
    }

    public byte PROTOCOL_VERSION_MAJOR()
    {
      return 0;
    }

    public byte PROTOCOL_VERSION_MINOR()
    {
      return 0;
    }
    
    // Generic implementations
    
    public virtual bool AppGetDeviceState(out byte Id, out char[] Name)
    {
      // The reply length comes from LengthRecv_AppGetDeviceState rather than a literal. It has to
      // match what is read below: one Id byte followed by a fixed 32-character Name.
      byte[] opcodes = Opcodes_AppGetDeviceState;
      int length = LengthRecv_AppGetDeviceState;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      // Outputs are preset before any I/O, so a call that fails inside SendAndReceive hands back 0
      // and null rather than leaving them unassigned.
      Id = 0;
      Name = null;

      // SendAndReceive gets the opcodes and expected length along with the command; when it
      // returns false the reply is never read.
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      // If reading Name throws, Id keeps the byte already read even though the method returns
      // false, so callers should trust outputs only on a true return.
      try
      {
      	Id = response.GetByte();
      	Name = response.GetChar(32);
      }

      catch
      {
              // Any exception raised while reading fields is discarded and becomes a false return.
              return (false);
      }
      return (true);
    }

    public virtual bool AppGetLastCriticalError(out char[] Cause)
    {
    // The literal 64 is the size of the single Cause field, so it must change together with the
    // GetChar(64) count below.
    byte[] opcodes = Opcodes_AppGetLastCriticalError;
      int length = 64;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Cause = null;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Cause = response.GetChar(64);
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool TestOverrideExpectedAuroraVersion(byte Major, byte Minor, byte Revision, out byte Status, out byte PreviousMajor, out byte PreviousMinor, out byte PreviousRevision)
    {
      byte[] opcodes = Opcodes_TestOverrideExpectedAuroraVersion;
      // The request carries three version bytes in the order Major, Minor, Revision after the
      // opcodes. The four reply bytes are a status byte followed by the previous Major, Minor and
      // Revision.
      int length = 4;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;
      PreviousMajor = 0;
      PreviousMinor = 0;
      PreviousRevision = 0;

      command.Put(Major);
      command.Put(Minor);
      command.Put(Revision);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	// Status is read first because it leads the reply; reading the version bytes first would
      	// mislabel every field.
      	Status = response.GetByte();
      	PreviousMajor = response.GetByte();
      	PreviousMinor = response.GetByte();
      	PreviousRevision = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool TestOverrideExpectedCsrVersion(byte Major, byte Minor, byte Revision, out byte Status, out byte PreviousMajor, out byte PreviousMinor, out byte PreviousRevision)
    {
      byte[] opcodes = Opcodes_TestOverrideExpectedCsrVersion;
      // Same layout as TestOverrideExpectedAuroraVersion: three request bytes out, four reply
      // bytes of status plus the previous version back.
      int length = 4;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;
      PreviousMajor = 0;
      PreviousMinor = 0;
      PreviousRevision = 0;

      command.Put(Major);
      command.Put(Minor);
      command.Put(Revision);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      	PreviousMajor = response.GetByte();
      	PreviousMinor = response.GetByte();
      	PreviousRevision = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool TestOverrideExpectedCpldVersion(uint Usercode, out byte Status, out uint PreviousUsercode)
    {
      byte[] opcodes = Opcodes_TestOverrideExpectedCpldVersion;
      // Length 5 is one status byte followed by the 32-bit PreviousUsercode, which GetUInt reads
      // after Status.
      int length = 5;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;
      PreviousUsercode = 0;

      // The whole Usercode goes out as one uint, where the two override methods above send three
      // separate version bytes.
      command.Put(Usercode);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      	PreviousUsercode = response.GetUInt();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool TestInduceWatchdogReset(out byte Status)
    {
      byte[] opcodes = Opcodes_TestInduceWatchdogReset;
      // No request arguments; the reply is a single status byte.
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool TestGetLastResetType(out char[] Type)
    {
      byte[] opcodes = Opcodes_TestGetLastResetType;
      // 20 is the size of the fixed Type text field and must stay equal to the GetChar(20) count
      // below.
      int length = 20;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Type = null;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Type = response.GetChar(20);
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool TestUsbSuspend(byte State)
    {
      byte[] opcodes = Opcodes_TestUsbSuspend;
      // A length of 0 means no reply payload is expected. The response is never read, so true only
      // reports that SendAndReceive succeeded.
      int length = 0;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      // State is the only argument byte after the opcodes.
      command.Put(State);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      return (true);
    }

    public virtual bool TestUsbHighPowerCharging(byte State)
    {
      byte[] opcodes = Opcodes_TestUsbHighPowerCharging;
      // Same shape as TestUsbSuspend: one State byte out, no payload back.
      int length = 0;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      command.Put(State);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      return (true);
    }

    public virtual bool TestOverridePmuChargerStatus(byte State)
    {
      byte[] opcodes = Opcodes_TestOverridePmuChargerStatus;
      // Same shape again: one State byte out, nothing parsed from the reply.
      int length = 0;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      command.Put(State);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      return (true);
    }

    public virtual bool ServiceSetAutoPowerOff(byte AutoPowerOff)
    {
      byte[] opcodes = Opcodes_ServiceSetAutoPowerOff;
      // Writes the setting as one byte with no reply payload; ServiceGetAutoPowerOff reads a
      // single byte back.
      int length = 0;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      command.Put(AutoPowerOff);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      return (true);
    }

    public virtual bool ServiceGetAutoPowerOff(out byte AutoPowerOff)
    {
      byte[] opcodes = Opcodes_ServiceGetAutoPowerOff;
      // One reply byte holds the current AutoPowerOff value; no request arguments are sent.
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      AutoPowerOff = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	AutoPowerOff = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool ServiceBluecoreReset(byte Reset)
    {
      byte[] opcodes = Opcodes_ServiceBluecoreReset;
      // Reset is the only argument byte, and no reply payload is expected.
      int length = 0;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      command.Put(Reset);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      return (true);
    }

    public virtual bool ServiceIndicateFirmwareUpgrade(byte State)
    {
      byte[] opcodes = Opcodes_ServiceIndicateFirmwareUpgrade;
      // One State byte out, no reply payload; true means only that the exchange succeeded.
      int length = 0;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      command.Put(State);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      return (true);
    }

    public virtual bool ServiceGetBluecoreBootStatus(out byte Booted)
    {
      byte[] opcodes = Opcodes_ServiceGetBluecoreBootStatus;
      // No arguments; the reply is one Booted byte.
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Booted = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Booted = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool ServiceChargerControl(byte State)
    {
      byte[] opcodes = Opcodes_ServiceChargerControl;
      // One State byte out, no reply payload.
      int length = 0;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      command.Put(State);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      return (true);
    }

    public virtual bool ServiceLoadTest(uint Timeout)
    {
      byte[] opcodes = Opcodes_ServiceLoadTest;
      int length = 0;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      // Timeout goes out as a 32-bit uint, where the neighbouring setters send a single byte.
      command.Put(Timeout);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      return (true);
    }

    public virtual bool ServiceSetProfiling(byte Enable)
    {
      byte[] opcodes = Opcodes_ServiceSetProfiling;
      int length = 0;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      // Enable is the only argument byte, and no reply payload is expected.
      command.Put(Enable);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      return (true);
    }

    public virtual bool ServiceI2cRead(byte I2cAddress, byte Length, out byte[] Data, out byte Status)
    {
      byte[] opcodes = Opcodes_ServiceI2cRead;
      // The literal 257 is 256 data bytes plus one trailing status byte. Because the data block
      // has a fixed size, it is read in full whatever Length asked for.
      int length = 257;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Data = null;
      Status = 0;

      // Address goes first, then the requested count, each as one byte, so a single request can
      // ask for at most 255 bytes.
      command.Put(I2cAddress);
      command.Put(Length);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	// Data always holds 256 bytes from the reply, independent of Length. Status follows the
      	// block, so it must be read after Data.
      	Data = response.GetByte(256);
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool ServiceI2cWrite(byte I2cAddress, byte Length, byte[] Data, out byte Status)
    {
      byte[] opcodes = Opcodes_ServiceI2cWrite;
      // Only a status byte comes back for a write.
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      command.Put(I2cAddress);
      command.Put(Length);
      // Data is written as a fixed 256-element field after the address and Length bytes, so the
      // request size does not depend on Length.
      command.Put(Data, 256);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool ServiceEnableJackAudio()
    {
      // No arguments and no reply payload.
      byte[] opcodes = Opcodes_ServiceEnableJackAudio;
      int length = 0;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      return (true);
    }

    public virtual bool ServiceGetPairedDeviceList(out object handle)
    {
      // Uses Send instead of SendAndReceive: no reply length is given and nothing is parsed here.
      // The caller receives whatever Send sets in handle.
      ByteStream command = new ByteStream (Opcodes_ServiceGetPairedDeviceList);

      if (!Send(command, out handle))
        return (false);

      return (true);
    }

    public virtual bool ServiceGetLocalAddr(out object handle)
    {
      // Same Send-and-handle pattern as ServiceGetPairedDeviceList; no arguments follow the
      // opcodes.
      ByteStream command = new ByteStream (Opcodes_ServiceGetLocalAddr);

      if (!Send(command, out handle))
        return (false);

      return (true);
    }

    public virtual bool ServiceIsBluecoreReady(out byte Ready)
    {
      byte[] opcodes = Opcodes_ServiceIsBluecoreReady;
      // No arguments; one reply byte reports Ready.
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Ready = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Ready = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool ServiceAccelerometerSelfTest(out byte Status)
    {
      byte[] opcodes = Opcodes_ServiceAccelerometerSelfTest;
      // No arguments; the self-test result comes back as one status byte.
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool UsageLoggerLogCount(out byte Count)
    {
      byte[] opcodes = Opcodes_UsageLoggerLogCount;
      // Count is a single byte, so it can report at most 255 logs.
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Count = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Count = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool UsageLoggerReadLog(byte Id, out byte[] Data, out byte Entries, out byte Status)
    {
      byte[] opcodes = Opcodes_UsageLoggerReadLog;
      // The literal 258 is a 256-byte Data block, then an Entries byte, then a Status byte, read
      // in that order.
      int length = 258;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Data = null;
      Entries = 0;
      Status = 0;

      // Id is one byte, the same type as the count that UsageLoggerLogCount returns.
      command.Put(Id);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Data = response.GetByte(256);
      	Entries = response.GetByte();
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool UsageLoggerClearLog(byte Id)
    {
      byte[] opcodes = Opcodes_UsageLoggerClearLog;
      // Id is the only argument byte, and no reply payload is expected.
      int length = 0;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      command.Put(Id);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      return (true);
    }

    public virtual bool AudioManagerReset(out object handle)
    {
      // The audio-manager calls Reset, Start, Stop, Configure, Open, Close and Request all go
      // through Send. Each returns a handle rather than a parsed reply.
      ByteStream command = new ByteStream (Opcodes_AudioManagerReset);

      if (!Send(command, out handle))
        return (false);

      return (true);
    }

    public virtual bool AudioManagerStart(byte Config, out object handle)
    {
      ByteStream command = new ByteStream (Opcodes_AudioManagerStart);

      // Config is the only argument byte.
      command.Put(Config);
      if (!Send(command, out handle))
        return (false);

      return (true);
    }

    public virtual bool AudioManagerStop(out object handle)
    {
      ByteStream command = new ByteStream (Opcodes_AudioManagerStop);

      if (!Send(command, out handle))
        return (false);

      return (true);
    }

    public virtual bool AudioManagerMute(out byte Status)
    {
      byte[] opcodes = Opcodes_AudioManagerMute;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool AudioManagerPlay(out byte Status)
    {
      byte[] opcodes = Opcodes_AudioManagerPlay;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool AudioManagerReady(out byte Status)
    {
      byte[] opcodes = Opcodes_AudioManagerReady;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool AudioManagerConfigure(char[] Name, byte I2SConfig, byte BCI2SIn, byte BCI2SOut, char[] ROUTEREQPAR, byte MicConfig, byte TelecoilConfig, byte OBLEOut, byte I2SOut, byte DDCOut, byte OBLEContent, byte OBLECodec, byte OBLERate, byte OBLEChannels, uint[] MixerGains, byte SRateConvMode, out object handle)
    {
      // Fields are written strictly in this order with fixed sizes. Name takes 16 characters,
      // followed by three I2S and BC bytes and then ROUTEREQPAR in 48 characters. Nine single
      // configuration bytes come next, then MixerGains as 15 uints, then SRateConvMode. Moving or
      // inserting a Put shifts every later field.
      ByteStream command = new ByteStream (Opcodes_AudioManagerConfigure);

      command.Put(Name, 16);
      command.Put(I2SConfig);
      command.Put(BCI2SIn);
      command.Put(BCI2SOut);
      command.Put(ROUTEREQPAR, 48);
      command.Put(MicConfig);
      command.Put(TelecoilConfig);
      command.Put(OBLEOut);
      command.Put(I2SOut);
      command.Put(DDCOut);
      command.Put(OBLEContent);
      command.Put(OBLECodec);
      command.Put(OBLERate);
      command.Put(OBLEChannels);
      command.Put(MixerGains, 15);
      command.Put(SRateConvMode);
      if (!Send(command, out handle))
        return (false);

      return (true);
    }

    public virtual bool AudioManagerOpen(out object handle)
    {
      // No arguments; the handle comes from Send as in the other audio-manager calls.
      ByteStream command = new ByteStream (Opcodes_AudioManagerOpen);

      if (!Send(command, out handle))
        return (false);
      return (true);
    }

    public virtual bool AudioManagerClose(out object handle)
    {
      // No arguments; like AudioManagerOpen, it returns only the handle from Send.
      ByteStream command = new ByteStream (Opcodes_AudioManagerClose);

      if (!Send(command, out handle))
        return (false);
      return (true);
    }

    public virtual bool AudioManagerRequest(byte Command, out object handle)
    {
      ByteStream command = new ByteStream (Opcodes_AudioManagerRequest);

      // Command is the single argument byte. The result is again a handle from Send rather than a
      // parsed reply.
      command.Put(Command);
      if (!Send(command, out handle))
        return (false);
      return (true);
    }

    public virtual bool AuroraControlFSMOpen(out byte Status)
    {
      // The Aurora FSM methods share one shape: no arguments and one status byte back. Open, Close
      // and the Request calls ask for a change, while the Is calls query. This code sends them all
      // the same way, and only the opcodes differ.
      byte[] opcodes = Opcodes_AuroraControlFSMOpen;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	// Status is passed back raw. A true return means the exchange and parse worked, not that
      	// the device accepted the request.
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool AuroraControlFSMClose(out byte Status)
    {
      // Same shape as AuroraControlFSMOpen; only the opcodes differ.
      byte[] opcodes = Opcodes_AuroraControlFSMClose;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool AuroraControlFSMRequestBoot(out byte Status)
    {
      // Boot request: no arguments, one status byte back.
      byte[] opcodes = Opcodes_AuroraControlFSMRequestBoot;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool AuroraControlFSMIsReady(out byte Status)
    {
      // Query with no arguments; the answer is the one Status byte.
      byte[] opcodes = Opcodes_AuroraControlFSMIsReady;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool AuroraControlFSMRequestConnectHI(out byte Status)
    {
      // Connect request: no arguments, one status byte back.
      byte[] opcodes = Opcodes_AuroraControlFSMRequestConnectHI;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool AuroraControlFSMIsConnected(out byte Status)
    {
      // Query with no arguments; the answer is the one Status byte.
      byte[] opcodes = Opcodes_AuroraControlFSMIsConnected;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool AuroraControlFSMRequestOff(out byte Status)
    {
      // Off request: no arguments, one status byte back.
      byte[] opcodes = Opcodes_AuroraControlFSMRequestOff;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool AuroraControlFSMIsOff(out byte Status)
    {
      // Query with no arguments; the answer is the one Status byte.
      byte[] opcodes = Opcodes_AuroraControlFSMIsOff;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool AuroraControlFSMIsOpen(out byte Status)
    {
      // Query with no arguments; the answer is the one Status byte.
      byte[] opcodes = Opcodes_AuroraControlFSMIsOpen;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool BootReset(out byte Status)
    {
      // No arguments; only a status byte is read from the reply.
      byte[] opcodes = Opcodes_BootReset;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool BootRunImage(byte Mode, out byte Status)
    {
      byte[] opcodes = Opcodes_BootRunImage;
      // Mode is the only argument byte, and the reply is one status byte.
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      command.Put(Mode);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool BootVerifyImage(byte Mode, out byte Status)
    {
      byte[] opcodes = Opcodes_BootVerifyImage;
      // Same request and reply layout as BootRunImage: one Mode byte out, one status byte back.
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      command.Put(Mode);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool BootRunAddress(uint Address, out byte Status)
    {
      byte[] opcodes = Opcodes_BootRunAddress;
      // Address is sent as a 32-bit uint, and the reply is one status byte.
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      command.Put(Address);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool BootVerifyAddress(uint Address, out byte Status)
    {
      byte[] opcodes = Opcodes_BootVerifyAddress;
      // Same layout as BootRunAddress: a uint Address out, one status byte back.
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      command.Put(Address);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool BootReadBootFlags(out uint BootIndex, out uint[] Executables, out byte BackdoorEnabled, out byte Status)
    {
      byte[] opcodes = Opcodes_BootReadBootFlags;
      // The reply size comes from LengthRecv_BootReadBootFlags. It must cover BootIndex, 12
      // Executables entries, BackdoorEnabled and Status, all read below.
      int length = LengthRecv_BootReadBootFlags;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      BootIndex = 0;
      Executables = null;
      BackdoorEnabled = 0;
      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	BootIndex = response.GetUInt();
      	// Executables is a fixed table of 12 uints, the same size BootWriteBootFlags sends.
      	Executables = response.GetUInt(12);
      	BackdoorEnabled = response.GetByte();
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool BootWriteBootFlags(uint BootIndex, uint[] Executables, byte BackdoorEnabled, out byte Status)
    {
      byte[] opcodes = Opcodes_BootWriteBootFlags;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      // The order matches BootReadBootFlags without Status: BootIndex, 12 Executables, then
      // BackdoorEnabled. Flags that were read can therefore be written back field for field.
      command.Put(BootIndex);
      command.Put(Executables, 12);
      command.Put(BackdoorEnabled);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool BootRunImageArgs(byte Mode, char[] Args, out byte Status)
    {
      byte[] opcodes = Opcodes_BootRunImageArgs;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      command.Put(Mode);
      // Args occupies a fixed 230-character field after the Mode byte.
      command.Put(Args, 230);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool InfoPing()
    {
      byte[] opcodes = Opcodes_InfoPing;
      // No arguments and no reply payload; true means only that SendAndReceive completed.
      int length = 0;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      return (true);
    }

    public virtual bool InfoVendor(out char[] VendorName)
    {
      byte[] opcodes = Opcodes_InfoVendor;
      // The literal 16 is the size of the VendorName text field read below.
      int length = 16;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      VendorName = null;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	VendorName = response.GetChar(16);
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool InfoProduct(out char[] ProductName)
    {
      byte[] opcodes = Opcodes_InfoProduct;
      // The literal 16 is the size of the ProductName text field read below.
      int length = 16;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      ProductName = null;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	ProductName = response.GetChar(16);
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool InfoVersion(out byte Mode, out byte Major, out byte Minor, out byte Build)
    {
      byte[] opcodes = Opcodes_InfoVersion;
      // Four single bytes are read in the order Mode, Major, Minor, Build.
      int length = 4;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Mode = 0;
      Major = 0;
      Minor = 0;
      Build = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Mode = response.GetByte();
      	Major = response.GetByte();
      	Minor = response.GetByte();
      	Build = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool InfoBoard(out char[] BoardName)
    {
      byte[] opcodes = Opcodes_InfoBoard;
      // The literal 32 is the size of the BoardName text field read below.
      int length = 32;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      BoardName = null;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	BoardName = response.GetChar(32);
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool InfoReadUniqueId(out byte[] Id)
    {
      byte[] opcodes = Opcodes_InfoReadUniqueId;
      // Id is 16 raw bytes, read with GetByte rather than as characters.
      int length = 16;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Id = null;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Id = response.GetByte(16);
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool InfoWriteUniqueId(byte[] Id, out byte Status)
    {
      byte[] opcodes = Opcodes_InfoWriteUniqueId;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      // Writes the same 16-byte field that InfoReadUniqueId reads; only a status byte comes back.
      command.Put(Id, 16);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool InfoName(out char[] Name)
    {
      byte[] opcodes = Opcodes_InfoName;
      // The literal 32 is the size of the Name text field read below.
      int length = 32;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Name = null;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Name = response.GetChar(32);
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool InfoProtocolVersion(out byte Nautilus, out byte Major, out byte Minor)
    {
      byte[] opcodes = Opcodes_InfoProtocolVersion;
      // Three bytes arrive in the order Nautilus, Major, Minor, matching the order of the
      // PROTOCOL_VERSION constants above.
      int length = 3;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Nautilus = 0;
      Major = 0;
      Minor = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Nautilus = response.GetByte();
      	Major = response.GetByte();
      	Minor = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool InfoBootloaderVersion(out byte Major, out byte Minor, out byte Build)
    {
      byte[] opcodes = Opcodes_InfoBootloaderVersion;
      // Three bytes arrive in the order Major, Minor, Build.
      int length = 3;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Major = 0;
      Minor = 0;
      Build = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Major = response.GetByte();
      	Minor = response.GetByte();
      	Build = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool InfoBuild(out char[] Id, out char[] Date, out char[] Time, out char[] Description)
    {
      byte[] opcodes = Opcodes_InfoBuild;
      // LengthRecv_InfoBuild has to cover the four text fields read below: 16 + 16 + 16 + 32 = 80
      // characters as Id, Date, Time and Description.
      int length = LengthRecv_InfoBuild;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Id = null;
      Date = null;
      Time = null;
      Description = null;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Id = response.GetChar(16);
      	Date = response.GetChar(16);
      	Time = response.GetChar(16);
      	Description = response.GetChar(32);
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool ButtonCount(out uint Count)
    {
      byte[] opcodes = Opcodes_ButtonCount;
      // Length 4 is the one uint Count, the same type ButtonGet and ButtonSet take as a button Id.
      int length = 4;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Count = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Count = response.GetUInt();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool ButtonGet(uint Id, out int Input, out int Stimuli, out byte Mode, out char[] Type, out char[] Descriptor)
    {
      byte[] opcodes = Opcodes_ButtonGet;
      // The reply size comes from LengthRecv_ButtonGet. It must match two ints, one Mode byte and
      // two 16-character fields, read in that order.
      int length = LengthRecv_ButtonGet;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Input = 0;
      Stimuli = 0;
      Mode = 0;
      Type = null;
      Descriptor = null;

      // The uint Id is the only argument and selects which button is described.
      command.Put(Id);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	// Input and Stimuli are read as signed ints, unlike the unsigned Id.
      	Input = response.GetInt();
      	Stimuli = response.GetInt();
      	Mode = response.GetByte();
      	Type = response.GetChar(16);
      	Descriptor = response.GetChar(16);
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool ButtonSet(uint Id, int Stimuli, byte Mode, out byte Status)
    {
      byte[] opcodes = Opcodes_ButtonSet;
      // Only a status byte comes back from the set.
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      command.Put(Id);
      // Stimuli goes out as a signed int between the uint Id and the Mode byte, the same order
      // ButtonGet reads them.
      command.Put(Stimuli);
      command.Put(Mode);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool ButtonSetMultiple(byte Count, uint[] Id, int[] Stimuli, byte[] Mode, out byte[] Status)
    {
      byte[] opcodes = Opcodes_ButtonSetMultiple;
      // Length 4 is one status byte per slot.
      int length = 4;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = null;

      // Count goes first. Each array is then written as a four-element field whatever Count says,
      // so one call covers at most four buttons.
      command.Put(Count);
      command.Put(Id, 4);
      command.Put(Stimuli, 4);
      command.Put(Mode, 4);
      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	// Status always gets four entries, one per slot, even when Count is smaller.
      	Status = response.GetByte(4);
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool BtControlFSMOpen(out byte Status)
    {
      // Same shape as the Aurora FSM calls: no arguments, one status byte back.
      byte[] opcodes = Opcodes_BtControlFSMOpen;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

    public virtual bool BtControlFSMClose(out byte Status)
    {
      // Matches BtControlFSMOpen; only the opcodes differ, and Status is passed back unchecked.
      byte[] opcodes = Opcodes_BtControlFSMClose;
      int length = 1;
      ByteStream command = new ByteStream (opcodes);
      ByteStream response;

      Status = 0;

      if (!SendAndReceive(command, out response, opcodes, length))
        return (false);

      try
      {
      	Status = response.GetByte();
      }

      catch
      {
              return (false);
      }
      return (true);
    }

  }
}
