namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    /// <summary>
    /// Packet Types are bit-wise OR selected from the values below, and included in the
    /// packet transmission 
    /// </summary>
    public enum Pif2PacketType
    {
        /// <summary>
        /// Only the top bit is used. Set MoreCommands on every message of a batch except the last.
        /// </summary>
        LastCommand = 0x00, // Default if neither of below is selected
        
        MoreCommands = 0x80,  // Concatenated messages but not the last one
    }
}
