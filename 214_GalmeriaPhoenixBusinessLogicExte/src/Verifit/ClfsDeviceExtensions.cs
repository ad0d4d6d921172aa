/*
 * Extension methods that turn device-manager values into business-logic types. A measurement mode
 * becomes a measurement method, and an array of auto-fit REM features is copied one element at a
 * time into print REM features.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    #region Extensions Methods

    static class ClfsDeviceExtensions
    {
        public static MeasurementMethod ToMeasurementMethod(
            this Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.MeasurementMode mode)
        {
            // RECD mode maps to RealEar and the test box to TestBox; every other mode is on the ear.
            return (mode == Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.MeasurementMode.RECD)
                ? MeasurementMethod.RealEar
                : mode == Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.MeasurementMode.TestBox ? MeasurementMethod.TestBox : MeasurementMethod.OnEar;
        }

        public static PrintRemFeature[] ToPrintRemFeature(this AutoFitRemFeature[] input)
        {
            // The result has the same length and order as the input, and each element is a new
            // PrintRemFeature that holds the same Name and Value. An empty input gives an empty
            // array, and calling the method on a null array throws when Length is read.
            var printRemFeatures = new PrintRemFeature[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                printRemFeatures[i] = new PrintRemFeature
                {
                    Name = input[i].Name,
                    Value = input[i].Value
                };
            }
            return printRemFeatures;
        }
    }

    #endregion //Extensions
}
