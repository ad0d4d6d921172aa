/*
 * Names the four audiogram kinds, with values 0 to 3 in declaration order.
 */
namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    public enum AudiogramType
    {
        Ac,
        Bc,
        Ucl,
        InSitu
    }
}
