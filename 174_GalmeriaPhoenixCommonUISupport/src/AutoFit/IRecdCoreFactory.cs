/*
 * A factory that creates a new RecdCore and takes no arguments.
 */
using Galmeria.Phoenix.CommonUI.Support.AutoFit;


namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface IRecdCoreFactory
    {
        RecdCore Create();
    }
}
