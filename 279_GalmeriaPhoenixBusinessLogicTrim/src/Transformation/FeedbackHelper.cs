/*
 * Provides the shared steps for feedback-limit trimming. It reads and switches the feedback
 * source, which is stored as boolean text, and writes the gain-limit and feedback-limit vector
 * registers. It also finds, tests for or adds typed values in a GenericSystemData tree. The
 * register helpers report whether a value changed, so callers can OR their results. The
 * generic-data methods pick one list: binaural values when neither side nor program is given, the
 * side's general values for a side alone, and the matching program's values for a side with a
 * program.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

internal static class FeedbackHelper
{
    /// <summary>
    /// Maps each source to the boolean kept in the LimitHasBeenMeasured register; GetFeedbackSource
    /// reads it in reverse, so each source needs a distinct boolean.
    /// </summary>
    public static readonly Dictionary<FeedbackConstants.Source, bool> FeedbackSourceMap = new()
    {
        { FeedbackConstants.Source.Predicted, false },
        { FeedbackConstants.Source.Measured, true },
    };

    /// <summary>
    /// Writes the source's boolean as "True" or "False" and returns whether the text differs from
    /// before, ignoring case. Example: a stored "true" with desired Measured becomes "True" and
    /// returns false; a null previous value returns true.
    /// </summary>
    internal static bool ChangeFeedbackSource(FeedbackConstants.Source desiredSource, TrimmerTransformationArguments arguments)
    {
        var prodReg = arguments.GetProdReg<StringProdRegs>("LimitHasBeenMeasured");

        var prevValue = prodReg.Value;

        prodReg.Value = FeedbackSourceMap[desiredSource].ToString();

        return !string.Equals(prevValue?.ToUpperInvariant(), prodReg.Value?.ToUpperInvariant());
    }

    /// <summary>
    /// Picks the source whose boolean text equals the register text, ignoring case; with no match
    /// FirstOrDefault yields a default pair, so the result is the default value of Source.
    /// </summary>
    internal static FeedbackConstants.Source GetFeedbackSource(TrimmerTransformationArguments args)
    {
        var currentProdReg = args.GetProdReg<StringProdRegs>("LimitHasBeenMeasured").Value;
        var keyValuePair = FeedbackSourceMap.FirstOrDefault(k =>
            string.Equals(k.Value.ToString().ToUpperInvariant(), currentProdReg.ToUpperInvariant()));

        return keyValuePair.Key;
    }

    /// <summary>
    /// The new vector must match the stored length or an ArgumentException is thrown; the method
    /// returns true whenever it does not throw.
    /// </summary>
    internal static bool SetGainLimitFor0dBLoopgain(Spectrum newLimit, TrimmerTransformationArguments arguments)
    {
        var prodReg = arguments.GetProdReg<VectorDoubleProdRegs>("GainLimitFor0dBLoopgain");

        if (prodReg.Value.Length != newLimit.Values.Length)
        {
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "Invalid length {0} should be {1}",
                    newLimit.Values.Length,
                    prodReg.Value.Length));
        }

        prodReg.Value = newLimit.Values.Copy();

        return true;
    }

    /// <summary>
    /// Builds feedback-limit arguments from the trimmer arguments and lets the gain legalizer
    /// compute the limit; callers run it after writing the gain limit and source.
    /// </summary>
    internal static double[] CalculateFeedbackLimit(IGainLegalizer gainLegalizer, TrimmerTransformationArguments arguments)
    {
        var gfblArgs = GainLegalizationArgumentsFactory.CreateFeedbackLimitArguments(arguments);

        return gainLegalizer.CalculateFeedbackLimit(gfblArgs);
    }

    /// <summary>
    /// Returns false when the FeedbackLimit register is absent; otherwise it returns whether Equals
    /// reports the previous array and the new one as different.
    /// </summary>
    internal static bool SetFeedbackLimit(double[] limit, TrimmerTransformationArguments arguments)
    {
        if (arguments.TryGetProdReg<VectorDoubleProdRegs>(out var prodReg, "FeedbackLimit"))
        {
            var oldValue = prodReg.Value;

            prodReg.Value = limit;

            return !oldValue.Equals(prodReg.Value);
        }

        return false;
    }

    /// <summary>
    /// Values refers to the register's own array; Frequencies stays empty.
    /// </summary>
    internal static Spectrum ProdRegsToSpectrum(VectorDoubleProdRegs prodRegs)
    {
        // frequencies are not defined for GFBL, but can be set to empty array if needed
        var spectrum = new Spectrum
        {
            Frequencies = Array.Empty<double>(), Values = Array.Empty<double>()
        };
        spectrum.Values = prodRegs.Value;
        return spectrum;
    }

    /// <summary>
    /// Searches for the name of T's type; the FQN variant is for values stored under a different
    /// name.
    /// </summary>
    internal static T GetGenericDataObject<T>(GenericSystemData genSysData, StrictSide? side = null, ProgramId? program = null)
        where T : class
    {
        string name = typeof(T).Name;

        return GetGenericDataObjectFQN<T>(genSysData, name, side, program);
    }

    /// <summary>
    /// Returns the first value in the selected list whose Name equals name exactly, cast to T. It
    /// throws ArgumentException when genSysData is null, the name is missing, its Data is null, or
    /// Data is not a T.
    /// </summary>
    internal static T GetGenericDataObjectFQN<T>(GenericSystemData genSysData, string name, StrictSide? side = null, ProgramId? program = null)
        where T : class
    {
        if (genSysData == null)
        {
            throw new ArgumentException("No generic system data available");
        }

        IEnumerable<GenericDataValue> valList = null;
        if (!program.HasValue && !side.HasValue)
        {
            valList = genSysData.BinauralValues;
        }
        else if (!program.HasValue)
        {
            valList = genSysData.HiData?.Value(side.Value).GeneralValues;
        }
        else if (side.HasValue && genSysData.HiData != null)
        {
            if (genSysData.HiData.Value(side.Value).ProgramData != null)
            {
                var programData = genSysData.HiData.Value(side.Value).ProgramData
                    .FirstOrDefault(gpd => gpd.ProgramId == program.Value);
                if (programData != null)
                {
                    valList = programData.ProgramValues;
                }
            }
        }

        bool nameFound = false;
        IGenericDataObject dataObject = null;
        foreach (var val in valList)
        {
            if (val.Name == name)
            {
                nameFound = true;
                dataObject = val.Data;
                break;
            }
        }

        if (dataObject == null)
        {
            throw new ArgumentException(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Generic data value with name={0} {1}",
                    name,
                    nameFound ? "found but generic data object is null" : "not found"));
        }

        var returnObj = dataObject as T;
        if (returnObj == null)
        {
            throw new ArgumentException(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Generic data value with name={0} found but generic data object has wrong type {1} instead of {2}",
                    name, dataObject.GetType().Name, typeof(T).Name));
        }

        return returnObj;
    }

    internal static bool HasGenericDataObject<T>(GenericSystemData genSysData, StrictSide? side = null, ProgramId? program = null)
        where T : class
    {
        string name = typeof(T).Name;
        return HasGenericDataObjectFQN<T>(genSysData, name, side, program);
    }

    /// <summary>
    /// Uses the same list choice and exact name match as GetGenericDataObjectFQN but returns false
    /// instead of throwing, including when any exception is raised while reading.
    /// </summary>
    internal static bool HasGenericDataObjectFQN<T>(GenericSystemData genSysData, string name, StrictSide? side = null, ProgramId? program = null)
        where T : class
    {
        try
        {
            if (genSysData == null)
            {
                return false;
            }

            IEnumerable<GenericDataValue> valList = null;
            if (!program.HasValue && !side.HasValue)
            {
                valList = genSysData.BinauralValues;
            }
            else
                if (!program.HasValue)
            {
                valList = genSysData.HiData?.Value(side.Value).GeneralValues;
            }
            else
                if (side.HasValue && genSysData.HiData?.Value(side.Value).ProgramData != null)
            {
                var programData = genSysData.HiData.Value(side.Value).ProgramData
                    .FirstOrDefault(gpd => gpd.ProgramId == program.Value);
                if (programData != null)
                {
                    valList = programData.ProgramValues;
                }
            }

            if (valList == null)
            {
                return false;
            }

            IGenericDataObject dataObject = null;
            foreach (var val in valList)
            {
                if (val.Name == name)
                {
                    dataObject = val.Data;
                    break;
                }
            }

            return dataObject is T;
        }
        catch (Exception)
        {
            // just return false, the data value could not be read
            return false;
        }
    }

    /// <summary>
    /// Array.Resize allocates a one-longer array, so callers must store the returned array back
    /// into its owner for the element to be visible.
    /// </summary>
    private static GenericDataValue[] AddElemToArray(GenericDataValue[] valArray, GenericDataValue newElem)
    {
        Array.Resize(ref valArray, valArray.Length + 1);

        valArray[valArray.Length - 1] = newElem;
        return valArray;
    }

    /// <summary>
    /// Appends a new T named after its type to the selected list and returns it. It returns null
    /// when genSysData is null, or when only a side is given and HiData is null. If no matching
    /// program data exists, the new object is returned without being added anywhere.
    /// </summary>
    internal static T GenerateGenericDataObject<T>(GenericSystemData genSysData, StrictSide? side = null, ProgramId? program = null)
        where T : class, IGenericDataObject, new()
    {
        if (genSysData == null)
        {
            return default;
        }

        string name = typeof(T).Name;
        var returnObj = new T();
        var dataValue = new GenericDataValue
        {
            Data = returnObj, Name = name, Path = "0xDEADBEEF"
        };

        if (!program.HasValue && !side.HasValue)
        {
            genSysData.BinauralValues = AddElemToArray(genSysData.BinauralValues, dataValue);
        }
        else if (!program.HasValue)
        {
            if (genSysData.HiData != null)
            {
                genSysData.HiData.Value(side.Value).GeneralValues =
                    AddElemToArray(genSysData.HiData.Value(side.Value).GeneralValues, dataValue);
            }
            else
            {
                return default;
            }
        }
        else
            if (side.HasValue && genSysData.HiData?.Value(side.Value).ProgramData != null)
        {
            var programData = genSysData.HiData.Value(side.Value).ProgramData
                .FirstOrDefault(gpd => gpd.ProgramId == program.Value);
            if (programData != null)
            {
                programData.ProgramValues = AddElemToArray(programData.ProgramValues, dataValue);
            }
        }

        return returnObj;
    }
}
