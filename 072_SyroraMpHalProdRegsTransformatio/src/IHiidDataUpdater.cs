using System;
using System.Collections.Generic;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.ProdRegsTransformationEngine
{
	/// <summary>
	/// Interface for the HIID data updater service.
	/// </summary>
	public interface IHiidDataUpdater
	{
		/// <summary>
		/// Updates the HIID properties by using the functions, tables and input definitions from the HIPC object.
		/// </summary>
		/// <param name="hiidVersion">
		/// The format version of the HiidProperties. The class version is used.
		/// </param>
		/// <param name="hipcConfiguration">
		/// The collection of functions, tables and input definitions defining the conversion.
		/// </param>
		/// <returns>The updated HIID properties defined in a dictionary.</returns>
		IDictionary<string, object> GetHiidFromHipc(Version hiidVersion, IReadOnlyDictionary<string, object> hipcConfiguration);

		/// <summary>
		/// Extracts a property from the HIID data or fails if the property is not present.
		/// </summary>
		/// <typeparam name="TProperty">The type to extract.</typeparam>
		/// <param name="hiidData">The HIID data from which to extract the property.</param>
		/// <param name="key">The key used to look up the value in the HIID data.</param>
		/// <returns>The value from the HIID data.</returns>
		/// <exception cref="System.ArgumentException">"hiidData" contains a null value.</exception>
		/// <exception cref="System.ArgumentNullException">
		/// "key" is null. -or- "hiidData" or "key" is null.
		/// </exception>
		/// <exception cref="System.InvalidCastException">
		/// The value found cannot be cast to the specified type <typeparamref name="TProperty"/>.
		/// </exception>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">
		/// The "key" was not found in the hiidData.
		/// </exception>
		TProperty GetPropertyOrFail<TProperty>(HiidData hiidData, string key);

		/// <summary>
		/// Get the names of the properties identified as fitting independent.
		/// </summary>
		/// <returns>A List of the names of the properties identified as fitting independent.</returns>
		List<string> GetFittingIndependentProperties();

		/// <summary>
		/// Get Fittable product parameters to be used for optimization
		/// </summary>
		/// <returns>A List of the names of the Fittable properties.</returns>
		List<string> GetFittableProperties();

		/// <summary>
		/// Get list of properties which can be ignored in the fitting
		/// </summary>
		/// <returns>A List of the names of the properties identified as fitting ignorable.</returns>
		List<string> GetIgnorableProperties();

		/// <summary>
		/// Get the HIID keys that the fitting can use to select a different HIID.
		/// </summary>
		/// <returns>A list of HIID keys that can be used to select a different HIID.</returns>
		List<string> GetAllowedHiidSelectionProperties();
	}
}
