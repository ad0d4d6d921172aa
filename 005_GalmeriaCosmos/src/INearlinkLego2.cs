/*
 * Declares memory access to the device at DestAddress over raw, EEPROM and RAM address spaces.
 * Reads return a response length and bytes, and writes take a Length and Data. Lego2WriteBoth
 * takes the same arguments as the EEPROM and RAM writes. Reset, backdoor opening and a status read
 * complete the set, and each call reports success as a bool.
 */
namespace Galmeria.Cosmos
{
    public interface INearlinkLego2
    {
        bool Lego2ReadRaw(byte[] DestAddress, uint Address, byte Length, out byte ResponseLength, out byte[] Response);
        bool Lego2WriteRaw(byte[] DestAddress, uint Address, byte Length, byte[] Data);

        bool Lego2ReadEEProm(byte[] DestAddress, byte Segment, uint Address, byte Length, out byte ResponseLength, out byte[] Response);
        bool Lego2WriteEEProm(byte[] DestAddress, byte Segment, uint Address, byte Length, byte[] Data);

        bool Lego2ReadRam(byte[] DestAddress, byte Segment, uint Address, byte Length, out byte ResponseLength, out byte[] Response);
        bool Lego2WriteRam(byte[] DestAddress, byte Segment, uint Address, byte Length, byte[] Data);

        bool Lego2WriteBoth(byte[] DestAddress, byte Segment, uint Address, byte Length, byte[] Data);

        bool Lego2Reset(byte[] DestAddress, byte Parameter);
        bool Lego2OpenBackdoor(byte[] DestAddress);
        bool Lego2ReadStatus(byte[] DestAddress, out byte ResponseLength, out byte[] Response);
    }
}
