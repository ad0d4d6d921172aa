/*
 * Names three sign encodings numbered 0 to 2, with Tc as the default.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    public enum SignEncoding
    {
        Tc = 0,
        Us = 1,
        Sm = 2
    }
}
