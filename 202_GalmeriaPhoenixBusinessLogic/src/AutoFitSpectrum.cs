namespace Galmeria.Phoenix.BusinessLogic;

using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix;
using Galmeria.Phoenix.DataDictionary;

/// <summary>
/// Autofit spectrum
/// </summary>
[DataContract]
[SessionDataContract]
[DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NotClassified, Service = "Godzilla")]
public class AutoFitSpectrum
{
    /// <summary>
    /// Creates an AutoFitSpectrum object
    /// </summary>
    /// <param name="inputLevel">The input level of the spectrum.</param>
    /// <param name="inputLevelValue">Additional input level information. Used when inputLevel is Normal, otherwise null.</param>
    /// <param name="side">The hearing instrument side of the spectrum.</param>
    /// <param name="spectrumType">The content type of the spectrum.</param>
    /// <param name="procedure">The AutoFit procedure this spectrum is measured in.</param>
    /// <param name="spectrum">The spectrum values.</param>
    public AutoFitSpectrum(AutoFitInputLevel inputLevel, int inputLevelValue, StrictSide side, AutoFitSpectrumType spectrumType, AutoFitProcedure procedure, Spectrum spectrum)
    {
        // The spectrum is stored as given, not copied, so the caller and this object share it.
        this.Spectrum = spectrum;
        this.Id = new AutoFitSpectrumId { InputLevel = inputLevel, Side = side, SpectrumType = spectrumType, Procedure = procedure, InputLevelValue = inputLevelValue };
    }

    /// <summary>
    /// Parameterless constructor used by Copy; it leaves Id and Spectrum null.
    /// </summary>
    public AutoFitSpectrum()
    {
    }

    /// <summary>
    /// A data structure containing measurement side, input level and spectrum type.
    /// Contains no personal information.
    /// Not null.
    /// </summary>
    [DataMember(Order = 10)]
    [DataDictionary(ValidFrom = "20.2", Comment = "This is an identifier for the data in an autofit measurement. It is not personal data")]
    public AutoFitSpectrumId Id { get; set; }

    /// <summary>
    /// The measured spectrum.
    /// Not null.
    /// </summary>
    [DataMember(Order = 20)]
    [DataDictionary(ValidFrom = "20.2")]
    public Spectrum Spectrum { get; set; }

    /// <summary>
    /// Deep copy through Id.Copy and Spectrum.Copy. A null Id or Spectrum stays null in the clone
    /// instead of throwing.
    /// </summary>
    public AutoFitSpectrum Copy()
    {
        var clone = new AutoFitSpectrum();

        if (this.Id != null)
        {
            clone.Id = this.Id.Copy();
        }

        if (this.Spectrum != null)
        {
            clone.Spectrum = this.Spectrum.Copy();
        }

        return clone;
    }
}

/// <summary>
/// Extension methods for AutoFitSpectrum.
/// </summary>
public static class AutoFitSpectrumExtension
{
    /// <summary>
    /// Gets all spectrums for the left hearing instrument.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <returns>The left spectrums.</returns>
    public static AutoFitSpectrum[] Left(this AutoFitSpectrum[] spectrums)
    {
        // Every filter below returns null for a null array and a new, possibly empty, array
        // otherwise. Each one reads s.Id, so a null element or an element with a null Id throws
        // during ToArray.
        return spectrums?.Where(s => s.Id.Side == StrictSide.Left).ToArray();
    }

    /// <summary>
    /// Gets all spectrums for the right hearing instrument.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <returns>The right spectrums.</returns>
    public static AutoFitSpectrum[] Right(this AutoFitSpectrum[] spectrums)
    {
        return spectrums?.Where(s => s.Id.Side == StrictSide.Right).ToArray();
    }

    /// <summary>
    /// Gets all spectrums for high audiometer levels.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <returns>The high spectrums.</returns>
    public static AutoFitSpectrum[] High(this AutoFitSpectrum[] spectrums)
    {
        return spectrums?.Where(s => s.Id.InputLevel == AutoFitInputLevel.High).ToArray();
    }

    /// <summary>
    /// Gets all spectrums for low audiometer levels.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <returns>The low spectrums.</returns>
    public static AutoFitSpectrum[] Low(this AutoFitSpectrum[] spectrums)
    {
        return spectrums?.Where(s => s.Id.InputLevel == AutoFitInputLevel.Low).ToArray();
    }

    /// <summary>
    /// Gets all spectrums for normal audiometer levels.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <returns>The normal spectrums.</returns>
    public static AutoFitSpectrum[] Normal(this AutoFitSpectrum[] spectrums)
    {
        // Only Normal spectra are expected to carry a meaningful InputLevelValue, according to the
        // constructor docs; use OfLevelValue to narrow further.
        return spectrums?.Where(s => s.Id.InputLevel == AutoFitInputLevel.Normal).ToArray();
    }

    /// <summary>
    /// Gets all spectrums for audiogram with MPO alignment and 30 dB stage.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <returns>The Mpo spectrums.</returns>
    public static AutoFitSpectrum[] Mpo(this AutoFitSpectrum[] spectrums)
    {
        return spectrums?.Where(s => s.Id.InputLevel == AutoFitInputLevel.Mpo).ToArray();
    }

    /// <summary>
    /// Gets all input spectrums.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <returns>The input spectrums.</returns>
    public static AutoFitSpectrum[] Input(this AutoFitSpectrum[] spectrums)
    {
        return spectrums?.Where(s => s.Id.SpectrumType == AutoFitSpectrumType.Input).ToArray();
    }

    /// <summary>
    /// Gets all output spectrums.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <returns>The output spectrums.</returns>
    public static AutoFitSpectrum[] Output(this AutoFitSpectrum[] spectrums)
    {
        return spectrums?.Where(s => s.Id.SpectrumType == AutoFitSpectrumType.Output).ToArray();
    }

    /// <summary>
    /// Gets all 30th percentile spectrums.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <returns>The 30th percentile spectrums.</returns>
    public static AutoFitSpectrum[] Percentile30(this AutoFitSpectrum[] spectrums)
    {
        return spectrums?.Where(s => s.Id.SpectrumType == AutoFitSpectrumType.Percentile30).ToArray();
    }

    /// <summary>
    /// Gets all 99th percentile spectrums.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <returns>The 99th percentile spectrums.</returns>
    public static AutoFitSpectrum[] Percentile99(this AutoFitSpectrum[] spectrums)
    {
        return spectrums?.Where(s => s.Id.SpectrumType == AutoFitSpectrumType.Percentile99).ToArray();
    }

    /// <summary>
    /// Gets all spectrums in speechmapping procedure.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <returns>The speechmapping spectrums.</returns>
    public static AutoFitSpectrum[] Speechmapping(this AutoFitSpectrum[] spectrums)
    {
        return spectrums?.Where(s => s.Id.Procedure == AutoFitProcedure.Speechmapping).ToArray();
    }

    /// <summary>
    /// Gets all spectrums in insertion gain procedure.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <returns>The insertion gain spectrums.</returns>
    public static AutoFitSpectrum[] InsertionGain(this AutoFitSpectrum[] spectrums)
    {
        return spectrums?.Where(s => s.Id.Procedure == AutoFitProcedure.InsertionGain).ToArray();
    }

    /// <summary>
    /// Gets all spectrums for a specific side.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <param name="side">The hearing instrument side.</param>
    /// <returns>The spectrums of the given side.</returns>
    public static AutoFitSpectrum[] OfSide(this System.Collections.Generic.IEnumerable<AutoFitSpectrum> spectrums, StrictSide side)
    {
        // Unlike the fixed Left/Right filters, this overload takes any enumerable, and the source
        // is enumerated once by ToArray.
        return spectrums?.Where(s => s.Id.Side == side).ToArray();
    }

    /// <summary>
    /// Gets all spectrums of a specific spectrum type.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <param name="spectrumType">The spectrum content type.</param>
    /// <returns>The spectrums of the given type.</returns>
    public static AutoFitSpectrum[] OfType(this System.Collections.Generic.IEnumerable<AutoFitSpectrum> spectrums, AutoFitSpectrumType spectrumType)
    {
        // Forwards to the params overload. A null spectrums still returns null because that
        // overload uses the null-conditional operator.
        return spectrums.OfType(new[] { spectrumType });
    }

    /// <summary>
    /// Gets all spectrums of any of the given specified spectrum types
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <param name="spectrumType">The spectrum content types to include.</param>
    /// <returns>The spectrums of the given types</returns>
    public static AutoFitSpectrum[] OfType(this System.Collections.Generic.IEnumerable<AutoFitSpectrum> spectrums, params AutoFitSpectrumType[] spectrumType)
    {
        // An empty type list matches nothing and returns an empty array. A null spectrumType array
        // throws when the first element is tested, but not when spectrums is null or empty.
        return spectrums?.Where(s => spectrumType.Contains(s.Id.SpectrumType)).ToArray();
    }

    /// <summary>
    /// Gets all spectrums for a specific procedure.
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <param name="procedure">The AutoFit procedure.</param>
    /// <returns>The spectrums for the given procedure.</returns>
    public static AutoFitSpectrum[] OfProcedure(this System.Collections.Generic.IEnumerable<AutoFitSpectrum> spectrums, AutoFitProcedure procedure)
    {
        return spectrums?.Where(s => s.Id.Procedure == procedure).ToArray();
    }

    /// <summary>
    /// Gets all spectrums for a specific input level
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <param name="inputLevel">The input level.</param>
    public static AutoFitSpectrum[] OfLevel(this System.Collections.Generic.IEnumerable<AutoFitSpectrum> spectrums, AutoFitInputLevel inputLevel)
    {
        return spectrums?.Where(s => s.Id.InputLevel == inputLevel).ToArray();
    }

    /// <summary>
    /// Gets all spectrums for a specific input level value
    /// </summary>
    /// <param name="spectrums">The collection of spectrums to search in.</param>
    /// <param name="inputLevelValue">The input level value.</param>
    public static AutoFitSpectrum[] OfLevelValue(this System.Collections.Generic.IEnumerable<AutoFitSpectrum> spectrums, int inputLevelValue)
    {
        // Exact integer match only. Spectra created without an explicit level value compare
        // against the value they were constructed with.
        return spectrums?.Where(s => s.Id.InputLevelValue == inputLevelValue).ToArray();
    }
}
