namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    #region Extensions Methods

    static class ClfsDeviceExtensions
    {
        public static MeasurementMethod ToMeasurementMethod(
            this Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.MeasurementMode mode)
        {
            // Only RECD mode maps to RealEar; every other mode falls back to HIFit.
            return (mode == Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.MeasurementMode.RECD)
                ? MeasurementMethod.RealEar
                : MeasurementMethod.HIFit;
        }

        public static PrintRemFeature[] ToPrintRemFeature(this AutoFitRemFeature[] input)
        {
            // A null input array throws; an empty one gives an empty result.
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
