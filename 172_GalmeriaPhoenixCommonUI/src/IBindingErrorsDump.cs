/*
 * Sink that receives binding error text one line per call.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface IBindingErrorsDump
    {
        void DumpLine(string line);
    }
}
