/*
 * A single operation that reports its result through an EConnectionKickStatus out parameter
 * instead of a return value.
 */
namespace Galmeria.Cosmos
{
    public interface IConnectionKickerClient
    {
        void ConnectionKick(out EConnectionKickStatus Status);
    }
}
