/*
 * Service contract: symbol, name, port and an enabled flag.
 */
namespace Gallavia.Common
{
    public interface IService
    {
        string symbol { get; }
        string name { get; }
        int port { get; }
        bool enabled { get; }
    }
}
