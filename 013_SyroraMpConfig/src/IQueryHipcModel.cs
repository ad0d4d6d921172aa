using System;
using System.Collections.Generic;

namespace Syrora.MpConfig
{
    /// <summary>
    /// HIPC model queries: portfolio, cofittability, acoustics selection, branded instrument
    /// creation, HIPC/HIID/EPDS conversion and activation.
    /// </summary>
    public interface IQueryHipcModel
    {
        /// <summary>
        /// Gets all supported brands
        /// </summary>
        /// <returns>An array of <see cref="InternalInstrumentBrand"/> values representing the supported brands</returns>
        InternalInstrumentBrand[] GetSupportedBrands();

        /// <summary>
        /// Gets the portfolio of the connected <see cref="Customer"/>
        /// </summary>
        /// <returns>An array of <see cref="VersionedModel"/> values representing the portfolio of the connected <see cref="Customer"/></returns>
        VersionedModel[] GetAvailablePortfolio();

        /// <summary>
        /// Gets all predefined instruments available in the connected modelicensed instruments package.
        /// </summary>
        /// <param name="instrument">The relative instrument</param>
        /// <returns>Aa array of <see cref="HearingDeviceConfiguration"/> values representing the predefined instruments that matches the relative instrument</returns>
        HearingDeviceConfiguration[] GetAvailableDemoFlexInstruments(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Gets the latest internal instrument model version of the provided <see cref="VersionedModel"/> model
        /// </summary>
        /// <param name="model">The model to use when evaluating the latest version</param>
        /// <returns>The latest internal instrument model version of the provided model, otherwise <see langword="null"/></returns>
        VersionedModel GetLatestModelVersion(VersionedModel model);

        /// <summary>
        /// Gets the latest internal instrument model version of the provided <see cref="HearingDeviceConfiguration"/> instrument's model
        /// </summary>
        /// <param name="instrument">The instrument to use when evaluating the latest version. Note this cannot be <see langword="null"/>. E.g <code>browser.GetLatestModelVersion(currentInstrument)</code></param>
        /// <returns>The latest internal instrument model version of the provided instrument's model, otherwise <see langword="null"/></returns>
        VersionedModel GetLatestModelVersion(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Gets the latest cofittable internal instrument model version of the provided <see cref="VersionedModel"/> model
        /// </summary>
        /// <param name="model">The model to use when evaluating the latest version</param>
        /// <returns>The latest cofittable internal instrument model version of the provided model, otherwise <see langword="null"/></returns>
        VersionedModel GetLatestCofittableModelVersion(VersionedModel model);

        /// <summary>
        /// Gets the latest cofittable internal instrument model version of the provided <see cref="HearingDeviceConfiguration"/> instrument's model
        /// </summary>
        /// <param name="instrument">The instrument to use when evaluating the latest version. Note this cannot be <see langword="null"/>. E.g <code>browser.GetLatestCofittableModelVersion(currentInstrument)</code></param>
        /// <returns>The latest cofittable internal instrument model version of the provided instrument's model, otherwise <see langword="null"/></returns>
        VersionedModel GetLatestCofittableModelVersion(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Determines whether instruments using the same model are cofittable.
        /// </summary>
        /// <param name="model1">The first model to check</param>
        /// <param name="model2">The second model to check</param>
        /// <returns><c>true</c> if the instruments have instrument models that are both cofittable; otherwise, <c>false</c>.</returns>
        bool AreCofittable(VersionedModel model1, VersionedModel model2);

        /// <summary>
        /// Determines whether two instruments have cofittable instrument models.
        /// </summary>
        bool AreCofittable(HearingDeviceConfiguration instrument1, HearingDeviceConfiguration instrument2);

        /// <summary>
        /// Determines whether the provided <see cref="HearingDeviceConfiguration"/> and <see cref="VersionedModel"/> models are cofittable with each other.
        /// </summary>
        /// <param name="instrument">The first instrument to use in the evaluation</param>
        /// <param name="model">The second model to use in the evaluation</param>
        /// <returns><c>true</c> if there is at least two cofittable <see cref="HearingDeviceConfiguration"/> using the models given; otherwise, <c>false</c>.</returns>
        bool AreCofittable(HearingDeviceConfiguration instrument, VersionedModel model);

        /// <summary>
        /// Evaluates all the available <see cref="HearingDeviceConfiguration"/> in the provided model.
        /// </summary>
        /// <param name="model">The instrument in the selected state</param>
        /// <returns>A binary tree structure representing the available instruments in the given model.</returns>
        InstrumentsTree GetAvailableInstruments(VersionedModel model);

        /// <summary>
        /// Evaluates all the available <see cref="HearingDeviceConfiguration"/>'s in the provided models.
        /// </summary>
        /// <param name="models">An array of models</param>
        /// <returns>A binary tree structure representing the available instruments in the given models.</returns>
        InstrumentsTree[] GetAvailableInstruments(VersionedModel[] models);

        /// <summary>
        /// Evaluates all the available <see cref="HearingDeviceConfiguration"/>'s 
        /// for the instrument TEMPLATE configuration provided.
        /// Key properties considered are:
        /// "User.AudiologicalStyleTypeUid","Hipc.HardwarePlatformId","User.BatterySizeUid",
        /// "Customer.DefaultDeviceStyleMapUid", "User.MicType", "User.TargetMarketRegion"       
        /// </summary>
        /// <param name="instrument">The instrument in the selected state</param>
        /// <returns>A binary tree structure representing the available instruments for the template configuration.</returns>
        /// <remarks>This is useful for the stealth mode approach in MP.
        /// One should break the call up into levels to avoid unnecessary lists of acoustics
        /// And load the instrument manually using this.instrumentSelector.Load(selectedInstrument);
        /// </remarks>
        AcousticsTree GetAvailableAcoustics(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Evaluates all the available acoustic <see cref="HearingDeviceConfiguration"/>'s 
        /// for the instrument and fitting level configuration provided.
        /// </summary>
        /// <param name="instrument">The instrument in the selected state</param>
        /// <param name="fittingLevel">The fitting level to apply before getting the available acoustics</param>
        /// <returns>A binary tree structure representing the available acoustics for the template configuration.</returns>
        /// <remarks>This is useful for the stealth mode approach in MP.
        /// One should break the call up into levels to avoid unnecessary lists of acoustics
        /// And load the instrument manually using this.instrumentSelector.Load(selectedInstrument);
        /// </remarks>
        AcousticsTree GetAvailableAcoustics(HearingDeviceConfiguration instrument, string fittingLevel);

        /// <summary>
        /// Determines whether the acoustic values from the instrument configuration is part of any compatibility rule.
        /// </summary>
        /// <param name="instrument"><see cref="HearingDeviceConfiguration"/> with the acoustic values that are to be verified.</param>
        /// <returns><c>true</c> if acoustic values are part of any compatibility rule, otherwise <c>false</c>.</returns>
        bool IsAcousticsConfigurationValidForInstrument(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Evaluates all the available acoustic <see cref="HearingDeviceConfiguration"/>'s earpiece constraints
        /// for the instrument and fitting level configuration provided.
        /// </summary>
        /// <param name="instrument">The instrument in the selected state</param>
        /// <returns>All the available earpieces for the template configuration; otherwise <see langword="null"/>.</returns>
        string[] GetAvailableEarpieces(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Evaluates all the available acoustic <see cref="HearingDeviceConfiguration"/>'s earpiece constraints
        /// for the instrument and fitting level configuration provided.
        /// </summary>
        /// <param name="instrument">The instrument in the selected state</param>
        /// <param name="fittingLevel">The fitting level to apply before getting the available acoustics</param>
        /// <returns>All the available earpieces for the template configuration; otherwise <see langword="null"/>.</returns>
        string[] GetAvailableEarpieces(HearingDeviceConfiguration instrument, string fittingLevel);

        /// <summary>
        /// Gets all available <see cref="FittingLevel"/>s for the provided instrument
        /// </summary>
        /// <param name="instrument">The instrument to use in the lookup</param>
        /// <returns>All the available <see cref="FittingLevel"/>s for the provided instrument</returns>
        string[] GetAvailableFittingLevels(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Returns a <see cref="HearingDeviceConfiguration"/> with the <see cref="FittingLevel"/> provided.
        /// </summary>
        /// <param name="instrument">The instrument in the selected state</param>
        /// <param name="fittingLevel">The fitting level to hardcode into the given instrument</param>
        /// <returns>The given instrument with the provided <see cref="FittingLevel"/>.</returns>
        HearingDeviceConfiguration ApplyFittingLevelToInstrument(HearingDeviceConfiguration instrument, string fittingLevel);

        /// <summary>
        /// Evaluates all the available hooks for the provided instrument
        /// </summary>
        /// <param name="instrument">The instrument to use in the lookup</param>
        /// <returns>All the available hooks for the given instrument</returns>
        string[] GetAvailableHooks(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Evaluates all the available hooks for the provided instrument and earpiece
        /// </summary>
        /// <param name="instrument">The instrument to use in the lookup</param>
        /// <param name="earpiece">The earpiece to match</param>
        /// <returns>All the available hooks for the given instrument and earpiece</returns>
        string[] GetAvailableHooks(HearingDeviceConfiguration instrument, string earpiece);
        
        /// <summary>
        /// Evaluates all the available vents for the provided instrument
        /// </summary>
        /// <param name="instrument">The instrument to use in the lookup</param>
        /// <returns>All the available vents for the given instrument</returns>
        string[] GetAvailableVents(HearingDeviceConfiguration instrument);


        /// <summary>
        /// Evaluates all the available vents for the provided instrument and earpiece
        /// </summary>
        /// <param name="instrument">The instrument to use in the lookup</param>
        /// <param name="earpiece">The earpiece to match</param>
        /// <returns>All the available vents for the provided instrument and earpiece</returns>
        string[] GetAvailableVents(HearingDeviceConfiguration instrument, string earpiece);

        /// <summary>
        /// Evaluates all the available tubings for the provided instrument
        /// </summary>
        /// <param name="instrument">The instrument to use in the lookup</param>
        /// <returns>All the available tubings for the given instrument</returns>
        string[] GetAvailableTubings(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Evaluates all the available tubings for the provided instrument and earpiece
        /// </summary>
        /// <param name="instrument">The instrument to use in the lookup</param>
        /// <param name="earpiece">The earpiece to match</param>
        /// <returns>All the available tubings for the provided instrument and earpiece</returns>
        string[] GetAvailableTubings(HearingDeviceConfiguration instrument, string earpiece);

        /// <summary>
        /// Evaluates all the available <see cref="HearingDeviceConfiguration"/>'s Attachment method constraints
        /// for the instrument provided.
        /// </summary>
        /// <param name="instrument">The instrument in the selected state</param>
        /// <returns>All the available Attachment methods for the provided instrument; otherwise <see langword="null"/>.</returns>
        string[] GetAvailableAttachmentMethods(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Returns a <see cref="HearingDeviceConfiguration"/> with the acoustics provided.
        /// </summary>
        /// <param name="instrument">The instrument in the selected state</param>
        /// <param name="earpiece">The earpiece to hardcode into the given instrument</param>
        /// <param name="hook">The earhook to hardcode into the given instrument</param>
        /// <param name="vent">The earvent to hardcode into the given instrument</param>
        /// <param name="tubing">The tubing to hardcode into the given instrument</param>
        /// <param name="attachmentMethod">The Attachment method to hardcode into the given instrument</param>
        /// <returns>The given instrument with the provided <see cref="Acoustics"/>.</returns>
        HearingDeviceConfiguration ApplyAcousticsToInstrument(HearingDeviceConfiguration instrument, string earpiece, string hook, string vent, string tubing, string attachmentMethod);

        /// <summary>
        /// Creates a <see cref="HearingDeviceConfiguration"/> instrument by setting the hipc properties on the given model.
        /// </summary>
        /// <param name="model"><see cref="VersionedModel"/> instance with the current internalInstrumentModel and releasePackageVersion.</param>
        /// <param name="properties">Dictionary of hipc property key's and their associated values.</param>
        /// <returns><see cref="HearingDeviceConfiguration"/> instance that is combination of hipc settings.</returns>
        HearingDeviceConfiguration CreateBrandedInstrument(VersionedModel model, IReadOnlyDictionary<string, object> properties);

        /// <summary>
        /// Creates a <see cref="HearingDeviceConfiguration"/> instrument by setting the hipc properties on the given model.
        /// </summary>
        /// <param name="internalInstrumentModel">InternalInstrumentModelCode of the current instrument.</param>
        /// <param name="releasePackageVersion">The release package version of current instrument.</param>
        /// <param name="properties">Dictionary of hipc property key's and their associated values.</param>
        /// <returns><see cref="HearingDeviceConfiguration"/> instance that is combination of hipc settings.</returns>
        HearingDeviceConfiguration CreateBrandedInstrument(string internalInstrumentModel, System.Version releasePackageVersion, IReadOnlyDictionary<string, object> properties);

        /// <summary>
        /// Create branded instrument and acoustics from HIID configuration.
        /// </summary>
        /// <param name="hiidConfiguration">The HIID configuration to create from.</param>
        /// <returns>The branded instrument.</returns>
        DetectionResult CreateBrandedInstrumentFromHiidConfiguration(HiidConfiguration hiidConfiguration);

        /// <summary>
        /// Create branded instrument and acoustics from HIID configuration.
        /// </summary>
        /// <param name="hiidConfiguration">The HIID configuration to create from.</param>
        /// <param name="allowCrosDevices">If true, cros devices will be allowed.</param>
        /// <returns>The branded instrument.</returns>
        DetectionResult CreateBrandedInstrumentFromHiidConfiguration(HiidConfiguration hiidConfiguration, bool allowCrosDevices);

        /// <summary>
        /// Create branded instrument from a legacy .hipc and .hip filepaths.
        /// </summary>
        /// <param name="loadedInstrument">The given hipckey.</param>
        /// <param name="loadedAcoustics">The given cached hip data.</param>
        /// <returns>branded instrument.</returns>
        HearingDeviceConfiguration CreateBrandedInstrumentFromLegacyHipckey(LegacyHipckey loadedInstrument, LegacyAcoustics loadedAcoustics);

        /// <summary>
        /// Create branded instrument from a legacy .hipckey filepath.
        /// </summary>
        /// <param name="loadedInstrument">The given hipckey.</param>
        /// <returns>branded instrument.</returns>
        HearingDeviceConfiguration CreateBrandedInstrumentFromLegacyHipckeyWithoutAcoustics(LegacyHipckey loadedInstrument);

        /// <summary>
        /// Create branded instrument from a dictionary where the values are uid's or already formatted string properties.
        /// </summary>
        /// <param name="loadedInstrument">The instrument to create from a legacy hipc configuration.</param>
        /// <returns>branded instrument.</returns>
        HearingDeviceConfiguration CreateBrandedInstrumentFromLegacyHipcConfiguration(IReadOnlyDictionary<string, object> loadedInstrument);

        /// <summary>
        /// Gets the instrument model's hipc property value converted to given generic type
        /// </summary>
        /// <typeparam name="T">Generic type to convert value to.</typeparam>
        /// <param name="instrument">The instrument model to query.</param>
        /// <param name="hipcEntity">Index of instrument in array</param>
        /// <param name="propertyName">Hipc name of property to get value from</param>
        /// <returns>The converted hipc property value</returns>
        T GetHipcPropertyValue<T>(HearingDeviceConfiguration instrument, string hipcEntity, string propertyName);

        /// <summary>
        /// Gets the instrument model's hipc property value converted to given generic type
        /// </summary>
        /// <typeparam name="T">Generic type to convert value to.</typeparam>
        /// <param name="instrument">The instrument model to query.</param>
        /// <param name="hipcEntity">Index of instrument in array</param>
        /// <param name="propertyName">Hipc name of property to get value from</param>
        /// <param name="result">The converted hipc property value</param>
        /// <returns>True if a value of the specified type was found, else false. Note that <paramref name="result"/> will be null if the value is not found</returns>
        bool TryGetHipcPropertyValue<T>(HearingDeviceConfiguration instrument, string hipcEntity, string propertyName, out T result);

        /// <summary>
        /// Get the value from a list of known hipc entities
        /// </summary>
        bool TryGetHipcPropertyValue<T>(HearingDeviceConfiguration instrument, string[] hipcEntities, string propertyName, out T result);

        /// <summary>
        /// Converts the given <see cref="HearingDeviceConfiguration"/> instrument's model 
        /// to a hiid configuration.
        /// </summary>
        /// <param name="instrument">The instrument to convert to a hiid configuration.</param>
        /// <returns><see cref="HiidConfiguration"/> instance with properties set from the given instrument.</returns>
        HiidConfiguration ConvertHearingDeviceConfigurationToHiid(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Converts the given <see cref="HearingDeviceConfiguration"/> instrument's model 
        /// to a hiid configuration of the given HIID version.
        /// </summary>
        /// <param name="instrument">The instrument to convert to a hiid configuration.</param>
        /// <param name="hiidVersion">The HIID version to convert to.</param>
        /// <returns><see cref="HiidConfiguration"/> instance with properties set from the given instrument.</returns>
        HiidConfiguration ConvertHearingDeviceConfigurationToHiid(HearingDeviceConfiguration instrument, System.Version hiidVersion);

        /// <summary>
        /// Converts a hipc configuration entity to hiid configuration entity using default 
        /// hiid version.
        /// </summary>
        /// <param name="hipcEntity">The HIPC configuration entity to convert to a HIID configuration entity.</param>
        /// <param name="hiidProperty">The HIID configuration entity from the converted HIPC entity.</param>
        /// <returns>If an entity was found with the given HIPC configuration entity.</returns>
        bool TryConvertHipcEntityToHiidProperty(string hipcEntity, out KeyValuePair<string, object> hiidProperty);

        /// <summary>
        /// Converts a hipc configuration entity to hiid configuration entity using default 
        /// hiid version.
        /// </summary>
        /// <param name="hipcEntity">The HIPC configuration entity to convert to a HIID configuration entity.</param>
        /// <param name="targetHiidPropertyPath">Specify the target HIID property to base the conversion on, leave null for default.</param>
        /// <param name="hiidProperty">The HIID configuration entity from the converted HIPC entity.</param>
        /// <returns>If an entity was found with the given HIPC configuration entity.</returns>
        bool TryConvertHipcEntityToHiidProperty(string hipcEntity, string targetHiidPropertyPath, out KeyValuePair<string, object> hiidProperty);

        /// <summary>
        /// Converts a hipc configuration entity to hiid configuration entity.
        /// </summary>
        /// <param name="hipcEntity">The HIPC configuration entity to convert to a HIID configuration entity.</param>
        /// <param name="hiidVersion">The HIID version to use for conversion.</param>
        /// <param name="hiidProperty">The HIID configuration entity from the converted HIPC entity.</param>
        /// <returns>If an entity was found with the given HIPC configuration entity.</returns>
        bool TryConvertHipcEntityToHiidProperty(string hipcEntity, System.Version hiidVersion, out KeyValuePair<string, object> hiidProperty);

        /// <summary>
        /// Converts a hipc configuration entity to hiid configuration entity.
        /// </summary>
        /// <param name="hipcEntity">The HIPC configuration entity to convert to a HIID configuration entity.</param>
        /// <param name="targetHiidPropertyPath">Specify the target HIID property to base the conversion on, leave null for default.</param>
        /// <param name="hiidVersion">The HIID version to use for conversion.</param>
        /// <param name="hiidProperty">The HIID configuration entity from the converted HIPC entity.</param>
        /// <returns>If an entity was found with the given HIPC configuration entity.</returns>
        bool TryConvertHipcEntityToHiidProperty(string hipcEntity, string targetHiidPropertyPath, System.Version hiidVersion, out KeyValuePair<string, object> hiidProperty);

        /// <summary>
        /// Converts a HIID configuration value to HIPC configuration entity.
        /// </summary>
        /// <param name="hiidPropertyName">The name of the entity in configuration.</param>
        /// <param name="hiidPropertyValue">The value of the entity in HIID configuration.</param>
        /// <returns>Converted HIPC configuration entity.</returns>
        string ConvertHiidPropertyToHipcEntity(string hiidPropertyName, object hiidPropertyValue);

        /// <summary>
        /// Converts a HIID configuration value to HIPC configuration entity.
        /// </summary>
        /// <param name="hiidPropertyName">The name of the entity in configuration.</param>
        /// <param name="hiidPropertyValue">The value of the entity in HIID configuration.</param>
        /// <param name="hiidVersion">The HIID version of the function to convert from.</param>
        /// <returns>Converted HIPC configuration entity.</returns>
        string ConvertHiidPropertyToHipcEntity(string hiidPropertyName, object hiidPropertyValue, System.Version hiidVersion);

        /// <summary>
        /// Attempts to get the version information of the <paramref name="instrument"/>.
        /// </summary>
        /// <param name="instrument">The instrument in question used to get version information from a lookup.</param>
        /// <returns><see cref="HipcVersionInformation"/> containing version information.</returns>
        HipcVersionInformation GetVersionInformation(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Gets the version information of the model and hardware combination.
        /// </summary>
        /// <param name="model">The <see cref="VersionedModel"/> used to get version information from.</param>
        /// <param name="hardwarePlatformId">The hardwarePlatform Id used to get version information.</param>
        /// <returns><see cref="HipcVersionInformation"/> containing version information.</returns>
        HipcVersionInformation GetVersionInformation(VersionedModel model, string hardwarePlatformId);

        /// <summary>
        /// Activates instruments with a code. The outcome is returned as an ActivationResult
        /// instead of being thrown.
        /// </summary>
        ActivationResult TryActivateInstruments(string activationCode);

        /// <summary>
        /// Returns the <see cref="ActivationState"/> for the instrument provided
        /// </summary>
        /// <param name="instrument">The <see cref="HearingDeviceConfiguration"/> object that the state will be returned for</param>
        /// <returns>The activation state, defined in <see cref="ActivationState"/></returns>
        ActivationState GetActivationState(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Returns false when delayed activation does not happen.
        /// </summary>
        bool TryDelayedActivate(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Gets a bool indicating if the given instrument is in one or more platform configurations.
        /// </summary>
        /// <param name="instrument">The given instrument to test</param>
        bool IsInstrumentSupportedByPlatformConfiguration(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Gets the development model details for the provided model
        /// </summary>
        /// <param name="model">The model to get the details from</param>
        /// <returns>The details found, otherwise <see langword="null"/></returns>
        DevelopmentModelDetails GetDevelopmentModelDetails(VersionedModel model);

        /// <summary>
        /// Converts the given <see cref="HearingDeviceConfiguration"/> instrument's model 
        /// to a EPDS configuration.
        /// </summary>
        /// <param name="instrument">The instrument to convert to a EPDS configuration.</param>
        /// <returns><see cref="EpdsConfiguration"/> instance with properties set from the given instrument.</returns>
        EpdsConfiguration ConvertHearingDeviceConfigurationToEpds(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Gets a bool indicating if the given model (iimc+release package version) is in one or more platform configurations.
        /// </summary>
        /// <param name="iimc">GMUID</param>
        /// <param name="releasePackageVersion">The release package version to test</param>
        bool IsModelSupportedByPlatformConfiguration(uint iimc, Version releasePackageVersion);
    }
}
