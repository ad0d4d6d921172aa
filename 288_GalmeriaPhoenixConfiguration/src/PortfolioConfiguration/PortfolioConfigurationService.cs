/*
 * Decides which instrument models, styles, hardware platforms and feature variants a market may
 * offer. It merges a market document from the backend reader with a local, saved portfolio
 * configuration and with development-model rules. The constructor only fixes the data folder; the
 * market document loads on first use, and most answers are cached after their first computation.
 * Activation codes and delayed activation write style entries into the local configuration and
 * save it. The filtering methods read that local state, so a successful activation changes their
 * later results.
 */
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Linq;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Microsoft.Extensions.Logging;
// using Galmeria.Phoenix.Configuration.PortfolioConfiguration.ActivationCodes;

namespace Galmeria.Phoenix.Configuration.PortfolioConfiguration;

/// <summary>
/// Registered as a singleton, so the cached market document, flags and local configuration live for
/// the whole composition container.
/// </summary>
[Export(typeof(IFilterPortfolio), IsSingleton = true)]
public class PortfolioConfigurationService : IFilterPortfolio
{
	private const string CommonApplicationDataKey = "CommonApplicationData";
	private const string ManufacturerInfoKey = "ManufacturerInfoLocation";
	private const string InstalledMarketKey = "MarketName";
	private const string DefaultInstalledMarket = "DEFAULT";
	/// <summary>
	/// Wrapped in Lazy so the backend is not read until first use; if the factory throws, Lazy's
	/// default mode caches the exception and rethrows it on every later access.
	/// </summary>
	private readonly Lazy<XElement> marketConfigurationDocument;
	private readonly ILoggerFactory loggerFactory;
	private ILogger logger;

	public string ConfigurationDataAddress { get; set; }

	/// <summary>
	/// Created on first use and cached; stays null when no logger factory was supplied, which is
	/// why every call site uses ?.
	/// </summary>
	private ILogger Logger => logger ??= loggerFactory?.CreateLogger<PortfolioConfigurationService>();

	private IConfigurationBackendReaderService BackendReaderService { get; set; }

	private XElement MarketConfigurationDocument => this.marketConfigurationDocument.Value;

	public Version ApplicationVersion { get; }

	/// <summary>
	/// Cache for DevelopmentModelFilterEnabled; null means not yet computed.
	/// </summary>
	private bool? developmentModelFilterEnabled;

	/// <summary>
	/// True only when the market document's Release attribute parses as a Version and, after
	/// ToMajorMinor on both sides, is lower than the application version; a missing or unparsable
	/// attribute, or no version provider, gives false. Computed once and cached.
	/// </summary>
	private bool DevelopmentModelFilterEnabled =>
		(bool)(developmentModelFilterEnabled ?? (developmentModelFilterEnabled =
			Version.TryParse(
				this.MarketConfigurationDocument.Attribute("Release")?.Value, out var version) &&
			this.ApplicationVersion != null && version.ToMajorMinor() < this.ApplicationVersion.ToMajorMinor()));

	private LocalPortfolioConfiguration localConfiguration;
	private readonly DevelopmentModelSupport developmentModels;

	/// <summary>
	/// Built on first access from ConfigurationDataAddress, so setting that property after the
	/// first use has no effect on the file in use.
	/// </summary>
	private LocalPortfolioConfiguration LocalConfiguration => this.localConfiguration ??=
		new LocalPortfolioConfiguration(Path.Combine(this.ConfigurationDataAddress, "LocalPortfolioConfiguration.enc"), this.loggerFactory);

	private IServiceConfigurationProvider ServiceConfigurationProvider { get; set; }

	[ImportingConstructor]
	public PortfolioConfigurationService(
		IConfigurationBackendReaderService backendReaderService,
		[Instance(IsOptional = true)] IConfigurationDataAddressProvider configurationDataAddressProvider,
		[Instance(IsOptional = true)] IPortfolioConfigurationServiceProvider portfolioConfigurationServiceProvider,
		[Instance(IsOptional = true)] IServiceConfigurationProvider serviceConfigurationProvider,
		[Instance(IsOptional = true)] IApplicationVersionProvider applicationVersionProvider,
		DevelopmentModelSupport developmentModels,
		[Instance(IsOptional = true)] ILoggerFactory loggerFactory)
	{
		this.loggerFactory = loggerFactory;
		this.developmentModels = developmentModels;
		this.BackendReaderService = backendReaderService;
		this.ServiceConfigurationProvider = serviceConfigurationProvider;
		this.ApplicationVersion = applicationVersionProvider?.ApplicationVersion;

		// The backend reader is the only required dependency: it supplies every document this
		// class reads, so construction logs and throws instead of failing later.
		if (this.BackendReaderService == null)
		{
			var exception = new ArgumentNullException(nameof(backendReaderService));
			this.Logger?.LogError(
				"Initialized without a backend readerService: \n {Exception}",
				exception.GetDetailedException());
			throw exception;
		}

		// The data folder must be set before the Lazy is created, because LocalConfiguration
		// depends on it.
		this.InitializeConfigurationDataAddress(configurationDataAddressProvider, serviceConfigurationProvider);
		this.marketConfigurationDocument = new Lazy<XElement>(
			() => this.InitializeMarketConfiguration(portfolioConfigurationServiceProvider, serviceConfigurationProvider));
	}

	/// <summary>
	/// Chooses the data folder in order: the provider's address; then the CommonApplicationData
	/// value plus ConfigurationData; then a ConfigurationData folder beside this assembly. Empty
	/// strings count as absent at both steps.
	/// </summary>
	private void InitializeConfigurationDataAddress(IConfigurationDataAddressProvider configurationDataAddressProvider,
		IServiceConfigurationProvider serviceConfigurationProvider)
	{
		this.ConfigurationDataAddress = configurationDataAddressProvider?.ConfigurationDataAddress;

		if (string.IsNullOrEmpty(this.ConfigurationDataAddress))
		{
			var commonAppDataAddress =
				serviceConfigurationProvider?.LookupValue(PortfolioConfigurationService.CommonApplicationDataKey);

			this.ConfigurationDataAddress = !string.IsNullOrEmpty(commonAppDataAddress)
				? Path.Combine(commonAppDataAddress, "ConfigurationData")
				: Path.Combine(
					Path.GetDirectoryName(typeof(PortfolioConfigurationService).Assembly.Location),
					"ConfigurationData");
		}

		this.Logger?.LogDebug(() => "ConfigurationData address: " + this.ConfigurationDataAddress);
	}

	/// <summary>
	/// Picks the market id in order: the provider's InstalledMarket, the manufacturer info file,
	/// then DEFAULT. The chosen id must appear as a Market element in AvailableMarkets, otherwise
	/// DEFAULT is used. For example, id XY not listed loads
	/// PortfolioConfiguration.MarketPortfolioConfiguration.DEFAULT.
	/// </summary>
	private XElement InitializeMarketConfiguration(IPortfolioConfigurationServiceProvider portfolioConfigurationServiceProvider,
		IServiceConfigurationProvider serviceConfigurationProvider)
	{
		var marketId = portfolioConfigurationServiceProvider?.InstalledMarket;
		if (string.IsNullOrEmpty(marketId))
		{
			marketId = PortfolioConfigurationService.GetInstalledMarketFromConfigurationFile(serviceConfigurationProvider);
		}

		if (string.IsNullOrEmpty(marketId))
		{
			marketId = PortfolioConfigurationService.DefaultInstalledMarket;
		}

		this.Logger?.LogDebug(() => "Installed market: " + marketId);
		var allMarkets = this.BackendReaderService.RetrieveDocument("PortfolioConfiguration.AvailableMarkets");
		if (allMarkets.Elements("Market").All(x => x.Value != marketId))
		{
			this.Logger?.LogDebug("Falling back to use default market configuration");
			marketId = PortfolioConfigurationService.DefaultInstalledMarket;
			// DEFAULT must itself be listed; otherwise there is no usable document and the Lazy
			// stores this exception.
			if (allMarkets.Elements("Market").All(x => x.Value != marketId))
			{
				throw new ArgumentException("There is no market configuration defined for the default market");
			}
		}

		return this.BackendReaderService.RetrieveDocument("PortfolioConfiguration.MarketPortfolioConfiguration."+marketId);
	}

	/// <summary>
	/// Returns an empty string when no path is configured, the file is absent or unreadable as XML,
	/// and null when the MarketName element is missing; the caller treats both the same way.
	/// </summary>
	private static string GetInstalledMarketFromConfigurationFile(IServiceConfigurationProvider serviceConfigurationProvider)
	{
		var manufacturerInfo = serviceConfigurationProvider?.LookupValue(PortfolioConfigurationService.ManufacturerInfoKey);

		if (string.IsNullOrEmpty(manufacturerInfo) || !File.Exists(manufacturerInfo))
		{
			return string.Empty;
		}

		try
		{
			return XElement.Load(manufacturerInfo).Element(PortfolioConfigurationService.InstalledMarketKey)?.Value;
		}
		catch (Exception exception) when (exception is FileNotFoundException or UriFormatException or XmlException)
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Each early return hands back the all-false result with kind None, so callers can tell a
	/// rejected code from an applied one by ValidCode.
	/// </summary>
	public ActivationResultInternal TryActivateInstruments(string activationCode, VersionedModelInternal[] models)
	{
		using var activationLogger = this.loggerFactory?.CreatePerformanceSensor(nameof(PortfolioConfigurationService), $"{nameof(this.TryActivateInstruments)}(activationCode)");
		var result = new ActivationResultInternal { ValidCode = false, PortfolioModified = false, PortfolioSaved = false, ActivationKind = ActivationResultInternal.KindInternal.None };

		// With full portfolio on, codes are refused outright, because every instrument is already
		// selectable.
		if (this.FullPortfolioEnabled)
		{
			this.Logger?.LogWarning("Full portfolio is enabled, therefore all instruments are selectable. Activation codes cannot be used until portfolio is updated.");
			return result;
		}

		var decryptedActivationCode = ActivationCodeEncryption.DecryptActivationCodeToFeatureString(activationCode);
		if (decryptedActivationCode.Result != DecryptionResult.Success)
		{
			return result;
		}

		var hipcEntities = this.FeatureStringToHipcEntities(decryptedActivationCode.FeatureString);
		if (hipcEntities == null)
		{
			return result;
		}

		// Single cannot fail here: FeatureStringToHipcEntities returns null unless exactly one
		// InternalInstrumentModel entry exists. The model must also be among the caller's models.
		var targetedModel = models.FirstOrDefault(iim => iim.InternalInstrumentModel == hipcEntities.Single(dd => dd.Key == "HIPC.InternalInstrumentModel").Value);
		if (targetedModel == null)
		{
			return result;
		}

		var styles = hipcEntities.Where(dd => dd.Key == "HIPC.Style");
		// A code naming no style applies to the variation All.
		var variations = styles.Any() ? styles.Select(st => st.Value) : new[] { "All" };

		var activationState =
			decryptedActivationCode.Action == ActivationAction.Activate
				? LocalPortfolioConfiguration.StyleConfiguration.AllFeaturesSelectable
				: LocalPortfolioConfiguration.StyleConfiguration.AllFeaturesDisabled;

		// Entries are only staged in memory here; the single Save below writes them, and its
		// result becomes PortfolioSaved.
		foreach (var variation in variations)
		{
			this.ModifyLocalConfiguration(targetedModel.InternalInstrumentModel, variation, activationState);
		}

		var activationKind = decryptedActivationCode.Action == ActivationAction.Activate
			? ActivationResultInternal.KindInternal.Activation
			: ActivationResultInternal.KindInternal.Deactivation;
		return new ActivationResultInternal {
			ActivationKind = activationKind,
			ValidCode = true,
			PortfolioModified = true,
			PortfolioSaved = this.LocalConfiguration.Save()
		};
	}

	/// <summary>
	/// Acts only when GetActivationState says DelayedActivated. Each style the resolver returns is
	/// stored as Selectable with its features. True needs at least one style and a successful save.
	/// </summary>
	public bool TryDelayedActivate(ReadOnlyDictionary<string, object> instrument)
	{
		using var sensor = this.loggerFactory?.CreatePerformanceSensor(nameof(PortfolioConfigurationService), nameof(this.TryDelayedActivate));
		if (this.GetActivationState(instrument) == ActivationStateInternal.DelayedActivated)
		{
			var iim = instrument.TryGetValue<string>("HIPC.InternalInstrumentModel", out var value) ? value : null;
			var marketConfiguration = new MarketConfiguration(iim, this.MarketConfigurationDocument);
			var portfolioResolver = new PortfolioResolver(iim, marketConfiguration, this.LocalConfiguration);
			var delayedActivateStyles = portfolioResolver.ResolveConfigurationToDelayedActivate(instrument).ToArray();
			foreach (var style in delayedActivateStyles)
			{
				this.LocalConfiguration.AddStyleConfiguration(iim, style.Key,
					new LocalPortfolioConfiguration.StyleConfiguration { Features = style.Value, State = LocalPortfolioConfiguration.StyleConfiguration.ActivationState.Selectable });
			}

			return delayedActivateStyles.Any() && this.LocalConfiguration.Save();
		}

		return false;
	}

	/// <summary>
	/// Parses a feature string of the form variable:variant;variant,variable:variant into pairs of
	/// (variable Name, variant Name) from the EPDS reference data. Any unknown variable or variant
	/// makes the whole result null. An entity without a colon uses the same text as variable and
	/// variant.
	/// </summary>
	private IEnumerable<KeyValuePair<string, string>> FeatureStringToHipcEntities(string featureString)
	{
		var epdsReferenceData = this.BackendReaderService.RetrieveDocument("PortfolioConfiguration.EpdsReferenceData");
		var brandedProductModels = this.BackendReaderService.RetrieveDocument("PortfolioConfiguration.BrandedProductModels");

		var hipcList = new List<KeyValuePair<string, string>>();
		var featureEntities = featureString.Split(',');

		foreach (var featureEntity in featureEntities)
		{
			var variableParts = featureEntity.Split(':');
			var featureVariable = variableParts.First();
			var featureVariants = variableParts.Last().Split(';');

			// Variable 5 carries a branded product model id. It must name exactly one variant, and
			// that id is replaced by the product model's InternalInstrumentModel id under variable
			// 2693. For example, 5:123 becomes 2693 with the Id of product model 123's
			// InternalInstrumentModel element.
			if (featureVariable == "5")
			{
				if (featureVariants.Length != 1)
				{
					return null;
				}

				var internalInstrumentModel = brandedProductModels
					.Elements("ProductModel")
					.SingleOrDefault(x => x.Attribute("Id").Value == featureVariants.Single())
					?.Element("InternalInstrumentModel").Attribute("Id").Value;

				if (string.IsNullOrEmpty(internalInstrumentModel))
				{
					return null;
				}

				featureVariable = "2693";
				featureVariants = new string[] { internalInstrumentModel };
			}

			// SingleOrDefault throws if reference data holds two variables with the same Id,
			// rather than picking one.
			var variable = epdsReferenceData.Elements("Variable")
				.SingleOrDefault(variable => variable.Attribute("Id").Value == featureVariable);

			if (variable == null)
			{
				return null;
			}

			foreach (var featureVariant in featureVariants)
			{
				var variant = variable.Elements("Variant")
					.SingleOrDefault(variant => variant.Attribute("Id").Value == featureVariant)?.Attribute("Name").Value;
				if (string.IsNullOrEmpty(variant))
				{
					return null;
				}

				hipcList.Add(new KeyValuePair<string, string>(variable.Attribute("Name").Value, variant));
			}
		}

		// An empty list, or one without exactly one InternalInstrumentModel entry, is reported as
		// null like any other parse failure.
		return hipcList.Any() && PortfolioConfigurationService.AreValidHipcEntities(hipcList) ? hipcList : null;
	}

	private static bool AreValidHipcEntities(IEnumerable<KeyValuePair<string, string>> hipcEntities)
	{
		// Exactly one: zero or two InternalInstrumentModel entries both fail.
		return hipcEntities.Count(x => x.Key == "HIPC.InternalInstrumentModel") == 1;
	}

	/// <summary>
	/// Throws if the market document has no Guid attribute.
	/// </summary>
	private string MarketConfigurationGuid => this.MarketConfigurationDocument.Attribute("Guid").Value;

	/// <summary>
	/// Regeneration is needed when the local configuration was built for a different market
	/// document Guid; with full portfolio on it is never needed.
	/// </summary>
	public bool RegeneratePortfolioRequired =>
		!this.FullPortfolioEnabled && this.MarketConfigurationGuid != this.LocalConfiguration.MarketPortfolioConfigurationGuid;

	/// <summary>
	/// Keeps the models whose trees survive the normal filter, with duplicates removed. It stores
	/// them with the current market Guid, the value RegeneratePortfolioRequired compares against.
	/// </summary>
	public void RegeneratePortfolio(InstrumentsTreeInternal[] instrumentTrees)
	{
		using var regenerationLogger = this.loggerFactory?.CreatePerformanceSensor(nameof(PortfolioConfigurationService), nameof(this.RegeneratePortfolio));
		var internalInstrumentModels = instrumentTrees.Select(this.DoFilterInstrumentsTree).Where(tree => tree != null)
			.Select(tree => tree.InternalInstrumentModel).Distinct();
		this.LocalConfiguration.RegenerateAvailableInternalInstrumentModelsSection(internalInstrumentModels,
			this.MarketConfigurationGuid);
	}

	public InstrumentsTreeInternal FilterInstrumentsTree(InstrumentsTreeInternal treeToFilter)
	{
		using var filterTreeLogger = this.loggerFactory?.CreatePerformanceSensor(nameof(PortfolioConfigurationService), nameof(this.FilterInstrumentsTree));
		return this.DoFilterInstrumentsTree(treeToFilter);
	}

	/// <summary>
	/// Returns null when nothing survives, so callers must check. Full portfolio and development
	/// models bypass filtering and return a copy whose style array is a shallow clone.
	/// </summary>
	private InstrumentsTreeInternal DoFilterInstrumentsTree(InstrumentsTreeInternal treeToFilter)
	{
		if (this.FullPortfolioEnabled || this.IsDevelopmentModel(treeToFilter.InternalInstrumentModel))
		{
			return new InstrumentsTreeInternal { InternalInstrumentModel = treeToFilter.InternalInstrumentModel, ReleasePackageVersion = treeToFilter.ReleasePackageVersion, AvailableStyles = treeToFilter.AvailableStyles.Clone() as StyleRelationsInternal[] };
		}

		var marketConfiguration = new MarketConfiguration(treeToFilter.InternalInstrumentModel, treeToFilter.AvailableStyles.Select(style => style.Style), this.MarketConfigurationDocument);
		var filteredHardwarePlatforms = new List<StyleRelationsInternal>();
		// A style is considered only if the market offers selectable features for it or the local
		// configuration holds an entry for it.
		foreach (var supportedStyle in treeToFilter.AvailableStyles.Where(supportedStyle =>
			         marketConfiguration.GetSelectableFeatures(supportedStyle.Style).Any() ||
			         this.LocalConfiguration.GetStyleConfiguration(
				         treeToFilter.InternalInstrumentModel, supportedStyle.Style).Any()))
		{
			var portfolioResolver = new PortfolioResolver(treeToFilter.InternalInstrumentModel, marketConfiguration, this.LocalConfiguration);
			var isFeatureSelectable = new Func<string, bool>(feature => portfolioResolver.IsFeatureSelectable(supportedStyle.Style, feature));
			// Each kept platform gets new variation arrays and a cloned, never-null restriction
			// array, so the result shares no arrays with the input tree.
			var hardwarePlatforms = supportedStyle.HardwarePlatforms
				.Where(hardwarePlatform => PortfolioConfigurationService.HardwarePlatformIsAllowed(hardwarePlatform, marketConfiguration.ConfigurableFeatures, isFeatureSelectable))
				.Select(hardwarePlatform => new HardwarePlatformRelationsInternal { AvailableVariations = PortfolioConfigurationService.FilterVariations(hardwarePlatform.AvailableVariations, marketConfiguration.ConfigurableFeatures, isFeatureSelectable).ToArray(), Restrictions = hardwarePlatform.Restrictions?.Clone() as HipcRestrictionInternal[] ?? Array.Empty<HipcRestrictionInternal>() }).ToArray();

			// A style whose platforms were all rejected is dropped entirely.
			if (hardwarePlatforms.Any())
			{
				filteredHardwarePlatforms.Add(new StyleRelationsInternal { Style = supportedStyle.Style, AudiologicalStyle = supportedStyle.AudiologicalStyle, StyleCategory = supportedStyle.StyleCategory, HardwarePlatforms = hardwarePlatforms });
			}
		}

		if (!filteredHardwarePlatforms.Any())
		{
			return null;
		}

		return new InstrumentsTreeInternal { InternalInstrumentModel = treeToFilter.InternalInstrumentModel, ReleasePackageVersion = treeToFilter.ReleasePackageVersion, AvailableStyles = filteredHardwarePlatforms.ToArray() };
	}

	/// <summary>
	/// Development models are exempt only while DevelopmentModelFilterEnabled holds.
	/// </summary>
	private bool IsDevelopmentModel(string internalInstrumentModel)
	{
		return this.DevelopmentModelFilterEnabled && this.developmentModels.HasDevelopmentModel(internalInstrumentModel);
	}

	private bool? fullPortfolioEnabled;
	private string[] demoflexInstruments;

	/// <summary>
	/// Computed once: a market attribute of exactly true (case-sensitive) wins; otherwise the
	/// service setting is compared case-insensitively, so True or TRUE there also enable it.
	/// </summary>
	private bool FullPortfolioEnabled
	{
		get
		{
			if (!this.fullPortfolioEnabled.HasValue)
			{
				var marketFilterValue = this.MarketConfigurationDocument.Attribute("FullPortfolioSelectable")?.Value;
				if (marketFilterValue != "true")
				{
					var serviceConfigurationFilterValue = this.ServiceConfigurationProvider?.LookupValue("FullPortfolioSelectable");
					this.fullPortfolioEnabled = !string.IsNullOrEmpty(serviceConfigurationFilterValue) && serviceConfigurationFilterValue.ToUpperInvariant() == "TRUE";
				}
				else
				{
					this.fullPortfolioEnabled = true;
				}
			}
			return this.fullPortfolioEnabled.Value;
		}
	}

	/// <summary>
	/// Only configurable variations are checked, and each needs at least one selectable variant. A
	/// platform with no configurable variations passes, since All over an empty sequence is true.
	/// </summary>
	private static bool HardwarePlatformIsAllowed(HardwarePlatformRelationsInternal hardwarePlatform, IEnumerable<string> configurableFeatures, Func<string, bool> isFeatureSelectable)
	{
		return hardwarePlatform.AvailableVariations
			.Where(x => configurableFeatures.Contains(x.Variation)).All(x => x.AvailableVariants.Any(isFeatureSelectable));
	}

	/// <summary>
	/// Non-configurable variations pass through as the same instances; configurable ones are
	/// replaced by copies holding only selectable variants. The result is lazy, and callers
	/// materialize it.
	/// </summary>
	private static IEnumerable<HipcVariationInternal> FilterVariations(
		HipcVariationInternal[] variations, IEnumerable<string> configurableFeatures, Func<string, bool> isFeatureSelectable)
	{
		// Materialized once so Contains does not re-enumerate the source for every variation.
		var features = configurableFeatures.ToArray();

		return variations.Select(variation =>
		{
			if (!features.Contains(variation.Variation))
			{
				return variation;
			}

			return new HipcVariationInternal { Variation = variation.Variation, AvailableVariants = variation.AvailableVariants.Where(isFeatureSelectable).ToArray() };
		});
	}

	public VersionedModelInternal[] FilterPortfolio(VersionedModelInternal[] models)
	{
		using var filterPortfolioLogger = this.loggerFactory?.CreatePerformanceSensor(nameof(PortfolioConfigurationService), nameof(this.FilterPortfolio));
		// Without full portfolio, a model stays only if the local configuration lists it or it is
		// a development model.
		return this.FullPortfolioEnabled ? models
			: models.Where(pm => this.LocalConfiguration.AvailableInternalInstrumentModels.Contains(pm.InternalInstrumentModel) || this.IsDevelopmentModel(pm.InternalInstrumentModel)).ToArray();
	}

	public VersionedModelInternal[] FilterDemoFlexPortfolio(VersionedModelInternal[] models)
	{
		using var filterDemoflexPortfolioLogger = this.loggerFactory?.CreatePerformanceSensor(nameof(PortfolioConfigurationService), nameof(this.FilterDemoFlexPortfolio));
		if (this.FullPortfolioEnabled)
		{
			return models;
		}

		// Ids of market models marked DemoFlex="true", read once and cached for the service's
		// lifetime.
		this.demoflexInstruments ??= (from iim in this.MarketConfigurationDocument.Elements("InternalInstrumentModel") where iim.Attribute("DemoFlex")?.Value == "true" select iim.Attribute("Id").Value).ToArray();

		return models.Where(pm => this.demoflexInstruments.Contains(pm.InternalInstrumentModel)  || this.IsDevelopmentModel(pm.InternalInstrumentModel)).ToArray();
	}

	/// <summary>
	/// Stages the entry without saving; the caller decides when to call Save.
	/// </summary>
	private void ModifyLocalConfiguration(string internalInstrumentModel, string style, LocalPortfolioConfiguration.StyleConfiguration featuresToModify)
	{
		this.LocalConfiguration.AddStyleConfiguration(internalInstrumentModel, style, featuresToModify);
	}

	/// <summary>
	/// Checks run in a fixed order, and the first match wins: full portfolio, development model,
	/// disabled style, missing feature, all selectable, all selectable or delayed, detectable.
	/// Selectable must be tested before DelayedActivated, because the latter condition also holds
	/// whenever the former does.
	/// </summary>
	public ActivationStateInternal GetActivationState(ReadOnlyDictionary<string, object> instrument)
	{
		if(this.FullPortfolioEnabled)
		{
			return ActivationStateInternal.Selectable;
		}

		var iim = instrument.TryGetValue<string>("HIPC.InternalInstrumentModel", out var value) ? value : null;

		if(this.IsDevelopmentModel(iim)) {
			return ActivationStateInternal.Selectable;
		}

		var style = instrument.TryGetValue<string>("HIPC.Style", out var content) ? content : null;

		var marketConfiguration = new MarketConfiguration(iim, new[] { style }, this.MarketConfigurationDocument);
		var marketDelayedActivate = marketConfiguration.GetDelayedActivatedFeatures(style);
		var portfolioResolver = new PortfolioResolver(iim, marketConfiguration, this.LocalConfiguration);

		if (portfolioResolver.IsStyleDisabled(style))
		{
			return ActivationStateInternal.Disabled;
		}

		IEnumerable<string> configurableFeatures;
		// With a removable speaker, features starting with HIPC.FittingLevel are not required or
		// checked.
		if (instrument.TryGetValue("HIPC.RemovableSpeaker", out var removableSpeaker) &&
			(removableSpeaker as string == "HIPC.RemovableSpeaker.Yes"))
		{
			var configFeaturesWithoutFittingLevel = marketConfiguration.ConfigurableFeatures.Where(x => !x.StartsWith("HIPC.FittingLevel")).ToArray();
			configurableFeatures = configFeaturesWithoutFittingLevel;
		}
		else
		{
			configurableFeatures = marketConfiguration.ConfigurableFeatures;
		}

		var currentInstrumentVariations = new List<string>();
		foreach (var feature in configurableFeatures)
		{
			// An instrument lacking any required feature key is Disabled; each present value is
			// cast to string, so a non-string value throws.
			if(!instrument.TryGetValue(feature, out var value1)) {
				return ActivationStateInternal.Disabled;
			}

			currentInstrumentVariations.Add((string)value1);
		}

		if(currentInstrumentVariations.All(variation => portfolioResolver.IsFeatureSelectable(style, variation))) {
			return ActivationStateInternal.Selectable;
		}

		// Delayed activation applies when every variation not already selectable is one the market
		// marks for delayed activation for this style.
		if (currentInstrumentVariations.All(variation => marketDelayedActivate.Contains(variation) || portfolioResolver.IsFeatureSelectable(style, variation)))
		{
			return ActivationStateInternal.DelayedActivated;
		}

		if (marketConfiguration.IsDetectable(style))
		{
			return ActivationStateInternal.Detectable;
		}

		return ActivationStateInternal.Disabled;
	}
}
