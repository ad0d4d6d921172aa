namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal class UtlGattControlPduOperationCode
    {
        /// <summary>
        /// GiveCreditToServer and GiveCreditToClient differ only in the high bit: 0x01 against
        /// 0x81.
        /// </summary>
        public const byte GiveCreditToServer = 0b_00_00_0001;
        public const byte CreditDiscarded = 0b_00_00_0010;
        public const byte GiveCreditToClient = 0b_10_00_0001;

        /// <summary>
        /// Used to request client to stop giving new data, currently not supported by client in DFU.
        /// </summary>
        public const byte PleaseSpendCredit = 0b_10_00_0011;
    }
}
