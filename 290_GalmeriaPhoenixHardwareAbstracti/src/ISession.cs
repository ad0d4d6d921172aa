/*
 * Session with a settable id that can produce a copy of itself.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public interface ISession
    {
        public string SessionId { get; set; }
        ISession Copy();
    }
}
