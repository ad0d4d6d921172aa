/*
 * Two probe guide REM states: ConnectionLost is 0 and Connected is 1.
 */
namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public enum ProbeGuideRemState
    {
        ConnectionLost,
        Connected
    }
}
