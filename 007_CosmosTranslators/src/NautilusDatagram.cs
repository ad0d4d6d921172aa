/*
 * Abstract base holding a validity flag and reset and CRC8 hooks.
 */
namespace CosmosTranslators
{
    public abstract class NautilusDatagram
    {
        public bool Valid;

        public abstract void Reset();
        public abstract byte CalculateCRC8();
    }
}
