using System;

namespace Galmeria.Cosmos
{
  using Galmeria.Cosmos;

  /// <summary>
  /// Luna Protocol.
  /// 
  /// This protocol description is generated, do not edit!
  /// </summary>
  public partial class LunaProtocol : NautilusProtocol
  {
    /// <see cref="NautilusProtocol.NautilusProtocol" />
    public LunaProtocol(ProtocolEndpoint e) : base(e) {}
    /// <summary>
    /// Get Protocol Version for Nautilus API
    /// </summary>
    public byte PROTOCOL_VERSION_NAUTILUS()
    {
      return 1;
    }
    /// <summary>
    /// Get Protocol Version (Major) for Luna Device API
    /// </summary>
    public byte PROTOCOL_VERSION_MAJOR()
    {
      return 0;
    }
    /// <summary>
    /// Get Protocol Version (Minor) for Luna Device API
    /// </summary>
    public byte PROTOCOL_VERSION_MINOR()
    {
      return 0;
    }
    /// <summary>
    /// Returns log count of specified log
    /// </summary>
    public virtual bool UsageLoggerLogCount(out byte Count)
    {
      Count = default(byte);
      byte[] opcodes = Opcodes_UsageLoggerLogCount;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Count = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Reads log data and count of specified log
    /// </summary>
    /// <param name="Id"></param>
    public virtual bool UsageLoggerReadLog(byte Id, out byte[] Data, out byte Entries, out byte Status)
    {
      Data = default(byte[]);
      Entries = default(byte);
      Status = default(byte);
      byte[] opcodes = Opcodes_UsageLoggerReadLog;
      int lengthRecv = 258;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Id);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Data = dataRecv.GetByte(256);
        Entries = dataRecv.GetByte();
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Clears specified log
    /// </summary>
    /// <param name="Id"></param>
    public virtual bool UsageLoggerClearLog(byte Id)
    {
      byte[] opcodes = Opcodes_UsageLoggerClearLog;
      int lengthRecv = 0;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Id);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      return true;
    }
    /// <summary>
    /// Sets charger auto power off timer value
    /// </summary>
    /// <param name="AutoPowerOff"></param>
    public virtual bool ServiceSetAutoPowerOff(byte AutoPowerOff)
    {
      byte[] opcodes = Opcodes_ServiceSetAutoPowerOff;
      int lengthRecv = 0;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(AutoPowerOff);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      return true;
    }
    /// <summary>
    /// Gets current auto power off timer value
    /// </summary>
    public virtual bool ServiceGetAutoPowerOff(out byte AutoPowerOff)
    {
      AutoPowerOff = default(byte);
      byte[] opcodes = Opcodes_ServiceGetAutoPowerOff;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        AutoPowerOff = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Issues a bluecore reset
    /// </summary>
    /// <param name="Reset"></param>
    public virtual bool ServiceBluecoreReset(byte Reset)
    {
      byte[] opcodes = Opcodes_ServiceBluecoreReset;
      int lengthRecv = 0;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Reset);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      return true;
    }
    /// <summary>
    /// Indicates staring/ending of firmware upgrade
    /// </summary>
    /// <param name="State"></param>
    public virtual bool ServiceIndicateFirmwareUpgrade(byte State)
    {
      byte[] opcodes = Opcodes_ServiceIndicateFirmwareUpgrade;
      int lengthRecv = 0;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(State);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      return true;
    }
    /// <summary>
    /// Gets the bluecore boot status
    /// </summary>
    public virtual bool ServiceGetBluecoreBootStatus(out byte Booted)
    {
      Booted = default(byte);
      byte[] opcodes = Opcodes_ServiceGetBluecoreBootStatus;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Booted = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Enables or disables charger
    /// </summary>
    /// <param name="State"></param>
    public virtual bool ServiceChargerControl(byte State)
    {
      byte[] opcodes = Opcodes_ServiceChargerControl;
      int lengthRecv = 0;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(State);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      return true;
    }
    /// <summary>
    /// Sets Bluecore in loadtest mode. The load test mode ends after the end of the load test. As an
    /// alternative to timeout, loadtest can also be ended by sending the spp_agent quit command. Note that
    /// certain BT updates may require ending the load test (e.g. address update)
    /// </summary>
    /// <param name="Timeout"></param>
    public virtual bool ServiceLoadTest(uint Timeout)
    {
      byte[] opcodes = Opcodes_ServiceLoadTest;
      int lengthRecv = 0;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Timeout);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      return true;
    }
    /// <summary>
    /// Starts/Stops profiling of Bluecore processes and collects profiled data afterwards. After calling
    /// ServiceGetBluecoreProfileData() the profiler is automatically stopped and its data discarded.
    /// </summary>
    /// <param name="Enable"></param>
    public virtual bool ServiceSetProfiling(byte Enable)
    {
      byte[] opcodes = Opcodes_ServiceSetProfiling;
      int lengthRecv = 0;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Enable);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      return true;
    }
    /// <summary>
    /// Reads requested number of bytes from I2c bus. Must be the modulo of 2.
    /// </summary>
    /// <param name="I2cAddress">bit 7     = direction of transfer 'read' = 1
    /// bit 6..0  = i2c address of external device</param>
    /// <param name="Length">max. 0x100, must be an even number. If not even or zero an error is returned.
    /// If more bytes are read than the internal buffer could hold, an error is returned. This additional
    /// checking is giving some degree of safety to the user for the cost of some performance.</param>
    public virtual bool ServiceI2cRead(byte I2cAddress, byte Length, out byte[] Data, out byte Status)
    {
      Data = default(byte[]);
      Status = default(byte);
      byte[] opcodes = Opcodes_ServiceI2cRead;
      int lengthRecv = 257;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(I2cAddress);
      dataSend.Put(Length);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Data = dataRecv.GetByte(256);
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Writes requested number of bytes to I2c bus. Number of bytes must be the modulo of 2!
    /// </summary>
    /// <param name="I2cAddress">bit 7     = direction of transfer 'read' = 1
    /// bit 6..0  = i2c address of external device</param>
    /// <param name="Length">max. 0x100, must be an even number. If not even or zero then Write is not
    /// executed and error is returned.</param>
    /// <param name="Data">Length bytes to be written.</param>
    public virtual bool ServiceI2cWrite(byte I2cAddress, byte Length, byte[] Data, out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_ServiceI2cWrite;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(I2cAddress);
      dataSend.Put(Length);
      dataSend.Put(Data, 256);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Enables the Jack 3.5mm audio path
    /// </summary>
    public virtual bool ServiceEnableJackAudio()
    {
      byte[] opcodes = Opcodes_ServiceEnableJackAudio;
      int lengthRecv = 0;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      return true;
    }
    /// <summary>
    /// Gets paired device list
    /// </summary>
    public virtual bool ServiceGetPairedDeviceList(out object handle)
    {
      var dataSend = new ByteStream(Opcodes_ServiceGetPairedDeviceList);
      if (!Send(dataSend, out handle))
        return false;
      return true;
    }
    /// <summary>
    /// Gets local Bluetooth address
    /// </summary>
    public virtual bool ServiceGetLocalAddr(out object handle)
    {
      var dataSend = new ByteStream(Opcodes_ServiceGetLocalAddr);
      if (!Send(dataSend, out handle))
        return false;
      return true;
    }
    /// <summary>
    /// Gets bluecore boot status
    /// </summary>
    public virtual bool ServiceIsBluecoreReady(out byte Ready)
    {
      Ready = default(byte);
      byte[] opcodes = Opcodes_ServiceIsBluecoreReady;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Ready = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Resets MFI interface
    /// </summary>
    public virtual bool MfiReset()
    {
      byte[] opcodes = Opcodes_MfiReset;
      int lengthRecv = 0;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      return true;
    }
    /// <summary>
    /// Get info of ASoC chip
    /// </summary>
    public virtual bool MfiInfo(out byte Status, out byte DeviceVersion, out byte FirmwareVersion, out byte ProtocolMajor, out byte ProtocolMinor, out uint DeviceID, out byte ErrorCode)
    {
      Status = default(byte);
      DeviceVersion = default(byte);
      FirmwareVersion = default(byte);
      ProtocolMajor = default(byte);
      ProtocolMinor = default(byte);
      DeviceID = default(uint);
      ErrorCode = default(byte);
      byte[] opcodes = Opcodes_MfiInfo;
      int lengthRecv = 10;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
        DeviceVersion = dataRecv.GetByte();
        FirmwareVersion = dataRecv.GetByte();
        ProtocolMajor = dataRecv.GetByte();
        ProtocolMinor = dataRecv.GetByte();
        DeviceID = dataRecv.GetUInt();
        ErrorCode = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Request authentification certificate from MFI device
    /// </summary>
    public virtual bool MfiRequestAuthentificationCertificate(byte Page, out byte Status, out byte[] Certificate, out ushort CertificateLength)
    {
      Status = default(byte);
      Certificate = default(byte[]);
      CertificateLength = default(ushort);
      byte[] opcodes = Opcodes_MfiRequestAuthentificationCertificate;
      int lengthRecv = 131;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Page);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
        Certificate = dataRecv.GetByte(128);
        CertificateLength = dataRecv.GetUShort();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Request authentification challenge response from MFI device
    /// </summary>
    /// <param name="ChallengeLength">Length of Challenge data, max. 128 bytes</param>
    public virtual bool MfiRequestAuthentificationChallengeResponse(byte[] Challenge, ushort ChallengeLength, out byte Status, out byte[] Response, out ushort ResponseLength)
    {
      Status = default(byte);
      Response = default(byte[]);
      ResponseLength = default(ushort);
      byte[] opcodes = Opcodes_MfiRequestAuthentificationChallengeResponse;
      int lengthRecv = 131;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Challenge, 128);
      dataSend.Put(ChallengeLength);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
        Response = dataRecv.GetByte(128);
        ResponseLength = dataRecv.GetUShort();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Request authentification challenge from MFI device
    /// </summary>
    public virtual bool MfiGenerateChallenge(out byte Status, out byte[] Challenge, out ushort ChallengeLength)
    {
      Status = default(byte);
      Challenge = default(byte[]);
      ChallengeLength = default(ushort);
      byte[] opcodes = Opcodes_MfiGenerateChallenge;
      int lengthRecv = 131;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
        Challenge = dataRecv.GetByte(128);
        ChallengeLength = dataRecv.GetUShort();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Request signature from MFI device
    /// </summary>
    public virtual bool MfiGenerateSignature(out byte Status, out byte[] Signature, out ushort SignatureLength)
    {
      Status = default(byte);
      Signature = default(byte[]);
      SignatureLength = default(ushort);
      byte[] opcodes = Opcodes_MfiGenerateSignature;
      int lengthRecv = 131;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
        Signature = dataRecv.GetByte(128);
        SignatureLength = dataRecv.GetUShort();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Writes a device certificate to MFI device
    /// </summary>
    /// <param name="Certificate">fixed size of 128 bytes</param>
    public virtual bool MfiWriteDeviceCertificate(byte Page, byte[] Certificate, out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_MfiWriteDeviceCertificate;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Page);
      dataSend.Put(Certificate, 128);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Validate the certificate provided to the device via MfiWriteDeviceCertificate.
    /// </summary>
    public virtual bool MfiValidateDeviceCertificate(ushort CertificateLength, out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_MfiValidateDeviceCertificate;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(CertificateLength);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Verify the signature provided to the device
    /// </summary>
    /// <param name="SignatureLength">Length of Signature data, max. 128 bytes</param>
    public virtual bool MfiVerifySignature(byte[] Signature, ushort SignatureLength, out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_MfiVerifySignature;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Signature, 128);
      dataSend.Put(SignatureLength);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Request authentification challenge response from MFI device, with a Reference Id
    /// </summary>
    /// <param name="ChallengeLength">Length of Challenge data, max. 128 bytes</param>
    public virtual bool MfiRequestAuthentificationChallengeResponseAsync(byte[] Challenge, ushort ChallengeLength, uint ReferenceId, out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_MfiRequestAuthentificationChallengeResponseAsync;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Challenge, 128);
      dataSend.Put(ChallengeLength);
      dataSend.Put(ReferenceId);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Accessory sends device Info ( Firmware & HW-Version, Serial Num, App Protocol Domain, Manufacturer, Model, and AppBundleSeeId)
    /// </summary>
    public virtual bool MfiLingoInfo(out byte[] FirmwareVersion, out byte[] HardwareVersion, out uint SerialNumber, out byte[] AppProtocolDomain, out byte[] Manufacturer, out byte[] Model, out byte[] AppBundleSeedId)
    {
      FirmwareVersion = default(byte[]);
      HardwareVersion = default(byte[]);
      SerialNumber = default(uint);
      AppProtocolDomain = default(byte[]);
      Manufacturer = default(byte[]);
      Model = default(byte[]);
      AppBundleSeedId = default(byte[]);
      byte[] opcodes = Opcodes_MfiLingoInfo;
      int lengthRecv = LengthRecv_MfiLingoInfo;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        FirmwareVersion = dataRecv.GetByte(3);
        HardwareVersion = dataRecv.GetByte(3);
        SerialNumber = dataRecv.GetUInt();
        AppProtocolDomain = dataRecv.GetByte(32);
        Manufacturer = dataRecv.GetByte(25);
        Model = dataRecv.GetByte(25);
        AppBundleSeedId = dataRecv.GetByte(11);
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Queries the app bundle id from MFI device
    /// </summary>
    public virtual bool MfiGetAppBundleId(out byte[] AppBundleId)
    {
      AppBundleId = default(byte[]);
      byte[] opcodes = Opcodes_MfiGetAppBundleId;
      int lengthRecv = 64;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        AppBundleId = dataRecv.GetByte(64);
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Mutual authentication counter mode with md5
    /// </summary>
    public virtual bool AuthMcramMd5Begin(byte[] AChallenge, out byte[] BChallenge, out byte[] BChallengeResponse)
    {
      BChallenge = default(byte[]);
      BChallengeResponse = default(byte[]);
      byte[] opcodes = Opcodes_AuthMcramMd5Begin;
      int lengthRecv = 32;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(AChallenge, 16);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        BChallenge = dataRecv.GetByte(16);
        BChallengeResponse = dataRecv.GetByte(16);
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Last step of MCRAM Mutual Authentication
    /// </summary>
    public virtual bool AuthMcramMd5End(byte[] AChallengeResponse, out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AuthMcramMd5End;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(AChallengeResponse, 16);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Get address and reset status.
    /// </summary>
    public virtual bool AppRequestNode(out byte Node, out byte[] BtAddress, out byte Status)
    {
      Node = default(byte);
      BtAddress = default(byte[]);
      Status = default(byte);
      byte[] opcodes = Opcodes_AppRequestNode;
      int lengthRecv = 8;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Node = dataRecv.GetByte();
        BtAddress = dataRecv.GetByte(6);
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Gateway queries Luna Info ( Firmware & HW-Version, Serial Num, App Protocol Domain, Protocol Version, Manufacturer and Model)
    /// </summary>
    public virtual bool AppGatewayInfo(out byte[] FirmwareVersion, out byte[] HardwareVersion, out uint SerialNumber, out byte[] ProtocolDomain, out byte[] ProtocolVersion, out byte[] Manufacturer, out byte[] Model, out byte Status)
    {
      FirmwareVersion = default(byte[]);
      HardwareVersion = default(byte[]);
      SerialNumber = default(uint);
      ProtocolDomain = default(byte[]);
      ProtocolVersion = default(byte[]);
      Manufacturer = default(byte[]);
      Model = default(byte[]);
      Status = default(byte);
      byte[] opcodes = Opcodes_AppGatewayInfo;
      int lengthRecv = LengthRecv_AppGatewayInfo;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        FirmwareVersion = dataRecv.GetByte(3);
        HardwareVersion = dataRecv.GetByte(3);
        SerialNumber = dataRecv.GetUInt();
        ProtocolDomain = dataRecv.GetByte(32);
        ProtocolVersion = dataRecv.GetByte(16);
        Manufacturer = dataRecv.GetByte(25);
        Model = dataRecv.GetByte(25);
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Get Chip ID of the Aurora chip. If the SPI bus has no error it copies also the aurora Chip Id into the
    /// endpoint.
    /// </summary>
    public virtual bool AuroraReadChipId(out byte Status, out byte SpiRevision, out byte SpiCompatibility, out byte ChipFamily, out byte ChipRevision, out byte NvramFileNo, out byte IfFwVersion, out byte IfFwState, out byte AccessCount, out byte FwVersion, out byte FwState0, out byte FwState1)
    {
      Status = default(byte);
      SpiRevision = default(byte);
      SpiCompatibility = default(byte);
      ChipFamily = default(byte);
      ChipRevision = default(byte);
      NvramFileNo = default(byte);
      IfFwVersion = default(byte);
      IfFwState = default(byte);
      AccessCount = default(byte);
      FwVersion = default(byte);
      FwState0 = default(byte);
      FwState1 = default(byte);
      byte[] opcodes = Opcodes_AuroraReadChipId;
      int lengthRecv = 12;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
        SpiRevision = dataRecv.GetByte();
        SpiCompatibility = dataRecv.GetByte();
        ChipFamily = dataRecv.GetByte();
        ChipRevision = dataRecv.GetByte();
        NvramFileNo = dataRecv.GetByte();
        IfFwVersion = dataRecv.GetByte();
        IfFwState = dataRecv.GetByte();
        AccessCount = dataRecv.GetByte();
        FwVersion = dataRecv.GetByte();
        FwState0 = dataRecv.GetByte();
        FwState1 = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Get status register
    /// </summary>
    public virtual bool AuroraReadStatus(out uint StatusRegister0, out uint StatusRegister1, out byte Status)
    {
      StatusRegister0 = default(uint);
      StatusRegister1 = default(uint);
      Status = default(byte);
      byte[] opcodes = Opcodes_AuroraReadStatus;
      int lengthRecv = 9;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        StatusRegister0 = dataRecv.GetUInt();
        StatusRegister1 = dataRecv.GetUInt();
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Write interrupt clear bits
    /// </summary>
    public virtual bool AuroraWriteClearInterrupt(uint Mask, out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AuroraWriteClearInterrupt;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Mask);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Transfers remaining data to the specified output FIFO
    /// </summary>
    public virtual bool AuroraWriteCmdDataWritten(byte Fifo, byte Size, out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AuroraWriteCmdDataWritten;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Fifo);
      dataSend.Put(Size);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Reads remaining space on the specified output FIFO
    /// </summary>
    public virtual bool AuroraWriteReqFreeSize(byte Fifo, out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AuroraWriteReqFreeSize;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Fifo);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Reads maximum sending size on the specified output FIFO
    /// </summary>
    public virtual bool AuroraWriteReqMaxSize(byte Fifo, out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AuroraWriteReqMaxSize;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Fifo);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Writes command payload data to FIFO
    /// </summary>
    public virtual bool AuroraWriteFifo(byte Fifo, byte Size, byte[] Data, out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AuroraWriteFifo;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Fifo);
      dataSend.Put(Size);
      dataSend.Put(Data, 128);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Reads command payload data from FIFO
    /// </summary>
    public virtual bool AuroraReadFifo(byte Fifo, byte Size, out byte[] Data, out byte Status)
    {
      Data = default(byte[]);
      Status = default(byte);
      byte[] opcodes = Opcodes_AuroraReadFifo;
      int lengthRecv = LengthRecv_AuroraReadFifo;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Fifo);
      dataSend.Put(Size);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Data = dataRecv.GetByte(128);
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Sets aurora start bit
    /// </summary>
    public virtual bool AuroraStart(out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AuroraStart;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Clears aurora start bit and all stop bits
    /// </summary>
    public virtual bool AuroraStop(out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AuroraStop;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    public virtual bool AuroraWriteMessage(byte Size, byte[] Data, out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AuroraWriteMessage;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Size);
      dataSend.Put(Data, 128);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Writes endpoint to device
    /// </summary>
    public virtual bool AuroraWriteEndpoint(byte Endpoint, byte Size, byte[] Payload, out byte Status, out byte Error)
    {
      Status = default(byte);
      Error = default(byte);
      byte[] opcodes = Opcodes_AuroraWriteEndpoint;
      int lengthRecv = 2;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(Endpoint);
      dataSend.Put(Size);
      dataSend.Put(Payload, 123);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
        Error = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Reads any endpoint from device
    /// </summary>
    public virtual bool AuroraReadEndpoint(out byte Endpoint, out byte Size, out byte[] Payload, out byte Status, out byte NextStatus)
    {
      Endpoint = default(byte);
      Size = default(byte);
      Payload = default(byte[]);
      Status = default(byte);
      NextStatus = default(byte);
      byte[] opcodes = Opcodes_AuroraReadEndpoint;
      int lengthRecv = LengthRecv_AuroraReadEndpoint;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Endpoint = dataRecv.GetByte();
        Size = dataRecv.GetByte();
        Payload = dataRecv.GetByte(123);
        Status = dataRecv.GetByte();
        NextStatus = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Sets aurora SPI bitrate
    /// </summary>
    public virtual bool AuroraSetSpiBitRate(uint SpiBitRate, out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AuroraSetSpiBitRate;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(SpiBitRate);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Sets aurora SPI reset enable
    /// </summary>
    public virtual bool AuroraSetSpiResetEnable(byte SpiResetEnable, out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AuroraSetSpiResetEnable;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      dataSend.Put(SpiResetEnable);
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Issues a spi reset
    /// </summary>
    public virtual bool AuroraSpiReset(out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AuroraSpiReset;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// System status message
    /// </summary>
    public virtual bool AuroraSystemGetStatus(out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AuroraSystemGetStatus;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// System info message for FW version and system reset type
    /// </summary>
    public virtual bool AuroraSystemInfoVersion(byte Version, out object handle)
    {
      var dataSend = new ByteStream(Opcodes_AuroraSystemInfoVersion);
      dataSend.Put(Version);
      if (!Send(dataSend, out handle))
        return false;
      return true;
    }
    /// <summary>
    /// Message for IO capability test
    /// </summary>
    public virtual bool AuroraSystemTestEcho(byte ResponseSize, byte DataSize, byte[] Data, out object handle)
    {
      var dataSend = new ByteStream(Opcodes_AuroraSystemTestEcho);
      dataSend.Put(ResponseSize);
      dataSend.Put(DataSize);
      dataSend.Put(Data, 119);
      if (!Send(dataSend, out handle))
        return false;
      return true;
    }
    /// <summary>
    /// Resets the manager
    /// </summary>
    public virtual bool AudioManagerReset(out object handle)
    {
      var dataSend = new ByteStream(Opcodes_AudioManagerReset);
      if (!Send(dataSend, out handle))
        return false;
      return true;
    }
    /// <summary>
    /// Start the Audio Manager.
    /// 0 = from data flash, 1 = from host
    /// </summary>
    public virtual bool AudioManagerStart(byte Config, out object handle)
    {
      var dataSend = new ByteStream(Opcodes_AudioManagerStart);
      dataSend.Put(Config);
      if (!Send(dataSend, out handle))
        return false;
      return true;
    }
    /// <summary>
    /// Stops the Audio Manager
    /// </summary>
    public virtual bool AudioManagerStop(out object handle)
    {
      var dataSend = new ByteStream(Opcodes_AudioManagerStop);
      if (!Send(dataSend, out handle))
        return false;
      return true;
    }
    /// <summary>
    /// Mutes the Audio Playback
    /// </summary>
    public virtual bool AudioManagerMute(out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AudioManagerMute;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Activates Play Mode !!! DO NOT SET IN NORMAL OPERATION MODE !!!
    /// </summary>
    public virtual bool AudioManagerPlay(out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AudioManagerPlay;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Returns the Readyness of the Audio Manager
    /// 
    /// Values of Return Message:
    /// 0 = not Ready
    /// 1 = Ready
    /// 2 = Ready without Codec... Need Flash / aptX
    /// </summary>
    public virtual bool AudioManagerReady(out byte Status)
    {
      Status = default(byte);
      byte[] opcodes = Opcodes_AudioManagerReady;
      int lengthRecv = 1;

      var dataSend = new ByteStream( opcodes );
      ByteStream dataRecv;

      if (!SendAndReceive(dataSend, out dataRecv, opcodes, lengthRecv))
        return false;
      try
      {
        Status = dataRecv.GetByte();
      }
      catch
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Sends Configuration Parameter
    /// </summary>
    public virtual bool AudioManagerConfigure(char[] Name, byte I2SConfig, byte BCI2SIn, byte BCI2SOut, char[] ROUTEREQPAR, byte MicConfig, byte TelecoilConfig, byte OBLEOut, byte I2SOut, byte DDCOut, byte OBLEContent, byte OBLECodec, byte OBLERate, byte OBLEChannels, uint[] MixerGains, byte SRateConvMode, out object handle)
    {
      var dataSend = new ByteStream(Opcodes_AudioManagerConfigure);
      dataSend.Put(Name, 16);
      dataSend.Put(I2SConfig);
      dataSend.Put(BCI2SIn);
      dataSend.Put(BCI2SOut);
      dataSend.Put(ROUTEREQPAR, 48);
      dataSend.Put(MicConfig);
      dataSend.Put(TelecoilConfig);
      dataSend.Put(OBLEOut);
      dataSend.Put(I2SOut);
      dataSend.Put(DDCOut);
      dataSend.Put(OBLEContent);
      dataSend.Put(OBLECodec);
      dataSend.Put(OBLERate);
      dataSend.Put(OBLEChannels);
      dataSend.Put(MixerGains, 15);
      dataSend.Put(SRateConvMode);
      if (!Send(dataSend, out handle))
        return false;
      return true;
    }
    /// <summary>
    /// Opens the audio manager
    /// </summary>
    public virtual bool AudioManagerOpen(out object handle)
    {
      var dataSend = new ByteStream(Opcodes_AudioManagerOpen);
      if (!Send(dataSend, out handle))
        return false;
      return true;
    }
    /// <summary>
    /// Closes the audio manager
    /// </summary>
    public virtual bool AudioManagerClose(out object handle)
    {
      var dataSend = new ByteStream(Opcodes_AudioManagerClose);
      if (!Send(dataSend, out handle))
        return false;
      return true;
    }
    /// <summary>
    /// Gives a request to the audio manager
    /// </summary>
    public virtual bool AudioManagerRequest(byte Command, out object handle)
    {
      var dataSend = new ByteStream(Opcodes_AudioManagerRequest);
      dataSend.Put(Command);
      if (!Send(dataSend, out handle))
        return false;
      return true;
    }
  }
}
