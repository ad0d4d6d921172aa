/*
 * One row pairing a primitive value, a conventional value and an enum name.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Converter;

internal struct ValueMapItem
{
    public double PrimValue { get; set; }
    public double ConvValue { get; set; }
    public string EnumValue { get; set; }
}
