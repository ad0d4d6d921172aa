namespace Syrora.MpHal.Ninjago.Protocol
{
    internal static class MediumStatusCodeConverter
    {
        /// <summary>
        /// Converts an integer to a MediumStatusCode enum value, validating that the status code is defined.
        /// </summary>
        /// <param name="statusCode">The integer status code to convert.</param>
        /// <returns>The corresponding MediumStatusCode enum value.</returns>
        /// <exception cref="NinjagoException">Thrown when the provided status code is not a valid MediumStatusCode enum value.</exception>
        internal static MediumStatusCode FromInt(int statusCode)
        {
            // IsDefined checks exact values, so a combination of flag values that is not itself
            // declared is rejected.
            if (Enum.IsDefined(typeof(MediumStatusCode), statusCode))
            {
                return (MediumStatusCode)statusCode;
            }

            // An unknown code is reported as a non-recoverable instrument sequence layer error.
            throw new NinjagoException(ErrorId.InstrumentSequenceLayerError, false, $"Invalid status code received. Status code = {statusCode}");
        }
    }
}
