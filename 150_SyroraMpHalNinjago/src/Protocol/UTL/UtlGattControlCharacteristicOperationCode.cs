/*
 * Byte constants for the UTL control characteristic: four request codes, the opcode that marks a
 * status notification, and four notification values. UtlGattChannel compares the first byte of a
 * control notification with StatusNotification.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal class UtlGattControlCharacteristicOperationCode
    {
        public const byte OpenChannel = 0x01;
        public const byte CloseChannel = 0x02;
        public const byte ClientChallenge = 0x03;
        public const byte ServerChallenge = 0x04;

        // Opcode for values that the server can notify - the GATT only opcode
        public const byte StatusNotification = 0x80;

        public const byte ClosedNotification = 0b_01_00_0000;
        public const byte ClosingNotification = 0b_01_00_0001;
        public const byte ClientChallengeNotification = 0b_01_00_0010;
        public const byte ServerChallengeNotification = 0b_01_00_0011;
    }
}
