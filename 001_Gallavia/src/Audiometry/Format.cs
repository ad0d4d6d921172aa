/*
 * single(n) returns a one-decimal placeholder, e.g. single(1) gives "{1:0.0}".
 */
namespace Gallavia.Audiometry
{
    public sealed class Format
    {
        public static string single(int position) { return string.Format("{{{0}:0.0}}", position); }
    }
}
