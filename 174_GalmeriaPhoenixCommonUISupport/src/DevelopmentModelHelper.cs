/*
 * Turns DevelopmentModelConflictDetails into a user-facing conflict message for development-model
 * instruments. The message includes the instrument's and the supported versions or checksums where
 * relevant. The [br/] markers are kept in the text as written for the caller to display.
 * Non-development instruments and the None conflict type both yield an empty string.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public static class DevelopmentModelHelper
    {
        /// <summary>
        /// The details argument is dereferenced immediately, so it must not be null.
        /// </summary>
        public static string GetDevelopmentModelConflictInfo(DevelopmentModelConflictDetails details)
        {
            // For a non-development instrument the conflict type is never inspected, so even
            // Undefined returns empty here.
            if (!details.IsDevelopmentModel)
            {
                return string.Empty;
            }

            switch (details.ConflictType)
            {
                case DevelopmentModelConflictType.None:
                    return string.Empty;

                case DevelopmentModelConflictType.ReleasePackageVersion:
                    return "The instrument has an incompatible release package version (probably from a different IP release).[br/]" +
                           $"HI version: {details.InstrumentReleasePackageVersion}, supported version: {details.AvailableReleasePackageVersion}[br/][br/]" +
                           "It is not allowed to continue as it may crash or lead to unpredicted results.";

                case DevelopmentModelConflictType.ConfigurationPackageOrESPlatformVersion:
                    return "The instrument has incompatible checksum values.[br/]" +
                           $"HI checksums: {details.InstrumentConfigurationPackageChecksum} (CP), {details.InstrumentESPlatformChecksum} (ESP)[br/]" +
                           $"Supported checksums: {details.AvailableConfigurationPackageChecksum} (CP), {details.AvailableESPlatformChecksum} (ESP)[br/][br/]" +
                           "It is not allowed to continue as it may crash or lead to unpredicted results.";

                case DevelopmentModelConflictType.InstrumentBrandingNameMismatch:
                    return $"The instrument is not supported. At least one property of the instrument is wrong. [br/]" +
                           $"Please consult the log file for additional information[br/][br/]" +
                           "Note: If the log states that the instrument is branding restricted it is usually caused by reprogramming an instrument using NewPreconditioner[br/]" +
                           "NewPreconditioner is not able to reprogram all HIID entries. It will for instance not be able to re-program LED.BiColor or LED.None for the different brands.[br/][br/]" +
                           "It is not allowed to continue as it may crash or lead to unpredicted results.";

                // Undefined is treated as an uninitialised contract and throws, unlike None, which
                // means no conflict.
                case DevelopmentModelConflictType.Undefined:
                    throw new ArgumentException("The development model conflict type for the instrument is 'Undefined'. This is not an allowed value and most likely the DevelopmentModelConflictDetails contract has not been initialized correctly.");

                // Any enum value not listed yields an empty message rather than an error.
                default:
                    return string.Empty;
            }
        }
    }
}
