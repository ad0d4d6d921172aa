namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// MfD service context used for branding different tools using the same service host.
    /// </summary>
    public class MfDServiceFeatureContext
    {
        /// <summary>
        /// With a private constructor the static fields are the only instances, so contexts compare
        /// by reference.
        /// </summary>
        private MfDServiceFeatureContext(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Gets the context name.
        /// </summary>
        /// <remarks>
        /// <para>When adding a new service context.
        /// <para>1. Add the MfDServiceFeatureContext to the static list below
        /// <para>2. Add a reference to the bransing configuration for the iFMService: Product\Hearingcare\Service\MfD.Service\Syrora.IfMService.FittingTool.exe.config
        /// <para>3. Update the ServiceContext enum in the branding configuration above.
        /// <para>4. Copy the application configuration to the Chs version: Product\Hearingcare\Service\MfD.Service\Syrora.IfMService.FittingTool.exe.config
        /// </remarks>
        public string Name { get; }

        /// <summary>
        /// CallerMemberName fills in the name of the field being initialized, so
        /// FittingInTheCharger gets the Name "FittingInTheCharger". Renaming a field changes its
        /// Name, and any configuration that matches on that name has to change with it.
        /// </summary>
        private static MfDServiceFeatureContext Create([CallerMemberName] string name = "") => new MfDServiceFeatureContext(name);

        /// <summary>
        /// Context for the Fitting in the charger feature.
        /// </summary>
        public static readonly MfDServiceFeatureContext FittingInTheCharger = Create();

        /// <summary>
        /// Context for the spoken notifications feature.
        /// </summary>
        public static readonly MfDServiceFeatureContext SpokenNotifications = Create();

        /// <summary>
        /// Context for the noise level meter feature.
        /// </summary>
        public static readonly MfDServiceFeatureContext NoiseLevelMeter = Create();

        /// <summary>
        /// Context for the read data logging feature.
        /// </summary>
        public static readonly MfDServiceFeatureContext ReadDataLogging = Create();

        /// <summary>
        /// Context for the Smart Speaker module feature.
        /// </summary>
        public static readonly MfDServiceFeatureContext SmartSpeakerModule = Create();

        /// <summary>
        /// Context for the Demoflex feature.
        /// </summary>
        public static readonly MfDServiceFeatureContext DemoFlex = Create();

        /// <summary>
        /// Context for the Sound environment.
        /// </summary>
        public static readonly MfDServiceFeatureContext SoundEnvironment = Create();
    }
}
