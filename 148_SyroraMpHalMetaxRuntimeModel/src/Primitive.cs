/*
 * Holds three integer settings and a sign encoding, with no behaviour of its own.
 */
namespace Syrora.MpHal.MetaxRuntimeModel;

public class Primitive
{
    public int Wl { get; set; }

    public int Iwl { get; set; }

    public int Ewl { get; set; }

    public SignEncoding Sign { get; set; }
}
