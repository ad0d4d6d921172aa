/*
 * Copies a measurement array one element at a time: a null array gives null, null entries stay
 * null, and each other entry becomes its own Copy().
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    public static class PrintDataHelper
    {
        public static SiiMeasurement[] CopySiiMeasurements(SiiMeasurement[] source)
        {
            if (source == null)
            {
                return null;
            }

            var copiedArray = new SiiMeasurement[source.Length];
            for (int measIndex = 0; measIndex < source.Length; ++measIndex)
            {
                // The null-conditional keeps a null slot as null in the copy instead of throwing.
                copiedArray[measIndex] = source[measIndex]?.Copy();
            }

            return copiedArray;
        }
    }
}
