/*
 * Two side values, Left and Right, with no other members.
 */
namespace Galmeria.Phoenix.GenieCustomControls
{
    public enum SideGroup
    {
        Left,
        Right
    }
}
