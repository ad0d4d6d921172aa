/*
 * Groups uint identifiers into named private sets and exposes Prirarex plus three unions built
 * from them. Static initializers run in textual order, so the private arrays must stay declared
 * above the unions. Otherwise Concat would receive null and type initialization would throw.
 */
using System.Collections.Generic;
using System.Linq;

namespace Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument.Infrastructure.Model;

internal static class BrandsForFormatting
{
    private static IReadOnlyCollection<uint> Belmerex { get; } = new uint[]
    {
        2700,
        5114,
        5278
    };
        
    private static IReadOnlyCollection<uint> BelmerexOem { get; } = new uint[]
    {
        2701,
        2703,
        3931,
        4306,
        4786
    };
        
    private static IReadOnlyCollection<uint> Kind { get; } = new uint[]
    {
        2702
    };
        
    private static IReadOnlyCollection<uint> Belverio { get; } = new uint[]
    {
        3580
    };
        
    private static IReadOnlyCollection<uint> Sonic { get; } = new uint[]
    {
        3581
    };

    public static IReadOnlyCollection<uint> Prirarex { get; } = new uint[]
    {
        4964
    };

    public static IReadOnlyCollection<uint> BelmerexBelmerexOemKind { get; } = Belmerex.Concat(BelmerexOem).Concat(Kind).ToList();

    public static IReadOnlyCollection<uint> BelverioSonic { get; } = Belverio.Concat(Sonic).ToList();

    /// <summary>
    /// Concat keeps duplicates, so a number placed in two groups would appear twice in All. ToList
    /// materializes each union once, at type initialization.
    /// </summary>
    public static IReadOnlyCollection<uint> All { get; } = BelmerexBelmerexOemKind.Concat(BelverioSonic).Concat(Prirarex).ToList();
        
}
