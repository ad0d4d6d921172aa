/*
 * Each public method runs one request and reply exchange with the device on the endpoint given to
 * the constructor. It starts a ByteStream with that command's opcode bytes and appends its
 * arguments in order. It then passes the stream, the opcode and that command's expected reply
 * length to the inherited SendAndReceive. On success it reads the reply fields, in a fixed order,
 * into out parameters and returns true; on failure it returns false and leaves the outputs at the
 * zero or null values set at the start. Two constant tables pair each command with its opcode and
 * its reply size, so a new command needs an entry in both plus a method; the class keeps no fields
 * of its own between calls.
 */
using System;
using System.ComponentModel.Composition;


namespace Galmeria.Cosmos.Streamer1
{
    /// <summary>
    /// StreamerProtocol
    /// </summary>
	[ProtocolVersionAttribute("StreamerProtocol", ProtocolBuild = "2.0.0.0", ProtocolName = "APTX-NFC")]
	[ExportProtocolA]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal class StreamerProtocol
		: NautilusProtocol
	{

        #region Constants

        //---- Opcodes and Lengths -----------------------------------------------------------------------------------------------
        const int LengthRecv_InfoPing                    = 0;
        /// <summary>
        /// Expected reply sizes, one per command. Each method passes its entry to SendAndReceive,
        /// and the entry has to match the fields that method reads back. Entries of 0 belong to
        /// commands whose methods read nothing from the reply and report only success or failure.
        /// </summary>
        const int LengthRecv_InfoVendor                  = 16;
        const int LengthRecv_InfoProduct                 = 16;
        const int LengthRecv_InfoProtocol                = 16;
        const int LengthRecv_InfoPlatform                = 16;
        /// <summary>
        /// One status byte, read by InfoIntegrity with a single GetByte.
        /// </summary>
        const int LengthRecv_InfoIntegrity               = 1;
        const int LengthRecv_InfoBootloader              = 16;
        const int LengthRecv_InfoApplication             = 16;
        /// <summary>
        /// Seven bytes, one for each out parameter of ProductionGetKeypad, read one at a time in
        /// declaration order.
        /// </summary>
        const int LengthRecv_ProductionGetKeypad         = 7;
        /// <summary>
        /// Four bytes, the width of the uint that ProductionGetAnalog reads.
        /// </summary>
        const int LengthRecv_ProductionGetAnalog         = 4;
        const int LengthRecv_ProductionGetVoltage        = 4;
        /// <summary>
        /// Four bytes, the width of the signed int that ProductionGetTemperature reads.
        /// </summary>
        const int LengthRecv_ProductionGetTemperature    = 4;
        const int LengthRecv_ProductionEnableLED         = 0;
        const int LengthRecv_ProductionEnableDigital     = 0;
        const int LengthRecv_ProductionEnableNearlinkRand= 0;
        const int LengthRecv_ProductionDisableNearlink   = 0;
        const int LengthRecv_ProductionEnableAudioIn     = 1;
        const int LengthRecv_ProductionDisableAudioIn    = 0;
        const int LengthRecv_ProductionAudioAnalyzer     = 1;
        const int LengthRecv_ProductionVerifyTone        = 4;
        /// <summary>
        /// ProductionSetVref expects 4 bytes (a uint), while ProductionGetVref below expects 2 (a
        /// ushort); the two replies differ in width even though both concern the same setting.
        /// </summary>
        const int LengthRecv_ProductionSetVref           = 4;
        const int LengthRecv_ProductionGetVref           = 2;
        const int LengthRecv_ProductionBoostBurst        = 0;
        const int LengthRecv_ProductionEcoMode           = 1;
        const int LengthRecv_ProductionTestMode          = 0;
        const int LengthRecv_ProductionNearlinkCarrier   = 0;
        /// <summary>
        /// Sixteen raw bytes, the same width that ProductionWriteHardwareID sends, so a value that
        /// was written can be read back at the same size.
        /// </summary>
        const int LengthRecv_ProductionReadHardwareID           = 16;
        const int LengthRecv_ProductionWriteHardwareID          = 1;
        const int LengthRecv_ProductionSetCSRmode               = 1;
        const int LengthRecv_ProductionSetUSBmode               = 1;
        const int LengthRecv_ProductionGetCsrVersion            = 16;
        const int LengthRecv_ProductionRebootDevice             = 1;
        const int LengthRecv_ProductionCvcLicenseStatus         = 1;
        const int LengthRecv_ProductionTurnOffDevice            = 1;
        const int LengthRecv_ProductionGetInputRMS              = 4;
        const int LengthRecv_NearlinkReadNearlinkID             = 4;
        const int LengthRecv_NearlinkWriteNearlinkID            = 1;
        const int LengthRecv_NearlinkReadNearlinkIDAsSended     = 4;
        const int LengthRecv_NearlinkUseDefaultID               = 1;
        const int LengthRecv_NearlinkWriteVendorID              = 1;
        const int LengthRecv_NearlinkReadVendorID               = 1;
        const int LengthRecv_NearlinkWriteSegmentID             = 1;
        const int LengthRecv_NearlinkReadSegmentID              = 1;
        const int LengthRecv_NearlinkWriteSerialID              = 1;
        const int LengthRecv_NearlinkReadSerialID               = 4;
        /// <summary>
        /// Eleven bytes, the sum of NearlinkInfo's reads: a 1-byte vendor, a 1-byte segment, a
        /// 4-byte serial uint and 5 raw bytes, so 1 + 1 + 4 + 5 = 11.
        /// </summary>
        const int LengthRecv_NearlinkInfo                       = 11;
        const int LengthRecv_TestDUT                = 0;
        const int LengthRecv_TestBoost              = 0;
        const int LengthRecv_TestEnableChargePrint  = 0;
        const int LengthRecv_TestArray              = 4;
        /// <summary>
        /// Ten bytes, five ushort fields of 2 bytes each, read in order by TestGetChargerStatus.
        /// </summary>
        const int LengthRecv_TestGetChargerStatus   = 10;
        const int LengthRecv_TestSetVhys            = 0;
        const int LengthRecv_TestGetVhys            = 2;
        const int LengthRecv_TestFade               = 0;
        const int LengthRecv_TestBrightness         = 0;
        const int LengthRecv_TestHeapUsage          = 8;
        /// <summary>
        /// The largest text reply; TestGetState asks GetChar for the same count of 256.
        /// </summary>
        const int LengthRecv_TestGetState           = 256;
        const int LengthRecv_TestLowPowerLog        = 4;
        const int LengthRecv_TestGetIdleTime        = 8;
        const int LengthRecv_TestButton             = 0;
        const int LengthRecv_TestSendRemote         = 0;
        const int LengthRecv_TestPrintHistory       = 0;
        const int LengthRecv_TestClearHistory       = 0;
        /// <summary>
        /// Eight bytes, two signed ints, SpiFifo first.
        /// </summary>
        const int LengthRecv_TestStreamState        = 8;
        const int LengthRecv_TestNearlinkBeep       = 0;
        /// <summary>
        /// Sixteen bytes, four uints: Irq, Svc, App and Stream.
        /// </summary>
        const int LengthRecv_TestStackInfo          = 16;
        const int LengthRecv_TestTextStreamEnable   = 0;
        const int LengthRecv_TestTextStreamDisable  = 0;
        const int LengthRecv_TestTextStreamTx       = 0;
        /// <summary>
        /// Matches the 32 characters that TestTextStreamRx reads and the 32-character field that
        /// TestTextStreamTx sends.
        /// </summary>
        const int LengthRecv_TestTextStreamRx       = 32;
        /// <summary>
        /// Twenty-four bytes, six 4-byte values that mix signed and unsigned types: int, int, uint,
        /// int, uint, int.
        /// </summary>
        const int LengthRecv_TestFaderGetVolumeData       = 24;
        const int LengthRecv_TestFaderFadeUp              = 0;
        const int LengthRecv_TestFaderFadeDown            = 0;
        const int LengthRecv_TestFaderMute                = 0;
        const int LengthRecv_TestFaderNominal             = 0;
        const int LengthRecv_GatewayOpen            = 4;
        const int LengthRecv_GatewayClose           = 4;
        /// <summary>
        /// Two bytes, the short that GatewayWrite returns as BytesWritten.
        /// </summary>
        const int LengthRecv_GatewayWrite           = 2;
        /// <summary>
        /// Fifty-six bytes, a 2-byte short BytesRead followed by the 54-byte data block, so 2 + 54
        /// = 56.
        /// </summary>
        const int LengthRecv_GatewayRead            = 56;
        const int LengthRecv_UpgradeOpenProgMode      = 4;
        const int LengthRecv_UpgradeCloseProgMode     = 4;
        /// <summary>
        /// Nine bytes, PageCount (4), PageSize (4) and WordSize (1). All four GetPageInfo commands
        /// use the same layout.
        /// </summary>
        const int LengthRecv_UpgradeGetPageInfo       = 9;
        const int LengthRecv_UpgradeWritePage         = 4;
        /// <summary>
        /// A full 256-byte page, the same width that UpgradeWritePage sends as PageData.
        /// </summary>
        const int LengthRecv_UpgradeReadPage          = 256;
        const int LengthRecv_UpgradeReset             = 0;
        const int LengthRecv_UpgradeGetVersion        = 8;
        /// <summary>
        /// Each ReadPageSection command returns a 32-byte block instead of the whole 256-byte page.
        /// </summary>
        const int LengthRecv_UpgradeReadPageSection   = 32;
        const int LengthRecv_FirmwareBootloaderGetPageInfo      = 9;
        const int LengthRecv_FirmwareBootloaderReadPage         = 256;
        const int LengthRecv_FirmwareBootloaderReadPageSection  = 32;
        const int LengthRecv_FirmwareApplicationGetPageInfo     = 9;
        const int LengthRecv_FirmwareApplicationReadPage        = 256;
        const int LengthRecv_FirmwareApplicationErase           = 0;
        const int LengthRecv_FirmwareApplicationReadPageSection = 32;
        const int LengthRecv_FirmwareInfoGetPageInfo      = 9;
        const int LengthRecv_FirmwareInfoReadPage         = 256;
        const int LengthRecv_FirmwareInfoReadPageSection  = 32;
        /// <summary>
        /// Twenty-four characters, read by FuturamaBender with GetChar(24).
        /// </summary>
        const int LengthRecv_FuturamaBender               = 24;

        /// <summary>
        /// Request opcodes. Each is written first into its request and is also passed to
        /// SendAndReceive. The first byte is the same for every command in a group: 0x00 Info, 0x01
        /// Production, 0x02 Nearlink, 0x10 Test, 0x11 Gateway, 0x12 Upgrade, 0x16 Firmware.
        /// </summary>
        private static readonly byte[] Opcodes_InfoPing                             = new byte[] {0x00,0x00};
        private static readonly byte[] Opcodes_InfoVendor                           = new byte[] {0x00,0x01};
        private static readonly byte[] Opcodes_InfoProduct                          = new byte[] {0x00,0x02};
        private static readonly byte[] Opcodes_InfoProtocol                         = new byte[] {0x00,0x03};
        private static readonly byte[] Opcodes_InfoPlatform                         = new byte[] {0x00,0x04};
        private static readonly byte[] Opcodes_InfoIntegrity                        = new byte[] {0x00,0x05};
        private static readonly byte[] Opcodes_InfoBootloader                       = new byte[] {0x00,0x06};
        private static readonly byte[] Opcodes_InfoApplication                      = new byte[] {0x00,0x07};
        private static readonly byte[] Opcodes_ProductionGetKeypad                  = new byte[] {0x01,0x00};
        private static readonly byte[] Opcodes_ProductionGetAnalog                  = new byte[] {0x01,0x01};
        private static readonly byte[] Opcodes_ProductionGetVoltage                 = new byte[] {0x01,0x02};
        private static readonly byte[] Opcodes_ProductionGetTemperature             = new byte[] {0x01,0x03};
        private static readonly byte[] Opcodes_ProductionEnableLED                  = new byte[] {0x01,0x04};
        private static readonly byte[] Opcodes_ProductionEnableDigital              = new byte[] {0x01,0x05};
        private static readonly byte[] Opcodes_ProductionEnableNearlinkRand         = new byte[] {0x01,0x06};
        private static readonly byte[] Opcodes_ProductionDisableNearlink            = new byte[] {0x01,0x07};
        private static readonly byte[] Opcodes_ProductionEnableAudioIn              = new byte[] {0x01,0x08};
        private static readonly byte[] Opcodes_ProductionDisableAudioIn             = new byte[] {0x01,0x09};
        private static readonly byte[] Opcodes_ProductionAudioAnalyzer              = new byte[] {0x01,0x0A};
        /// <summary>
        /// This class uses no Production codes between 0x0A and 0x12, and none at 0x13.
        /// </summary>
        private static readonly byte[] Opcodes_ProductionVerifyTone                 = new byte[] {0x01,0x12};
        private static readonly byte[] Opcodes_ProductionSetVref                    = new byte[] {0x01,0x14};
        private static readonly byte[] Opcodes_ProductionGetVref                    = new byte[] {0x01,0x15};
        private static readonly byte[] Opcodes_ProductionBoostBurst                 = new byte[] {0x01,0x16};
        private static readonly byte[] Opcodes_ProductionEcoMode                    = new byte[] {0x01,0x17};
        private static readonly byte[] Opcodes_ProductionTestMode                   = new byte[] {0x01,0x18};
        private static readonly byte[] Opcodes_ProductionNearlinkCarrier            = new byte[] {0x01,0x19};
        private static readonly byte[] Opcodes_ProductionReadHardwareID             = new byte[] {0x01,0x1A};
        private static readonly byte[] Opcodes_ProductionWriteHardwareID            = new byte[] {0x01,0x1B};
        private static readonly byte[] Opcodes_ProductionSetCSRmode                 = new byte[] {0x01,0x1C};
        private static readonly byte[] Opcodes_ProductionSetUSBmode                 = new byte[] {0x01,0x1D};
        private static readonly byte[] Opcodes_ProductionGetCsrVersion              = new byte[] {0x01,0x1E};
        private static readonly byte[] Opcodes_ProductionRebootDevice               = new byte[] {0x01,0x1F};
        private static readonly byte[] Opcodes_ProductionCvcLicenseStatus           = new byte[] {0x01,0x20};
        private static readonly byte[] Opcodes_ProductionTurnOffDevice              = new byte[] {0x01,0x21};
        private static readonly byte[] Opcodes_ProductionGetInputRMS                = new byte[] {0x01,0x22};
        private static readonly byte[] Opcodes_NearlinkReadNearlinkID               = new byte[] {0x02,0x00};
        private static readonly byte[] Opcodes_NearlinkWriteNearlinkID              = new byte[] {0x02,0x01};
        private static readonly byte[] Opcodes_NearlinkReadNearlinkIDAsSended       = new byte[] {0x02,0x02};
        private static readonly byte[] Opcodes_NearlinkUseDefaultID                 = new byte[] {0x02,0x03};
        private static readonly byte[] Opcodes_NearlinkWriteVendorID                = new byte[] {0x02,0x04};
        private static readonly byte[] Opcodes_NearlinkReadVendorID                 = new byte[] {0x02,0x05};
        private static readonly byte[] Opcodes_NearlinkWriteSegmentID               = new byte[] {0x02,0x06};
        private static readonly byte[] Opcodes_NearlinkReadSegmentID                = new byte[] {0x02,0x07};
        private static readonly byte[] Opcodes_NearlinkWriteSerialID                = new byte[] {0x02,0x08};
        private static readonly byte[] Opcodes_NearlinkReadSerialID                 = new byte[] {0x02,0x09};
        private static readonly byte[] Opcodes_NearlinkInfo                         = new byte[] {0x02,0x0A};
        private static readonly byte[] Opcodes_TestDUT                  =  new byte[] {0x10,0x00};
        private static readonly byte[] Opcodes_TestBoost                =  new byte[] {0x10,0x01};
        private static readonly byte[] Opcodes_TestEnableChargePrint    =  new byte[] {0x10,0x02};
        private static readonly byte[] Opcodes_TestArray                =  new byte[] {0x10,0x03};
        private static readonly byte[] Opcodes_TestGetChargerStatus     =  new byte[] {0x10,0x04};
        private static readonly byte[] Opcodes_TestSetVhys              =  new byte[] {0x10,0x05};
        private static readonly byte[] Opcodes_TestGetVhys              =  new byte[] {0x10,0x06};
        private static readonly byte[] Opcodes_TestFade                 =  new byte[] {0x10,0x07};
        private static readonly byte[] Opcodes_TestBrightness           =  new byte[] {0x10,0x08};
        private static readonly byte[] Opcodes_TestHeapUsage            =  new byte[] {0x10,0x09};
        private static readonly byte[] Opcodes_TestGetState             =  new byte[] {0x10,0x0A};
        private static readonly byte[] Opcodes_TestLowPowerLog          =  new byte[] {0x10,0x0B};
        private static readonly byte[] Opcodes_TestGetIdleTime          =  new byte[] {0x10,0x0C};
        private static readonly byte[] Opcodes_TestButton               =  new byte[] {0x10,0x0D};
        private static readonly byte[] Opcodes_TestSendRemote           =  new byte[] {0x10,0x0E};
        private static readonly byte[] Opcodes_TestPrintHistory         =  new byte[] {0x10,0x0F};
        private static readonly byte[] Opcodes_TestClearHistory         =  new byte[] {0x10,0x10};
        /// <summary>
        /// The second bytes 0x11 and 0x14 are not used on their own here. They serve as prefixes
        /// for the three-byte TestTextStream and TestFader opcodes below, which is why the two-byte
        /// list skips them.
        /// </summary>
        private static readonly byte[] Opcodes_TestStreamState          =  new byte[] {0x10,0x12};
        private static readonly byte[] Opcodes_TestNearlinkBeep         =  new byte[] {0x10,0x13};
        private static readonly byte[] Opcodes_TestStackInfo            =  new byte[] {0x10,0x15};
        /// <summary>
        /// Three-byte opcodes add a third byte under the shared 0x10 0x11 prefix. Their reply sizes
        /// are still looked up per command, not per prefix.
        /// </summary>
        private static readonly byte[] Opcodes_TestTextStreamEnable     =  new byte[] {0x10,0x11,0x00};
        private static readonly byte[] Opcodes_TestTextStreamDisable    =  new byte[] {0x10,0x11,0x01};
        private static readonly byte[] Opcodes_TestTextStreamTx         =  new byte[] {0x10,0x11,0x02};
        private static readonly byte[] Opcodes_TestTextStreamRx         =  new byte[] {0x10,0x11,0x03};
        private static readonly byte[] Opcodes_TestFaderGetVolumeData         =  new byte[] {0x10,0x14,0x00};
        private static readonly byte[] Opcodes_TestFaderFadeUp                =  new byte[] {0x10,0x14,0x01};
        private static readonly byte[] Opcodes_TestFaderFadeDown              =  new byte[] {0x10,0x14,0x02};
        private static readonly byte[] Opcodes_TestFaderMute                  =  new byte[] {0x10,0x14,0x03};
        private static readonly byte[] Opcodes_TestFaderNominal               =  new byte[] {0x10,0x14,0x04};
        private static readonly byte[] Opcodes_GatewayOpen              =  new byte[] {0x11,0x00};
        private static readonly byte[] Opcodes_GatewayClose             =  new byte[] {0x11,0x01};
        private static readonly byte[] Opcodes_GatewayWrite             =  new byte[] {0x11,0x02};
        private static readonly byte[] Opcodes_GatewayRead              =  new byte[] {0x11,0x03};
        private static readonly byte[] Opcodes_UpgradeOpenProgMode       =  new byte[] {0x12,0x00};
        private static readonly byte[] Opcodes_UpgradeCloseProgMode      =  new byte[] {0x12,0x01};
        private static readonly byte[] Opcodes_UpgradeGetPageInfo        =  new byte[] {0x12,0x02};
        private static readonly byte[] Opcodes_UpgradeWritePage          =  new byte[] {0x12,0x03};
        private static readonly byte[] Opcodes_UpgradeReadPage           =  new byte[] {0x12,0x04};
        private static readonly byte[] Opcodes_UpgradeReset              =  new byte[] {0x12,0x05};
        private static readonly byte[] Opcodes_UpgradeGetVersion         =  new byte[] {0x12,0x06};
        private static readonly byte[] Opcodes_UpgradeReadPageSection    =  new byte[] {0x12,0x07};
        /// <summary>
        /// For the firmware commands the middle byte picks the area, 0x00, 0x01 or 0x02, and the
        /// last byte picks the operation. The operation numbering differs between areas: only the
        /// application area, 0x01, has an erase at 0x02, so its read-page-section sits at 0x03
        /// instead of 0x02.
        /// </summary>
        private static readonly byte[] Opcodes_FirmwareBootloaderGetPageInfo       = new byte[] {0x16,0x00,0x00};
        private static readonly byte[] Opcodes_FirmwareBootloaderReadPage          = new byte[] {0x16,0x00,0x01};
        private static readonly byte[] Opcodes_FirmwareBootloaderReadPageSection   = new byte[] {0x16,0x00,0x02};
        private static readonly byte[] Opcodes_FirmwareApplicationGetPageInfo      = new byte[] {0x16,0x01,0x00};
        private static readonly byte[] Opcodes_FirmwareApplicationReadPage         = new byte[] {0x16,0x01,0x01};
        private static readonly byte[] Opcodes_FirmwareApplicationErase            = new byte[] {0x16,0x01,0x02};
        private static readonly byte[] Opcodes_FirmwareApplicationReadPageSection  = new byte[] {0x16,0x01,0x03};
        private static readonly byte[] Opcodes_FirmwareInfoGetPageInfo             = new byte[] {0x16,0x02,0x00};
        private static readonly byte[] Opcodes_FirmwareInfoReadPage                = new byte[] {0x16,0x02,0x01};
        private static readonly byte[] Opcodes_FirmwareInfoReadPageSection         = new byte[] {0x16,0x02,0x02};
        /// <summary>
        /// This is the only opcode whose first byte is 0xFF, outside every other group in the
        /// table.
        /// </summary>
        private static readonly byte[] Opcodes_FuturamaBender = new byte[] {0xFF,0x00};
	
		#endregion // Constants

    
		#region ConstructorsDestructors
		
		/// <summary>
		/// The endpoint goes straight to the base class, which performs the exchanges through
		/// SendAndReceive. The NonShared creation policy on the class makes composition build a
		/// separate instance for each import.
		/// </summary>
		internal StreamerProtocol(ProtocolEndpoint t)
			:base(t)
		{ }
		
		#endregion // ConstructorsDestructors


		#region PublicMethods


        /// <summary>
        /// Sends only the opcode and expects a zero-length reply, so the result of SendAndReceive
        /// is the whole answer. True means the exchange completed; no data comes back.
        /// </summary>
        public virtual Boolean InfoPing()
        {

            // header refers to the static opcode array itself, not a copy. Writing through it
            // would change the opcode for every later call on every instance.
            byte[] header = Opcodes_InfoPing;
            int recv = LengthRecv_InfoPing;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            // The request, its opcode and the expected reply length go to the inherited
            // SendAndReceive. A false result makes the method return false at once, and every
            // method below follows the same send-and-check pattern.
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            return true;
        }


        /// <summary>
        /// Asks for the vendor text and returns 16 characters from the reply. VendorName stays null
        /// when the exchange fails, so callers must check the return value before using it.
        /// </summary>
        public virtual Boolean InfoVendor(out char[] VendorName)
        {
            // Out parameters are set before any I/O because C# requires them to be assigned on
            // every return path, including the early return false.
            VendorName = null;

            byte[] header = Opcodes_InfoVendor;
            int recv = LengthRecv_InfoVendor;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            // The count of 16 matches LengthRecv_InfoVendor. Changing one without the other makes
            // the amount read differ from the reply size passed to SendAndReceive.
            VendorName = recieved.GetChar(16);

            return true;
        }


        /// <summary>
        /// Has the same shape as InfoVendor with its own opcode: a bare request, 16 characters
        /// back, and ProductName null on failure.
        /// </summary>
        public virtual Boolean InfoProduct(out char[] ProductName)
        {
            ProductName = null;

            byte[] header = Opcodes_InfoProduct;
            int recv = LengthRecv_InfoProduct;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            ProductName = recieved.GetChar(16);

            return true;
        }


        /// <summary>
        /// Has the same shape as InfoVendor: a bare request, with 16 characters returned in
        /// ProtocolVersion, or null if the exchange fails.
        /// </summary>
        public virtual Boolean InfoProtocol(out char[] ProtocolVersion)
        {
            ProtocolVersion = null;

            byte[] header = Opcodes_InfoProtocol;
            int recv = LengthRecv_InfoProtocol;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            ProtocolVersion = recieved.GetChar(16);

            return true;
        }


        /// <summary>
        /// Has the same shape as InfoVendor: a bare request, with 16 characters returned in
        /// PlatformVersionName, or null on failure.
        /// </summary>
        public virtual Boolean InfoPlatform(out char[] PlatformVersionName)
        {
            PlatformVersionName = null;

            byte[] header = Opcodes_InfoPlatform;
            int recv = LengthRecv_InfoPlatform;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            PlatformVersionName = recieved.GetChar(16);

            return true;
        }


        /// <summary>
        /// Reads one status byte. Zero is both the failure default and a possible reply, so only
        /// the boolean result tells a failed exchange apart from a reply of 0.
        /// </summary>
        public virtual Boolean InfoIntegrity(out byte IntegrityState)
        {
            IntegrityState = 0;

            byte[] header = Opcodes_InfoIntegrity;
            int recv = LengthRecv_InfoIntegrity;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            IntegrityState = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Has the same shape as InfoVendor: a bare request, with 16 characters returned in
        /// BootloaderVersion, or null on failure.
        /// </summary>
        public virtual Boolean InfoBootloader(out char[] BootloaderVersion)
        {
            BootloaderVersion = null;

            byte[] header = Opcodes_InfoBootloader;
            int recv = LengthRecv_InfoBootloader;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            BootloaderVersion = recieved.GetChar(16);

            return true;
        }


        /// <summary>
        /// Has the same shape as InfoVendor: a bare request, with 16 characters returned in
        /// ApplicationVersion, or null on failure.
        /// </summary>
        public virtual Boolean InfoApplication(out char[] ApplicationVersion)
        {
            ApplicationVersion = null;

            byte[] header = Opcodes_InfoApplication;
            int recv = LengthRecv_InfoApplication;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            ApplicationVersion = recieved.GetChar(16);

            return true;
        }


        /// <summary>
        /// Reads seven single-byte key states in the exact order of the out parameters. The reply
        /// is positional, so reordering the GetByte calls would assign each state to the wrong key.
        /// All outputs start at 0 and stay 0 if the exchange fails.
        /// </summary>
        public virtual Boolean ProductionGetKeypad(out byte KeyBT, out byte KeyPhone, out byte KeyFunction, out byte KeyVOLUP, out byte KeyVOLDOWN, out byte KeyLOCK, out byte KeyJACK)
        {
            KeyBT = 0;
            KeyPhone = 0;
            KeyFunction = 0;
            KeyVOLUP = 0;
            KeyVOLDOWN = 0;
            KeyLOCK = 0;
            KeyJACK = 0;

            byte[] header = Opcodes_ProductionGetKeypad;
            int recv = LengthRecv_ProductionGetKeypad;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            // Reply byte 0 goes to KeyBT and byte 6 to KeyJACK; each GetByte moves on to the next
            // byte.
            KeyBT = recieved.GetByte();
            KeyPhone = recieved.GetByte();
            KeyFunction = recieved.GetByte();
            KeyVOLUP = recieved.GetByte();
            KeyVOLDOWN = recieved.GetByte();
            KeyLOCK = recieved.GetByte();
            KeyJACK = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// The channel number is the only argument and is appended as one byte after the opcode.
        /// The reply is a single uint that matches the 4-byte length constant.
        /// </summary>
        public virtual Boolean ProductionGetAnalog(byte ADChannel, out uint AnalogValue)
        {
            AnalogValue = 0;

            byte[] header = Opcodes_ProductionGetAnalog;
            int recv = LengthRecv_ProductionGetAnalog;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            // Arguments are appended after the opcode in call order, so the position of a Put in
            // the code sets the field's position in the request.
            send.Put(ADChannel);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            AnalogValue = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// Break is appended as a ushort after the opcode. The reading comes back as a uint, and
        /// Voltage stays 0 if the exchange fails.
        /// </summary>
        public virtual Boolean ProductionGetVoltage(ushort Break, out uint Voltage)
        {
            Voltage = 0;

            byte[] header = Opcodes_ProductionGetVoltage;
            int recv = LengthRecv_ProductionGetVoltage;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Break);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Voltage = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// The Sensor byte selects what is read. The reply is read with GetInt into a signed int,
        /// unlike the uint readings of the analog and voltage methods.
        /// </summary>
        public virtual Boolean ProductionGetTemperature(byte Sensor, out int Temperature)
        {
            Temperature = 0;

            byte[] header = Opcodes_ProductionGetTemperature;
            int recv = LengthRecv_ProductionGetTemperature;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Sensor);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Temperature = recieved.GetInt();

            return true;
        }


        /// <summary>
        /// The request carries a ushort LED selector followed by one Enable byte. The reply length
        /// is 0, so the method reports only whether the exchange succeeded.
        /// </summary>
        public virtual Boolean ProductionEnableLED(ushort LED, byte Enable)
        {

            byte[] header = Opcodes_ProductionEnableLED;
            int recv = LengthRecv_ProductionEnableLED;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(LED);
            send.Put(Enable);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            return true;
        }


        /// <summary>
        /// PinNumber is appended as a 4-byte uint, wider than the ushort LED selector above,
        /// followed by the Enable byte. No reply data is read.
        /// </summary>
        public virtual Boolean ProductionEnableDigital(uint PinNumber, byte Enable)
        {

            byte[] header = Opcodes_ProductionEnableDigital;
            int recv = LengthRecv_ProductionEnableDigital;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(PinNumber);
            send.Put(Enable);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            return true;
        }


        /// <summary>
        /// Sends only the opcode and expects no reply data; the boolean is the only result.
        /// </summary>
        public virtual Boolean ProductionEnableNearlinkRand()
        {

            byte[] header = Opcodes_ProductionEnableNearlinkRand;
            int recv = LengthRecv_ProductionEnableNearlinkRand;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            return true;
        }


        /// <summary>
        /// Sends only the opcode and expects no reply data.
        /// </summary>
        public virtual Boolean ProductionDisableNearlink()
        {

            byte[] header = Opcodes_ProductionDisableNearlink;
            int recv = LengthRecv_ProductionDisableNearlink;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            return true;
        }


        /// <summary>
        /// Sends one channel byte and reads one status byte. Status stays 0 when the exchange
        /// fails.
        /// </summary>
        public virtual Boolean ProductionEnableAudioIn(byte Channel, out byte Status)
        {
            Status = 0;

            byte[] header = Opcodes_ProductionEnableAudioIn;
            int recv = LengthRecv_ProductionEnableAudioIn;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Channel);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Status = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends only the opcode, with no channel argument, unlike ProductionEnableAudioIn, which
        /// takes a channel.
        /// </summary>
        public virtual Boolean ProductionDisableAudioIn()
        {

            byte[] header = Opcodes_ProductionDisableAudioIn;
            int recv = LengthRecv_ProductionDisableAudioIn;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            return true;
        }


        /// <summary>
        /// Sends one Enable byte and reads one status byte back.
        /// </summary>
        public virtual Boolean ProductionAudioAnalyzer(byte Enable, out byte Status)
        {
            Status = 0;

            byte[] header = Opcodes_ProductionAudioAnalyzer;
            int recv = LengthRecv_ProductionAudioAnalyzer;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Enable);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Status = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends the frequency as a uint and reads a uint amplitude back; both fields are 4 bytes
        /// wide.
        /// </summary>
        public virtual Boolean ProductionVerifyTone(uint Frequency, out uint Amplitude)
        {
            Amplitude = 0;

            byte[] header = Opcodes_ProductionVerifyTone;
            int recv = LengthRecv_ProductionVerifyTone;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Frequency);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Amplitude = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// Sends Voltage as a ushort and reads a 4-byte uint Result. The reply is wider than the
        /// 2-byte value that ProductionGetVref returns.
        /// </summary>
        public virtual Boolean ProductionSetVref(ushort Voltage, out uint Result)
        {
            Result = 0;

            byte[] header = Opcodes_ProductionSetVref;
            int recv = LengthRecv_ProductionSetVref;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Voltage);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Result = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// Takes no argument and reads one ushort, matching the 2-byte length constant. Voltage
        /// stays 0 on failure.
        /// </summary>
        public virtual Boolean ProductionGetVref(out ushort Voltage)
        {
            Voltage = 0;

            byte[] header = Opcodes_ProductionGetVref;
            int recv = LengthRecv_ProductionGetVref;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Voltage = recieved.GetUShort();

            return true;
        }


        /// <summary>
        /// Sends one Enable byte and expects no reply data.
        /// </summary>
        public virtual Boolean ProductionBoostBurst(byte Enable)
        {

            byte[] header = Opcodes_ProductionBoostBurst;
            int recv = LengthRecv_ProductionBoostBurst;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Enable);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            return true;
        }


        /// <summary>
        /// Sends Interval as a ushort and reads one status byte back.
        /// </summary>
        public virtual Boolean ProductionEcoMode(ushort Interval, out byte Status)
        {
            Status = 0;

            byte[] header = Opcodes_ProductionEcoMode;
            int recv = LengthRecv_ProductionEcoMode;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Interval);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Status = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends one Enable byte and expects no reply data.
        /// </summary>
        public virtual Boolean ProductionTestMode(byte Enable)
        {

            byte[] header = Opcodes_ProductionTestMode;
            int recv = LengthRecv_ProductionTestMode;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Enable);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            return true;
        }


        /// <summary>
        /// Sends one Enable byte and expects no reply data.
        /// </summary>
        public virtual Boolean ProductionNearlinkCarrier(byte Enable)
        {

            byte[] header = Opcodes_ProductionNearlinkCarrier;
            int recv = LengthRecv_ProductionNearlinkCarrier;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Enable);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            return true;
        }


        /// <summary>
        /// Reads 16 raw bytes with GetByte(16), not characters, so the identifier is returned as
        /// binary. Value stays null on failure.
        /// </summary>
        public virtual Boolean ProductionReadHardwareID(out byte[] Value)
        {
            Value = null;

            byte[] header = Opcodes_ProductionReadHardwareID;
            int recv = LengthRecv_ProductionReadHardwareID;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Value = recieved.GetByte(16);

            return true;
        }


        /// <summary>
        /// Value is written as a fixed 16-byte field, the width that ProductionReadHardwareID reads
        /// back, and one result byte is returned.
        /// </summary>
        public virtual Boolean ProductionWriteHardwareID(byte[] Value, out byte Result)
        {
            Result = 0;

            byte[] header = Opcodes_ProductionWriteHardwareID;
            int recv = LengthRecv_ProductionWriteHardwareID;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            // The count fixes the field at 16 in the request. Any change here should be matched in
            // ProductionReadHardwareID and LengthRecv_ProductionReadHardwareID.
            send.Put(Value,16);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Result = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends one Mode byte and reads one Result byte.
        /// </summary>
        public virtual Boolean ProductionSetCSRmode(byte Mode, out byte Result)
        {
            Result = 0;

            byte[] header = Opcodes_ProductionSetCSRmode;
            int recv = LengthRecv_ProductionSetCSRmode;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Mode);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Result = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Has the same layout as ProductionSetCSRmode, with a different opcode: one Mode byte out
        /// and one Result byte back.
        /// </summary>
        public virtual Boolean ProductionSetUSBmode(byte Mode, out byte Result)
        {
            Result = 0;

            byte[] header = Opcodes_ProductionSetUSBmode;
            int recv = LengthRecv_ProductionSetUSBmode;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Mode);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Result = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends a bare request and reads 16 characters of version text. Version stays null if the
        /// exchange fails.
        /// </summary>
        public virtual Boolean ProductionGetCsrVersion(out char[] Version)
        {
            Version = null;

            byte[] header = Opcodes_ProductionGetCsrVersion;
            int recv = LengthRecv_ProductionGetCsrVersion;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Version = recieved.GetChar(16);

            return true;
        }


        /// <summary>
        /// Takes no argument and waits for one result byte, so true means the device answered this
        /// request before anything else happened.
        /// </summary>
        public virtual Boolean ProductionRebootDevice(out byte Result)
        {
            Result = 0;

            byte[] header = Opcodes_ProductionRebootDevice;
            int recv = LengthRecv_ProductionRebootDevice;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Result = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends a bare request and reads one status byte.
        /// </summary>
        public virtual Boolean ProductionCvcLicenseStatus(out byte Status)
        {
            Status = 0;

            byte[] header = Opcodes_ProductionCvcLicenseStatus;
            int recv = LengthRecv_ProductionCvcLicenseStatus;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Status = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Works like ProductionRebootDevice: a bare request with one result byte expected back.
        /// </summary>
        public virtual Boolean ProductionTurnOffDevice(out byte Result)
        {
            Result = 0;

            byte[] header = Opcodes_ProductionTurnOffDevice;
            int recv = LengthRecv_ProductionTurnOffDevice;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Result = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Takes no argument, unlike ProductionVerifyTone, which sends a frequency, and reads one
        /// uint amplitude.
        /// </summary>
        public virtual Boolean ProductionGetInputRMS(out uint Amplitude)
        {
            Amplitude = 0;

            byte[] header = Opcodes_ProductionGetInputRMS;
            int recv = LengthRecv_ProductionGetInputRMS;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Amplitude = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// Returns the four identifier bytes separately, Byte0 first. The code does not combine
        /// them into one number, so any byte order is left to the caller.
        /// </summary>
        public virtual Boolean NearlinkReadNearlinkID(out byte Byte0, out byte Byte1, out byte Byte2, out byte Byte3)
        {
            Byte0 = 0;
            Byte1 = 0;
            Byte2 = 0;
            Byte3 = 0;

            byte[] header = Opcodes_NearlinkReadNearlinkID;
            int recv = LengthRecv_NearlinkReadNearlinkID;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            // Byte0 is the first reply byte and Byte3 the last; the reading order is the wire
            // order.
            Byte0 = recieved.GetByte();
            Byte1 = recieved.GetByte();
            Byte2 = recieved.GetByte();
            Byte3 = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Appends the four bytes in order, Byte0 first, the same order in which
        /// NearlinkReadNearlinkID returns them, and reads one result byte.
        /// </summary>
        public virtual Boolean NearlinkWriteNearlinkID(byte Byte0, byte Byte1, byte Byte2, byte Byte3, out byte Result)
        {
            Result = 0;

            byte[] header = Opcodes_NearlinkWriteNearlinkID;
            int recv = LengthRecv_NearlinkWriteNearlinkID;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Byte0);
            send.Put(Byte1);
            send.Put(Byte2);
            send.Put(Byte3);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Result = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Has the same four-byte reply layout as NearlinkReadNearlinkID but uses its own opcode,
        /// so the two can return different values.
        /// </summary>
        public virtual Boolean NearlinkReadNearlinkIDAsSended(out byte Byte0, out byte Byte1, out byte Byte2, out byte Byte3)
        {
            Byte0 = 0;
            Byte1 = 0;
            Byte2 = 0;
            Byte3 = 0;

            byte[] header = Opcodes_NearlinkReadNearlinkIDAsSended;
            int recv = LengthRecv_NearlinkReadNearlinkIDAsSended;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Byte0 = recieved.GetByte();
            Byte1 = recieved.GetByte();
            Byte2 = recieved.GetByte();
            Byte3 = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends one Enable byte and reads one Result byte.
        /// </summary>
        public virtual Boolean NearlinkUseDefaultID(byte Enable, out byte Result)
        {
            Result = 0;

            byte[] header = Opcodes_NearlinkUseDefaultID;
            int recv = LengthRecv_NearlinkUseDefaultID;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Enable);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Result = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends the one-byte VendorID and reads one Result byte. NearlinkReadVendorID returns the
        /// same one-byte width.
        /// </summary>
        public virtual Boolean NearlinkWriteVendorID(byte VendorID, out byte Result)
        {
            Result = 0;

            byte[] header = Opcodes_NearlinkWriteVendorID;
            int recv = LengthRecv_NearlinkWriteVendorID;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(VendorID);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Result = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends a bare request and reads one byte into VendorID.
        /// </summary>
        public virtual Boolean NearlinkReadVendorID(out byte VendorID)
        {
            VendorID = 0;

            byte[] header = Opcodes_NearlinkReadVendorID;
            int recv = LengthRecv_NearlinkReadVendorID;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            VendorID = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends the one-byte SegmentID and reads one Result byte.
        /// </summary>
        public virtual Boolean NearlinkWriteSegmentID(byte SegmentID, out byte Result)
        {
            Result = 0;

            byte[] header = Opcodes_NearlinkWriteSegmentID;
            int recv = LengthRecv_NearlinkWriteSegmentID;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(SegmentID);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Result = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends a bare request and reads one byte into SegmentID.
        /// </summary>
        public virtual Boolean NearlinkReadSegmentID(out byte SegmentID)
        {
            SegmentID = 0;

            byte[] header = Opcodes_NearlinkReadSegmentID;
            int recv = LengthRecv_NearlinkReadSegmentID;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            SegmentID = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends SerialID as a 4-byte uint and reads one Result byte, unlike the one-byte vendor
        /// and segment writes.
        /// </summary>
        public virtual Boolean NearlinkWriteSerialID(uint SerialID, out byte Result)
        {
            Result = 0;

            byte[] header = Opcodes_NearlinkWriteSerialID;
            int recv = LengthRecv_NearlinkWriteSerialID;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(SerialID);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Result = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends a bare request and reads a 4-byte uint into SerialID, matching the width that
        /// NearlinkWriteSerialID sends.
        /// </summary>
        public virtual Boolean NearlinkReadSerialID(out uint SerialID)
        {
            SerialID = 0;

            byte[] header = Opcodes_NearlinkReadSerialID;
            int recv = LengthRecv_NearlinkReadSerialID;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            SerialID = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// Gets vendor, segment and serial in one exchange, plus 5 more raw bytes in Long. The
        /// fields are read in reply order and add up to the 11 bytes that SendAndReceive expects.
        /// </summary>
        public virtual Boolean NearlinkInfo(out byte VendorID, out byte SegmentID, out uint SerialID, out byte[] Long)
        {
            VendorID = 0;
            SegmentID = 0;
            SerialID = 0;
            Long = null;

            byte[] header = Opcodes_NearlinkInfo;
            int recv = LengthRecv_NearlinkInfo;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            // The order is fixed: vendor byte, then segment byte, then the serial uint, then the
            // trailing 5 bytes. Moving a read would shift every field after it.
            VendorID = recieved.GetByte();
            SegmentID = recieved.GetByte();
            SerialID = recieved.GetUInt();
            Long = recieved.GetByte(5);

            return true;
        }


        /// <summary>
        /// Sends one Enable byte and expects no reply data.
        /// </summary>
        public virtual Boolean TestDUT(byte Enable)
        {
            
            byte[] header = Opcodes_TestDUT;
            int recv = LengthRecv_TestDUT;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Enable);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Sends one Enable byte and expects no reply data.
        /// </summary>
        public virtual Boolean TestBoost(byte Enable)
        {
            
            byte[] header = Opcodes_TestBoost;
            int recv = LengthRecv_TestBoost;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Enable);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Sends one Enable byte and expects no reply data.
        /// </summary>
        public virtual Boolean TestEnableChargePrint(byte Enable)
        {
            
            byte[] header = Opcodes_TestEnableChargePrint;
            int recv = LengthRecv_TestEnableChargePrint;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Enable);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Writes Input as a fixed 4-byte field and reads 4 bytes back into Output. The request and
        /// the reply have the same width.
        /// </summary>
        public virtual Boolean TestArray(byte[] Input, out byte[] Output)
        {
            Output = null;
            
            byte[] header = Opcodes_TestArray;
            int recv = LengthRecv_TestArray;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            // The count of 4 sets the field width whatever length the Input array has.
            send.Put(Input,4);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            Output = recieved.GetByte(4);

            return true;
        }


        /// <summary>
        /// Reads five ushorts in the order of the parameters, which adds up to the 10-byte reply.
        /// All outputs stay 0 when the exchange fails.
        /// </summary>
        public virtual Boolean TestGetChargerStatus(out ushort State, out ushort Voltage, out ushort Percentage, out ushort CounterON, out ushort CounterOFF)
        {
            State = 0;
            Voltage = 0;
            Percentage = 0;
            CounterON = 0;
            CounterOFF = 0;
            
            byte[] header = Opcodes_TestGetChargerStatus;
            int recv = LengthRecv_TestGetChargerStatus;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            State = recieved.GetUShort();
            Voltage = recieved.GetUShort();
            Percentage = recieved.GetUShort();
            CounterON = recieved.GetUShort();
            CounterOFF = recieved.GetUShort();

            return true;
        }


        /// <summary>
        /// Sends Voltage as a ushort and expects no reply data. TestGetVhys reads the same 2-byte
        /// width back.
        /// </summary>
        public virtual Boolean TestSetVhys(ushort Voltage)
        {
            
            byte[] header = Opcodes_TestSetVhys;
            int recv = LengthRecv_TestSetVhys;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Voltage);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Sends a bare request and reads one ushort, matching the 2-byte length constant.
        /// </summary>
        public virtual Boolean TestGetVhys(out ushort Voltage)
        {
            Voltage = 0;
            
            byte[] header = Opcodes_TestGetVhys;
            int recv = LengthRecv_TestGetVhys;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            Voltage = recieved.GetUShort();

            return true;
        }


        /// <summary>
        /// Sends three bytes in this order: LED, Enable, Speed. No reply data is read.
        /// </summary>
        public virtual Boolean TestFade(byte LED, byte Enable, byte Speed)
        {
            
            byte[] header = Opcodes_TestFade;
            int recv = LengthRecv_TestFade;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(LED);
            send.Put(Enable);
            send.Put(Speed);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Sends the LED byte, then Brightness as a ushort, 3 bytes after the opcode, and expects
        /// no reply data.
        /// </summary>
        public virtual Boolean TestBrightness(byte LED, ushort Brightness)
        {
            
            byte[] header = Opcodes_TestBrightness;
            int recv = LengthRecv_TestBrightness;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(LED);
            send.Put(Brightness);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Reads two uints, HeapSize first and then HeapUsage, for the 8-byte reply.
        /// </summary>
        public virtual Boolean TestHeapUsage(out uint HeapSize, out uint HeapUsage)
        {
            HeapSize = 0;
            HeapUsage = 0;
            
            byte[] header = Opcodes_TestHeapUsage;
            int recv = LengthRecv_TestHeapUsage;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            HeapSize = recieved.GetUInt();
            HeapUsage = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// Reads 256 characters into Text, the largest text reply in the class. Text stays null on
        /// failure.
        /// </summary>
        public virtual Boolean TestGetState(out char[] Text)
        {
            Text = null;
            
            byte[] header = Opcodes_TestGetState;
            int recv = LengthRecv_TestGetState;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            Text = recieved.GetChar(256);

            return true;
        }


        /// <summary>
        /// Sends a bare request and reads one uint into BatWakeCount.
        /// </summary>
        public virtual Boolean TestLowPowerLog(out uint BatWakeCount)
        {
            BatWakeCount = 0;
            
            byte[] header = Opcodes_TestLowPowerLog;
            int recv = LengthRecv_TestLowPowerLog;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            BatWakeCount = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// Reads two uints, IdlePct first and then MaxRoundtrip, for 8 bytes in all.
        /// </summary>
        public virtual Boolean TestGetIdleTime(out uint IdlePct, out uint MaxRoundtrip)
        {
            IdlePct = 0;
            MaxRoundtrip = 0;
            
            byte[] header = Opcodes_TestGetIdleTime;
            int recv = LengthRecv_TestGetIdleTime;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            IdlePct = recieved.GetUInt();
            MaxRoundtrip = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// Sends the Pin byte, then the State byte, and expects no reply data.
        /// </summary>
        public virtual Boolean TestButton(byte Pin, byte State)
        {
            
            byte[] header = Opcodes_TestButton;
            int recv = LengthRecv_TestButton;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Pin);
            send.Put(State);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// The request holds Size as a uint, then Data as a fixed 7-byte field, then the Auto byte.
        /// Size travels as its own field; the data field stays 7 bytes wide whatever Size holds.
        /// </summary>
        public virtual Boolean TestSendRemote(uint Size, byte[] Data, byte Auto)
        {
            
            byte[] header = Opcodes_TestSendRemote;
            int recv = LengthRecv_TestSendRemote;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Size);
            send.Put(Data,7);
            send.Put(Auto);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Sends only the opcode and expects no reply data.
        /// </summary>
        public virtual Boolean TestPrintHistory()
        {

            byte[] header = Opcodes_TestPrintHistory;
            int recv = LengthRecv_TestPrintHistory;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Sends only the opcode and expects no reply data.
        /// </summary>
        public virtual Boolean TestClearHistory()
        {

            byte[] header = Opcodes_TestClearHistory;
            int recv = LengthRecv_TestClearHistory;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Reads two signed ints, SpiFifo first and then SscFifo, for the 8-byte reply.
        /// </summary>
        public virtual Boolean TestStreamState(out int SpiFifo, out int SscFifo)
        {
            SpiFifo = 0;
            SscFifo = 0;
            byte[] header = Opcodes_TestStreamState;
            int recv = LengthRecv_TestStreamState;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            SpiFifo = recieved.GetInt();
            SscFifo = recieved.GetInt();

            return true;
        }


        /// <summary>
        /// Sends one Beep byte and expects no reply data.
        /// </summary>
        public virtual Boolean TestNearlinkBeep(byte Beep)
        {

            byte[] header = Opcodes_TestNearlinkBeep;
            int recv = LengthRecv_TestNearlinkBeep;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Beep);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            return true;
        }


        /// <summary>
        /// Reads four uints in the order Irq, Svc, App, Stream; 4 × 4 = 16 bytes, matching the
        /// length constant.
        /// </summary>
        public virtual Boolean TestStackInfo(out uint Irq, out uint Svc, out uint App, out uint Stream)
        {
            Irq = 0;
            Svc = 0;
            App = 0;
            Stream = 0;
            byte[] header = Opcodes_TestStackInfo;
            int recv = LengthRecv_TestStackInfo;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
				
            Irq = recieved.GetUInt();
            Svc = recieved.GetUInt();
            App = recieved.GetUInt();
            Stream = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// Uses a three-byte opcode under the 0x10 0x11 prefix. It sends only the opcode and
        /// expects no reply data.
        /// </summary>
        public virtual Boolean TestTextStreamEnable()
        {
            
            byte[] header = Opcodes_TestTextStreamEnable;
            int recv = LengthRecv_TestTextStreamEnable;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Has the same three-byte prefix as TestTextStreamEnable, with a different last byte. No
        /// arguments and no reply data.
        /// </summary>
        public virtual Boolean TestTextStreamDisable()
        {
            
            byte[] header = Opcodes_TestTextStreamDisable;
            int recv = LengthRecv_TestTextStreamDisable;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Message is written as a fixed 32-character field and no reply data is read.
        /// TestTextStreamRx reads the same 32-character width.
        /// </summary>
        public virtual Boolean TestTextStreamTx(char[] Message)
        {
            
            byte[] header = Opcodes_TestTextStreamTx;
            int recv = LengthRecv_TestTextStreamTx;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Message,32);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Reads 32 characters into Message. Message stays null if the exchange fails.
        /// </summary>
        public virtual Boolean TestTextStreamRx(out char[] Message)
        {
            Message = null;
            
            byte[] header = Opcodes_TestTextStreamRx;
            int recv = LengthRecv_TestTextStreamRx;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            Message = recieved.GetChar(32);

            return true;
        }


        /// <summary>
        /// Reads six 4-byte values in this order: ShiftValue, LogIndex, AdaptationSpeed,
        /// StepsChange, Counter, CurrentVolume. The signed and unsigned reads alternate as the
        /// types require, and together they fill the 24-byte reply.
        /// </summary>
        public virtual Boolean TestFaderGetVolumeData(out int ShiftValue, out int LogIndex, out uint AdaptationSpeed, out int StepsChange, out uint Counter, out int CurrentVolume)
        {
            ShiftValue = 0;
            LogIndex = 0;
            AdaptationSpeed = 0;
            StepsChange = 0;
            Counter = 0;
            CurrentVolume = 0;
            
            byte[] header = Opcodes_TestFaderGetVolumeData;
            int recv = LengthRecv_TestFaderGetVolumeData;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            // Each Get moves 4 bytes on. Swapping GetInt and GetUInt keeps the position but
            // changes how the value is read.
            ShiftValue = recieved.GetInt();
            LogIndex = recieved.GetInt();
            AdaptationSpeed = recieved.GetUInt();
            StepsChange = recieved.GetInt();
            Counter = recieved.GetUInt();
            CurrentVolume = recieved.GetInt();

            return true;
        }


        /// <summary>
        /// Uses a three-byte opcode under the 0x10 0x14 prefix. It sends only the opcode and
        /// expects no reply data.
        /// </summary>
        public virtual Boolean TestFaderFadeUp()
        {
            
            byte[] header = Opcodes_TestFaderFadeUp;
            int recv = LengthRecv_TestFaderFadeUp;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Has the same prefix as TestFaderFadeUp, with its own last byte. No arguments and no
        /// reply data.
        /// </summary>
        public virtual Boolean TestFaderFadeDown()
        {
            
            byte[] header = Opcodes_TestFaderFadeDown;
            int recv = LengthRecv_TestFaderFadeDown;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Sends only its three-byte opcode and expects no reply data.
        /// </summary>
        public virtual Boolean TestFaderMute()
        {
            
            byte[] header = Opcodes_TestFaderMute;
            int recv = LengthRecv_TestFaderMute;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Sends only its three-byte opcode and expects no reply data.
        /// </summary>
        public virtual Boolean TestFaderNominal()
        {
            
            byte[] header = Opcodes_TestFaderNominal;
            int recv = LengthRecv_TestFaderNominal;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Sends the Unit byte and reads a 4-byte uint status. GatewayClose uses the same layout
        /// with its own opcode.
        /// </summary>
        public virtual Boolean GatewayOpen(byte Unit, out uint Status)
        {
            Status = 0;
            
            byte[] header = Opcodes_GatewayOpen;
            int recv = LengthRecv_GatewayOpen;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Unit);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            Status = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// Sends the Unit byte and reads a 4-byte uint status. GatewayClose mirrors GatewayOpen.
        /// </summary>
        public virtual Boolean GatewayClose(byte Unit, out uint Status)
        {
            Status = 0;
            
            byte[] header = Opcodes_GatewayClose;
            int recv = LengthRecv_GatewayClose;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Unit);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            Status = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// The request holds Unit, then Count, then Data as a fixed 54-byte field. The reply is a
        /// 2-byte short, BytesWritten. Count travels as its own byte; the data field stays 54 bytes
        /// whatever Count holds.
        /// </summary>
        public virtual Boolean GatewayWrite(byte Unit, byte Count, byte[] Data, out short BytesWritten)
        {
            BytesWritten = 0;
            
            byte[] header = Opcodes_GatewayWrite;
            int recv = LengthRecv_GatewayWrite;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Unit);
            send.Put(Count);
            // The width of 54 is also the data size that GatewayRead reads back after its 2-byte
            // count, giving 2 + 54 = 56 in LengthRecv_GatewayRead.
            send.Put(Data,54);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            BytesWritten = recieved.GetShort();

            return true;
        }


        /// <summary>
        /// Sends only Unit and Count and reads a short BytesRead followed by 54 data bytes. Data
        /// always holds 54 bytes after a successful call, and BytesRead is returned beside it.
        /// </summary>
        public virtual Boolean GatewayRead(byte Unit, byte Count, out short BytesRead, out byte[] Data)
        {
            BytesRead = 0;
            Data = null;
            
            byte[] header = Opcodes_GatewayRead;
            int recv = LengthRecv_GatewayRead;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Unit);
            send.Put(Count);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            // BytesRead has to be read first because it occupies the first 2 bytes of the 56-byte
            // reply.
            BytesRead = recieved.GetShort();
            Data = recieved.GetByte(54);

            return true;
        }


        /// <summary>
        /// Sends Password as a uint and reads a uint Status. Status stays 0 if the exchange fails,
        /// so check the boolean before reading it.
        /// </summary>
        public virtual Boolean UpgradeOpenProgMode(uint Password, out uint Status)
        {
            Status = 0;
            
            byte[] header = Opcodes_UpgradeOpenProgMode;
            int recv = LengthRecv_UpgradeOpenProgMode;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Password);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            Status = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// Sends a bare request and reads a uint Status.
        /// </summary>
        public virtual Boolean UpgradeCloseProgMode(out uint Status)
        {
            Status = 0;
            
            byte[] header = Opcodes_UpgradeCloseProgMode;
            int recv = LengthRecv_UpgradeCloseProgMode;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            Status = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// Reads PageCount and PageSize as uints, then WordSize as a byte, which is 4 + 4 + 1 = 9
        /// bytes. The Firmware GetPageInfo methods use the same layout.
        /// </summary>
        public virtual Boolean UpgradeGetPageInfo(out uint PageCount, out uint PageSize, out byte WordSize)
        {
            PageCount = 0;
            PageSize = 0;
            WordSize = 0;
            
            byte[] header = Opcodes_UpgradeGetPageInfo;
            int recv = LengthRecv_UpgradeGetPageInfo;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            PageCount = recieved.GetUInt();
            PageSize = recieved.GetUInt();
            WordSize = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// The request holds PageIndex, then Size (both uints), then PageData as a fixed 256-byte
        /// field, so 4 + 4 + 256 bytes follow the opcode. Size is its own field; the page field
        /// stays 256 bytes wide. A uint Status comes back.
        /// </summary>
        public virtual Boolean UpgradeWritePage(uint PageIndex, uint Size, byte[] PageData, out uint Status)
        {
            Status = 0;
            
            byte[] header = Opcodes_UpgradeWritePage;
            int recv = LengthRecv_UpgradeWritePage;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(PageIndex);
            send.Put(Size);
            send.Put(PageData,256);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            Status = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// Sends PageIndex as a uint and reads back one whole 256-byte page, the same width that
        /// UpgradeWritePage sends.
        /// </summary>
        public virtual Boolean UpgradeReadPage(uint PageIndex, out byte[] PageData)
        {
            PageData = null;
            
            byte[] header = Opcodes_UpgradeReadPage;
            int recv = LengthRecv_UpgradeReadPage;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(PageIndex);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            PageData = recieved.GetByte(256);

            return true;
        }


        /// <summary>
        /// Sends only the opcode and expects no reply data.
        /// </summary>
        public virtual Boolean UpgradeReset()
        {
            
            byte[] header = Opcodes_UpgradeReset;
            int recv = LengthRecv_UpgradeReset;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Reads two uints, BootVersion first and then ApplicationVersion, for 8 bytes.
        /// </summary>
        public virtual Boolean UpgradeGetVersion(out uint BootVersion, out uint ApplicationVersion)
        {
            BootVersion = 0;
            ApplicationVersion = 0;
            
            byte[] header = Opcodes_UpgradeGetVersion;
            int recv = LengthRecv_UpgradeGetVersion;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            BootVersion = recieved.GetUInt();
            ApplicationVersion = recieved.GetUInt();

            return true;
        }


        /// <summary>
        /// Sends Page and Section as two uints and reads a 32-byte block, instead of the full 256
        /// bytes that UpgradeReadPage returns.
        /// </summary>
        public virtual Boolean UpgradeReadPageSection(uint Page, uint Section, out byte[] PageData)
        {
            PageData = null;
            
            byte[] header = Opcodes_UpgradeReadPageSection;
            int recv = LengthRecv_UpgradeReadPageSection;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Page);
            send.Put(Section);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            PageData = recieved.GetByte(32);

            return true;
        }


        /// <summary>
        /// Has the same 9-byte page-info layout as UpgradeGetPageInfo (uint, uint, byte), under the
        /// three-byte bootloader opcode.
        /// </summary>
        public virtual Boolean FirmwareBootloaderGetPageInfo(out uint PageCount, out uint PageSize, out byte WordSize)
        {
            PageCount = 0;
            PageSize = 0;
            WordSize = 0;
            
            byte[] header = Opcodes_FirmwareBootloaderGetPageInfo;
            int recv = LengthRecv_FirmwareBootloaderGetPageInfo;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            PageCount = recieved.GetUInt();
            PageSize = recieved.GetUInt();
            WordSize = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends PageIndex as a uint and reads one 256-byte page of the bootloader area.
        /// </summary>
        public virtual Boolean FirmwareBootloaderReadPage(uint PageIndex, out byte[] PageData)
        {
            PageData = null;
            
            byte[] header = Opcodes_FirmwareBootloaderReadPage;
            int recv = LengthRecv_FirmwareBootloaderReadPage;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(PageIndex);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            PageData = recieved.GetByte(256);

            return true;
        }


        /// <summary>
        /// Sends Page and Section as uints and reads a 32-byte block of the bootloader area.
        /// </summary>
        public virtual Boolean FirmwareBootloaderReadPageSection(uint Page, uint Section, out byte[] PageData)
        {
            PageData = null;
            
            byte[] header = Opcodes_FirmwareBootloaderReadPageSection;
            int recv = LengthRecv_FirmwareBootloaderReadPageSection;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Page);
            send.Put(Section);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            PageData = recieved.GetByte(32);

            return true;
        }


        /// <summary>
        /// Has the same 9-byte page-info layout, uint, uint, byte, for the application area.
        /// </summary>
        public virtual Boolean FirmwareApplicationGetPageInfo(out uint PageCount, out uint PageSize, out byte WordSize)
        {
            PageCount = 0;
            PageSize = 0;
            WordSize = 0;
            
            byte[] header = Opcodes_FirmwareApplicationGetPageInfo;
            int recv = LengthRecv_FirmwareApplicationGetPageInfo;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            PageCount = recieved.GetUInt();
            PageSize = recieved.GetUInt();
            WordSize = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends PageIndex as a uint and reads one 256-byte page of the application area.
        /// </summary>
        public virtual Boolean FirmwareApplicationReadPage(uint PageIndex, out byte[] PageData)
        {
            PageData = null;
            
            byte[] header = Opcodes_FirmwareApplicationReadPage;
            int recv = LengthRecv_FirmwareApplicationReadPage;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(PageIndex);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            PageData = recieved.GetByte(256);

            return true;
        }


        /// <summary>
        /// Sends Password as a uint and expects no reply data. This is the only erase command in
        /// the class, and it targets the application area alone.
        /// </summary>
        public virtual Boolean FirmwareApplicationErase(uint Password)
        {
            
            byte[] header = Opcodes_FirmwareApplicationErase;
            int recv = LengthRecv_FirmwareApplicationErase;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Password);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            return true;
        }


        /// <summary>
        /// Sends Page and Section as uints and reads a 32-byte block of the application area. Its
        /// opcode ends in 0x03 because 0x02 is taken by erase.
        /// </summary>
        public virtual Boolean FirmwareApplicationReadPageSection(uint Page, uint Section, out byte[] PageData)
        {
            PageData = null;
            
            byte[] header = Opcodes_FirmwareApplicationReadPageSection;
            int recv = LengthRecv_FirmwareApplicationReadPageSection;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Page);
            send.Put(Section);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            PageData = recieved.GetByte(32);

            return true;
        }


        /// <summary>
        /// Has the same 9-byte page-info layout, uint, uint, byte, for the info area.
        /// </summary>
        public virtual Boolean FirmwareInfoGetPageInfo(out uint PageCount, out uint PageSize, out byte WordSize)
        {
            PageCount = 0;
            PageSize = 0;
            WordSize = 0;
            
            byte[] header = Opcodes_FirmwareInfoGetPageInfo;
            int recv = LengthRecv_FirmwareInfoGetPageInfo;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            PageCount = recieved.GetUInt();
            PageSize = recieved.GetUInt();
            WordSize = recieved.GetByte();

            return true;
        }


        /// <summary>
        /// Sends PageIndex as a uint and reads one 256-byte page of the info area.
        /// </summary>
        public virtual Boolean FirmwareInfoReadPage(uint PageIndex, out byte[] PageData)
        {
            PageData = null;
            
            byte[] header = Opcodes_FirmwareInfoReadPage;
            int recv = LengthRecv_FirmwareInfoReadPage;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(PageIndex);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            PageData = recieved.GetByte(256);

            return true;
        }


        /// <summary>
        /// Sends Page and Section as uints and reads a 32-byte block of the info area.
        /// </summary>
        public virtual Boolean FirmwareInfoReadPageSection(uint Page, uint Section, out byte[] PageData)
        {
            PageData = null;
            
            byte[] header = Opcodes_FirmwareInfoReadPageSection;
            int recv = LengthRecv_FirmwareInfoReadPageSection;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            send.Put(Page);
            send.Put(Section);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            PageData = recieved.GetByte(32);

            return true;
        }


        /// <summary>
        /// Takes no arguments and reads 24 characters into Quote. Quote stays null if the exchange
        /// fails.
        /// </summary>
        public virtual Boolean FuturamaBender(out char[] Quote)
        {
            Quote = null;
            
            byte[] header = Opcodes_FuturamaBender;
            int recv = LengthRecv_FuturamaBender;

            //---- Send/ Recieve-------------------
            ByteStream send = new ByteStream(header);
            ByteStream recieved;
            if (SendAndReceive(send, out recieved, header, recv) == false) { return false; }
                
            Quote = recieved.GetChar(24);

            return true;
        }


		#endregion // PublicMethods
		
    }

}
