/*
 * Compares two SessionData objects while ignoring their TemporaryData and IsSaved flag. It clears
 * those members on both objects, calls SessionDataComparison.AreSessionsEqual, and then restores
 * the saved values. Two nulls are equal and exactly one null is unequal.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Comparison
{
    public static class SessionDataProjectionComparison
    {
        public static bool AreSessionDataWithoutPersistableDataEqual(SessionData x, SessionData y)
        {
            if (x == null)
            {
                return y == null;
            }
            if (y == null)
            {
                return false;
            }
            var expectedTemporaryData = x.TemporaryData;
            var actualTemporaryData = y.TemporaryData;
            bool expectedIsSaved = x.IsSaved;
            bool actualIsSaved = y.IsSaved;

            // Both sides are set to the same values (null and false) so these members cannot cause
            // a mismatch. Both objects are changed while the comparison runs.
            x.TemporaryData = null;
            y.TemporaryData = null;
            x.IsSaved = false;
            y.IsSaved = false;

            bool result = SessionDataComparison.AreSessionsEqual(x, y);
            
            x.TemporaryData = expectedTemporaryData;
            y.TemporaryData = actualTemporaryData;
            x.IsSaved = expectedIsSaved;
            y.IsSaved = actualIsSaved;

            return result;
        }
    }
}
