namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// Follows the transport byte of fragmented detect-info notifications: bit 7 marks the first
/// fragment, bit 6 the last, and the low six bits count the fragments (wrapping at 64).
/// </summary>
internal class TransportDataInfo
{
    private const byte FirstFragmentFlag = 0x80;
    private const byte LastFragmentFlag = 0x40;
    private const byte SequenceMask = 0x3F;

    private readonly byte operationCode;
    private int expectedSequence = -1;

    public TransportDataInfo(byte operationCode)
    {
        this.operationCode = operationCode;
    }

    public bool IsFirstFragment(byte transportByte) => (transportByte & FirstFragmentFlag) != 0;

    public bool IsLastFragment(byte transportByte) => (transportByte & LastFragmentFlag) != 0;

    public bool CheckIfNotificationHasCorrectOpcode(byte opcode) => opcode == operationCode;

    public bool CheckIfNotificationHasCorrectOrder(byte transportByte)
    {
        int sequence = transportByte & SequenceMask;
        if (IsFirstFragment(transportByte))
        {
            expectedSequence = sequence;
        }

        if (sequence != expectedSequence)
        {
            return false;
        }

        expectedSequence = (sequence + 1) & SequenceMask;
        return true;
    }
}
