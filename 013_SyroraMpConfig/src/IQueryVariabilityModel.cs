namespace Syrora.MpConfig
{
    /// <summary>
    /// Provides an interface to retrieve values from the variability model
    /// </summary>
    public interface IQueryVariabilityModel
    {
        #region Active Instrument Queries

        /// <summary>
        /// Retrieves a value from the variability for a given variation from the instrument that is active in the device browser
        /// </summary>
        /// <param name="variation">The variation to select the value from</param>
        /// <returns>The variation value</returns>
        /// <remarks>This method applies HIPC fitting rules</remarks>
        string GetVariant(string variation);

        /// <summary>
        /// Retrieves a value from the variability for a given variation from a specific instrument
        /// </summary>
        /// <param name="instrument">The specified instrument</param>
        /// <param name="variation">The variation to select the value from</param>
        /// <returns>The variation value</returns>
        /// <remarks>This method applies HIPC fitting rules</remarks>
        string GetVariant(HearingDeviceConfiguration instrument, string variation);

        /// <summary>
        /// Retrieves a value from the variability for a given variation from a specific instrument using a specific program template
        /// </summary>
        /// <param name="instrument">The specified instrument</param>
        /// <param name="programTemplate">The specified program template</param>
        /// <param name="variation">The variation to select the value from</param>
        /// <returns>The variation value</returns>
        /// <remarks>This method applies HIPC fitting rules</remarks>
        string GetVariant(HearingDeviceConfiguration instrument, string programTemplate, string variation);

        /// <summary>
        /// Retrieves an array of values from the variability for a given variation from the instrument that is active in the device browser
        /// </summary>
        /// <param name="variation">The variation to select the value from</param>
        /// <returns>All variation values for the given variation from the instrument that is active in the device browser</returns>
        /// <remarks>This method applies HIPC fitting rules</remarks>
        string[] GetVariants(string variation);

        /// <summary>
        /// Retrieves an array of values from the variability for a given variation from a specific instrument
        /// </summary>
        /// <param name="instrument">The specified instrument</param>
        /// <param name="variation">The variation to select the value from</param>
        /// <returns>All variation values for the given variation from the specific instrument</returns>
        /// <remarks>This method applies HIPC fitting rules</remarks>
        string[] GetVariants(HearingDeviceConfiguration instrument, string variation);

        /// <summary>
        /// Retrieves an array of values from the variability for a given variation from a specific instrument using a specific program template
        /// </summary>
        /// <param name="instrument">The specified instrument</param>
        /// <param name="programTemplate">The specified program template</param>
        /// <param name="variation">The variation to select the value from</param>
        /// <returns>All variation values for the given variation from the specific instrument using the specific program template</returns>
        /// <remarks>This method applies HIPC fitting rules</remarks>
        string[] GetVariants(HearingDeviceConfiguration instrument, string programTemplate, string variation);

        #endregion Active Instrument Queries

        #region Independent Instrument Queries


        /// <summary>
        /// Retrieves an array of values from the variability for a given variation from a specified model and release package version instrument without applying HIPC fitting rules
        /// </summary>
        /// <param name="internalInstrumentModel">The specified internal instrument model</param>
        /// <param name="releasePackageVersion">The specified release package version</param>
        /// <param name="variation">The variation to select the value from</param>
        /// <returns>All variation values for the given variation from the specified instrument model</returns>
        string GetVariantWithoutApplyingHipcRules(string internalInstrumentModel, System.Version releasePackageVersion, string variation);

        /// <summary>
        /// Retrieves an array of values from the variability for a given variation from a specified model, release package version instrument and program template without applying HIPC fitting rules
        /// </summary>
        /// <param name="internalInstrumentModel">The specified internal instrument model</param>
        /// <param name="releasePackageVersion">The specified release package version</param>
        /// <param name="programTemplate">The specified program template</param>
        /// <param name="variation">The variation to select the value from</param>
        /// <returns>All variation values for the given variation from the specified instrument model</returns>
        string GetVariantWithoutApplyingHipcRules(string internalInstrumentModel, System.Version releasePackageVersion, string programTemplate, string variation);

        /// <summary>
        /// Retrieves an array of values from the variability for a given variation from a specified model and release package version instrument without applying HIPC fitting rules
        /// </summary>
        /// <param name="internalInstrumentModel">The specified internal instrument model</param>
        /// <param name="releasePackageVersion">The specified release package version</param>
        /// <param name="variation">The variation to select the value from</param>
        /// <returns>All variation values for the given variation from the specified instrument model</returns>
        string[] GetVariantsWithoutApplyingHipcRules(string internalInstrumentModel, System.Version releasePackageVersion, string variation);

        /// <summary>
        /// Retrieves an array of values from the variability for a given variation from a specified model, release package version instrument and program template without applying HIPC fitting rules
        /// </summary>
        /// <param name="internalInstrumentModel">The specified internal instrument model</param>
        /// <param name="releasePackageVersion">The specified release package version</param>
        /// <param name="programTemplate">The specified program template</param>
        /// <param name="variation">The variation to select the value from</param>
        /// <returns>All variation values for the given variation from the specified instrument model</returns>
        string[] GetVariantsWithoutApplyingHipcRules(string internalInstrumentModel, System.Version releasePackageVersion, string programTemplate, string variation);

        #endregion Independent Instrument Queries

        #region Property Queries

        /// <summary>
        /// Returns the hipc property value on the given instrument using a given model specific program template context
        /// <example>
        /// <code>
        /// GetProperty(instrument, "UserProgram1", "Format.Code");
        /// Returns UP1_MODEL_ABC_V01
        /// 
        /// GetProperty(instrument, "CF1Program1", "Format.Code");
        /// Returns CF1_PRG_ABC_V01
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="instrument">The <see cref="HearingDeviceConfiguration"/> containing the hipc properties</param>
        /// <param name="programTemplate">The model specific program template name</param>
        /// <param name="variation">The variation to select the value from</param>
        /// <returns>The hipc value</returns>
        string GetProperty(HearingDeviceConfiguration instrument, string programTemplate, string variation);

        /// <summary>
        /// Returns the hipc property value on the given model without applying the effect of any hipc rule
        /// If the property is conditional, this is will return the conditional property and not the 'else' value
        /// <code>
        /// GetPropertyWithoutApplyingHipcRules("SwiftPro312", "UserProgram1", "Format.Code");
        /// Returns "" "UP1_SwiftPro312_V01_{{property.UpdateLevel.RegulatoryDataSetRevision?}}_{{property.UpdateLevel.ComponentDataRevision?property.UpdateLevel.ComponentDataRevision}}"
        /// </code>
        /// </summary>
        /// <param name="internalInstrumentModel">The specified internal instrument model</param>
        /// <param name="releasePackageVersion">The specified release package version</param>
        /// <param name="programTemplate">The model specific program template name</param>
        /// <param name="variation">The variation to select the value from</param>
        /// <returns>The hipc value</returns>
        string GetPropertyWithoutApplyingHipcRules(string internalInstrumentModel, System.Version releasePackageVersion, string programTemplate, string variation);

        #endregion Property Queries

        #region Program Template Queries

        /// <summary>
        /// Returns all of the available UP ProgramTemplates on the given instrument
        /// </summary>
        /// <param name="instrument">The <see cref="HearingDeviceConfiguration"/> containing the hipc properties</param>
        /// <returns>An array of strings containing the UP program templates names</returns>
        string[] GetUserProgramTemplates(HearingDeviceConfiguration instrument);

        /// <summary>
        /// Returns all of the available non UP ProgramTemplates on the given instrument
        /// </summary>
        /// <param name="instrument">The <see cref="HearingDeviceConfiguration"/> containing the hipc properties</param>
        /// <returns>An array of strings containing the non UP program templates names</returns>
        string[] GetNonUserProgramTemplates(HearingDeviceConfiguration instrument);

        #endregion Program Template Queries
    }
}
