/*
 * Names three value forms for JSON export, numbered 0 to 2.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal enum JsonExportValueFormat
    {
        PrimVal = 0,
        ConvVal = 1,
        EnumVal = 2
    }
}
