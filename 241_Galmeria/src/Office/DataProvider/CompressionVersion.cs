/*
 * Compression version levels, with None as zero and versions stepping by hundreds.
 */
namespace Galmeria.Office.DataProvider
{
    public enum CompressionVersion
    {
        None = 0,
        V100 = 100,
        V200 = 200,
        V300 = 300
    }
}
