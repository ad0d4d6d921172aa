/*
 * Reads or writes one int parameter of a DSP node, with a status byte.
 */
namespace Galmeria.Cosmos
{
    public interface IDeveloperDspControl
    {
        bool DspControlGet(byte Node, byte Param, out int Value, out byte Status);
        bool DspControlSet(byte Node, byte Param, int Value, out byte Status);
    }
}
