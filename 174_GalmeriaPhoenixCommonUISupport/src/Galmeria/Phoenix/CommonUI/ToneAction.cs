/*
 * Enum naming the two tone actions, Play and Stop.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public enum ToneAction
    {
        Play,
        Stop
    }
}
