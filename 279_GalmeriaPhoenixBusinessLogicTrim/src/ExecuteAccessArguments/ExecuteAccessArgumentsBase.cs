using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.ExecuteAccessArguments
{
    internal abstract class ExecuteAccessArgumentsBase : ILoggable
    {
        /// <summary>
        /// These three values are built lazily and in a chain: RestrictionArguments reads
        /// TrimmerDefinition, which reads Locator, which calls the abstract CreateLocator.
        /// Deferring them lets a derived constructor set its own fields before CreateLocator first
        /// runs.
        /// </summary>
        private readonly Lazy<RestrictionArguments> restrictionArguments;
        private readonly Lazy<TrimmerDefinition> trimmerDefinition;
        private readonly Lazy<TrimmerLocator> locator;

        protected readonly TrimmerParameter parameter;
        protected readonly IConfigurationFacade config;
        protected readonly SystemProdRegs systemProdReg;
        /// <summary>
        /// This is a copy taken at construction, while systemProdReg is the live configuration
        /// passed in. The copy keeps the values as they were before any change, so an earlier
        /// trimmer value can be recovered.
        /// </summary>
        protected readonly SystemProdRegs originalProdRegs;

        protected readonly ITrimmerUtilities utilities;

        protected abstract TrimmerLocator CreateLocator();
    
        /// <summary>
        /// Logeer er op dit object
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Creeer de  restriction argumenten
        /// </summary>
        /// <returns>De restrictie argumenten</returns>
        private RestrictionArguments CreateRestrictionArguments()
        {
            return new RestrictionArguments
            {
                QueryVariabilityModel = utilities.VariabilityModel, 
                QueryHipcModel = utilities.HipcModel, 
                HIKey = TrimmerDefinition.HiKey,
                ProgramCount = GetProgramCount(TrimmerDefinition),
                ProdRegs = systemProdReg,
                InstrumentSelection = TrimmerDefinition.InstrumentSelectionData,
                Locator = Locator,
                PossibleValues = TrimmerDefinition.StringConfig?.PossibleValues,
                NonShadowCalculatedSides = TrimmerDefinition.NonShadowCalculatedSides,
            };
        }

        /// <summary>
        /// Verkrijg het aantal programma's
        /// </summary>
        /// <param name="trimmerDefinition">De trimmer definitie</param>
        /// <returns>Het aantal programma's</returns>
        private static int GetProgramCount(TrimmerDefinition trimmerDefinition)
        {
            // The program count is taken from the first instrument in the selection only. First
            // throws if the selection has no instrument.
            return trimmerDefinition.InstrumentSelectionData.AsEnumerable().First().Programs.ProgramSetups.Length;
        }

        /// <summary>
        /// Maakt een nieuwe ExecuteAccessArgumentsBase instantie
        /// </summary>
        /// <param name="config">De configuratie-instantie</param>
        /// <param name="parameter">De trimmer-parameter</param>
        /// <param name="logging">De logging-instantie</param>
        /// <param name="utilities">The trimmer engine utilities</param>
        protected ExecuteAccessArgumentsBase(IConfigurationFacade config, TrimmerParameter parameter, ILogging logging, ITrimmerUtilities utilities)
        {
            this.parameter = parameter;
            this.config = config;
            this.systemProdReg = parameter.HISystemConfiguration;
            this.originalProdRegs = parameter.HISystemConfiguration.Copy();
            this.Logging = logging;
            this.utilities = utilities;

            // CreateLocator is virtual, so it must not run here. In this constructor the derived
            // class has not assigned its fields yet.
            locator = new Lazy<TrimmerLocator>(CreateLocator);

            trimmerDefinition = new Lazy<TrimmerDefinition>(() =>
            {
                return Config.GetTrimmerDefinition(Locator);
            });
            
            restrictionArguments = new Lazy<RestrictionArguments>(CreateRestrictionArguments);
        }

        /// <summary>
        /// De configuratie-instantie in alleen-lezen modus om te gebruiken in queries
        /// </summary>
        public IConfigurationFacade Config => config;

        /// <summary>
        /// Krijgt de locator voor het uit te voeren trimmer
        /// </summary>
        public TrimmerLocator Locator => locator.Value;

        /// <summary>
        /// Trimmer definition.
        /// </summary>
        public TrimmerDefinition TrimmerDefinition => trimmerDefinition.Value;

        /// <summary>
        /// Krijgt de restraint argumenten
        /// </summary>
        public RestrictionArguments RestrictionArguments => restrictionArguments.Value;

        /// <summary>
        /// Verkrijg de gerelateerde trimmers voor het systeemconfiguratieobject van deze klasse
        /// </summary>
        /// <param name="changedProdRegs">De gewijzigde prod regs</param>
        /// <param name="locatorOverride">De optionele locator om uw zoekopdracht naar gerelateerde trimmers als ander te stellen</param>
        /// <returns>De gerelateerde trimmers</returns>
        public IEnumerable<TrimmerLocator> GetRelatedTrimmers(ProdRegsValue[] changedProdRegs, TrimmerLocator locatorOverride = null)
        {
            // A register counts as changed when its unit, name and program id match an entry in
            // changedProdRegs. Side and scope are not compared, so a change on one side also
            // matches the same register on the other side.
            var updatedProdRegsLocators = systemProdReg.ProdRegs().Where(x =>
                changedProdRegs.Any(y =>
                    y.Locator.Unit == x.Locator.Unit &&
                    y.Name == x.Name &&
                    y.Locator.ProgramId == x.Locator.ProgramId)).Select(item => item.Locator).ToArray();

            // locatorOverride lets the search start from another trimmer while reusing this
            // trimmer's definition and restriction arguments.
            return config.GetRelatedTrimmers(locatorOverride ?? Locator, TrimmerDefinition, updatedProdRegsLocators,
                RestrictionArguments);
        }
    }
}
