/*
 * Defines the value sets the streamer facade works with: detected device mode and product, DFU
 * start errors and DFU status modes cast from raw device numbers, and which protocol answers a
 * query.
 */
namespace Galmeria.Cosmos.Streamer1
{
    public enum Mode
    {
         Application,
         Bootloader,
         Upgrader,
         Unknown
    }

    public enum Product
    {
        BelmerexStreamer,
        BelverioSoundGate,
        Unknown
    }

    public enum DfuUpgradeError : int
    {
        Ok = 0,
        Busy,
        NoLocal,
        LowBattery
    }

    public enum DfuMode : uint
    {
        Idle = 0,
        Archive,
        Upgrade,
        Error,
        Success
    }

    public enum ProtocolMode
    {
        Streamer,
        Dfu,
    }
}
