/*
 * Connect's outcome; Success and Connected alias Ok, so they compare equal.
 */
namespace Galmeria.Phoenix.ModuleApi
{
    public enum ModuleConnectionResult : int
    {
        Ok = 0,
        Failure = 1,
        Success = Ok,
        Connected = Ok
    }
}
