/*
 * Decodes incoming event messages for SagaProtocol, a NautilusProtocol subclass, and holds the
 * command opcode table and the response delegate types. OnNautilusEvent reads a class byte and a
 * type byte from the raw stream and copies both into a new response stream. Class 25 with type 4,
 * 7, 11 or 13 has its payload read field by field in wire order. The values are then handed to the
 * matching event if it has subscribers. Every other class or type gets no decoding and no
 * callback, and the returned response holds only the two echoed bytes. Each opcode is a two-byte
 * array: the first byte is shared by every command with the same name prefix, and the second byte
 * picks the command within that group.
 */
using System;
using Galmeria.Cosmos;
using System.ComponentModel.Composition;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// 	Saga ASCII Protocol
    /// </summary>
    public partial class SagaProtocol : Galmeria.Cosmos.NautilusProtocol
    {
        /// <summary>
        /// Handler for incoming Nautilus messages.  This method receives all
        /// incoming event messages.  It parses them and dispatches the
        /// corresponding specific event callback.        
        /// </summary>
        /// <param name="message">The received Nautilus message, in its raw form</param>
        protected override ByteStream OnNautilusEvent(ByteStream message)
        {
            // Dummy response in case an event is actually generated
            ByteStream response = new ByteStream();

            // NOTE you still have to get the Class and Type!!
            byte classNo = message.GetByte();
            // GetByte consumes the stream in order, so the class byte must be read before the type
            // byte, and both before any payload field; reading them in the other order would swap
            // the two values and misroute every event.
            byte typeNo = message.GetByte();
            // Only the class and type are echoed, so every response is exactly two bytes long. For
            // example, an event with class 25 and type 7 yields a response holding 25 then 7,
            // whether or not a handler ran.
            response.Put(classNo);
            response.Put(typeNo);

            // Decimal 25 is 0x19, the first byte shared by all CsrBcsp opcodes below, so this
            // block handles that group's events. For any other class, the payload after the type
            // byte is left unread and no event is raised.
            if (classNo == 25) {
                // The four type checks are separate ifs rather than else-ifs, but typeNo never
                // changes, so at most one body runs. Types 4, 7, 11 and 13 never collide with the
                // CsrBcsp command type bytes 1, 2, 3, 5, 6, 8, 9, 10 and 12.
                if (typeNo == 4) {
                    // The initial zero is overwritten by the out parameter; it only gives the
                    // local a definite value before the call.
                    byte status = 0;
                    // Type 4 carries a single byte of status, read with the byte overload of Get;
                    // a wider read would consume bytes that do not belong to this field.
                    message.Get(out status);
                    
                    // With no subscribers the event is skipped, but the status byte has still been
                    // consumed, so the stream position is the same either way.
                    if (CsrBcspLinkStatus != null)
                        CsrBcspLinkStatus(status);
                }
                // Type 7 payload is read in the fixed order status, packet, then the
                // variable-length data; changing the order of these Get calls would misassign the
                // fields.
                if (typeNo == 7) {
                    // The status here is a single byte, like type 4 and unlike the two-byte status
                    // of types 11 and 13.
                    byte status = 0;
                    message.Get(out status);
                    // The packet byte sits between the status and the data array on the wire, so
                    // it must be read second.
                    byte packet = 0;
                    message.Get(out packet);

                    // Starts as null only to satisfy the out parameter; the array passed on is
                    // whatever Get returns.
                    byte[] bytes = null;

                    // Get evt_data : this array has variable size, at most 255 bytes.
                    message.Get(out bytes, 255);                    

                    // Arguments are passed in the same order they were read: status, packet, then
                    // the data array.
                    if (CsrBcspHciEvent != null)
                        CsrBcspHciEvent(status, packet, bytes);
                }
                // Type 11 reads its status and msg_id as UInt16, twice the width of the byte
                // status in types 4 and 7. Reading either as a byte would shift every later field
                // by one position.
                if (typeNo == 11) {
                    // The UInt16 overload of Get is chosen by the declared type of this local, so
                    // the local's type fixes the field's wire width.
                    UInt16 status = 0;
                    message.Get(out status); 
                    // msg_id follows the status directly and precedes the array, so it is the
                    // second UInt16 read.
                    UInt16 msg_id = 0;
                    message.Get(out msg_id);
                    // Null only until Get fills it through the out parameter.
                    UInt16[] msg_data = null;
                    // The array is UInt16-typed, and the read is bounded by the constant 128, the
                    // same limit-argument form used with 255 for the type 7 byte array.
                    message.Get(out msg_data, 128);                    

                    // Forwards status, msg_id and the array in read order; with no subscriber the
                    // fields are read and dropped.
                    if (CsrBcspVmMsg != null)
                        CsrBcspVmMsg(status, msg_id, msg_data);
                }
                // Type 13 reads five UInt16 fields in the order status, hq_status, token, id,
                // num_data, followed by a UInt16 array. Each field is one Get call, so inserting
                // or removing one shifts every field after it.
                if (typeNo == 13) {
                    UInt16 status = 0;
                    message.Get(out status);
                    // hq_status is a separate field from status; both are UInt16, and status is
                    // always read first.
                    UInt16 hq_status = 0;
                    message.Get(out hq_status);
                    // token is the third UInt16 in the payload, read after both status fields.
                    UInt16 token = 0;
                    message.Get(out token);
                    // id follows token and precedes num_data on the wire.
                    UInt16 id = 0;
                    message.Get(out id);
                    // num_data is read as a plain UInt16 value and is passed to the handler
                    // unchanged.
                    UInt16 num_data = 0;
                    message.Get(out num_data);
                    // Null until filled by the out parameter of Get.
                    UInt16[] data = null;
                    // The array read uses the fixed limit 128, not num_data, so the count read
                    // here and num_data are two independent values that both reach the handler.
                    message.Get(out data, 128);

                    // All six values go to the handler in the order they came off the stream.
                    if (CsrBcspHqCmd != null)
                        CsrBcspHqCmd(status, hq_status, token, id, num_data, data);
                }
            }

            // The response is returned on every path, including unknown classes and types and the
            // case where no event handler is attached.
            return response;
        }

        #region Opcodes

        /// <summary>
        /// App group, first byte 0x81, with two commands at 0x01 and 0x02. Like the Service (0x80)
        /// and Test (0x82) groups, its first byte is 0x80 or above, while every other group here
        /// sits below 0x80.
        /// </summary>
        private static readonly byte[] Opcodes_AppGetDeviceState = { 0x81, 0x01 };
        private static readonly byte[] Opcodes_AppGetLastCriticalError = { 0x81, 0x02 };
        /// <summary>
        /// Test group, first byte 0x82, with eight commands numbered consecutively 0x01 to 0x08.
        /// </summary>
        private static readonly byte[] Opcodes_TestOverrideExpectedAuroraVersion = { 0x82, 0x01 };
        private static readonly byte[] Opcodes_TestOverrideExpectedCsrVersion = { 0x82, 0x02 };
        private static readonly byte[] Opcodes_TestOverrideExpectedCpldVersion = { 0x82, 0x03 };
        private static readonly byte[] Opcodes_TestInduceWatchdogReset = { 0x82, 0x04 };
        /// <summary>
        /// TestGetLastResetType (0x82, 0x05) and SelfTestDeviceLastResetType (0x11, 0x04) have
        /// similar names but different bytes in both positions, so they are distinct commands.
        /// </summary>
        private static readonly byte[] Opcodes_TestGetLastResetType = { 0x82, 0x05 };
        private static readonly byte[] Opcodes_TestUsbSuspend = { 0x82, 0x06 };
        private static readonly byte[] Opcodes_TestUsbHighPowerCharging = { 0x82, 0x07 };
        private static readonly byte[] Opcodes_TestOverridePmuChargerStatus = { 0x82, 0x08 };
        /// <summary>
        /// Service group, first byte 0x80. Its second bytes run 0x01 to 0x08, then jump to 0x11 at
        /// ServiceI2cRead; nothing in this table uses 0x80 with 0x09 to 0x10.
        /// </summary>
        private static readonly byte[] Opcodes_ServiceSetAutoPowerOff = { 0x80, 0x01 };
        private static readonly byte[] Opcodes_ServiceGetAutoPowerOff = { 0x80, 0x02 };
        private static readonly byte[] Opcodes_ServiceBluecoreReset = { 0x80, 0x03 };
        private static readonly byte[] Opcodes_ServiceIndicateFirmwareUpgrade = { 0x80, 0x04 };
        private static readonly byte[] Opcodes_ServiceGetBluecoreBootStatus = { 0x80, 0x05 };
        private static readonly byte[] Opcodes_ServiceChargerControl = { 0x80, 0x06 };
        private static readonly byte[] Opcodes_ServiceLoadTest = { 0x80, 0x07 };
        private static readonly byte[] Opcodes_ServiceSetProfiling = { 0x80, 0x08 };
        /// <summary>
        /// Resumes the Service group at 0x11. The next entries run consecutively to 0x17.
        /// </summary>
        private static readonly byte[] Opcodes_ServiceI2cRead = { 0x80, 0x11 };
        private static readonly byte[] Opcodes_ServiceI2cWrite = { 0x80, 0x12 };
        private static readonly byte[] Opcodes_ServiceEnableJackAudio = { 0x80, 0x13 };
        private static readonly byte[] Opcodes_ServiceGetPairedDeviceList = { 0x80, 0x14 };
        private static readonly byte[] Opcodes_ServiceGetLocalAddr = { 0x80, 0x15 };
        private static readonly byte[] Opcodes_ServiceIsBluecoreReady = { 0x80, 0x16 };
        private static readonly byte[] Opcodes_ServiceAccelerometerSelfTest = { 0x80, 0x17 };
        /// <summary>
        /// UsageLogger group, first byte 0x71, numbered from 0x00 rather than 0x01 as the App, Test
        /// and Service groups are.
        /// </summary>
        private static readonly byte[] Opcodes_UsageLoggerLogCount = { 0x71, 0x00 };
        private static readonly byte[] Opcodes_UsageLoggerReadLog = { 0x71, 0x01 };
        private static readonly byte[] Opcodes_UsageLoggerClearLog = { 0x71, 0x02 };
        /// <summary>
        /// AudioManager group, first byte 0x29 (41 decimal), with ten commands 0x00 to 0x09. The
        /// response delegates below cover seven of them: Close, Configure, Open, Request, Reset,
        /// Start and Stop.
        /// </summary>
        private static readonly byte[] Opcodes_AudioManagerReset = { 0x29, 0x00 };
        private static readonly byte[] Opcodes_AudioManagerStart = { 0x29, 0x01 };
        private static readonly byte[] Opcodes_AudioManagerStop = { 0x29, 0x02 };
        /// <summary>
        /// Mute, Play and Ready (0x03 to 0x05) have no response delegate among those declared
        /// below, unlike the other AudioManager commands.
        /// </summary>
        private static readonly byte[] Opcodes_AudioManagerMute = { 0x29, 0x03 };
        private static readonly byte[] Opcodes_AudioManagerPlay = { 0x29, 0x04 };
        private static readonly byte[] Opcodes_AudioManagerReady = { 0x29, 0x05 };
        private static readonly byte[] Opcodes_AudioManagerConfigure = { 0x29, 0x06 };
        private static readonly byte[] Opcodes_AudioManagerOpen = { 0x29, 0x07 };
        private static readonly byte[] Opcodes_AudioManagerClose = { 0x29, 0x08 };
        private static readonly byte[] Opcodes_AudioManagerRequest = { 0x29, 0x09 };
        /// <summary>
        /// AuroraControlFSM group, first byte 0x32, with nine commands 0x00 to 0x08. The group
        /// directly after it in first-byte value is BtControlFSM at 0x33.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraControlFSMOpen = { 0x32, 0x00 };
        private static readonly byte[] Opcodes_AuroraControlFSMClose = { 0x32, 0x01 };
        private static readonly byte[] Opcodes_AuroraControlFSMRequestBoot = { 0x32, 0x02 };
        private static readonly byte[] Opcodes_AuroraControlFSMIsReady = { 0x32, 0x03 };
        private static readonly byte[] Opcodes_AuroraControlFSMRequestConnectHI = { 0x32, 0x04 };
        private static readonly byte[] Opcodes_AuroraControlFSMIsConnected = { 0x32, 0x05 };
        private static readonly byte[] Opcodes_AuroraControlFSMRequestOff = { 0x32, 0x06 };
        private static readonly byte[] Opcodes_AuroraControlFSMIsOff = { 0x32, 0x07 };
        private static readonly byte[] Opcodes_AuroraControlFSMIsOpen = { 0x32, 0x08 };
        /// <summary>
        /// Boot group, first byte 0x01, with eight commands 0x00 to 0x07. BootRunImageArgs is
        /// placed last at 0x07 rather than next to BootRunImage at 0x01.
        /// </summary>
        private static readonly byte[] Opcodes_BootReset = { 0x01, 0x00 };
        private static readonly byte[] Opcodes_BootRunImage = { 0x01, 0x01 };
        private static readonly byte[] Opcodes_BootVerifyImage = { 0x01, 0x02 };
        private static readonly byte[] Opcodes_BootRunAddress = { 0x01, 0x03 };
        private static readonly byte[] Opcodes_BootVerifyAddress = { 0x01, 0x04 };
        private static readonly byte[] Opcodes_BootReadBootFlags = { 0x01, 0x05 };
        private static readonly byte[] Opcodes_BootWriteBootFlags = { 0x01, 0x06 };
        private static readonly byte[] Opcodes_BootRunImageArgs = { 0x01, 0x07 };
        /// <summary>
        /// Info group, first byte 0x00, with eleven commands numbered 0x00 to 0x0a.
        /// </summary>
        private static readonly byte[] Opcodes_InfoPing = { 0x00, 0x00 };
        private static readonly byte[] Opcodes_InfoVendor = { 0x00, 0x01 };
        private static readonly byte[] Opcodes_InfoProduct = { 0x00, 0x02 };
        private static readonly byte[] Opcodes_InfoVersion = { 0x00, 0x03 };
        private static readonly byte[] Opcodes_InfoBoard = { 0x00, 0x04 };
        /// <summary>
        /// InfoReadUniqueId and InfoWriteUniqueId are adjacent at 0x05 and 0x06 and differ only in
        /// the second byte.
        /// </summary>
        private static readonly byte[] Opcodes_InfoReadUniqueId = { 0x00, 0x05 };
        private static readonly byte[] Opcodes_InfoWriteUniqueId = { 0x00, 0x06 };
        private static readonly byte[] Opcodes_InfoName = { 0x00, 0x07 };
        private static readonly byte[] Opcodes_InfoProtocolVersion = { 0x00, 0x08 };
        private static readonly byte[] Opcodes_InfoBootloaderVersion = { 0x00, 0x09 };
        private static readonly byte[] Opcodes_InfoBuild = { 0x00, 0x0a };
        /// <summary>
        /// Button group, first byte 0x0b, with four commands 0x00 to 0x03.
        /// </summary>
        private static readonly byte[] Opcodes_ButtonCount = { 0x0b, 0x00 };
        private static readonly byte[] Opcodes_ButtonGet = { 0x0b, 0x01 };
        private static readonly byte[] Opcodes_ButtonSet = { 0x0b, 0x02 };
        private static readonly byte[] Opcodes_ButtonSetMultiple = { 0x0b, 0x03 };
        /// <summary>
        /// BtControlFSM group, first byte 0x33, with eleven commands 0x00 to 0x0a. Only the second
        /// byte separates it from the AuroraControlFSM entries with the same trailing names, such
        /// as Open at 0x00 and Close at 0x01.
        /// </summary>
        private static readonly byte[] Opcodes_BtControlFSMOpen = { 0x33, 0x00 };
        private static readonly byte[] Opcodes_BtControlFSMClose = { 0x33, 0x01 };
        private static readonly byte[] Opcodes_BtControlFSMRequestBoot = { 0x33, 0x02 };
        private static readonly byte[] Opcodes_BtControlFSMIsIdle = { 0x33, 0x03 };
        private static readonly byte[] Opcodes_BtControlFSMOn = { 0x33, 0x04 };
        private static readonly byte[] Opcodes_BtControlFSMOff = { 0x33, 0x05 };
        private static readonly byte[] Opcodes_BtControlFSMIsOn = { 0x33, 0x06 };
        private static readonly byte[] Opcodes_BtControlFSMPairing = { 0x33, 0x07 };
        /// <summary>
        /// ClearPairings at 0x08 and ClearPairing at 0x0a differ by one letter in name but are
        /// separate commands with separate second bytes.
        /// </summary>
        private static readonly byte[] Opcodes_BtControlFSMClearPairings = { 0x33, 0x08 };
        private static readonly byte[] Opcodes_BtControlFSMConfigure = { 0x33, 0x09 };
        private static readonly byte[] Opcodes_BtControlFSMClearPairing = { 0x33, 0x0a };
        /// <summary>
        /// Fsm group, first byte 0x10 (16 decimal), with six commands 0x00 to 0x05.
        /// </summary>
        private static readonly byte[] Opcodes_FsmCount = { 0x10, 0x00 };
        private static readonly byte[] Opcodes_FsmInfo = { 0x10, 0x01 };
        private static readonly byte[] Opcodes_FsmStateInfo = { 0x10, 0x02 };
        private static readonly byte[] Opcodes_FsmActiveStateNames = { 0x10, 0x03 };
        private static readonly byte[] Opcodes_FsmActiveStates = { 0x10, 0x04 };
        private static readonly byte[] Opcodes_FsmReadLog = { 0x10, 0x05 };
        /// <summary>
        /// DebugLogger group, first byte 0x0c, with eight commands 0x00 to 0x07.
        /// </summary>
        private static readonly byte[] Opcodes_DebugLoggerCount = { 0x0c, 0x00 };
        private static readonly byte[] Opcodes_DebugLoggerInfo = { 0x0c, 0x01 };
        private static readonly byte[] Opcodes_DebugLoggerSourceCount = { 0x0c, 0x02 };
        private static readonly byte[] Opcodes_DebugLoggerSourceInfo = { 0x0c, 0x03 };
        private static readonly byte[] Opcodes_DebugLoggerTimeResolution = { 0x0c, 0x04 };
        private static readonly byte[] Opcodes_DebugLoggerReadEntries = { 0x0c, 0x05 };
        private static readonly byte[] Opcodes_DebugLoggerDeleteEntry = { 0x0c, 0x06 };
        private static readonly byte[] Opcodes_DebugLoggerTime = { 0x0c, 0x07 };
        /// <summary>
        /// Flash group, first byte 0x05. The ExternalFlash group (0x09) reuses the same second
        /// bytes for different commands: 0x02 is FlashPageInfo here but ExternalFlashWrite there. A
        /// command is therefore identified by both bytes together.
        /// </summary>
        private static readonly byte[] Opcodes_FlashOpen = { 0x05, 0x00 };
        private static readonly byte[] Opcodes_FlashPageCount = { 0x05, 0x01 };
        private static readonly byte[] Opcodes_FlashPageInfo = { 0x05, 0x02 };
        private static readonly byte[] Opcodes_FlashWrite = { 0x05, 0x03 };
        private static readonly byte[] Opcodes_FlashRead = { 0x05, 0x04 };
        private static readonly byte[] Opcodes_FlashErasePage = { 0x05, 0x05 };
        private static readonly byte[] Opcodes_FlashAddressInfo = { 0x05, 0x06 };
        /// <summary>
        /// InputOutput group, first byte 0x07. Second bytes run 0x00 to 0x04, skip 0x05, then
        /// continue 0x06 to 0x0a.
        /// </summary>
        private static readonly byte[] Opcodes_InputOutputAnalogOutputCount = { 0x07, 0x00 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputGet = { 0x07, 0x01 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputSet = { 0x07, 0x02 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputEnable = { 0x07, 0x03 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputCount = { 0x07, 0x04 };
        /// <summary>
        /// AnalogInputInfo is at 0x06, directly after AnalogInputCount at 0x04, because 0x05 is
        /// unused in this group.
        /// </summary>
        private static readonly byte[] Opcodes_InputOutputAnalogInputInfo = { 0x07, 0x06 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputGet = { 0x07, 0x07 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputEnable = { 0x07, 0x08 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputScalingGet = { 0x07, 0x09 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputScalingSet = { 0x07, 0x0a };
        /// <summary>
        /// NautilusGPIO group, first byte 0x02, with twelve commands 0x01 to 0x0c. Clear and Set of
        /// an output pin are adjacent at 0x03 and 0x04.
        /// </summary>
        private static readonly byte[] Opcodes_NautilusGPIOGetPorts = { 0x02, 0x01 };
        private static readonly byte[] Opcodes_NautilusGPIOGetPins = { 0x02, 0x02 };
        private static readonly byte[] Opcodes_NautilusGPIOClearOutputPin = { 0x02, 0x03 };
        private static readonly byte[] Opcodes_NautilusGPIOSetOutputPin = { 0x02, 0x04 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPin = { 0x02, 0x05 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPort = { 0x02, 0x06 };
        private static readonly byte[] Opcodes_NautilusGPIOConfigurePin = { 0x02, 0x07 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPinConfig = { 0x02, 0x08 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPortConfig = { 0x02, 0x09 };
        private static readonly byte[] Opcodes_NautilusGPIOConfigurePinPeriph = { 0x02, 0x0a };
        private static readonly byte[] Opcodes_NautilusGPIOReadPinPeriph = { 0x02, 0x0b };
        private static readonly byte[] Opcodes_NautilusGPIOReadPortPeriph = { 0x02, 0x0c };
        /// <summary>
        /// CodecControl group, first byte 0x03, with five commands 0x01 to 0x05.
        /// </summary>
        private static readonly byte[] Opcodes_CodecControlRead = { 0x03, 0x01 };
        private static readonly byte[] Opcodes_CodecControlWrite = { 0x03, 0x02 };
        private static readonly byte[] Opcodes_CodecControlReadArray = { 0x03, 0x03 };
        private static readonly byte[] Opcodes_CodecControlWriteArray = { 0x03, 0x04 };
        private static readonly byte[] Opcodes_CodecControlReset = { 0x03, 0x05 };
        /// <summary>
        /// LedTestService group, first byte 0x51, with five commands 0x00 to 0x04.
        /// </summary>
        private static readonly byte[] Opcodes_LedTestServiceSelectLED = { 0x51, 0x00 };
        private static readonly byte[] Opcodes_LedTestServiceSetLEDStatus = { 0x51, 0x01 };
        private static readonly byte[] Opcodes_LedTestServiceSelectRgb = { 0x51, 0x02 };
        private static readonly byte[] Opcodes_LedTestServiceSetColorLevel = { 0x51, 0x03 };
        private static readonly byte[] Opcodes_LedTestServiceSetDuration = { 0x51, 0x04 };
        /// <summary>
        /// SelfTest group, first byte 0x11 (17 decimal), with eight commands 0x00 to 0x07.
        /// </summary>
        private static readonly byte[] Opcodes_SelfTestWatchdogInfo = { 0x11, 0x00 };
        private static readonly byte[] Opcodes_SelfTestWatchdogTest = { 0x11, 0x01 };
        private static readonly byte[] Opcodes_SelfTestSafeModeInfo = { 0x11, 0x02 };
        private static readonly byte[] Opcodes_SelfTestSafeModeTest = { 0x11, 0x03 };
        private static readonly byte[] Opcodes_SelfTestDeviceLastResetType = { 0x11, 0x04 };
        private static readonly byte[] Opcodes_SelfTestDeviceFirmwareVersion = { 0x11, 0x05 };
        private static readonly byte[] Opcodes_SelfTestDeviceIntegrity = { 0x11, 0x06 };
        private static readonly byte[] Opcodes_SelfTestRunAwayTest = { 0x11, 0x07 };
        /// <summary>
        /// Spi group, first byte 0x0d, with seven commands 0x00 to 0x06.
        /// </summary>
        private static readonly byte[] Opcodes_SpiOpen = { 0x0d, 0x00 };
        private static readonly byte[] Opcodes_SpiClose = { 0x0d, 0x01 };
        private static readonly byte[] Opcodes_SpiIsOpen = { 0x0d, 0x02 };
        private static readonly byte[] Opcodes_SpiTransfer = { 0x0d, 0x03 };
        private static readonly byte[] Opcodes_SpiTransmit = { 0x0d, 0x04 };
        private static readonly byte[] Opcodes_SpiReceive = { 0x0d, 0x05 };
        private static readonly byte[] Opcodes_SpiEndPartial = { 0x0d, 0x06 };
        /// <summary>
        /// SettingsInterface group, first byte 0x0a, with twelve commands 0x00 to 0x0b. Write, Read
        /// and their array variants share the group and differ only in the second byte.
        /// </summary>
        private static readonly byte[] Opcodes_SettingsInterfaceWrite = { 0x0a, 0x00 };
        private static readonly byte[] Opcodes_SettingsInterfaceWriteArray = { 0x0a, 0x01 };
        private static readonly byte[] Opcodes_SettingsInterfaceWriteByteArray = { 0x0a, 0x02 };
        private static readonly byte[] Opcodes_SettingsInterfaceRead = { 0x0a, 0x03 };
        private static readonly byte[] Opcodes_SettingsInterfaceReadArray = { 0x0a, 0x04 };
        private static readonly byte[] Opcodes_SettingsInterfaceReadByteArray = { 0x0a, 0x05 };
        private static readonly byte[] Opcodes_SettingsInterfaceRestoreFactory = { 0x0a, 0x06 };
        private static readonly byte[] Opcodes_SettingsInterfaceValidate = { 0x0a, 0x07 };
        private static readonly byte[] Opcodes_SettingsInterfaceOpen = { 0x0a, 0x08 };
        private static readonly byte[] Opcodes_SettingsInterfaceClose = { 0x0a, 0x09 };
        private static readonly byte[] Opcodes_SettingsInterfaceReadCollectionSize = { 0x0a, 0x0a };
        private static readonly byte[] Opcodes_SettingsInterfaceReadKeySize = { 0x0a, 0x0b };
        /// <summary>
        /// ExternalFlash group, first byte 0x09, with nine commands 0x00 to 0x08. Unlike Flash
        /// (0x05), it has no Open entry, so its numbering starts at PageCount.
        /// </summary>
        private static readonly byte[] Opcodes_ExternalFlashPageCount = { 0x09, 0x00 };
        private static readonly byte[] Opcodes_ExternalFlashPageInfo = { 0x09, 0x01 };
        private static readonly byte[] Opcodes_ExternalFlashWrite = { 0x09, 0x02 };
        private static readonly byte[] Opcodes_ExternalFlashRead = { 0x09, 0x03 };
        private static readonly byte[] Opcodes_ExternalFlashErasePage = { 0x09, 0x04 };
        private static readonly byte[] Opcodes_ExternalFlashEraseAll = { 0x09, 0x05 };
        private static readonly byte[] Opcodes_ExternalFlashAddressInfo = { 0x09, 0x06 };
        private static readonly byte[] Opcodes_ExternalFlashGetPageCrc = { 0x09, 0x07 };
        private static readonly byte[] Opcodes_ExternalFlashReadJedec = { 0x09, 0x08 };
        /// <summary>
        /// TextStream group, first byte 0x08, with five commands 0x00 to 0x04.
        /// </summary>
        private static readonly byte[] Opcodes_TextStreamCount = { 0x08, 0x00 };
        private static readonly byte[] Opcodes_TextStreamInfo = { 0x08, 0x01 };
        private static readonly byte[] Opcodes_TextStreamEnable = { 0x08, 0x02 };
        private static readonly byte[] Opcodes_TextStreamWrite = { 0x08, 0x03 };
        private static readonly byte[] Opcodes_TextStreamRead = { 0x08, 0x04 };
        /// <summary>
        /// CsrDfu group, first byte 0x17 (23 decimal). Second bytes run 0x01 to 0x08, then jump to
        /// 0x0d for CsrDfuGetCsrVersion.
        /// </summary>
        private static readonly byte[] Opcodes_CsrDfuGetStatus = { 0x17, 0x01 };
        private static readonly byte[] Opcodes_CsrDfuOpen = { 0x17, 0x02 };
        private static readonly byte[] Opcodes_CsrDfuUpload = { 0x17, 0x03 };
        private static readonly byte[] Opcodes_CsrDfuDownload = { 0x17, 0x04 };
        private static readonly byte[] Opcodes_CsrDfuWrite = { 0x17, 0x05 };
        private static readonly byte[] Opcodes_CsrDfuRead = { 0x17, 0x06 };
        private static readonly byte[] Opcodes_CsrDfuClose = { 0x17, 0x07 };
        private static readonly byte[] Opcodes_CsrDfuProgress = { 0x17, 0x08 };
        /// <summary>
        /// 0x0d here follows 0x08 directly in this table; second bytes 0x09 to 0x0c are not
        /// assigned to CsrDfu.
        /// </summary>
        private static readonly byte[] Opcodes_CsrDfuGetCsrVersion = { 0x17, 0x0d };
        /// <summary>
        /// CsrPs group, first byte 0x18 (24 decimal), with five commands 0x01 to 0x05.
        /// </summary>
        private static readonly byte[] Opcodes_CsrPsGetStatus = { 0x18, 0x01 };
        private static readonly byte[] Opcodes_CsrPsOpen = { 0x18, 0x02 };
        private static readonly byte[] Opcodes_CsrPsClose = { 0x18, 0x03 };
        private static readonly byte[] Opcodes_CsrPsSet = { 0x18, 0x04 };
        private static readonly byte[] Opcodes_CsrPsGet = { 0x18, 0x05 };
        /// <summary>
        /// CsrBcsp group, first byte 0x19, which is 25 decimal and matches the classNo tested in
        /// OnNautilusEvent. Commands and events share this class and are kept apart by the second
        /// byte.
        /// </summary>
        private static readonly byte[] Opcodes_CsrBcspOpen = { 0x19, 0x01 };
        private static readonly byte[] Opcodes_CsrBcspClose = { 0x19, 0x02 };
        private static readonly byte[] Opcodes_CsrBcspGetLinkStatus = { 0x19, 0x03 };
        /// <summary>
        /// The jump from 0x03 to 0x05 leaves 0x04 free, and 0x04 is the type number decoded as the
        /// link-status event in OnNautilusEvent.
        /// </summary>
        private static readonly byte[] Opcodes_CsrBcspHciCmd = { 0x19, 0x05 };
        private static readonly byte[] Opcodes_CsrBcspHciGetEvent = { 0x19, 0x06 };
        /// <summary>
        /// 0x08 follows HciGetEvent at 0x06, leaving 0x07 free; 0x07 is the HCI event type decoded
        /// in OnNautilusEvent.
        /// </summary>
        private static readonly byte[] Opcodes_CsrBcspBcCmd = { 0x19, 0x08 };
        private static readonly byte[] Opcodes_CsrBcspVmSendMsg = { 0x19, 0x09 };
        private static readonly byte[] Opcodes_CsrBcspVmGetMsg = { 0x19, 0x0a };
        /// <summary>
        /// 0x0c sits between the VM event type 11 (0x0b) and the HQ event type 13 (0x0d), neither
        /// of which has a command entry here.
        /// </summary>
        private static readonly byte[] Opcodes_CsrBcspHqGetCmd = { 0x19, 0x0c };
        /// <summary>
        /// Pif2 group, first byte 0x30 (48 decimal), with twenty-one commands numbered 0x01 to 0x15
        /// without gaps.
        /// </summary>
        private static readonly byte[] Opcodes_Pif2Open = { 0x30, 0x01 };
        private static readonly byte[] Opcodes_Pif2Close = { 0x30, 0x02 };
        private static readonly byte[] Opcodes_Pif2ControlCommand = { 0x30, 0x03 };
        private static readonly byte[] Opcodes_Pif2GetId = { 0x30, 0x04 };
        private static readonly byte[] Opcodes_Pif2GetStatus = { 0x30, 0x05 };
        private static readonly byte[] Opcodes_Pif2ReadNvramRaw = { 0x30, 0x06 };
        private static readonly byte[] Opcodes_Pif2WriteNvramRaw = { 0x30, 0x07 };
        private static readonly byte[] Opcodes_Pif2WriteFileData = { 0x30, 0x08 };
        private static readonly byte[] Opcodes_Pif2ReadFileData = { 0x30, 0x09 };
        private static readonly byte[] Opcodes_Pif2WriteRamData = { 0x30, 0x0a };
        private static readonly byte[] Opcodes_Pif2ReadRamData = { 0x30, 0x0b };
        private static readonly byte[] Opcodes_Pif2WriteProtect = { 0x30, 0x0c };
        private static readonly byte[] Opcodes_Pif2CheckFileCrc = { 0x30, 0x0d };
        private static readonly byte[] Opcodes_Pif2GetFileInfo = { 0x30, 0x0e };
        private static readonly byte[] Opcodes_Pif2GetFileSystemInfo = { 0x30, 0x0f };
        private static readonly byte[] Opcodes_Pif2GetTargetParams = { 0x30, 0x10 };
        private static readonly byte[] Opcodes_Pif2ClearOpQueue = { 0x30, 0x11 };
        private static readonly byte[] Opcodes_Pif2GetLastFwOpStatus = { 0x30, 0x12 };
        /// <summary>
        /// The three I2C entries close the Pif2 group at 0x13 to 0x15, separate from the Service
        /// group's I2C commands at 0x80 0x11 and 0x80 0x12.
        /// </summary>
        private static readonly byte[] Opcodes_Pif2I2CRead = { 0x30, 0x13 };
        private static readonly byte[] Opcodes_Pif2I2CWrite = { 0x30, 0x14 };
        private static readonly byte[] Opcodes_Pif2I2CWriteRead = { 0x30, 0x15 };
        /// <summary>
        /// Aurora group, first byte 0x24, with sixteen commands 0x00 to 0x0f.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraReadChipId = { 0x24, 0x00 };
        private static readonly byte[] Opcodes_AuroraReadStatus = { 0x24, 0x01 };
        private static readonly byte[] Opcodes_AuroraWriteClearInterrupt = { 0x24, 0x02 };
        private static readonly byte[] Opcodes_AuroraWriteCmdDataWritten = { 0x24, 0x03 };
        private static readonly byte[] Opcodes_AuroraWriteReqFreeSize = { 0x24, 0x04 };
        private static readonly byte[] Opcodes_AuroraWriteReqMaxSize = { 0x24, 0x05 };
        private static readonly byte[] Opcodes_AuroraWriteFifo = { 0x24, 0x06 };
        private static readonly byte[] Opcodes_AuroraReadFifo = { 0x24, 0x07 };
        private static readonly byte[] Opcodes_AuroraStart = { 0x24, 0x08 };
        private static readonly byte[] Opcodes_AuroraStop = { 0x24, 0x09 };
        private static readonly byte[] Opcodes_AuroraWriteMessage = { 0x24, 0x0a };
        private static readonly byte[] Opcodes_AuroraWriteEndpoint = { 0x24, 0x0b };
        private static readonly byte[] Opcodes_AuroraReadEndpoint = { 0x24, 0x0c };
        private static readonly byte[] Opcodes_AuroraSetSpiBitRate = { 0x24, 0x0d };
        private static readonly byte[] Opcodes_AuroraSetSpiResetEnable = { 0x24, 0x0e };
        private static readonly byte[] Opcodes_AuroraSpiReset = { 0x24, 0x0f };
        /// <summary>
        /// AuroraConnection group, first byte 0x27. Its second bytes run 0x01 to 0x0a, and one more
        /// entry sits apart at 0x80.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraConnectionMicVolChange = { 0x27, 0x01 };
        private static readonly byte[] Opcodes_AuroraConnectionMicVolChangeRel = { 0x27, 0x02 };
        private static readonly byte[] Opcodes_AuroraConnectionMasterStart = { 0x27, 0x03 };
        private static readonly byte[] Opcodes_AuroraConnectionLinksBLEStart = { 0x27, 0x04 };
        private static readonly byte[] Opcodes_AuroraConnectionLinksBLEStop = { 0x27, 0x05 };
        private static readonly byte[] Opcodes_AuroraConnectionLinksBLEPairingEnable = { 0x27, 0x06 };
        private static readonly byte[] Opcodes_AuroraConnectionLinksBLEPairingClear = { 0x27, 0x07 };
        private static readonly byte[] Opcodes_AuroraConnectionLinksBLESystemModeChange = { 0x27, 0x08 };
        private static readonly byte[] Opcodes_AuroraConnectionHISendBasicControlCommand = { 0x27, 0x09 };
        /// <summary>
        /// This command at 0x0a has the AuroraConnectionInfoAuroraFWVersionResponse delegate below,
        /// which delivers Major, Minor, Revision and Status in that order.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraConnectionInfoAuroraFWVersion = { 0x27, 0x0a };
        /// <summary>
        /// 0x80 is 128 decimal, well above the group's other second bytes; nothing in this table
        /// occupies 0x27 with 0x0b to 0x7f.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraConnectionDebugOutput = { 0x27, 0x80 };
        /// <summary>
        /// AuroraSystem group, first byte 0x25, with second bytes 0x00, 0x10 and 0x20, spaced 16
        /// apart rather than consecutive.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraSystemGetStatus = { 0x25, 0x00 };
        private static readonly byte[] Opcodes_AuroraSystemInfoVersion = { 0x25, 0x10 };
        private static readonly byte[] Opcodes_AuroraSystemTestEcho = { 0x25, 0x20 };
        /// <summary>
        /// AuroraSettings group, first byte 0x2a (42 decimal). Its second bytes are not
        /// consecutive: after 0x07 the next is 0x0a, and later values jump over 0x0e to 0x10, 0x13,
        /// 0x14, 0x18, 0x19, 0x1f and 0x20.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraSettingsInfoVersion = { 0x2a, 0x00 };
        private static readonly byte[] Opcodes_AuroraSettingsStartI2sLoopBack = { 0x2a, 0x01 };
        private static readonly byte[] Opcodes_AuroraSettingsStopI2sLoopBack = { 0x2a, 0x02 };
        private static readonly byte[] Opcodes_AuroraSettingsStart = { 0x2a, 0x03 };
        private static readonly byte[] Opcodes_AuroraSettingsStop = { 0x2a, 0x04 };
        private static readonly byte[] Opcodes_AuroraSettingsWriteBdAddr = { 0x2a, 0x05 };
        private static readonly byte[] Opcodes_AuroraSettingsPreReadBdAddr = { 0x2a, 0x06 };
        private static readonly byte[] Opcodes_AuroraSettingsReadBdAddr = { 0x2a, 0x07 };
        /// <summary>
        /// CommitRF3FrequencyTrim (0x0a) and CommitDtmAutoTest (0x0b) both have byte-status
        /// response delegates below.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraSettingsCommitRF3FrequencyTrim = { 0x2a, 0x0a };
        private static readonly byte[] Opcodes_AuroraSettingsCommitDtmAutoTest = { 0x2a, 0x0b };
        private static readonly byte[] Opcodes_AuroraSettingsEnableContinuousTx = { 0x2a, 0x0c };
        private static readonly byte[] Opcodes_AuroraSettingsDisableContinuousTx = { 0x2a, 0x0d };
        /// <summary>
        /// Start and Stop of the same calibration take adjacent values, as at 0x11 and 0x12 and
        /// again at 0x1c and 0x1d.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraSettingsStartMicMatchCalibration = { 0x2a, 0x11 };
        private static readonly byte[] Opcodes_AuroraSettingsStopMicCalibrationAndCommit = { 0x2a, 0x12 };
        private static readonly byte[] Opcodes_AuroraSettingsEnableBoundaryScan = { 0x2a, 0x15 };
        private static readonly byte[] Opcodes_AuroraSettingsSetGeckoDefaultParameters = { 0x2a, 0x16 };
        private static readonly byte[] Opcodes_AuroraSettingsUpdatePaRegister = { 0x2a, 0x17 };
        private static readonly byte[] Opcodes_AuroraSettingsStartMICtoI2S = { 0x2a, 0x1a };
        private static readonly byte[] Opcodes_AuroraSettingsStopMICtoI2S = { 0x2a, 0x1b };
        private static readonly byte[] Opcodes_AuroraSettingsStartMicLevelCalibration = { 0x2a, 0x1c };
        private static readonly byte[] Opcodes_AuroraSettingsStopMicLevelCalibrationAndCommit = { 0x2a, 0x1d };
        /// <summary>
        /// ConfigureAudioSPI at 0x1e has a byte-status response delegate below.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraSettingsConfigureAudioSPI = { 0x2a, 0x1e };
        /// <summary>
        /// ControlCoexPins at 0x21 has a response delegate carrying a CoexStatus byte before the
        /// Status byte.
        /// </summary>
        private static readonly byte[] Opcodes_AuroraSettingsControlCoexPins = { 0x2a, 0x21 };
        private static readonly byte[] Opcodes_AuroraSettingsReadMicMatchBandXCalibResult = { 0x2a, 0x22 };
        private static readonly byte[] Opcodes_AuroraSettingsReadMicLevelCalibResult = { 0x2a, 0x23 };
        private static readonly byte[] Opcodes_AuroraSettingsReadMicLevelIDXCalibResult = { 0x2a, 0x24 };
        /// <summary>
        /// Cpld group, first byte 0x34 (52 decimal), with twenty-two commands 0x01 to 0x16 and no
        /// gaps. The arrays are static readonly, which fixes only the references and not the
        /// elements, so writing into one would change the opcode for every instance.
        /// </summary>
        private static readonly byte[] Opcodes_CpldOpen = { 0x34, 0x01 };
        private static readonly byte[] Opcodes_CpldClose = { 0x34, 0x02 };
        private static readonly byte[] Opcodes_CpldGetErrorType = { 0x34, 0x03 };
        private static readonly byte[] Opcodes_CpldWriteFlashRaw = { 0x34, 0x04 };
        private static readonly byte[] Opcodes_CpldEnableInterface = { 0x34, 0x05 };
        private static readonly byte[] Opcodes_CpldResetFeatureRow = { 0x34, 0x06 };
        private static readonly byte[] Opcodes_CpldWriteFeatureRow = { 0x34, 0x07 };
        private static readonly byte[] Opcodes_CpldEraseSram = { 0x34, 0x08 };
        private static readonly byte[] Opcodes_CpldDisableInterface = { 0x34, 0x09 };
        private static readonly byte[] Opcodes_CpldBypass = { 0x34, 0x0a };
        private static readonly byte[] Opcodes_CpldFlashPreCommands = { 0x34, 0x0b };
        private static readonly byte[] Opcodes_CpldFlashPostCommands = { 0x34, 0x0c };
        /// <summary>
        /// The read path is OpenForRead, Read and CloseAfterRead at 0x0d, 0x0e and 0x0f; their
        /// numbering places them in that sequence.
        /// </summary>
        private static readonly byte[] Opcodes_CpldFlashOpenForRead = { 0x34, 0x0d };
        private static readonly byte[] Opcodes_CpldFlashRead = { 0x34, 0x0e };
        private static readonly byte[] Opcodes_CpldFlashCloseAfterRead = { 0x34, 0x0f };
        private static readonly byte[] Opcodes_CpldIdentify = { 0x34, 0x10 };
        private static readonly byte[] Opcodes_CpldFlashProgramDone = { 0x34, 0x11 };
        private static readonly byte[] Opcodes_CpldFlashPostCommandsNoCheck = { 0x34, 0x12 };
        private static readonly byte[] Opcodes_CpldWriteUserCode = { 0x34, 0x13 };
        private static readonly byte[] Opcodes_CpldReadUserCode = { 0x34, 0x14 };
        private static readonly byte[] Opcodes_CpldInitializeCpldAddress = { 0x34, 0x15 };
        /// <summary>
        /// Last table entry, at second byte 0x16; a new Cpld command would need a second byte not
        /// already taken in the 0x34 group.
        /// </summary>
        private static readonly byte[] Opcodes_CpldReadAttemptsNeeded = { 0x34, 0x16 };

        #endregion Opcodes

        #region Response Delegates

        /// <summary>
        /// Response delegate for void AudioManagerClose(byte & Status);.
        /// </summary>
        /// <param name="Status"></param>
        public delegate void AudioManagerCloseResponse(byte Status, object handle);

        /// <summary>
        /// Response delegate for void AudioManagerConfigure(byte Status);.
        /// </summary>
        /// <param name="Status"></param>
        public delegate void AudioManagerConfigureResponse(byte Status, object handle);

        /// <summary>
        /// Response delegate for void AudioManagerOpen(byte & Status);.
        /// </summary>
        /// <param name="Status"></param>
        public delegate void AudioManagerOpenResponse(byte Status, object handle);

        /// <summary>
        /// Response delegate for AudioManagerRequest(byte Status).
        /// </summary>
        /// <param name="Status"></param>
        public delegate void AudioManagerRequestResponse(byte Status, object handle);

        /// <summary>
        /// Response delegate for void AudioManagerReset(byte & Status);.
        /// </summary>
        /// <param name="Status"></param>
        public delegate void AudioManagerResetResponse(byte Status, object handle);

        /// <summary>
        /// Response delegate for void AudioManagerStart(byte Status);.
        /// </summary>
        /// <param name="Status"></param>
        public delegate void AudioManagerStartResponse(byte Status, object handle);

        /// <summary>
        /// Response delegate for void AudioManagerStop(byte Status);.
        /// </summary>
        /// <param name="Status"></param>
        public delegate void AudioManagerStopResponse(byte Status, object handle);

        /// <summary>
        /// Response delegate for void AuroraConnectionInfoAuroraFWVersion(byte & Major, byte & Minor, byte & Revision, byte & Status);.
        /// </summary>
        /// <param name="Major"></param>
        /// <param name="Minor"></param>
        /// <param name="Revision"></param>
        /// <param name="Status"></param>
        public delegate void AuroraConnectionInfoAuroraFWVersionResponse(byte Major, byte Minor, byte Revision, byte Status, object handle);

        /// <summary>
        /// Response delegate for void AuroraSettingsCommitDtmAutoTest(byte Status);.
        /// </summary>
        /// <param name="Status"></param>
        public delegate void AuroraSettingsCommitDtmAutoTestResponse(byte Status, object handle);

        /// <summary>
        /// Response delegate for void AuroraSettingsCommitRF3FrequencyTrim(byte Status);.
        /// </summary>
        /// <param name="Status"></param>
        public delegate void AuroraSettingsCommitRF3FrequencyTrimResponse(byte Status, object handle);

        /// <summary>
        /// Response delegate for void AuroraSettingsConfigureAudioSPI(byte Status);.
        /// </summary>
        /// <param name="Status"></param>
        public delegate void AuroraSettingsConfigureAudioSPIResponse(byte Status, object handle);

        /// <summary>
        /// Response delegate for void AuroraSettingsControlCoexPins(byte & CoexStatus, byte Status);.
        /// </summary>
        /// <param name="CoexStatus"></param>
        /// <param name="Status"></param>
        public delegate void AuroraSettingsControlCoexPinsResponse(byte CoexStatus, byte Status, object handle);

        #endregion Response Delegates
    }


}
