/*
 * Lists response kinds, with Undefined as the zero default.
 */
namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    public enum ResponseMetaType
    {
        Undefined,
        Gain,
        Output,
        InputOutput
    }
}
