/*
 * Compares real-ear data for the left and right sides field by field, with null tolerance. At
 * every level two nulls are equal and a single null is unequal. Measured and predicted curves are
 * finally compared through the Equals of their Data.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public static class RealEarDataEqualityExtensions
    {
        /// <summary>
        /// Both Sideable arguments must be non-null, because their Left and Right are read
        /// directly.
        /// </summary>
        public static bool AreEqual(this Sideable<ClientREUGData> currentState, Sideable<ClientREUGData> otherState)
        {
            var result = AreEqual(currentState.Left, otherState.Left) && AreEqual(currentState.Right, otherState.Right);
            return result;
        }

        internal static bool AreEqual(ClientREUGData current, ClientREUGData other)
        {
            if (current == null && other == null)
            {
                return true;
            }

            if (current == null || other == null)
            {
                return false;
            }

            // The measured and predicted curves, then the measurement setup and data origin, must
            // all match.
            var result = AreEqual(current.Measured, other.Measured) && AreEqual(current.Predicted, other.Predicted) &&
                         current.MeasurementSetup == other.MeasurementSetup &&
                         current.SelectedDataOrigin == other.SelectedDataOrigin;
            return result;
        }

        public static bool AreEqual(this REUGData current, REUGData other)
        {
            var result = RemDataEqual(current, other);
            return result;
        }

        /// <summary>
        /// A null currentState counts as having null sides, whereas otherState must be non-null.
        /// </summary>
        public static bool AreEqual(this Sideable<ClientRECDData> currentState, Sideable<ClientRECDData> otherState)
        {
            var result = AreEqual(currentState?.Left, otherState.Left) &&
                         AreEqual(currentState?.Right, otherState.Right);
            return result;
        }

        internal static bool AreEqual(ClientRECDData current, ClientRECDData other)
        {
            if (current == null && other == null)
            {
                return true;
            }

            if (current == null || other == null)
            {
                return false;
            }

            var result = AreEqual(current.Measured, other.Measured) && AreEqual(current.Predicted, other.Predicted) &&
                         current.MeasurementSetup == other.MeasurementSetup &&
                         current.SelectedDataOrigin == other.SelectedDataOrigin;
            return result;
        }

        private static bool AreEqual(RECDData current, RECDData other)
        {
            var result = RemDataEqual(current, other);
            return result;
        }

        /// <summary>
        /// When both Data are null the result is true, without any other member being compared.
        /// When only other.Data is null, the result is decided by current.Data.Equals.
        /// </summary>
        private static bool RemDataEqual(REMData current, REMData other)
        {
            if (current == null && other == null)
            {
                return true;
            }

            if (current == null || other == null)
            {
                return false;
            }

            if (current.Data == null && other.Data == null)
            {
                return true;
            }

            if (current.Data == null)
            {
                return false;
            }

            var result = current.Data.Equals(other.Data);
            return result;
        }
    }
}
