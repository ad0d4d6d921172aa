/*
 * Declares one call that generates a new random broadcast key and reports success.
 */
namespace Galmeria.Cosmos
{
    public interface IOBLEMaster
    {
        bool GenerateNewRandomBroadcastKey();
    }
}
