using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpConfig.VariabilityModel;
/// <summary>
/// Provides extension methods for creating cartesian products of sequences.
/// </summary>
internal static class CartesianExtension
{
    /// <summary>
    /// Computes the cartesian product of multiple sequences.
    /// </summary>
    /// <typeparam name="T">The type of the sequences' elements.</typeparam>
    /// <param name="sequences">An enumerable of sequences to compute the cartesian product for.</param>
    /// <returns>An enumerable of sequences representing the cartesian product.</returns>
    /// <code> Found in the document 
    /// https://learn.microsoft.com/en-us/dotnet/csharp/programming-guide/concepts/linq/how-to-compute-the-cartesian-product using methods
    /// </code>
    [return: NotNull]
    public static IEnumerable<IEnumerable<T>> CartesianProduct<T>(this IEnumerable<IEnumerable<T>> sequences)
    {
        // Seeding with one empty sequence makes the product of zero sequences a single empty
        // combination; any empty input sequence yields no combinations.
        IEnumerable<IEnumerable<T>> emptyProduct = new[] { Enumerable.Empty<T>() };
        // Each step pairs every partial combination with every item of the next sequence, so two
        // sequences of 2 and 3 items give 6 combinations.
        return sequences.Aggregate(
            emptyProduct,
            (accumulator, sequence) =>
                from accseq in accumulator
                from item in sequence
                select accseq.Concat([item]));
    }
}
