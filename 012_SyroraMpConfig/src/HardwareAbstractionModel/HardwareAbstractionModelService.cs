namespace Syrora.MpConfig.HardwareAbstractionModel
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Xml.Linq;

    using Syrora.MpConfig.Composition;
    using Syrora.MpConfig.Core;
    using Syrora.MpConfig.Extensions;

    using Microsoft.Extensions.Logging;

    /// <summary>
    /// HardwareConfigurationService
    /// </summary>
    [SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Swallowed exception used in tests")]
    [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Ca1303 Cannot fix yet. Should be changed to log")]
    [Export(typeof(IQueryHardwareAbstractionModel), IsSingleton = false)]
    public class HardwareAbstractionModelService : IQueryHardwareAbstractionModel
    {
        private readonly ILoggerFactory? loggerFactory;
        private ILogger? logger;
        private readonly DocumentRetrieval documentRetrieval;
        private readonly HipcResolver hipcResolver;
        private readonly HiidResolver hiidResolver;
        private readonly UtlServiceContractsResolver contractsResolver;
        private readonly BrandingRestrictions brandingRestrictions;
        private readonly HipcToHiidConversion hipcToHiidConversion;
        private readonly HiidToHipcConversion hiidToHipcConversion;
        private readonly DevelopmentModelDetailsResolver developmentModelDetailsResolver;

        /// <summary>
        /// Minimum keys every hiidProperties-based query needs before GenericModel and
        /// ReleasePackageVersion can be resolved. Validation only checks that the keys are present,
        /// not their values.
        /// </summary>
        private static readonly string[] ExpectedProperties = new[]
            {
                "HIID.EIMGenericModelKey.GenericModel",
                "HIID.PlatformVersionInfo.ReleasePackageVersion"
            };

        private const string HardwarePlatformKey = "HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration";
        private const string StyleKey = "HIID.EIMProductModelKey.Style";

        /// <summary>
        /// Creates the logger on first use and keeps it. It stays null when no factory was
        /// injected, so every log call uses ?. and logging is always optional.
        /// </summary>
        private ILogger? Logger => this.logger ??= this.loggerFactory?.CreateLogger<HardwareAbstractionModelService>();
        /// <summary>
        /// Built per instance from the static list. Union drops duplicates and keeps order, so this
        /// is GenericModel, ReleasePackageVersion, then HardwarePlatformConfiguration. Methods that
        /// resolve a hardware platform must validate against this list rather than
        /// ExpectedProperties.
        /// </summary>
        private readonly String[] ExpectedPropertiesWithHardwarePlatformConfiguration =
                ExpectedProperties
                    .Union(new[]
                    {
                        HardwarePlatformKey
                    })
                    .ToArray();

        /// <summary>
        /// The logger factory is optional. Every other dependency is required and is stored as
        /// given.
        /// </summary>
        [ImportingConstructor]
        public HardwareAbstractionModelService(
            DocumentRetrieval documentRetrieval,
            [Instance(IsOptional = true)] ILoggerFactory? loggerFactory,
            HipcResolver hipcResolve,
            HiidResolver hiidResolve,
            UtlServiceContractsResolver contractsResolver,
            BrandingRestrictions brandingRestrictions,
            HipcToHiidConversion hipcToHiidConversion,
            HiidToHipcConversion hiidToHipcConversion,
            DevelopmentModelDetailsResolver developmentModelDetailsResolver)
        {
            this.loggerFactory = loggerFactory;
            this.documentRetrieval = documentRetrieval;
            this.hipcResolver = hipcResolve;
            this.hiidResolver = hiidResolve;
            this.contractsResolver = contractsResolver;
            this.brandingRestrictions = brandingRestrictions;
            this.hipcToHiidConversion = hipcToHiidConversion;
            this.hiidToHipcConversion = hiidToHipcConversion;
            this.developmentModelDetailsResolver = developmentModelDetailsResolver;
        }

        /// <summary>
        /// Gets the action interface as XML.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the interface for and will
        /// fully define a device configuration.</param>
        /// <returns>The value of the IAction interface defined as an <see cref="XElement"/> tree.</returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Cannot fix this error without changing the interface. To do")]
        public XElement GetActionsInterface(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetActionsInterface) + PerfLoggingConstants.HiidPropertiesArgument);
            // Validation runs before any resolution so that missing keys or a branding mismatch
            // are reported as an ArgumentException, not as a failure inside a resolver.
            this.ValidateHiidProperties(hiidProperties, ExpectedProperties);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);

            return this.documentRetrieval.RetrieveActionsInterface(genericModel, releasePackageVersion);
        }

        /// <summary>
        /// Gets the action bindings for the configuration as an XML document.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the effects for and will
        /// fully define a device configuration.</param>        /// <returns>An <see cref="XElement"/> tree representing the action bindings.</returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Cannot fix this error without changing the interface. To do")]
        public XElement GetActionsBindings(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetActionsBindings) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedPropertiesWithHardwarePlatformConfiguration);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            var hardwarePlatform = this.hiidResolver.ResolveHardwarePlatform(hiidProperties);

            // The platform target is always resolved for the Runtime application type here. Only
            // GetCoreDumpMemoryMapByApplicationType lets the caller choose.
            var esPlatformTarget = this.hiidResolver.ResolveEsPlatformTarget(
                genericModel,
                releasePackageVersion,
                hardwarePlatform,
                ApplicationType.Runtime);

            return this.documentRetrieval.RetrieveActionsBindings(
                genericModel,
                releasePackageVersion,
                esPlatformTarget);
        }

        /// <summary>
        /// Gets the method helpers for the action layer.
        /// </summary>
        /// <param name="hiidProperties">
        /// <see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/>
        /// <see cref="Object"/> pairs. These identifies the configuration to retrieve the IActionHelpers for and will
        /// fully define a device configuration.</param>
        /// <returns>An array of <see cref="XElement"/>'s representing the <see cref="ActionHelpers"/>.</returns>
        [SuppressMessage(
            "Design",
            "CA1031:Do not catch general exception types",
            Justification = "To do")]
        public XElement[] GetActionsHelpers(
            IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetActionsHelpers) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedPropertiesWithHardwarePlatformConfiguration);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            var hardwarePlatform = this.hiidResolver.ResolveHardwarePlatform(hiidProperties);

            var esPlatformTarget = this.hiidResolver.ResolveEsPlatformTarget(
                genericModel,
                releasePackageVersion,
                hardwarePlatform,
                ApplicationType.Runtime);

            return this.documentRetrieval.RetrieveActionsHelpers(
                genericModel,
                releasePackageVersion,
                esPlatformTarget);
        }

        /// <summary>
        /// Gets the workflow defined for the specified action, as an XML document.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the interface for and will
        /// fully define a device configuration.</param>
        /// <param name="actionName">The name of the action.</param>
        /// <returns>An <see cref="XElement"/> tree representing the workflow defined for the specified action.</returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Cannot fix this error without changing the interface. To do")]
        public XElement GetActionWorkflow(
            IReadOnlyDictionary<string, object> hiidProperties,
            string actionName)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetActionWorkflow) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedPropertiesWithHardwarePlatformConfiguration);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            var hardwarePlatform = this.hiidResolver.ResolveHardwarePlatform(hiidProperties);

            var esPlatformTarget = this.hiidResolver.ResolveEsPlatformTarget(
                genericModel,
                releasePackageVersion,
                hardwarePlatform,
                ApplicationType.Runtime);

            return documentRetrieval.RetrieveActionWorkflow(
                genericModel,
                releasePackageVersion,
                esPlatformTarget,
                actionName);
        }

        /// <summary>
        /// Gets the effect interface as XML.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the interface for and will
        /// fully define a device configuration.</param>
        /// <returns>An <see cref="XElement"/> tree representing the effects interface.</returns>
        public XElement GetEffectsInterface(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetEffectsInterface) + PerfLoggingConstants.HiidPropertiesArgument);

            this.ValidateHiidProperties(hiidProperties, ExpectedProperties);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);

            return this.documentRetrieval.RetrieveEffectsInterface(genericModel, releasePackageVersion);
        }

        /// <summary>
        /// Gets the effect interface transformations as XML.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the effect interface transformations for and will
        /// fully define a device configuration.</param>
        /// <returns>An <see cref="XElement"/> tree representing the effects interface.</returns>
        public XElement GetEffectsTransformations(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetEffectsTransformations) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedPropertiesWithHardwarePlatformConfiguration);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            var hardwarePlatform = this.hiidResolver.ResolveHardwarePlatform(hiidProperties);

            var esPlatformTarget = this.hiidResolver.ResolveEsPlatformTarget(
                genericModel,
                releasePackageVersion,
                hardwarePlatform,
                ApplicationType.Runtime);

            return this.documentRetrieval.RetrieveEffectsTransformations(
                genericModel,
                releasePackageVersion,
                esPlatformTarget);
        }

        /// <summary>
        /// Gets the effects data flows for the current configuration as an array of <see cref="XElement" />. The data
        /// flows at the effect level is usually used by the core processors (dataflow domains).
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the effects data flows for and will
        /// fully define a device configuration.</param>
        /// <returns>An <see cref="XElement"/> array representing the effects data flows.</returns>
        [SuppressMessage(
            "Design",
            "CA1031:Do not catch general exception types",
            Justification = "Cannot fix this error without changing the interface. To do")]
        public XElement[] GetEffectsDataflows(
            IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetEffectsDataflows) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedPropertiesWithHardwarePlatformConfiguration);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            var hardwarePlatform = this.hiidResolver.ResolveHardwarePlatform(hiidProperties);

            var esPlatformTarget = this.hiidResolver.ResolveEsPlatformTarget(
                genericModel,
                releasePackageVersion,
                hardwarePlatform,
                ApplicationType.Runtime);

            return documentRetrieval.RetrieveEffectsDataflows(
                genericModel,
                releasePackageVersion,
                esPlatformTarget);
        }

        /// <summary>
        /// Gets the effects workers for the current configuration as an array of <see cref="XElement"/>.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the effect workers for and will
        /// fully define a device configuration.</param>
        /// <returns>An <see cref="XElement" /> array representing the effects workers.</returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Cannot fix this error without changing the interface. To do")]
        public XElement[] GetEffectsWorkers(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetEffectsWorkers) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedPropertiesWithHardwarePlatformConfiguration);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            var hardwarePlatform = this.hiidResolver.ResolveHardwarePlatform(hiidProperties);

            var esPlatformTarget = this.hiidResolver.ResolveEsPlatformTarget(
                genericModel,
                releasePackageVersion,
                hardwarePlatform,
                ApplicationType.Runtime);

            return this.documentRetrieval.RetrieveEffectsWorkers(genericModel, releasePackageVersion, esPlatformTarget);
        }

        /// <summary>
        /// Gets the production regs map for the current configuration.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the regs map for and will
        /// fully define a device configuration.</param>
        /// <returns>An <see cref="XElement"/> tree representing the production registers map.</returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Cannot fix this error without changing the interface. To do")]
        public XElement GetProdRegsMap(IReadOnlyDictionary<string, object> hiidProperties)
        {

            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetProdRegsMap) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedProperties);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);

            return this.documentRetrieval.RetrieveProdRegsMap(genericModel, releasePackageVersion);
        }

        /// <summary>
        /// Gets the production register map for the specified instrument.
        /// </summary>
        /// <param name="instrument">The configuration.</param>
        /// <returns>
        /// An <see cref="XElement" /> tree representing the production registers map defined for the specified
        /// configuration.
        /// </returns>
        [SuppressMessage(
            "Design",
            "CA1031:Do not catch general exception types",
            Justification = "Cannot fix this error without changing the interface. To do")]
        public XElement GetProdRegsMap(HearingDeviceConfiguration instrument)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetProdRegsMap));
            // Guarantees that InternalInstrumentModel and ReleasePackageVersion are non-null
            // before they are used to resolve the generic model.
            this.ValidateInstrument(instrument);

            var genericModelId = this.hipcResolver.ResolveGenericModelId(
                instrument.InternalInstrumentModel(),
                instrument.ReleasePackageVersion());

            // The resolver can return null or empty when the model and version pair is unknown.
            // Treat that as a bad argument and log it before throwing.
            if (string.IsNullOrEmpty(genericModelId))
            {
                var genericModelResolveException = new ArgumentException($"Unable to resolve GenericModel from InternalInstrumentModel: '{instrument.InternalInstrumentModel()}', ReleasePackageVersion: '{instrument.ReleasePackageVersion()}'");
                Logger?.LogError(genericModelResolveException.GetDetailedException());
                throw genericModelResolveException;
            }

            return this.documentRetrieval.RetrieveProdRegsMap(genericModelId, instrument.ReleasePackageVersion());
        }

        /// <summary>
        /// Validates the instrument.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        /// <exception cref="ArgumentException"></exception>
        private void ValidateInstrument(HearingDeviceConfiguration instrument)
        {
            // Each failure is logged before it is thrown, so callers that swallow the exception
            // still leave a trace when a logger exists.
            if (instrument == null)
            {
                var ex = new ArgumentNullException(nameof(instrument));
                Logger?.LogError(ex.GetDetailedException());
                throw ex;
            }
            else
            {
                if (instrument.InternalInstrumentModel() == null)
                {
                    var ex = new ArgumentException("Invalid 'hipc configuration': The 'InternalInstrumentModel' on the provided hipc configuration is null");
                    Logger?.LogError(ex.GetDetailedException());
                    throw ex;
                }
                if (instrument.ReleasePackageVersion() == null)
                {
                    var ex = new ArgumentException("Invalid 'hipc configuration': The 'ReleasePackageVersion' on the provided hipc configuration is null");
                    Logger?.LogError(ex.GetDetailedException());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Gets the production register transformations package for the current configuration.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the regs transformations for and will
        /// fully define a device configuration.</param>
        /// <returns>
        /// A <see cref="ProdRegsTransformationsPackage" /> representing the production registers
        /// transformations.
        /// </returns>
        [SuppressMessage(
            "Design",
            "CA1031:Do not catch general exception types",
            Justification = "Cannot fix this error without changing the interface. To do")]
        public ProdRegsTransformationsPackage GetProdRegsTransformationsPackage(
            IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetProdRegsTransformationsPackage) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedProperties);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);

            return this.documentRetrieval.RetrieveProdRegsTransformations(
                genericModel,
                releasePackageVersion);
        }

        /// <summary>
        /// Gets the package of register transformations that translates addresses to sensible names.
        /// </summary>
        /// <param name="hiidProperties">See <see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the hardware configuration to retrieve the hw transformations for and will
        /// fully define a device configuration.</param>
        /// <returns>Null or a HW register transformation package</returns>
        public HwTransformationsPackage GetHwTransformationsPackage(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetHwTransformationsPackage) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedProperties);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);

            return this.documentRetrieval.RetrieveHWTransformations(genericModel, releasePackageVersion);
        }

        /// <summary>
        /// Gets the memory map for the underlying firmware runtime binary.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the memory map for and will
        /// fully define a device configuration.</param>
        /// <returns>An <see cref="XElement" /> tree representing the memory map or null if the file does not exist.</returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Cannot fix this error without changing the interface. To do")]
        public XElement GetRuntimeMemoryMap(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetRuntimeMemoryMap) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedPropertiesWithHardwarePlatformConfiguration);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            var hardwarePlatform = this.hiidResolver.ResolveHardwarePlatform(hiidProperties);

            var esPlatformTarget = this.hiidResolver.ResolveEsPlatformTarget(
                genericModel,
                releasePackageVersion,
                hardwarePlatform,
                ApplicationType.Runtime);

            return this.documentRetrieval.RetrieveRuntimeMemoryMap(
                genericModel,
                releasePackageVersion,
                esPlatformTarget);
        }

        /// <summary>
        /// Gets the command map for the underlying firmware runtime binary.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the command map for and will
        /// fully define a device configuration.</param>
        /// <returns>An <see cref="XElement" /> tree representing the command map or null if the file does not exist.</returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Cannot fix this error without changing the interface. To do")]
        public XElement GetRuntimeCommandMap(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetRuntimeCommandMap) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedPropertiesWithHardwarePlatformConfiguration);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            var hardwarePlatform = this.hiidResolver.ResolveHardwarePlatform(hiidProperties);

            var esPlatformTarget = this.hiidResolver.ResolveEsPlatformTarget(
                genericModel,
                releasePackageVersion,
                hardwarePlatform,
                ApplicationType.Runtime);

            return this.documentRetrieval.RetrieveRuntimeCommandMap(
                genericModel,
                releasePackageVersion,
                esPlatformTarget);
        }

        /// <summary>
        /// Gets the default production effects configuration.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration that defines hardware configurations and will
        /// fully define a device configuration.</param>
        /// <returns>An <see cref="XElement" /> tree representing the default effect configurations.</returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Cannot fix this error without changing the interface. To do")]
        public XElement GetDefaultProductionEffectsConfiguration(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetDefaultProductionEffectsConfiguration) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedPropertiesWithHardwarePlatformConfiguration);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            var hardwarePlatform = this.hiidResolver.ResolveHardwarePlatform(hiidProperties);

            return this.documentRetrieval.RetrieveDefaultProductionEffectsConfiguration(
                genericModel,
                releasePackageVersion,
                hardwarePlatform);
        }

        /// <summary>
        /// Gets the default production settings.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration that defines hardware configurations and will
        /// fully define a device configuration.</param>
        /// <returns>An <see cref="XElement" /> tree representing the default production settings.</returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Cannot fix this error without changing the interface. To do")]
        public XElement GetDefaultProductionSettings(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetDefaultProductionSettings) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedPropertiesWithHardwarePlatformConfiguration);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            var hardwarePlatform = this.hiidResolver.ResolveHardwarePlatform(hiidProperties);

            return this.documentRetrieval.RetrieveDefaultProductionSettings(
                genericModel,
                releasePackageVersion,
                hardwarePlatform);
        }

        /// <summary>
        /// Gets the Field Data Set Management effect mappings.
        /// Fdsm effects are the effect support for FDSM data sets.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration that defines hardware configurations and will
        /// fully define a device configuration.</param>
        /// <returns>An <see cref="XElement" /> tree representing the Fdsm effects.</returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Cannot fix this error without changing the interface. To do")]
        public XElement GetFdsmEffectsMappings(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetFdsmEffectsMappings) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedPropertiesWithHardwarePlatformConfiguration);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            var hardwarePlatform = this.hiidResolver.ResolveHardwarePlatform(hiidProperties);

            var esPlatformTarget = this.hiidResolver.ResolveEsPlatformTarget(
                genericModel,
                releasePackageVersion,
                hardwarePlatform,
                ApplicationType.Runtime);

            return this.documentRetrieval.RetrieveFdsmEffectsMappings(
                genericModel,
                releasePackageVersion,
                esPlatformTarget);
        }

        /// <summary>
        /// Gets the effects configured into the simulation GPL driver for dual wireless being tested.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the effects for and will fully define a device configuration.</param>
        /// <returns>An array of string with effect names.</returns>
        public String[] GetSimulationEffects(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetSimulationEffects) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedProperties);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);

            return this.documentRetrieval.RetrieveSimulationEffects(genericModel, releasePackageVersion);
        }

        /// <inheritdoc cref="HardwareAbstractionModelService"/>
        public CompatibilityInformation GetCompatibilityInformation(
            IReadOnlyDictionary<string, Object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetCompatibilityInformation) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedPropertiesWithHardwarePlatformConfiguration);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            var hardwarePlatform = this.hiidResolver.ResolveHardwarePlatform(hiidProperties);

            return this.documentRetrieval.RetrieveCompatibilityInformation(genericModel, releasePackageVersion, hardwarePlatform);
        }

        /// <summary>
        /// Gets the core dump memory map for the specified instrument and application type.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the command map for and will
        /// fully define a device configuration.</param>
        /// <param name="applicationType">The required application type (application or proplin)</param>
        /// <returns>An <see cref="XElement" /> representing the memory map or null if the checksums do not match (or
        /// file does not exist).</returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Cannot fix this error without changing the interface. To do")]
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Cannot fix this error without changing the interface. To do")]
#pragma warning disable CA1062

        public XElement? GetCoreDumpMemoryMapByApplicationType(IReadOnlyDictionary<string, object> hiidProperties, ApplicationType applicationType)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetCoreDumpMemoryMapByApplicationType));

            this.ValidateHiidProperties(hiidProperties, ExpectedPropertiesWithHardwarePlatformConfiguration);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            var hardwarePlatform = this.hiidResolver.ResolveHardwarePlatform(hiidProperties);

            var esPlatformTarget = this.hiidResolver.ResolveEsPlatformTarget(
                genericModel,
                releasePackageVersion,
                hardwarePlatform,
                applicationType);

            // A null target means this application type has no platform target for the
            // configuration. The caller gets null instead of an exception.
            if (esPlatformTarget == null)
            {
                return null;
            }

            // Checksums are checked only after the target resolves. A mismatch also yields null,
            // which the caller cannot tell apart from a missing target.
            if (!this.AreChecksumsValid(hiidProperties, genericModel, releasePackageVersion))
            {
                return null;
            }

            return this.documentRetrieval.RetrieveCoreDumpMemoryMap(
                genericModel,
                releasePackageVersion,
                esPlatformTarget);
        }

        /// <summary>
        /// Gets the core dump memory map for the specified instrument. Proplin is assumed.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the command map for and will
        /// fully define a device configuration.</param>
        /// <param name="esPlatformTargetUid">Optional. If the <paramref name="esPlatformTargetUid"/> is specified it will be used to look up the corresponding ESPlatformTarget.
        /// If the lookup does not match the ESPlatformTarget that can be inferred from the remaining parameters an <see cref="ArgumentException"/> will be thrown.</param>
        /// <returns>An <see cref="XElement" /> representing the memory map or null if the checksums do not match (or
        /// file does not exist).</returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Cannot fix this error without changing the interface. To do")]
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Cannot fix this error without changing the interface. To do")]
#pragma warning disable CA1062
        public XElement? GetCoreDumpMemoryMap(IReadOnlyDictionary<string, object> hiidProperties, int esPlatformTargetUid)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetCoreDumpMemoryMap));
            this.ValidateHiidProperties(hiidProperties, ExpectedPropertiesWithHardwarePlatformConfiguration);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            var hardwarePlatform = this.hiidResolver.ResolveHardwarePlatform(hiidProperties);
            var esPlatformTarget = this.hiidResolver.ResolveEsPlatformTarget(
                genericModel,
                releasePackageVersion,
                hardwarePlatform,
                ApplicationType.Runtime);

            // We ignore the value if it is 0 (default - unset)
            if (esPlatformTargetUid > 0)
            {
                var hiidVersion = this.hiidResolver.ResolveHiidVersion(genericModel, releasePackageVersion);
                var resolvedEsPlatformTarget = this.hipcResolver.GetEsPlatformTargetIdFromUid(hiidVersion, esPlatformTargetUid);
                // A uid that maps to a different target than the one derived from hiidProperties
                // is rejected, so the returned map always belongs to the target resolved from the
                // properties.
                if (resolvedEsPlatformTarget != esPlatformTarget)
                {
                    throw new ArgumentException($"Supplied esPlatformTargetUid '{esPlatformTargetUid}' does not match the EsPlatformTarget that can be resolved from the ‘instrument’ parameter '{esPlatformTarget}'");
                }
            }

            return this.documentRetrieval.RetrieveCoreDumpMemoryMap(
                genericModel,
                releasePackageVersion,
                esPlatformTarget);
        }

        /// <summary>
        /// Compares the checksums stored in the generic model document with those in
        /// hiidProperties. Returns true when the document has no Checksums element, so models
        /// without checksums always pass.
        /// </summary>
        private bool AreChecksumsValid(
            IReadOnlyDictionary<string, object> hiidProperties,
            string genericModel,
            Version releasePackageVersion)
        {
            var checksumsElement = this.documentRetrieval.RetrieveGenericModelDocument(genericModel, releasePackageVersion)
                                                .Element("Checksums");

            if (checksumsElement is null)
            {
                return true;
            }

            var esPlatformChecksum = this.hiidResolver.ResolveESPlatformChecksum(hiidProperties);
            var configurationPackageChecksum = this.hiidResolver.ResolveConfigurationPackageChecksum(hiidProperties);

            var esPlatformValue = checksumsElement.Element("ESPlatformChecksum")?.Value;
            var configurationPackageValue = checksumsElement.Element("ConfigurationPackageChecksum")?.Value;

            // Both sides are compared as strings. A missing element (null) matches a missing
            // property (null). A present element never matches a missing property.
            if (configurationPackageValue != configurationPackageChecksum?.ToString())
            {
                return false;
            }

            // Both checksums must match. The configuration package checksum is checked first and
            // returns early on a mismatch.
            return esPlatformValue == esPlatformChecksum?.ToString();
        }

        /// <summary>
        /// Throws ArgumentNullException for null input and ArgumentException when any expected key
        /// is absent. Then it also enforces branding consistency, so every caller of this method
        /// gets that check too.
        /// </summary>
        private void ValidateHiidProperties(
            IReadOnlyDictionary<string, object>? actualProperties,
            string[] expectedProperties)
        {
            if (actualProperties == null)
            {
                throw new ArgumentNullException(nameof(actualProperties));
            }

            bool PropertyExists(string expectedProperty)
            {
                // Key lookup is by exact, case-sensitive string equality over all entries, not
                // through the dictionary's own comparer.
                return actualProperties.Any(p => p.Key == expectedProperty);
            }

            if (!expectedProperties.All(PropertyExists))
            {
                var argumentException = new ArgumentException(
                    $"HiidProperties do not contain all required properties. Expected: '{string.Join(", ", expectedProperties)}'; Input: '{string.Join(",", actualProperties.Select(p => p.Key))}'");
                Logger?.LogError(argumentException.GetDetailedException());
                throw argumentException;
            }

            // Runs after the key check. The branding check resolves the internal instrument model
            // and generic model, which need those keys.
            this.ValidateHiidBrandingProperties(actualProperties);
        }

        /// <summary>
        /// Validates the hiid branding properties: InternalInstrumentModel and GenericModel corresponds to the same model.
        /// for usage of branded IIMs with unbranded GenericModels. </summary>
        private void ValidateHiidBrandingProperties(IReadOnlyDictionary<string, object> hiidProperties)
        {
            // Requires that the internal instrument model resolves to a non-empty value. An empty
            // result throws without logging, unlike the other validation failures.
            var providedInternalInstrumentModel = this.hiidResolver.ResolveInternalInstrumentModel(hiidProperties);
            if (string.IsNullOrEmpty(providedInternalInstrumentModel))
            {
                throw new ArgumentException("Unable to resolve the internalInstrumentModel from the provided hiidProperties");
            }

            // Single requires exactly one GenericModel in the portfolio to list this internal
            // instrument model by Id. Zero or several matches throw InvalidOperationException, not
            // ArgumentException.
            var internalInstrumentModelNode = this.documentRetrieval.RetrieveFullPortfolioDocument()
                                                  .Elements("GenericModel")
                                                  .Single(
                                                         x => x.Elements("InternalInstrumentModel")
                                                               .Any(
                                                                      iim => iim.Attribute("Id").Value == providedInternalInstrumentModel));

            var correspondingGenericModel = internalInstrumentModelNode.Attribute("Id").Value;

            var providedGenericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            // A GenericModel that disagrees with the portfolio's owner of the internal instrument
            // model is rejected. This keeps a branded model from being paired with the wrong
            // generic model.
            if (providedGenericModel != correspondingGenericModel)
            {
                var argumentException = new ArgumentException(
                    $"Provided GenericModel '{providedGenericModel}' does not match generic model '{correspondingGenericModel}' corresponding to the provided internal instrument model '{providedInternalInstrumentModel}'.");

                Logger?.LogError(argumentException.GetDetailedException());
                throw argumentException;
            }
        }

        /// <summary>
        /// Gets a HIID interface from a specified Hardware abstraction model version
        /// this returns a HIID which contains the information that is applicable to the specified HIID version.
        /// </summary>
        /// <param name="hiidVersion">The HIID version.</param>
        /// <returns><see cref="HiidInterface"/></returns>
        public HiidInterface GetCompatibleHiidInterface(Version hiidVersion)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetCompatibleHiidInterface) + "(Version)");

            return this.documentRetrieval.RetrieveCompatibleHiidInterface(hiidVersion);
        }

        /// <summary>
        /// Gets a specified HIID interface from the Hardware abstraction model.
        /// </summary>
        /// <param name="hiidVersion">The HIID version.</param>
        /// <returns><see cref="XElement"/> representation of the hiidInterface</returns>
        public XElement GetHiidInterface(Version hiidVersion)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetHiidInterface) + "(Version)");
            return this.documentRetrieval.RetrieveHiidInterface(hiidVersion);
        }

        /// <inheritdoc />
        public XElement? GetHiidInterface(Int32 internalInstrumentModel, Version releasePackageVersion)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetHiidInterface) + "(internalInstrumentModel,releasePackageVersion)");

            // This overload and GetHiidInterfaceVersion report bad input by logging a warning and
            // returning null, not by throwing.
            if (releasePackageVersion == null)
            {
                Logger?.LogWarning("ReleasePackageVersion cannot be null.");
                return null;
            }

            try
            {
                var genericModel = this.hiidResolver.ResolveGenericModel(internalInstrumentModel);
                if (string.IsNullOrEmpty(genericModel))
                {
                    Logger?.LogWarning($"InternalInstrumentModel '{internalInstrumentModel}' could not be mapped to any generic model.");
                    return null;
                }

                Version hiidVersion = this.hiidResolver.ResolveHiidVersion(
                    genericModel,
                    releasePackageVersion);

                return this.documentRetrieval.RetrieveHiidInterface(hiidVersion);
            }
            catch (ArgumentException exception)
            {
                Logger?.LogWarning($"Generic Model could not be retrieved with internalInstrumentModel '{internalInstrumentModel}' and releasePackageVersion '{releasePackageVersion}'", exception);
                return null;
            }
        }

        /// <inheritdoc />
        public Version? GetHiidInterfaceVersion(string internalInstrumentModel, Version releasePackageVersion)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetHiidInterfaceVersion) + "(internalInstrumentModel,releasePackageVersion)");
            if (releasePackageVersion == null)
            {
                Logger?.LogWarning("ReleasePackageVersion cannot be null.");
                return null;
            }

            try
            {
                var genericModel = hipcResolver.ResolveGenericModelId(
                    internalInstrumentModel,
                    releasePackageVersion);
                if (string.IsNullOrEmpty(genericModel))
                {
                    Logger?.LogWarning($"InternalInstrumentModel '{internalInstrumentModel}' could not be mapped to any generic model.");
                    return null;
                }

                return hiidResolver.ResolveHiidVersion(
                    genericModel,
                    releasePackageVersion);
            }
            catch (ArgumentException exception)
            {
                Logger?.LogWarning($"Generic Model could not be retrieved with internalInstrumentModel '{internalInstrumentModel}' and releasePackageVersion '{releasePackageVersion}'", exception);
                return null;
            }
        }

        /// <summary>
        /// Gets a specified HIID mappings and encodings from the Hardware abstraction model.
        /// </summary>
        /// <param name="hiidVersion">The HIID version.</param>
        /// <returns><see cref="XElement"/> representation of the mappings.</returns>
        public XElement GetHiidMappings(Version hiidVersion)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetHiidMappings) + "(Version)");
            // From HIID major version 3 onward, mappings are retrieved by version alone. Below 3
            // they also need an EsPlatformTarget id.
            if (hiidVersion.Major >= 3)
            {
                return this.documentRetrieval.RetrieveHiidMappings(hiidVersion);
            }
            else
            {
                // Without a uid, the target must be inferable as the single target for this HIID
                // version.
                var esPlatformTargetId = this.hipcResolver.TryResolveSingleEsPlatformTargetIdFromHiidVersion(hiidVersion);
                return this.documentRetrieval.RetrieveHiidMappings(hiidVersion, esPlatformTargetId);
            }
        }

        /// <summary>
        /// Gets the specified HIID mappings and encodings from the Hardware abstraction model, that correspond to the specified EsPlatformTargetUid.
        /// </summary>
        /// <param name="hiidVersion">The HIID version.</param>
        /// <param name="esPlatformTargetUid">The es platform target UID.</param>
        /// <returns><see cref="XElement"/> representation of the mappings.</returns>
        public XElement GetHiidMappings(Version hiidVersion, Int32 esPlatformTargetUid)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetHiidMappings) + "(Version, EsPlatformTargetUid)");
            if (hiidVersion.Major >= 3)
            {
                return this.documentRetrieval.RetrieveHiidMappings(hiidVersion);
            }
            else
            {
                // With a uid, the target id is looked up from it. For major 3 and above the uid is
                // ignored.
                var esPlatformTargetId = this.hipcResolver.GetEsPlatformTargetIdFromUid(hiidVersion, esPlatformTargetUid);
                return this.documentRetrieval.RetrieveHiidMappings(hiidVersion, esPlatformTargetId);
            }
        }

        /// <summary>
        /// Gets the specified HIID readers from the Hardware abstraction model.
        /// </summary>
        /// <param name="hiidVersion">The HIID version.</param>
        /// <returns><see cref="XElement"/> representation of the readers.</returns>
        public XElement[] GetHiidReaders(Version hiidVersion)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetHiidReaders) + "(Version)");
            if (hiidVersion.Major >= 3)
            {
                return this.documentRetrieval.RetrieveHiidReaders(hiidVersion);
            }
            else
            {
                var esPlatformTargetId = this.hipcResolver.TryResolveSingleEsPlatformTargetIdFromHiidVersion(hiidVersion);
                return this.documentRetrieval.RetrieveHiidReaders(hiidVersion, esPlatformTargetId);
            }
        }

        /// <summary>
        /// Gets the specified HIID readers that correspond to the specified EsPlatformTargetUid from the Hardware abstraction model.
        /// </summary>
        /// <param name="hiidVersion">The HIID version.</param>
        /// <param name="esPlatformTargetUid">The es platform target UID.</param>
        /// <returns><see cref="XElement"/> representation of the readers.</returns>
        public XElement[] GetHiidReaders(Version hiidVersion, Int32 esPlatformTargetUid)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetHiidReaders) + "(Version,EsPlatformTargetUid)");
            if (hiidVersion.Major >= 3)
            {
                return this.documentRetrieval.RetrieveHiidReaders(hiidVersion);
            }
            else
            {
                var esPlatformTargetId = this.hipcResolver.GetEsPlatformTargetIdFromUid(hiidVersion, esPlatformTargetUid);
                return this.documentRetrieval.RetrieveHiidReaders(hiidVersion, esPlatformTargetId);
            }
        }

        /// <summary>
        /// Gets the specified HIID writers from the Hardware abstraction model.
        /// </summary>
        /// <param name="hiidVersion">The HIID version.</param>
        /// <returns><see cref="XElement"/> representation of the writers.</returns>
        public XElement[] GetHiidWriters(Version hiidVersion)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetHiidWriters) + "(Version)");
            if (hiidVersion.Major >= 3)
            {
                return this.documentRetrieval.RetrieveHiidWriters(hiidVersion);
            }
            else
            {
                var esPlatformTargetId = this.hipcResolver.TryResolveSingleEsPlatformTargetIdFromHiidVersion(hiidVersion);
                return this.documentRetrieval.RetrieveHiidWriters(hiidVersion, esPlatformTargetId);
            }
        }

        /// <summary>
        /// Gets the specified HIID writers that correspond to the specified EsPlatformTargetUid from the Hardware abstraction model.
        /// </summary>
        /// <param name="hiidVersion">The HIID version.</param>
        /// <param name="esPlatformTargetUid">The es platform target UID.</param>
        /// <returns><see cref="XElement"/> representation of the writers.</returns>
        public XElement[] GetHiidWriters(Version hiidVersion, Int32 esPlatformTargetUid)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetHiidWriters) + "(Version,EsPlatformTargetUid)");
            if (hiidVersion.Major >= 3)
            {
                return this.documentRetrieval.RetrieveHiidWriters(hiidVersion);
            }
            else
            {
                var esPlatformTargetId = this.hipcResolver.GetEsPlatformTargetIdFromUid(hiidVersion, esPlatformTargetUid);
                return this.documentRetrieval.RetrieveHiidWriters(hiidVersion, esPlatformTargetId);
            }
        }

        /// <summary>
        /// Gets the specified HIID memory map from the Hardware abstraction model.
        /// </summary>
        /// <param name="hiidVersion">The HIID version.</param>
        /// <returns><see cref="XElement"/> representation of the memory map.</returns>
        public XElement? GetHiidMemoryMap(Version hiidVersion)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetHiidMemoryMap) + "(Version)");
            if (hiidVersion.Major >= 3)
            {
                return this.documentRetrieval.RetrieveHiidMemoryMap(hiidVersion);
            }
            else
            {
                var esPlatformTargetId = this.hipcResolver.TryResolveSingleEsPlatformTargetIdFromHiidVersion(hiidVersion);
                return this.documentRetrieval.RetrieveHiidMemoryMap(hiidVersion, esPlatformTargetId);
            }
        }

        /// <summary>
        /// Gets the specified HIID memory map that corresponds to the specified EsPlatformTargetUid from the Hardware abstraction model.
        /// </summary>
        /// <param name="hiidVersion">The HIID version.</param>
        /// <param name="esPlatformTargetUid">The es platform target UID.</param>
        /// <returns><see cref="XElement"/> representation of the memory map.</returns>
        public XElement? GetHiidMemoryMap(Version hiidVersion, Int32 esPlatformTargetUid)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetHiidMemoryMap) + "(Version,EsPlatformTargetUid)");
            if (hiidVersion.Major >= 3)
            {
                return this.documentRetrieval.RetrieveHiidMemoryMap(hiidVersion);
            }
            else
            {
                var esPlatformTargetId = this.hipcResolver.GetEsPlatformTargetIdFromUid(hiidVersion, esPlatformTargetUid);
                return this.documentRetrieval.RetrieveHiidMemoryMap(hiidVersion, esPlatformTargetId);
            }
        }

        /// <summary>
        /// Gets a specified production registers functions library from the Hardware abstraction model.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the functions library for and will
        /// fully define a device configuration.</param>
        /// <returns>A production registers functions library <see cref="Byte"/> array.</returns>
        public Byte[] GetProdRegsFunctionsLibrary(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetProdRegsFunctionsLibrary) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedProperties);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            return this.documentRetrieval.GetProdRegsFunctionsLibrary(genericModel, releasePackageVersion);
        }

        /// <summary>
        /// Gets a specified production registers workers for the given HIID from the Hardware abstraction model.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the workers for and will
        /// fully define a device configuration.</param>
        /// <returns>An array of production registers worker <see cref="XElement"/>.</returns>
        public XElement[] GetProdRegsWorkers(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetProdRegsWorkers) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedProperties);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            return this.documentRetrieval.GetProdRegsWorkers(genericModel, releasePackageVersion);
        }

        /// <summary>
        /// Gets the hw transformation workers for the given HIID from the hardware abstraction model.
        /// </summary>
        /// <param name="hiidProperties"><see cref="HiidConstants.Properties"/> encoded as a dictionary of <see cref="string"/> <see cref="Object"/>
        /// pairs. These identifies the configuration to retrieve the workers for and will
        /// fully define a device configuration.</param>
        /// <returns>An array of hw transformation worker <see cref="XElement"/>.</returns>
        public XElement[] GetHwTransformationWorkers(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetHwTransformationWorkers) + PerfLoggingConstants.HiidPropertiesArgument);
            this.ValidateHiidProperties(hiidProperties, ExpectedProperties);

            var genericModel = this.hiidResolver.ResolveGenericModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            return this.documentRetrieval.GetHwTransformationWorkers(genericModel, releasePackageVersion);
        }

        /// <inheritdoc />
        public Boolean IsReleasePackageSupported(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(IsReleasePackageSupported) + PerfLoggingConstants.HiidPropertiesArgument);

            // This method does not run ValidateHiidProperties. The version is resolved before the
            // internal instrument model is checked.
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);
            // Requires the internal instrument model as a UInt32 value. If it is missing or of
            // another type, the answer is false rather than an exception.
            if (!hiidProperties.TryGetValue<UInt32>("HIID.EIMProductModelKey.InternalInstrumentModel", out var internalInstrumentModelUid))
            {
                return false;
            }

            var internalInstrumentModelUidString = internalInstrumentModelUid.ToString();

            // Matches on the Uid attribute, not on Id as the branding check does. SingleOrDefault
            // throws if two entries share the uid.
            var internalInstrumentModelNode = this.documentRetrieval.RetrieveFullPortfolioDocument()
                                                     .Elements("GenericModel").Elements("InternalInstrumentModel")
                                                     .SingleOrDefault(s => s.Attribute("Uid").Value == internalInstrumentModelUidString);

            if ((internalInstrumentModelNode != null) &&
                internalInstrumentModelNode.Elements("ReleasePackage")
                                           .Any(a => releasePackageVersion.MajorMinorEquals(new Version(a.Attribute("ReleasePackageVersion").Value))))
            {
                return true;
            }

            return false;
        }

        /// <inheritdoc cref="HardwareAbstractionModelService" />
        public XElement? GetCompatibleUtlServiceContract(uint serviceUid, Version version)
        {
            using var performanceSensor =
                loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService),
                    $"{nameof(GetCompatibleUtlServiceContract)}(ServiceId, version)");

            if (version == null)
            {
                var exception = new ArgumentNullException(nameof(version));
                Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }

            // Only the contract element (Item2) is returned. The identification half of the
            // resolver's result is dropped.
            return this.contractsResolver.ResolveCompatibleUtlServiceContract(serviceUid, null, version).Item2;
        }

        /// <inheritdoc cref="HardwareAbstractionModelService" />
        public XElement? GetCompatibleUtlServiceContract(string serviceName, Version version)
        {
            using var performanceSensor =
                loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService),
                    $"{nameof(GetCompatibleUtlServiceContract)}(serviceName, version)");

            if (serviceName == null || version == null)
            {
                var exception =
                    new ArgumentNullException($"One or more arguments are null. ServiceName: '{serviceName}', Version: '{version}'.  Please provide both 'ServiceName' and 'Version'.");
                Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }

            return this.contractsResolver.ResolveCompatibleUtlServiceContract(null, serviceName, version).Item2;
        }

        /// <inheritdoc cref="HardwareAbstractionModelService" />
        public (UtlServiceIdentification identification, XElement? contractInterface)[] GetCompatibleUtlServiceContracts(
            (uint serviceId, Version version)[] services)
        {
            using var performanceSensor =
                loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService),
                    $"{nameof(GetCompatibleUtlServiceContracts)}(serviceId, version)");

            // The filter is lazy and is enumerated twice, by Any and by Join. A null services
            // array throws ArgumentNullException from LINQ here.
            var incompleteVersionRequests = services.Where(s => s.version == null);
            if (incompleteVersionRequests.Any())
            {
                var serviceIdsWithMissingVersions = string.Join(", ", incompleteVersionRequests.Select(s => s.serviceId));
                var exception =
                    new ArgumentException($"Missing version information in provided input. The servicIds without versions are: '{serviceIdsWithMissingVersions}'.");
                Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }

            // Results keep the order of the requested services, one entry per request.
            return services
                .Select(requestedService =>
                    this.contractsResolver.ResolveCompatibleUtlServiceContract(requestedService.serviceId, null, requestedService.version))
                .ToArray();
        }

        /// <inheritdoc cref="HardwareAbstractionModelService" />
        public (UtlServiceIdentification identification, XElement? contractInterface)[] GetCompatibleUtlServiceContracts(
            (string serviceName, Version version)[] services)
        {
            using var performanceSensor =
                loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService),
                    $"{nameof(GetCompatibleUtlServiceContracts)}(serviceName, version)");

            // An empty or null name counts as incomplete, as does a missing version.
            var incompleteVersionRequests = services.Where(s => string.IsNullOrEmpty(s.serviceName) || s.version == null);
            if (incompleteVersionRequests.Any())
            {
                var serviceIdsWithMissingVersions = String.Join(", ", incompleteVersionRequests.Select(x => $"(ServiceName: '{x.serviceName}', Version: '{x.version}')"));
                var exception =
                    new ArgumentException($"Incomplete information provided for {serviceIdsWithMissingVersions}. Please provide 'ServiceName' and 'Version'.");
                Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }

            return services
                   .Select(requestedService =>
                               this.contractsResolver.ResolveCompatibleUtlServiceContract(null, requestedService.serviceName, requestedService.version))
                   .ToArray();
        }

        /// <inheritdoc />
        public UtlServiceIdentification[] GetInstalledUtlServiceContracts()
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), $"{nameof(GetInstalledUtlServiceContracts)}()");

            return this.contractsResolver.ResolveInstalledUtlServiceContracts();
        }

        /// <inheritdoc />
        public HardwarePlatformVariations? GetAvailableVariations(Int32 internalInstrumentModel, Int32 hardwarePlatform, Version releasePackageVersion)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetAvailableVariations) + "(internalInstrumentModel, hardwarePlatform,releasePackageVersion)");
            if (releasePackageVersion == null)
            {
                Logger?.LogWarning("ReleasePackageVersion cannot be null.");
                return null;
            }

            // Out-of-range input returns null with a warning. Failures later in the method, such
            // as an unknown platform or branding restriction, throw instead.
            if (internalInstrumentModel <= 0)
            {
                Logger?.LogWarning("HIID internalInstrumentModel cannot be less or equal to 0");
                return null;
            }

            if (hardwarePlatform <= 0)
            {
                Logger?.LogWarning("HIID hardwarePlatform cannot be less or equal to 0");
                return null;
            }

            // Conversions between HIID and HIPC always use the latest HIID interface, whatever
            // version the caller uses.
            var latestHiidVersion = this.documentRetrieval.GetLatestHiidVersion();

            var latestHiidInterface = this.GetHiidInterface(latestHiidVersion);
            var hipcInternalInstrumentModel =
                this.hiidToHipcConversion.ConvertHiidPropertyToHipcEntity(
                    "HIID.EIMHardwarePlatformConfigurationKey.InternalInstrumentModel",
                    internalInstrumentModel,
                    latestHiidInterface);

            var hipcHardwarePlatform =
                this.hiidToHipcConversion.ConvertHiidPropertyToHipcEntity(
                    HardwarePlatformKey,
                    hardwarePlatform,
                    latestHiidInterface);
            var genericModel = this.hipcResolver.ResolveGenericModelId(hipcInternalInstrumentModel, releasePackageVersion);

            // SingleOrDefault returns null when no platform has the converted Id, and throws when
            // several do. A missing HardwarePlatforms element causes a NullReferenceException
            // before that.
            var platform = this.documentRetrieval.RetrieveGenericModelDocument(genericModel, releasePackageVersion)
                               .Element("HardwarePlatforms").Elements("HardwarePlatform").SingleOrDefault(
                                   hwp => hwp.Attribute("Id").Value == hipcHardwarePlatform);

            if (platform == null)
            {
                throw new ArgumentException($"Unable to resolve the hardwareplatform from the provided genericModel: {genericModel} and releasePackageVerison: {releasePackageVersion}");
            }

            // A platform that exists but is restricted for this instrument model is rejected as a
            // whole. Restricted variants inside allowed platforms are filtered in
            // ProcessHardwarePlatform.
            if (this.brandingRestrictions.IsBrandingRestrictedHardwarePlatform(hipcInternalInstrumentModel, hipcHardwarePlatform))
            {
                throw new ArgumentException($"Hipc hardware platform {hipcHardwarePlatform} is branding restricted for {hipcInternalInstrumentModel}");
            }

            this.ProcessHardwarePlatform(hipcInternalInstrumentModel, platform, out var variations, out var restrictions);

            // Variations and restrictions are converted back to HIID form using the same latest
            // version that was used to convert them in.
            var hiidVariations = this.hipcToHiidConversion.ConvertHipcConfigurationToHiidConfiguration(variations, latestHiidVersion);

            var hiidRestrictions = this.hipcToHiidConversion.ConvertHipcRestrictionsToHiidRestrictions(
                restrictions.Select(
                    x => new HardwarePlatformRestriction
                    {
                        IllegalCombination = x.ToArray()
                    }),
                latestHiidVersion);

            // Return the data object
            return new HardwarePlatformVariations
            {
                AvailableVariations = hiidVariations.ToArray(),
                HardwarePlatformRestrictions = hiidRestrictions.ToArray()
            };
        }

        /// <inheritdoc />
        public Variation? GetStyles(String audiologicalStyle, Int32 hardwarePlatform, Version? hiidVersion = null)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), nameof(GetStyles) + "(audiologicalStyle, hardwarePlatform, hiidVersion)");
            if (string.IsNullOrWhiteSpace(audiologicalStyle))
            {
                Logger?.LogWarning($"{nameof(audiologicalStyle)} value cannot be empty");
                return null;
            }

            if (hardwarePlatform <= 0)
            {
                Logger?.LogWarning("HIID hardwarePlatform cannot be less or equal to 0");
                return null;
            }

            // With no version given, the latest HIID version is used both to convert the style in
            // and to convert the results back.
            if (hiidVersion == null)
            {
                hiidVersion = this.documentRetrieval.GetLatestHiidVersion();
            }

            var audiologicalStyleHipcEntity = hiidToHipcConversion.ConvertHiidPropertyToHipcEntity(
                "HIID.EIMHardwarePlatformConfigurationKey.AudiologicalStyle",
                audiologicalStyle,
                this.documentRetrieval.RetrieveHiidInterface(hiidVersion));
            var styles = this.ResolveStylesFromAudiologicalStyle(audiologicalStyleHipcEntity, hardwarePlatform);
            // An unknown style or platform pairing yields null, not an empty Variation.
            if (!styles.Any())
            {
                return null;
            }

            // This is assigned inside the lazy Select, so it only has a value once the variants
            // are enumerated. When styles convert to several keys, the last converted style's key
            // wins.
            var variationId = string.Empty;
            var variants = styles.Select(
                hipcStyle =>
                {
                    // A style that cannot be converted aborts the whole call with an
                    // ArgumentException. There is no partial result.
                    if (!this.hipcToHiidConversion.TryConvertHipcEntityToHiidProperty(hipcStyle, null, hiidVersion, out var converterResult))
                    {
                        throw new ArgumentException("Unable to convert HIPC property " + hipcStyle + " to HIID");
                    }

                    variationId = converterResult.Key;
                    return $"{converterResult.Key}.{converterResult.Value}";
                });

            // AvailableVariants must stay before VariationId in this initializer. Its ToArray runs
            // the Select that sets variationId. Swapping the two would leave VariationId empty.
            return new Variation
            {
                AvailableVariants = variants.ToArray(),
                VariationId = variationId
            };
        }

        /// <inheritdoc />
        public DevelopmentModelDetails GetDevelopmentModelDetails(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), "GetDevelopmentModelDetails(IReadOnlyDictionary<string, object> hiidProperties)");

            // No validation runs here. Missing keys surface as whatever the resolver throws.
            var internalInstrumentModel = this.hiidResolver.ResolveInternalInstrumentModel(hiidProperties);
            var releasePackageVersion = this.hiidResolver.ResolveReleasePackageVersion(hiidProperties);

            return this.developmentModelDetailsResolver.GetDevelopmentModelDetails(internalInstrumentModel, releasePackageVersion);
        }

        /// <inheritdoc />
        public DevelopmentModelDetails GetDevelopmentModelDetails(Int32 internalInstrumentModel, Version releasePackageVersion)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), "GetDevelopmentModelDetails(int internalInstrumentModel, Version releasePackageVersion)");

            // The int is cast unchecked to uint, so a negative value wraps. For example, -1
            // becomes 4294967295.
            return this.developmentModelDetailsResolver.GetDevelopmentModelDetails(this.hiidResolver.ResolveInternalInstrumentModel((uint)internalInstrumentModel), releasePackageVersion);
        }

        /// <inheritdoc />
        public UInt32? GetStyleUid(IReadOnlyDictionary<string, object> hiidProperties)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(HardwareAbstractionModelService), $"{nameof(GetStyleUid)}{PerfLoggingConstants.HiidPropertiesArgument}");

            if (hiidProperties == null)
            {
                throw new ArgumentNullException(nameof(hiidProperties));
            }

            // The hardware platform must be present as a UInt32. A value of another type counts as
            // missing.
            if (!hiidProperties.TryGetValue<UInt32>(HardwarePlatformKey, out var hardwarePlatformId))
            {
                throw new ArgumentException($"'{HardwarePlatformKey}' is missing in the hiidProperties");
            }

            var hardwarePlatformIdString = hardwarePlatformId.ToString();

            // Collects the uids of every style whose audiological style lists this hardware
            // platform uid.
            var styleUidStrings = this.documentRetrieval.RetrieveStyleRelationsDocument().Elements("Style")
                                      .Where(
                                          style => style.Elements("AudiologicalStyle")
                                                        .Elements("HardwarePlatform").Any(hwpc => hwpc.Attribute("Uid").Value == hardwarePlatformIdString))
                                      .Select(style => style.Attribute("Uid").Value).ToArray();
            // With no matching style the result is null. With one match, that uid is used and any
            // Style property is ignored. With several matches, the caller must supply the Style
            // property to choose one.
            switch (styleUidStrings.Length)
            {
                case 0:
                    return null;
                case 1:
                    return uint.Parse(styleUidStrings[0]);
                default:
                    if (!hiidProperties.TryGetValue<UInt32?>(StyleKey, out var styleUid))
                    {
                        throw new ArgumentException($"'{StyleKey}' is missing in the hiidProperties");
                    }

                    // The supplied style uid is returned as is, without checking that it is one of
                    // the matching styles.
                    return styleUid;
            }
        }

        #region Double hop
        /// <summary>
        /// Splits a platform's child elements into variations, with branding-restricted variants
        /// removed, and restriction sets. Children with any other name are ignored. A variation
        /// whose variants are all restricted is still added, with an empty array.
        /// </summary>
        private void ProcessHardwarePlatform(string hipcInternalInstrumentModel, XElement platform, out Variation[] variations, out List<Variant[]> restrictions)
        {
            var listOfVariations = new List<Variation>();
            restrictions = new List<Variant[]>();

            foreach (var hwpcElement in platform.Elements())
            {
                switch (hwpcElement.Name.LocalName)
                {
                    case "Variation":
                        var availableVariations = hwpcElement
                                                  .Element("Variants")
                                                  .Elements("Variant")
                                                  .Select(x => x.Attribute("Id").Value)
                                                  .Where(variant => !this.brandingRestrictions.IsBrandingRestrictedVariant(hipcInternalInstrumentModel, platform.Attribute("Id").Value, variant))
                                                  .ToArray();

                        listOfVariations.Add(new Variation { VariationId = hwpcElement.Attribute("Id").Value, AvailableVariants = availableVariations });
                        break;
                    case "Restriction":
                        // Each Restriction element's text is a comma-separated list of variant ids
                        // that together form one illegal combination. The Variation is the first
                        // piece SplitAtLastDot yields for each id. Spaces around commas are not
                        // trimmed.
                        restrictions.Add(hwpcElement.Value.Split(',').Select(
                                             variant => new Variant
                                             {
                                                 Variation = variant.SplitAtLastDot().First(),
                                                 VariantId = variant
                                             })
                                         .ToArray());
                        break;
                }
            }

            variations = listOfVariations.ToArray();
        }

        /// <summary>
        /// Returns the Ids of the styles whose first AudiologicalStyle matches the given HIPC
        /// entity and lists the platform uid. The result is lazy and is re-queried on every
        /// enumeration.
        /// </summary>
        private IEnumerable<string> ResolveStylesFromAudiologicalStyle(string audiologicalStyle, int hardwarePlatform)
        {
            var styleRelationsDocument = this.documentRetrieval.RetrieveStyleRelationsDocument();

            var styles = styleRelationsDocument.Elements("Style")
                                               .Where(
                                                   s => s.Element("AudiologicalStyle").Attribute("Id").Value == audiologicalStyle
                                                        && s.Element("AudiologicalStyle").Elements("HardwarePlatform").Attributes("Uid")
                                                            .Any(hwpc => hwpc.Value == hardwarePlatform.ToString()))
                                               .Select(s => s.Attribute("Id").Value);
            return styles;
        }
        #endregion Double hop
    }
}
