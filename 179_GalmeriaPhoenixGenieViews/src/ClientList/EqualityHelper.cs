using System.Diagnostics.CodeAnalysis;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
    /// <summary>
    /// Null-aware reference comparison for class types.
    /// </summary>
    static class EqualityHelper
    {
        internal static bool AreEqual<T>(T a, T b) where T : class
        {
            // This one is necessary to short circuit the comparison when dealing with the code path where uninitialized values are being tested
            // to see if they are equivalent.  In these cases, a null value is bad.  It will cause the default to assume non-equivalence.
            if (a == b)
            {
                return true;
            }

            // If one value is null and the other not..... I suppose we have a non-match
            if (a == null && b != null || b == null && a != null)
            {
                return false;
            }

            // Both values are non-null here, so the Equals call cannot dereference null.
            return a == null || a.Equals(b);
        }
    }
}
