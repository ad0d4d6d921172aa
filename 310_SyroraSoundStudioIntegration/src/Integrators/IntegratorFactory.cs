using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Integration.Integrators
{
    /// <summary>
    /// A factory class used to create integrator instances.
    /// </summary>
    [Component(Lifecycle.Singleton, Ownership.Internal)]
    internal class IntegratorFactory
    {
        /// <summary>
        /// This factory is a singleton, and each delegate below returns a new transient integrator
        /// on every call.
        /// </summary>
        private static readonly Logger<IntegratorFactory> Logger = new NLogLogger<IntegratorFactory>();

        private readonly GenieGenesisIntegrator.Factory genieGenesisIntegratorFactory;
        private readonly GeniePhoenixIntegrator.Factory geniePhoenixIntegratorFactory;
        private readonly OasisPhoenixIntegrator.Factory oasisPhoenixIntegratorFactory;
        private readonly OasisSapphireIntegrator.Factory oasisSapphireIntegratorFactory;
        private readonly ExpressFitSapphireIntegrator.Factory expressFitSapphireIntegratorFactory;
        private readonly ExpressFitPhoenixIntegrator.Factory expressFitPhoenixIntegratorFactory;

        /// <summary>
        /// Each mode resolves through a generated delegate, so the factory never needs to know an
        /// integrator's constructor arguments.
        /// </summary>
        private readonly GenieOemIntegrator.Factory genieOemIntegratorFactory;
        private readonly GeniePhoenixOemIntegrator.Factory geniePhoenixOemIntegratorFactory;
        private readonly OasisPlIntegrator.Factory oasisPlIntegratorFactory;

        private readonly GenericIntegrator.Factory genericIntegratorFactory;

        private readonly EvrovexAffinityIntegrator.Factory evrovexAffinityIntegratorFactory;
        private readonly EvrovexCallistoIntegrator.Factory evrovexCallistoIntegratorFactory;
        private readonly EvrovexDiagnosticIntegrator.Factory evrovexDiagnosticIntegratorFactory;

        private readonly DummyIntegrator.Factory dummyIntegratorFactory;

        private readonly GenieMedicalPhoenixIntegrator.Factory genieMedicalPhoenixIntegratorFactory;
        private readonly LanmeRixPhoenixIntegrator.Factory lanmeRixPhoenixIntegratorFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="IntegratorFactory"/> class.
        /// </summary>
        /// <param name="genieGenesisIntegratorFactory">The genie genesis integrator factory.</param>
        /// <param name="geniePhoenixIntegratorFactory">The genie phoenix integrator factory.</param>
        /// <param name="oasisPhoenixIntegratorFactory">The oasis phoenix integrator factory.</param>
        /// <param name="oasisSapphireIntegratorFactory">The oasis sapphire integrator factory.</param>
        /// <param name="expressFitSapphireIntegratorFactory">The express fit sapphire integrator factory.</param>
        /// <param name="expressFitPhoenixIntegratorFactory">The express fit phoenix integrator factory.</param>
        /// <param name="genieOemIntegratorFactory">The genie oem integrator factory.</param>
        /// <param name="geniePhoenixOemIntegratorFactory">The genie phoenix oem integrator factory.</param>
        /// <param name="oasisPlIntegratorFactory">The oasis pl integrator factory.</param>
        /// <param name="genericIntegratorFactory">The generic integrator factory.</param>
        /// <param name="evrovexAffinityIntegratorFactory">The evrovex affinity integrator factory.</param>
        /// <param name="evrovexCallistoIntegratorFactory">The evrovex callisto integrator factory.</param>
        /// <param name="evrovexDiagnosticIntegratorFactory">The evrovex diagnostic integrator factory.</param>
        /// <param name="dummyIntegratorFactory">The dummy integrator factory.</param>
        /// <param name="genieMedicalPhoenixIntegratorFactory">The genie medical phoenix integrator factory.</param>
        /// <param name="lanmeRixPhoenixIntegratorFactory">The lanmerix phoenix integrator factory.</param>
        public IntegratorFactory(
            GenieGenesisIntegrator.Factory genieGenesisIntegratorFactory,
            GeniePhoenixIntegrator.Factory geniePhoenixIntegratorFactory,
            OasisPhoenixIntegrator.Factory oasisPhoenixIntegratorFactory,
            OasisSapphireIntegrator.Factory oasisSapphireIntegratorFactory,
            ExpressFitSapphireIntegrator.Factory expressFitSapphireIntegratorFactory,
            ExpressFitPhoenixIntegrator.Factory expressFitPhoenixIntegratorFactory,
            GenieOemIntegrator.Factory genieOemIntegratorFactory,
            GeniePhoenixOemIntegrator.Factory geniePhoenixOemIntegratorFactory,
            OasisPlIntegrator.Factory oasisPlIntegratorFactory,
            GenericIntegrator.Factory genericIntegratorFactory,
            EvrovexAffinityIntegrator.Factory evrovexAffinityIntegratorFactory,
            EvrovexCallistoIntegrator.Factory evrovexCallistoIntegratorFactory,
            EvrovexDiagnosticIntegrator.Factory evrovexDiagnosticIntegratorFactory,
            DummyIntegrator.Factory dummyIntegratorFactory,
            GenieMedicalPhoenixIntegrator.Factory genieMedicalPhoenixIntegratorFactory,
            LanmeRixPhoenixIntegrator.Factory lanmeRixPhoenixIntegratorFactory)
        {
            this.genieGenesisIntegratorFactory = genieGenesisIntegratorFactory;
            this.geniePhoenixIntegratorFactory = geniePhoenixIntegratorFactory;
            this.oasisPhoenixIntegratorFactory = oasisPhoenixIntegratorFactory;
            this.oasisSapphireIntegratorFactory = oasisSapphireIntegratorFactory;
            this.expressFitSapphireIntegratorFactory = expressFitSapphireIntegratorFactory;
            this.expressFitPhoenixIntegratorFactory = expressFitPhoenixIntegratorFactory;
            this.genieOemIntegratorFactory = genieOemIntegratorFactory;
            this.geniePhoenixOemIntegratorFactory = geniePhoenixOemIntegratorFactory;
            this.oasisPlIntegratorFactory = oasisPlIntegratorFactory;
            this.genericIntegratorFactory = genericIntegratorFactory;
            this.evrovexAffinityIntegratorFactory = evrovexAffinityIntegratorFactory;
            this.evrovexCallistoIntegratorFactory = evrovexCallistoIntegratorFactory;
            this.evrovexDiagnosticIntegratorFactory = evrovexDiagnosticIntegratorFactory;
            this.dummyIntegratorFactory = dummyIntegratorFactory;
            this.genieMedicalPhoenixIntegratorFactory = genieMedicalPhoenixIntegratorFactory;
            this.lanmeRixPhoenixIntegratorFactory = lanmeRixPhoenixIntegratorFactory;
        }

        /// <summary>
        /// Creates the integrator instance identified by the specified named.
        /// </summary>
        /// <param name="integrationMode">The integration mode name of the integrator instance to create.</param>
        /// <returns>An instance of a class inheriting the <see cref="BaseIntegrator"/>.</returns>
        public BaseIntegrator CreateIntegrator(string integrationMode)
        {
            Logger.Debug(nameof(this.CreateIntegrator), $"{nameof(integrationMode)}: '{integrationMode}'");

            // Null becomes empty, so it reaches the default branch and returns the dummy.
            integrationMode = integrationMode == null ? string.Empty : integrationMode;

            // Matching trims surrounding spaces and ignores case, so " GenieGenesis " selects the
            // Genie Genesis integrator. ToLower uses the current culture.
            switch (integrationMode.Trim().ToLower())
            {
                case "geniegenesis":
                    return this.genieGenesisIntegratorFactory();
                case "geniephoenix":
                    return this.geniePhoenixIntegratorFactory();
                case "oasisphoenix":
                    return this.oasisPhoenixIntegratorFactory();
                case "oasissapphire":
                    return this.oasisSapphireIntegratorFactory();
                case "expressfitsapphire":
                    return this.expressFitSapphireIntegratorFactory();
                case "expressfitphoenix":
                    return this.expressFitPhoenixIntegratorFactory();
                // The "affinity" mode name returns the dummy, not the Affinity integrator, which
                // this factory never creates.
                case "affinity":
                    return this.dummyIntegratorFactory();
                case "genieoem":
                    return this.genieOemIntegratorFactory();
                case "geniephoenixoem":
                    return this.geniePhoenixOemIntegratorFactory();
                case "oasispl":
                    return this.oasisPlIntegratorFactory();
                case "generic":
                    return this.genericIntegratorFactory();
                // The mode strings are not derived from the class names, so "iaaffinity_equinox"
                // maps to the Evrovex Affinity integrator.
                case "iaaffinity_equinox":
                    return this.evrovexAffinityIntegratorFactory();
                case "iacallisto":
                    return this.evrovexCallistoIntegratorFactory();
                case "iadiagnostics":
                    return this.evrovexDiagnosticIntegratorFactory();
                // This mode string contains "bahs", which does not appear in the class name.
                case "geniemedicalbahsphoenix":
                    return this.genieMedicalPhoenixIntegratorFactory();
                case "lanmerixphoenix":
                    return this.lanmeRixPhoenixIntegratorFactory();
                // Any unknown mode, including an empty one, quietly falls back to the dummy and
                // never throws.
                default:
                    return this.dummyIntegratorFactory();
            }
        }
    }
}
