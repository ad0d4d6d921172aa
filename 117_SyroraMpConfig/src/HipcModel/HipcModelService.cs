/*
 * Answers questions about hearing instrument models and their release packages by reading the full
 * portfolio XML from DocumentRetrieval. Two cached arrays of versioned models, one for HI and BAHS
 * devices and one for CROS transmitters, are built lazily from that document and cleared when its
 * update event fires. When an IFilterPortfolio is composed, available models and DemoFlex
 * instruments go through its filters, and the portfolio is regenerated first whenever it reports
 * that this is needed; without one, the unfiltered HI/BAHS list is used. Cofittability compares
 * model id and release package major version, and for newer firmware generations also hardware
 * properties. Most lookups first validate the model against both caches.
 */
using Syrora.MpConfig.Contracts;
using Syrora.MpConfig.Core;
using Syrora.MpConfig.Extensions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Xml.Linq;

namespace Syrora.MpConfig.HipcModel
{
	public partial class HipcModelService : IQueryHipcModel
	{
		/// <summary>
		/// Stores the collaborators and subscribes to portfolio updates; portfolioService and
		/// loggerFactory may be null, and every use of them tolerates that.
		/// </summary>
		public HipcModelService(DocumentRetrieval documentRetrieval, HardwarePlatformResolver hardwarePlatformResolver,
			BrandingRestrictions brandingRestrictions,
			HiidToHipcConversion hiidToHipcConversion, HipcToHiidConversion hipcToHiidConversion,
			DevelopmentModelDetailsResolver developmentModelDetailsResolver, DevelopmentModelSupport developmentModels,
			IFilterPortfolio portfolioService, ILoggerFactory loggerFactory)
		{
			this.loggerFactory = loggerFactory;
			this.documentRetrieval = documentRetrieval;
			this.hardwarePlatformResolver = hardwarePlatformResolver;
			this.brandingRestrictions = brandingRestrictions;
			this.hiidToHipcConversion = hiidToHipcConversion;
			this.hipcToHiidConversion = hipcToHiidConversion;
			PortfolioService = portfolioService;
			this.developmentModels = developmentModels;
			this.developmentModelDetailsResolver = developmentModelDetailsResolver;

			// The handler is attached after all fields are assigned, because it reads
			// PortfolioService and the caches when it runs.
			this.documentRetrieval.DocumentUpdated += (string documentId, Version version, XElement document) =>
			{
				// Only the full portfolio document feeds the caches, so updates to other documents
				// leave them intact.
				if (documentId == "HearingSystemConfiguration.FullPortfolio")
				{
					//Cache invalidation for crosDevices and hiAndBahsDevices
					crosDevices = null;
					hiAndBahsDevices = null;
					// Clearing the caches first means RegeneratePortfolio reads HiAndBahsDevices
					// rebuilt from the new document rather than from stale arrays.
					RegeneratePortfolio();
				}
			};
		}

		/// <summary>
		/// Collects every brand under each generic model's internal instrument models; Distinct
		/// removes repeats only as far as InternalInstrumentBrand's equality treats them as equal.
		/// </summary>
		public InternalInstrumentBrand[] GetSupportedBrands()
		{
			using PerformanceSensor perf = loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetSupportedBrands));

			return documentRetrieval.RetrieveFullPortfolioDocument().Elements("GenericModel").Elements("InternalInstrumentModel").Elements("InternalInstrumentBrand")
				.Select(brand =>
				{
					// A missing Id or Uid attribute throws NullReferenceException, and a
					// non-numeric Uid makes uint.Parse throw.
					return new InternalInstrumentBrand
					{
						InternalInstrumentBrandId = brand.Attribute("Id").Value,
						InternalInstrumentBrandUid = uint.Parse(brand.Attribute("Uid").Value)
					};
				})
				.Distinct().ToArray();
		}


        /// <summary>
        /// Does nothing without a portfolio service; otherwise maps each HI/BAHS model through
        /// DoGetAllInstruments and hands the whole set to the filter. Reading HiAndBahsDevices
        /// rebuilds the caches if they were cleared.
        /// </summary>
        private void RegeneratePortfolio()
        {
			if (PortfolioService != null)
			{
				var rawDevices = HiAndBahsDevices.Select(DoGetAllInstruments).ToArray();
				PortfolioService.RegeneratePortfolio(rawDevices);
			}
		}

		public VersionedModel[] GetAvailablePortfolio()
		{
			using PerformanceSensor perf = loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailablePortfolio));

			// Without a portfolio service the null-conditional yields false, so no regeneration is
			// attempted and the unfiltered list is returned.
			if (PortfolioService?.RegeneratePortfolioRequired ?? false)
			{
				RegeneratePortfolio();
			}

			return DoGetAvailableModels();
		}

		public HearingDeviceConfiguration[] GetAvailableDemoFlexInstruments(HearingDeviceConfiguration instrument)
		{
			using PerformanceSensor perf = loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), $"{nameof(GetAvailableDemoFlexInstruments)}({nameof(HearingDeviceConfiguration)})");

			// Unlike GetAvailablePortfolio, DemoFlex has no unfiltered fallback, so a missing
			// portfolio service is an error here.
			if (PortfolioService == null)
			{
				throw new InvalidOperationException($"Instance of {nameof(IFilterPortfolio)} needs to be composed for providing DemoFlex information");
			}

			if (PortfolioService.RegeneratePortfolioRequired)
			{
				RegeneratePortfolio();
			}

			// Compared against the exact HIPC value string; any other value, including a missing
			// property, counts as not removable.
			var removableSpeaker = instrument.RemovableSpeaker() == "HIPC.RemovableSpeaker.Yes";

			// First throws InvalidOperationException when the instrument's model is not among the
			// HI/BAHS devices; with several release packages of that model, the family comes from
			// the first one found.
			var family = (from x in HiAndBahsDevices
						  where x.InternalInstrumentModel == instrument.InternalInstrumentModel()
						  select x.InternalInstrumentFamily).First();

			var releasePackageVersion = instrument.ReleasePackageVersion();
			// Candidates are all HI/BAHS models of the same family whose release package version
			// passes MajorMinorEquals against the instrument's version.
			var listOfVersionedModels = from x in HiAndBahsDevices
										where x.InternalInstrumentFamily == family && x.ReleasePackageVersion.MajorMinorEquals(releasePackageVersion)
										select x;

			//Assume this is a default instrument (DemoFlex is based on default) - and create a list of all feasible configurations,
			//that match a given generic model (either defined on the model or fall back to specific instrument/release package version)

			var historicVersioned = PortfolioService.FilterDemoFlexPortfolio(listOfVersionedModels.ToVersionedModelsInternal());

			// The source instrument's model and generic model entries are dropped so they are not
			// handed on as fixed properties for each candidate; all other properties are passed
			// unchanged.
			var excludedProperties = new string[] { "HIPC.InternalInstrumentModel", "HIPC.GenericModel" };
			var propertySet = ((IEnumerable<KeyValuePair<string, object>>)instrument.Properties).Where(x => !excludedProperties.Contains(x.Key)).ToImmutableDictionary();

			var instruments = new List<HearingDeviceConfiguration>();
			foreach (var currentModel in historicVersioned)
			{
				// Every candidate is created with the source instrument's release package version,
				// not the candidate's own.
				HearingDeviceConfiguration current = DoCreateInstrument(currentModel.InternalInstrumentModel, instrument.ReleasePackageVersion(), propertySet, removableSpeaker);

				// Branding is checked on each created instrument before its activation state is
				// asked for.
				ValidateBrandingRestrictions(current);

				// The roll states code in the Portfolio service would never return NotSelectable, because that really only makes sense to do in the client. The check has therefore been moved to here instead:
				if (PortfolioService.GetActivationState(current.Properties) != ActivationStateInternal.NotSelectable)
				{
					// Instruments whose activation state is NotSelectable are left out; all other
					// states are kept.
					instruments.Add(current);
				}
			}

			return instruments.ToArray();
		}

		public InstrumentsTree GetAvailableInstruments(VersionedModel model)
		{
			using PerformanceSensor perf = loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), $"{nameof(GetAvailableInstruments)}({nameof(VersionedModel)})");

			return DoGetAvailableInstruments(model);
		}

		/// <summary>
		/// Each model is resolved on its own, in input order; an empty array yields an empty array.
		/// </summary>
		public InstrumentsTree[] GetAvailableInstruments(VersionedModel[] models)
		{
			using PerformanceSensor perf = loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), $"{nameof(GetAvailableInstruments)}({nameof(VersionedModel)}[])");

			return models.Select(DoGetAvailableInstruments).ToArray();
		}

		public VersionedModel GetLatestModelVersion(VersionedModel model)
		{
			using PerformanceSensor perf = loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), $"{nameof(GetLatestModelVersion)}({nameof(VersionedModel)})");

			return DoGetLatestModelVersion(model);
		}

		/// <summary>
		/// Only model id and release package version are taken from the instrument;
		/// InternalInstrumentFamily stays unset, and the lookup does not use it.
		/// </summary>
		public VersionedModel GetLatestModelVersion(HearingDeviceConfiguration instrument)
		{
			using PerformanceSensor perf = loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), $"{nameof(GetLatestModelVersion)}({nameof(HearingDeviceConfiguration)})");

			return DoGetLatestModelVersion(new VersionedModel
			{
				InternalInstrumentModel = instrument.InternalInstrumentModel(),
				ReleasePackageVersion = instrument.ReleasePackageVersion()
			});
		}

		public VersionedModel GetLatestCofittableModelVersion(VersionedModel model)
		{
			using PerformanceSensor perf = loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), $"{nameof(GetLatestCofittableModelVersion)}({nameof(VersionedModel)})");

			return DoGetLatestCofittableModelVersion(model);
		}

		public VersionedModel GetLatestCofittableModelVersion(HearingDeviceConfiguration instrument)
		{
			using PerformanceSensor perf = loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), $"{nameof(GetLatestCofittableModelVersion)}({nameof(HearingDeviceConfiguration)})");

			return DoGetLatestCofittableModelVersion(new VersionedModel
			{
				InternalInstrumentModel = instrument.InternalInstrumentModel(),
				ReleasePackageVersion = instrument.ReleasePackageVersion()
			});
		}

		public bool AreModelsCofittable(VersionedModel model1, VersionedModel model2)
		{
			using PerformanceSensor perf = loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), $"{nameof(AreModelsCofittable)}({nameof(VersionedModel)}, {nameof(VersionedModel)})");

			return InternalAreModelsCofittable(model1, model2);
		}

		/// <summary>
		/// Checks run in a fixed order and the first mismatch decides the result: model id gives
		/// Fail_IIM, release package major version gives Fail_RPN, then hardware properties. Both
		/// instruments are validated before any comparison.
		/// </summary>
		public CofittabilityResult AreInstrumentsCofittable(HearingDeviceConfiguration instrument1, HearingDeviceConfiguration instrument2)
		{
			using PerformanceSensor perf = loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), $"{nameof(AreModelsCofittable)}({nameof(HearingDeviceConfiguration)}, {nameof(HearingDeviceConfiguration)})");

			ValidateInstrument(instrument1);
			ValidateInstrument(instrument2);

			var internalInstrumentModel1 = instrument1.InternalInstrumentModel();
			var internalInstrumentModel2 = instrument2.InternalInstrumentModel();
			if (internalInstrumentModel1 != internalInstrumentModel2)
			{
				return CofittabilityResult.Fail_IIM;
			}

			var releasePackageVersion1 = instrument1.ReleasePackageVersion();
			var releasePackageVersion2 = instrument2.ReleasePackageVersion();
			// Only the major part counts, so 4.1 and 4.7 pass this step while 4.1 and 5.0 fail it.
			if (releasePackageVersion1.Major != releasePackageVersion2.Major)
			{
				return CofittabilityResult.Fail_RPN;
			}

			// The generic model property wins; only when it is null is the id looked up in the
			// portfolio from the first instrument's model and version.
			var genericModelId = instrument1.GenericModel() ?? GetGenericModelId(internalInstrumentModel1, releasePackageVersion1);
			var genericModelDocument = documentRetrieval.RetrieveGenericModelDocument(genericModelId, releasePackageVersion1);
			// Missing Generation metadata leaves the generation null, and Version's >= then yields
			// false against a non-null Gen_7_3, so the hardware comparison is skipped; a malformed
			// string makes the Version constructor throw.
			Version genericModelFirmwareGeneration = MetadataLookup.TryGetMetadata(genericModelDocument, "Generation", out string genericModelGenerationString) ? new Version(genericModelGenerationString) : null;
			if (genericModelFirmwareGeneration >= Gen_7_3) 
			{
				// Both properties must exist on both instruments; a missing one throws rather than
				// failing the check, and the first differing value ends the loop with
				// Fail_HardwareConfiguration.
				foreach (string propertyName in new[] { "HIPC.Microphone", "HIPC.MotionSensor" })
				{
					if (!instrument1.TryGetPropertyValue<string>(propertyName, out var valueInstrument1))
					{
						throw new ArgumentException($"The instrument does not have a {propertyName} property.", nameof(instrument1));
					}
					if (!instrument2.TryGetPropertyValue<string>(propertyName, out var valueInstrument2))
					{
						throw new ArgumentException($"The instrument does not have a {propertyName} property.", nameof(instrument2));
					}
					if (valueInstrument1 != valueInstrument2)
					{
						Logger?.LogInformation($"The instruments are not cofittable. Reason: The {propertyName} property is different ('{valueInstrument1}', '{valueInstrument2}'.");
						return CofittabilityResult.Fail_HardwareConfiguration;
					}
				}
			}

			return CofittabilityResult.Success;
		}

		public bool AreModelsCofittable(HearingDeviceConfiguration instrument, VersionedModel model)
		{
			using PerformanceSensor perf = loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), $"{nameof(AreModelsCofittable)}({nameof(HearingDeviceConfiguration)}, {nameof(VersionedModel)})");

			return InternalAreModelsCofittable(new VersionedModel
			{
				InternalInstrumentModel = instrument.InternalInstrumentModel(),
				ReleasePackageVersion = instrument.ReleasePackageVersion()
			}, model);
		}

		/// <summary>
		/// Passes straight to the resolver without the ValidateModelVersion check the other lookups
		/// make.
		/// </summary>
		public DevelopmentModelDetails GetDevelopmentModelDetails(VersionedModel model)
		{
			using PerformanceSensor perf = loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), $"{nameof(GetDevelopmentModelDetails)}({nameof(VersionedModel)})");

			return developmentModelDetailsResolver.GetDevelopmentModelDetails(model.InternalInstrumentModel, model.ReleasePackageVersion);
		}

		private string GetGenericModelId(VersionedModel model)
		{
			return GetGenericModelId(model.InternalInstrumentModel, model.ReleasePackageVersion);
		}

		/// <summary>
		/// Finds the generic model that has an internal instrument model with this id and a release
		/// package passing MajorMinorEquals; no match gives null, while more than one match makes
		/// SingleOrDefault throw InvalidOperationException.
		/// </summary>
		private string GetGenericModelId(string internalInstrumentModel, Version releasePackageVersion)
		{
			return documentRetrieval.RetrieveFullPortfolioDocument().Elements("GenericModel").SingleOrDefault(x =>
						 x.Elements("InternalInstrumentModel").Any(iim =>
								iim.Attribute("Id").Value == internalInstrumentModel &&
								iim.Elements("ReleasePackage").Any(rp => releasePackageVersion.MajorMinorEquals(new Version(rp.Attribute("ReleasePackageVersion").Value))
								))
			)?.Attribute("Id").Value;
		}

		/// <summary>
		/// Returns found, configuration package checksum and ES platform checksum; without a
		/// Checksums element the result is (false, 0, 0). Once it exists both children are
		/// required, and uint.Parse throws on non-numeric text.
		/// </summary>
		private static (bool, uint, uint) GetChecksumValues(XElement genericModel)
		{
			var checksums = genericModel.Element("Checksums");
			if (checksums == null)
			{
				return (false, 0u, 0u);
			}

			return (true, uint.Parse(checksums.Element("ConfigurationPackageChecksum").Value), uint.Parse(checksums.Element("ESPlatformChecksum").Value));
		}

		/// <summary>
		/// A null cache triggers InitializeVersionedModels, which refills both arrays at once.
		/// </summary>
		private VersionedModel[] CrosDevices
		{
			get
			{
				if (crosDevices == null)
				{
					InitializeVersionedModels();
				}
				return crosDevices;
			}
		}

		private VersionedModel[] HiAndBahsDevices
		{
			get
			{
				if (hiAndBahsDevices == null)
				{
					InitializeVersionedModels();
				}
				return hiAndBahsDevices;
			}
		}

		/// <summary>
		/// Produces one VersionedModel per ReleasePackage under each internal instrument model,
		/// tagged with the parent generic model's HearingDeviceType; a generic model of type HI
		/// with one model and two release packages yields two HI entries.
		/// </summary>
		private void InitializeVersionedModels()
		{
			var allVersionedModels = documentRetrieval.RetrieveFullPortfolioDocument().Elements("GenericModel").SelectMany(gm =>
										gm.Elements("InternalInstrumentModel").SelectMany(internalInstrumentModel =>
												internalInstrumentModel.Elements("ReleasePackage").Select(x => (new VersionedModel
												{
													InternalInstrumentModel = internalInstrumentModel.Attribute("Id").Value,
													ReleasePackageVersion = new Version(x.Attribute("ReleasePackageVersion").Value),
													InternalInstrumentFamily = internalInstrumentModel.Element("InternalInstrumentFamily").Attribute("Id").Value
												}, gm.Attribute("HearingDeviceType").Value))))
									.ToArray();

			// Device types other than HI, BAHS and CrosTransmitter land in neither list, so such
			// models fail ValidateModelVersion.
			hiAndBahsDevices = allVersionedModels.Where(x => x.Item2 == "HI" || x.Item2 == "BAHS").Select(x => x.Item1).ToArray();
			crosDevices = allVersionedModels.Where(x => x.Item2 == "CrosTransmitter").Select(x => x.Item1).ToArray();
		}

		/// <summary>
		/// With a portfolio service the HI/BAHS list is converted to the internal form, filtered,
		/// and converted back; CROS transmitters are never offered as available models.
		/// </summary>
		private VersionedModel[] DoGetAvailableModels()
		{
			//In case PortfolioService (IFilterPortfolio) is null (e.g. FBP offline scenario) - we make the fallback by making HiAndBahsDevices the database of available instruments.
			return PortfolioService != null ? PortfolioService.FilterPortfolio(HiAndBahsDevices.ToVersionedModelsInternal()).ToVersionedModels() : HiAndBahsDevices;
		}

		/// <summary>
		/// Validation throws first for unknown combinations; HI/BAHS is searched before CROS, and
		/// CROS is consulted only when the first search returns null.
		/// </summary>
		private VersionedModel DoGetLatestModelVersion(VersionedModel model)
		{
			ValidateModelVersion(model);

			var latest = HiAndBahsDevices.GetLatestVersionedModel(model) ?? CrosDevices.GetLatestVersionedModel(model);
			return latest;
		}

		/// <summary>
		/// Chooses among filtered available models, not all known ones: for input 3.1 with 3.0, 3.2
		/// and 4.0 available, the result is 3.2. Null is returned when the filter leaves no model
		/// of the same id and major version.
		/// </summary>
		private VersionedModel DoGetLatestCofittableModelVersion(VersionedModel model)
		{
			ValidateModelVersion(model);

			var availableInstruments = DoGetAvailableModels();
			var cofittableInstruments = availableInstruments.Where(x => x.InternalInstrumentModel == model.InternalInstrumentModel && x.ReleasePackageVersion.Major == model.ReleasePackageVersion.Major);
			var latest = cofittableInstruments.OrderByDescending(x => x.ReleasePackageVersion).FirstOrDefault();
			return latest;
		}

		/// <summary>
		/// Both models must be known before comparing; the result is true only for the same model
		/// id and the same major version, so 2.1 and 2.5 match while 2.1 and 3.0 do not.
		/// </summary>
		private bool InternalAreModelsCofittable(VersionedModel model1, VersionedModel model2)
		{
			ValidateModelVersion(model1);
			ValidateModelVersion(model2);

			var r = model1 != null && model2 != null && model1.InternalInstrumentModel == model2.InternalInstrumentModel && model1.ReleasePackageVersion.Major == model2.ReleasePackageVersion.Major;
			return r;
		}

		private void ValidateModelVersion(VersionedModel model)
		{
			ValidateModelVersion(model.InternalInstrumentModel, model.ReleasePackageVersion);
		}

		/// <summary>
		/// A combination is valid if either cache contains it; otherwise the exception is logged in
		/// detail and then thrown.
		/// </summary>
		private void ValidateModelVersion(string internalInstrumentModel, Version releasePackageVersion)
		{
			if (
				!HiAndBahsDevices.ContainsVersionedModel(internalInstrumentModel, releasePackageVersion) &&
				!CrosDevices.ContainsVersionedModel(internalInstrumentModel, releasePackageVersion)
			)
			{
				var argumentException = new ArgumentException($"The combination of the internal instrument model '{internalInstrumentModel}' and release package version '{releasePackageVersion}' in the provided input is not valid.");
				Logger?.LogError(argumentException.GetDetailedException());
				throw argumentException;
			}
		}

		/// <summary>
		/// Created on first use and then reused; it stays null without a logger factory, which is
		/// why each logging call uses the null-conditional operator.
		/// </summary>
		private ILogger Logger => logger ??= loggerFactory?.CreateLogger<HipcModelService>();
		private ILogger logger;
		private readonly ILoggerFactory loggerFactory;

		private readonly DocumentRetrieval documentRetrieval;
		private readonly HardwarePlatformResolver hardwarePlatformResolver;
		private readonly BrandingRestrictions brandingRestrictions;
		private readonly HiidToHipcConversion hiidToHipcConversion;
		private readonly HipcToHiidConversion hipcToHiidConversion;
		private readonly DevelopmentModelSupport developmentModels;
		private readonly DevelopmentModelDetailsResolver developmentModelDetailsResolver;
		/// <summary>
		/// Optional; null selects the unfiltered fallback in DoGetAvailableModels and makes
		/// GetAvailableDemoFlexInstruments throw.
		/// </summary>
		private IFilterPortfolio PortfolioService { get; }

		/// <summary>
		/// Null means not yet built or cleared by a portfolio update; both are filled together by
		/// InitializeVersionedModels.
		/// </summary>
		private VersionedModel[] crosDevices;
		private VersionedModel[] hiAndBahsDevices;
	}
}
