using Galmeria.Phoenix.DataDictionary;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Serialization-friendly wrapper around a value, which can be stores as part of the generic session store.
    /// </summary>
    /// <remarks>
    /// A tag is a combination of value and technical path which allows obtaining meaningful data out of a
    /// system_data, without actually knowing the structure.
    /// </remarks>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = Sensitivity.Public)]
    public class GenericDataValue
    {
        /// <summary>
        /// Name of the value.
        /// </summary>
        [DataMember(IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Name of Data contents")]
        public string Name { get; set; }

        /// <summary>
        /// Technical path identifying the value.
        /// </summary>
        [DataMember(IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public string Path { get; set; }

        /// <summary>
        /// The contained value.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public IGenericDataObject Data { get; set; }

        /// <summary>
        /// Name and Path are strings and are shared; Data is deep-copied through its own Copy, and
        /// a null Data stays null.
        /// </summary>
        public GenericDataValue Copy()
        {
            return new GenericDataValue
            {
                Name = Name,
                Path = Path,
                Data = Data?.Copy(),
            };
        }
    }

    /// <summary>
    /// Serialization-friendly wrapper around information stored as part of the HI data.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = Sensitivity.Public)]
    public class GenericHiData
    {
        /// <summary>
        /// List of programs, where applicable.
        /// </summary>
        /// <remarks><c>null</c> has the same meaning as an empty array.</remarks>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public GenericProgramData[] ProgramData { get; set; }

        /// <summary>
        /// List of general hi-side values.
        /// </summary>
        /// <remarks><c>null</c> has the same meaning as an empty array.</remarks>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public GenericDataValue[] GeneralValues { get; set; }

        /// <summary>
        /// Null arrays stay null in the copy rather than becoming empty, keeping the
        /// null-versus-empty distinction that hashing relies on.
        /// </summary>
        public GenericHiData Copy()
        {
            var copy = new GenericHiData();

            if (ProgramData != null)
            {
                copy.ProgramData = new GenericProgramData[ProgramData.Length];
                for (var i = 0; i < ProgramData.Length; i++)
                    copy.ProgramData[i] = ProgramData[i].Copy();
            }

            if (GeneralValues != null)
            {
                copy.GeneralValues = new GenericDataValue[GeneralValues.Length];
                for (var i = 0; i < GeneralValues.Length; i++)
                    copy.GeneralValues[i] = GeneralValues[i].Copy();
            }

            return copy;
        }
    }

    /// <summary>
    /// Serialization-friendly wrapper around information stored for a specific program.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = Sensitivity.Public)]
    public class GenericProgramData
    {
        /// <summary>
        /// The program ID.
        /// </summary>
        [DataMember(IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public ProgramId ProgramId { get; set; }

        /// <summary>
        /// List of hi-side program-specific values.
        /// </summary>
        /// <remarks><c>null</c> has the same meaning as an empty array.</remarks>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public GenericDataValue[] ProgramValues { get; set; }

        /// <summary>
        /// ProgramId is assigned directly, while the value array is rebuilt element by element.
        /// </summary>
        public GenericProgramData Copy()
        {
            var copy = new GenericProgramData();

            copy.ProgramId = this.ProgramId;

            if (ProgramValues != null)
            {
                copy.ProgramValues = new GenericDataValue[ProgramValues.Length];
                for (var i = 0; i < ProgramValues.Length; i++)
                    copy.ProgramValues[i] = ProgramValues[i].Copy();
            }

            return copy;
        }
    }

    /// <summary>
    /// A generic container for data. Used as part of the generic session store for obtaining information which is
    /// generic and which thus don't support the otherwise normal way of processing information as part of the data
    /// harmonization.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = Sensitivity.Public)]
    public class GenericSystemData
    {
        /// <summary>
        /// List of general binaural system values.
        /// </summary>
        /// <remarks>
        /// Named after ag_system_data.binaural, but this class does not directly translate to this data structure,
        /// since this is only the container-equivalent of system_data for the content of hi.
        /// </remarks>
        /// <remarks><c>null</c> has the same meaning as an empty array.</remarks>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public GenericDataValue[] BinauralValues { get; set; }

        /// <summary>
        /// List of hi-side data.
        /// </summary>
        /// <remarks>
        /// Named after ag_system_data, but this class does not directly translate to this data structure,
        /// since this is only the container-equivalent of system_data for the content of hi.
        /// </remarks>
        /// <remarks><c>null</c> and empty <see cref="Sideable{T}"/> is the same</remarks>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public Sideable<GenericHiData> HiData { get; set; }

        /// <summary>
        /// Each side present in HiData is copied separately; the copy gets a fresh Sideable so
        /// later changes to one side never reach the original.
        /// </summary>
        public GenericSystemData Copy()
        {
            var copy = new GenericSystemData();

            if (BinauralValues != null)
            {
                copy.BinauralValues = new GenericDataValue[BinauralValues.Length];
                for (var i = 0; i < BinauralValues.Length; i++)
                    copy.BinauralValues[i] = BinauralValues[i].Copy();
            }

            if (HiData != null)
            {
                copy.HiData = new Sideable<GenericHiData>();
                // A side that is present but holds null data throws on Copy, since Value(side) is
                // dereferenced.
                foreach (var side in HiData.StrictSides())
                    copy.HiData.Assign(side, HiData.Value(side).Copy());
            }

            return copy;
        }
    }

    /// <summary>
    /// Name/path lookup, upsert and removal for the three levels of the generic store: binaural,
    /// general per side, and per side and program.
    /// </summary>
    public static class GenericSystemDataExtensions
    {
        #region Get data

        /// <summary>
        /// Extract a specific binaural value.
        /// </summary>
        /// <param name="data">The generic data object to extract a value from.</param>
        /// <param name="name">Name of the value to extract.</param>
        /// <param name="path">Optional technical path of the value to extract. This is needed when multiple tags have the same name.</param>
        /// <returns>The value of the tag if present in <paramref name="data"/>, otherwise <c>null</c>.</returns>
        public static IGenericDataObject GetBinauralValue(this GenericSystemData data, string name, string path = null)
        {
            CheckArguments(data, name);

            var entry = SelectEntry(data.BinauralValues, name, path);

            return entry?.Data;
        }

        /// <summary>
        /// Extract a specific binaural value as the type the caller stored.
        /// </summary>
        /// <returns>The value of the tag if present in <paramref name="data"/> and of type <typeparamref name="T"/>, otherwise <c>null</c>.</returns>
        public static T GetBinauralValue<T>(this GenericSystemData data, string name, string path = null) where T : class
        {
            return data.GetBinauralValue(name, path) as T;
        }

        /// <summary>
        /// Extract a specific general hi-side value.
        /// </summary>
        /// <param name="data">The generic data object to extract a value from.</param>
        /// <param name="side">The side-specific data to extract from.</param>
        /// <param name="name">Name of the value to extract.</param>
        /// <param name="path">Optional technical path of the value to extract. This is needed when multiple tags have the same name.</param>
        /// <returns>The value of the tag if present in <paramref name="data"/>, otherwise <c>null</c>.</returns>
        public static IGenericDataObject GetGeneralValue(this GenericSystemData data, StrictSide side, string name, string path = null)
        {
            CheckArguments(data, name);

            // Null-conditional steps let a missing HiData or side data fall through to
            // SelectEntry, which returns null for a null array.
            var entry = SelectEntry(data.HiData?.Value(side)?.GeneralValues, name, path);

            return entry?.Data;
        }

        /// <summary>
        /// Extract a specific program-bound hi-side value.
        /// </summary>
        /// <param name="data">The generic data object to extract a value from.</param>
        /// <param name="side">The side-specific data to extract from.</param>
        /// <param name="programId">The programId to extract from.</param>
        /// <param name="name">Name of the value to extract.</param>
        /// <param name="path">Optional technical path of the value to extract. This is needed when multiple tags have the same name.</param>
        /// <returns>The value of the tag if present in <paramref name="data"/>, otherwise <c>null</c>.</returns>
        public static IGenericDataObject GetProgramValue(this GenericSystemData data, StrictSide side, ProgramId programId, string name, string path = null)
        {
            CheckArguments(data, name);

            var sideData = data.HiData?.Value(side)?.ProgramData;
            if (sideData == null)
                return null;

            // The first program with a matching ProgramId is used; later duplicates are never
            // reached.
            var programData = Array.Find(sideData, p => p.ProgramId == programId);
            if (programData == null)
                return null;

            var entry = SelectEntry(programData.ProgramValues, name, path);

            return entry?.Data;
        }

        #endregion


        #region Set data

        /// <summary>
        /// Add or modify a specific binaural value in a <see cref="GenericSystemData"/> object. If a matching
        /// tag-path combination already exists in the object, the value will be overwritten.
        /// </summary>
        /// <param name="data">The object to modify.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="name">The name-part of the tag identifying the entry to modify.</param>
        /// <param name="path">The path-part of the tag identifying the entry to modify.</param>
        public static void SetBinauralValue(this GenericSystemData data, IGenericDataObject value, string name, string path = null)
        {
            CheckArguments(data, name);

            data.BinauralValues = SetValue(data.BinauralValues, value, name, path);
        }


        /// <summary>
        /// Add or modify a specific general hi-side value in a <see cref="GenericSystemData"/> object. If a matching
        /// side-tag-path combination already exists in the object, the value will be overwritten.
        /// </summary>
        /// <param name="data">The object to modify.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="side">The side identifying the entry to modify.</param>
        /// <param name="name">The name-part of the tag identifying the entry to modify.</param>
        /// <param name="path">The path-part of the tag identifying the entry to modify.</param>
        public static void SetGeneralValue(this GenericSystemData data, IGenericDataObject value, StrictSide side, string name, string path = null)
        {
            CheckArguments(data, name);

            // Setting a value creates the side container on demand, unlike the get and remove
            // paths, which never create anything.
            var hiData = EnsureSideData(data, side);

            hiData.GeneralValues = SetValue(hiData.GeneralValues, value, name, path);
        }


        /// <summary>
        /// Add or modify a specific program-bound hi-side value in a <see cref="GenericSystemData"/> object. If a matching
        /// side-tag-path combination already exists in the object, the value will be overwritten.
        /// </summary>
        /// <param name="data">The object to modify.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="side">The side identifying the entry to modify.</param>
        /// <param name="programId">The programId for which the value belongs.</param>
        /// <param name="name">The name-part of the tag identifying the entry to modify.</param>
        /// <param name="path">The path-part of the tag identifying the entry to modify.</param>
        public static void SetProgramValue(this GenericSystemData data, IGenericDataObject value, StrictSide side, ProgramId programId, string name, string path = null)
        {
            CheckArguments(data, name);

            var hiData = EnsureSideData(data, side);

            // A missing program entry is appended, so repeated sets for the same ProgramId reuse
            // one entry.
            var programData = (hiData.ProgramData != null)
                ? Array.Find(hiData.ProgramData, p => (p.ProgramId == programId))
                : null;
            if (programData == null)
            {
                programData = new GenericProgramData
                {
                    ProgramId = programId,
                };
                hiData.ProgramData = AppendItem(hiData.ProgramData, programData);
            }

            programData.ProgramValues = SetValue(programData.ProgramValues, value, name, path);
        }

        #endregion


        #region Remove data

        /// <summary>
        /// Remove one or more binaural values from an <see cref="GenericSystemData"/> object.
        /// </summary>
        /// <param name="data">The object to modify.</param>
        /// <param name="name">The name part of the tags identify the entries to remove.</param>
        /// <param name="path">The path part of the tags identifying the entries to remove. If not supplied,
        /// all values with a matching name will be removed.</param>
        public static void RemoveBinauralValue(this GenericSystemData data, string name, string path = null)
        {
            CheckArguments(data, name);

            data.BinauralValues = RemoveValue(data.BinauralValues, name, path);
        }

        /// <summary>
        /// Remove one or more general hi-side values from an <see cref="GenericSystemData"/> object.
        /// </summary>
        /// <param name="data">The object to modify.</param>
        /// <param name="name">The name part of the tags identify the entries to remove.</param>
        /// <param name="path">The path part of the tags identifying the entries to remove. If not supplied,
        /// all values for the given side with a matching name will be removed.</param>
        public static void RemoveGeneralValue(this GenericSystemData data, StrictSide side, string name, string path = null)
        {
            CheckArguments(data, name);

            // Removing from a side that has no data is a no-op and creates nothing.
            var hiData = data.HiData?.Value(side);
            if (hiData != null)
                hiData.GeneralValues = RemoveValue(hiData.GeneralValues, name, path);
        }


        /// <summary>
        /// Remove one or more program-bound hi-side values from an <see cref="GenericSystemData"/> object.
        /// </summary>
        /// <param name="data">The object to modify.</param>
        /// <param name="name">The name part of the tags identify the entries to remove.</param>
        /// <param name="path">The path part of the tags identifying the entries to remove. If not supplied,
        /// all values for the given side and programId with a matching name will be removed.</param>
        public static void RemoveProgramValue(this GenericSystemData data, StrictSide side, ProgramId programId, string name, string path = null)
        {
            CheckArguments(data, name);

            var hiData = data.HiData?.Value(side);
            if (hiData == null || hiData.ProgramData == null)
                return;

            var programData = Array.Find(hiData.ProgramData, p => (p.ProgramId == programId));
            if (programData != null)
                programData.ProgramValues = RemoveValue(programData.ProgramValues, name, path);
        }


        #endregion


        #region Internal helpers

        static void CheckArguments(GenericSystemData data, string name)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            // An empty name is rejected as well as null, both with ArgumentNullException.
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
        }


        /// <summary>
        /// Returns the side's data, creating the Sideable and the side entry if missing; it mutates
        /// data as a side effect.
        /// </summary>
        static GenericHiData EnsureSideData(GenericSystemData data, StrictSide side)
        {
            if (data.HiData == null)
                data.HiData = new Sideable<GenericHiData>();

            var hiData = data.HiData.Value(side);
            if (hiData == null)
            {
                hiData = new GenericHiData();
                data.HiData.Assign(side, hiData);
            }

            return hiData;
        }


        // Selects a specific index
        static GenericDataValue SelectEntry(GenericDataValue[] values, string name, string path)
        {
            // With a path, both name and path must match; without one, any entry with that name
            // matches, including entries that carry a path.
            if (values == null)
                return null;

            // Search for the value with the specified tag
            if (path != null)
                return values.SingleOrDefault(v => ((v.Name == name) && (v.Path == path)));

            // Search for a value with at least the specified name
            return values.SingleOrDefault(v => (v.Name == name));
        }


        // Add item to array
        static T[] AppendItem<T>(T[] source, T newItem)
        {
            // Always returns a new array one element longer; the source array is never modified,
            // so callers must store the result.
            if (source == null)
                return new T[] { newItem };

            var count = source.Length;

            var newArray = new T[count + 1];
            if (count > 0)
                Array.Copy(source, newArray, count);

            newArray[count] = newItem;

            return newArray;
        }


        // Assign value to tag in entry list
        static GenericDataValue[] SetValue(GenericDataValue[] values, IGenericDataObject value, string name, string path)
        {
            // An existing entry is updated in place and the same array is returned; otherwise a
            // new entry is appended and the array is replaced.
            var entry = SelectEntry(values, name, path);

            if (entry != null)
            {
                entry.Data = value;
                return values;
            }

            // The stored path may be null, so a later lookup by name alone also matches this
            // entry.
            return AppendItem(values, new GenericDataValue
            {
                Name = name,
                Path = path,
                Data = value,
            });
        }


        // Remove entries from array
        static GenericDataValue[] RemoveValue(GenericDataValue[] values, string name, string path)
        {
            if (values == null)
                return null;

            // Without a path every entry with the name is removed; with a path only the exact
            // name-and-path pair goes.
            GenericDataValue[] newValues = (path == null)
                ? Array.FindAll(values, v => (v.Name != name))
                : Array.FindAll(values, v => ((v.Name != name) || (v.Path != path)));

            // An emptied array becomes null, matching the rule that null and empty mean the same
            // thing.
            return (newValues.Length > 0) ? newValues : null;
        }

        #endregion
    }
}
