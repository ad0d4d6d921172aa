/*
 * Names three directions: Local as the default 0, In as 1, Out as 2.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    public enum Direction
    {
        Local = 0,
        In = 1,
        Out = 2
    }
}
