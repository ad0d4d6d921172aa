/*
 * Picks a medium controller factory from a medium name, choosing among optional lazily created
 * factories passed to the constructor. Only the chosen Lazy is evaluated, so factories that are
 * never picked are never built. A null, empty or unrecognised name falls back to the Windows
 * factory, and a factory that was not supplied makes Resolve return null.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common
{
    public class MediumControllerFactoryResolver : IMediumControllerFactoryResolver
    {
        private readonly Lazy<IReleasableMediumControllerFactory> windowsMediumControllerFactory;
        private readonly Lazy<IMediumControllerFactory> androidMediumControllerFactory;
        private readonly Lazy<IMediumControllerFactory> androidEmulatedMediumControllerFactory;
        private readonly Lazy<IMediumControllerFactory> iOSMediumControllerFactory;
        private readonly Lazy<IMediumControllerFactory> iOSEmulatedMediumControllerFactory;

        /// <summary>
        /// Each factory defaults to null, so a host can register only the platforms it supports.
        /// </summary>
        public MediumControllerFactoryResolver(
            Lazy<IReleasableMediumControllerFactory> windowsMediumControllerFactory = null,
            Lazy<IMediumControllerFactory> androidMediumControllerFactory = null,
            Lazy<IMediumControllerFactory> androidEmulatedMediumControllerFactory = null,
            Lazy<IMediumControllerFactory> iOSMediumControllerFactory = null,
            Lazy<IMediumControllerFactory> iOSEmulatedMediumControllerFactory = null)
        {
            this.windowsMediumControllerFactory = windowsMediumControllerFactory;
            this.androidMediumControllerFactory = androidMediumControllerFactory;
            this.androidEmulatedMediumControllerFactory = androidEmulatedMediumControllerFactory;
            this.iOSMediumControllerFactory = iOSMediumControllerFactory;
            this.iOSEmulatedMediumControllerFactory = iOSEmulatedMediumControllerFactory;
        }

        /// <summary>
        /// Matching is case-insensitive exact equality, so upper-casing the name first does not
        /// change the result: "android" becomes "ANDROID", equals "Android" ignoring case, and
        /// gives the Android factory, while "AndroidBle" matches nothing and gives the Windows
        /// factory.
        /// </summary>
        public IMediumControllerFactory Resolve(string mediumName)
        {
            if (string.IsNullOrEmpty(mediumName))
            {
                // No name at all selects the Windows factory, the same as an unknown name.
                return this.windowsMediumControllerFactory?.Value;
            }

            mediumName = mediumName.ToUpperInvariant();
            System.StringComparison comparsion = StringComparison.InvariantCultureIgnoreCase;

            if ("iOSBleEmulator".Equals(mediumName, comparsion))
              {
                return this.iOSEmulatedMediumControllerFactory?.Value;
            }

            else if ("iOS".Equals(mediumName, comparsion))
            {
                return this.iOSMediumControllerFactory?.Value;
            }

            else if ("AndroidBleEmulator".Equals(mediumName, comparsion))
            {
                return this.androidEmulatedMediumControllerFactory?.Value;
            }

            else if ("Android".Equals(mediumName, comparsion))
            {
                return this.androidMediumControllerFactory?.Value;
            }

            else
            {
                // Any other name, for example "Linux", also falls back to the Windows factory.
                return this.windowsMediumControllerFactory?.Value;
            }
        }
    }
}
