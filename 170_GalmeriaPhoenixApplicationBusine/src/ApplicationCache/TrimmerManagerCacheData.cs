using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    /// <summary>
    /// Small helpers for the trimmer cache: array merging and removal of many dictionary keys at
    /// once.
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// A null input returns the other array itself, not a copy, so the caller may share it;
        /// both null gives null.
        /// </summary>
        public static T[] Merge<T>(T[] collection1, T[] collection2)
        {
            if (collection1 == null)
            {
                return collection2;
            }
            if (collection2 == null)
            {
                return collection1;
            }
            else
            {
                return collection1.Concat(collection2).ToArray();
            }
        }

        /// <summary>
        /// Null keys or a null dictionary is a no-op. Keys that are absent are skipped, because
        /// Dictionary.Remove returns false instead of throwing.
        /// </summary>
        public static void Remove<T1, T2>(this Dictionary<T1, T2> dictionary, IEnumerable<T1> keys)
        {
            if (keys == null || dictionary == null)
            {
                return;
            }
            foreach (T1 key in keys)
            {
                dictionary.Remove(key);
            }
        }
    }


    /// <summary>
    /// Code behind class defining the DataContract entry for the trimmer cache
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [KnownType(typeof(MatrixTrimmer<TrimmerPropertiesBase>))]
    [KnownType(typeof(MatrixTrimmer<FeedbackRiskProperty>))]
    internal class TrimmerManagerData : GenericCacheData
    {
        [DataMember(Order = 10)]
        /// <summary>
        /// Non-prescribed trimmer cache
        /// Only style dependent trimmers
        /// </summary>
        public Dictionary<string, Trimmer> Trimmer { get; set; }

        [DataMember(Order = 20)]
        /// <summary>
        /// Prescribed trimmer cache
        /// </summary>
        public Dictionary<string, Trimmer> PrescribedTrimmer { get; set; }

        [DataMember(Order = 30)]
        /// <summary>
        /// Non-prescribed matrix trimmer cache
        /// Only style dependent trimmers
        /// </summary>
        public Dictionary<string, MatrixTrimmer> MatrixTrimmer { get; set; }

        [DataMember(Order = 40)]
        /// <summary>
        /// Prescribed matrix trimmer cache
        /// </summary>
        public Dictionary<string, MatrixTrimmer> PrescribedMatrixTrimmer { get; set; }

        [DataMember(Order = 50)]
        /// <summary>
        /// Common trimmer cache (Unit, TrimmerBasePath TrimmerNames)
        /// </summary>
        public Dictionary<string, TrimmerMetaData> TrimmerMetaData { get; set; }

        [DataMember(Order = 60)]
        /// <summary>
        /// Query trimmer paths cache
        /// except for bones (BI,BC) and global trimmers (no unit specification),
        /// all trimmers are unit name and side specific returning special definitions for all models equal to the fitted model
        /// if new trimmers have been loaded, cached trimmer paths should be cleared...
        /// </summary>
        public Dictionary<string, string[]> QueryTrimmerPaths { get; set; }

        /// <summary>
        /// All six dictionaries start empty so that Clear and the side or path overloads can run
        /// without null checks.
        /// </summary>
        public TrimmerManagerData()
        {
            Trimmer = new Dictionary<string, Trimmer>();
            PrescribedTrimmer = new Dictionary<string, Trimmer>();
            MatrixTrimmer = new Dictionary<string, MatrixTrimmer>();
            PrescribedMatrixTrimmer = new Dictionary<string, MatrixTrimmer>();
            TrimmerMetaData = new Dictionary<string, TrimmerMetaData>();
            QueryTrimmerPaths = new Dictionary<string, string[]>();
        }

        /// <summary>
        /// Creates a TrimmerManagerData as a new object which shares no referances with the current object
        /// </summary>
        /// <returns> A new TrimmerManagerData object </returns>
        public override GenericCacheData Copy()
        {
            // Each dictionary is rebuilt and each value copied through its own Copy, or Clone for
            // the path arrays. A null dictionary stays null and a null value stays null.
            TrimmerManagerData result = new TrimmerManagerData
            {
                Trimmer = Trimmer?.Select(e => new KeyValuePair<string, Trimmer>(e.Key, e.Value?.Copy())).ToDictionary(e => e.Key, e => e.Value),
                PrescribedTrimmer = PrescribedTrimmer?.Select(e => new KeyValuePair<string, Trimmer>(e.Key, e.Value?.Copy())).ToDictionary(e => e.Key, e => e.Value),

                MatrixTrimmer = MatrixTrimmer?.Select(e => new KeyValuePair<string, MatrixTrimmer>(e.Key, e.Value?.Copy())).ToDictionary(e => e.Key, e => e.Value),
                PrescribedMatrixTrimmer = PrescribedMatrixTrimmer?.Select(e => new KeyValuePair<string, MatrixTrimmer>(e.Key, e.Value?.Copy())).ToDictionary(e => e.Key, e => e.Value),

                TrimmerMetaData = TrimmerMetaData?.Select(e => new KeyValuePair<string, TrimmerMetaData>(e.Key, e.Value?.Copy())).ToDictionary(e => e.Key, e => e.Value),
                QueryTrimmerPaths = QueryTrimmerPaths?.Select(e => new KeyValuePair<string, string[]>(e.Key, (string[])e.Value?.Clone())).ToDictionary(e => e.Key, e => e.Value)
            };
            return result;
        }

        public void Clear()
        {
            // This assumes no dictionary has been set to null, for example by deserialization or
            // by Copy of a null member.
            Trimmer.Clear();
            PrescribedTrimmer.Clear();
            MatrixTrimmer.Clear();
            PrescribedMatrixTrimmer.Clear();
            TrimmerMetaData.Clear();
            QueryTrimmerPaths.Clear();
        }

        /// <summary>
        /// Null or empty sides removes nothing, and the query path cache is also kept.
        /// </summary>
        internal void Clear(StrictSide[] sides)
        {
            if (sides == null || !sides.Any())
            {
                return;
            }

            foreach (StrictSide side in sides)
            {
                // Matching is a plain substring test on the side name, so any key containing that
                // text is dropped, wherever it appears in the key.
                string s = side.ToString();
                string[] keys;

                // Keys are gathered into an array first because a dictionary cannot be changed
                // while it is being enumerated.
                keys = Trimmer.Select(e => e.Key).Where(k => k.Contains(s)).ToArray(); Trimmer.Remove(keys);
                keys = PrescribedTrimmer.Select(e => e.Key).Where(k => k.Contains(s)).ToArray(); PrescribedTrimmer.Remove(keys);

                keys = MatrixTrimmer.Select(e => e.Key).Where(k => k.Contains(s)).ToArray(); MatrixTrimmer.Remove(keys);
                keys = PrescribedMatrixTrimmer.Select(e => e.Key).Where(k => k.Contains(s)).ToArray(); PrescribedMatrixTrimmer.Remove(keys);

                keys = TrimmerMetaData.Select(e => e.Key).Where(k => k.Contains(s)).ToArray(); TrimmerMetaData.Remove(keys);
            }

            // Full query trimmer definitions, clear entire dictionary
            QueryTrimmerPaths.Clear();
        }

        /// <summary>
        /// Each element of path is removed as an exact key from the five keyed caches. Query paths
        /// are matched by their Unit and Name parts instead.
        /// </summary>
        internal void Clear(string[] path)
        {
            if (path == null || !path.Any())
            {
                return;
            }

            Trimmer.Remove(path);
            PrescribedTrimmer.Remove(path);

            MatrixTrimmer.Remove(path);
            PrescribedMatrixTrimmer.Remove(path);

            TrimmerMetaData.Remove(path);

            // Query trimmer definitions send full paths..
            // Need to filter on unit name and compare to the names issues in that units sub-tree.
            // Removing full paths does not work since their paths consist of trimmer names from different Units.
            var removeTrimmerNames = GetPathsWithMatchingUnitAndName(path);
            QueryTrimmerPaths.Remove(removeTrimmerNames);
        }

        /// <summary>
        /// Returns the query path keys that share a Unit with an updated path and whose Name is one
        /// of that unit's updated names or "*". For example, "Unit=A\Name=X" drops the query keys
        /// "Unit=A\Name=X" and "Unit=A\Name=*". A key can be added twice; removing it twice does
        /// nothing more.
        /// </summary>
        private List<string> GetPathsWithMatchingUnitAndName(string[] path)
        {
            List<string> allPathsWithMatch = new List<string>();

            // Loop over all units in given update path
            foreach (string unitName in path.Select(p => GetPart(p, "Unit")).Distinct()) 
            {
                // All cached query trimmer definitions matching unit
                var unitsQueryTrimmer = QueryTrimmerPaths.Where(p => GetPart(p.Key, "Unit") == unitName);

                //Trimmer names contained in that unit under update
                var partialPathsInThatUnit = path.Where(p => GetPart(p, "Unit") == unitName);
                // A path without a Unit part groups under null and compares equal to other keys
                // that have no Unit.
                var namesInThatUnit = partialPathsInThatUnit.Select(p => GetPart(p, "Name")).Distinct().ToList(); 

                // Filter unit queries to only match the unit that is being updated
                var pathsMatchingOneOFNames = unitsQueryTrimmer.Where(key => namesInThatUnit.Contains(GetPart(key.Key, "Name")) || GetPart(key.Key, "Name") == "*").Select(key => key.Key);

                // Accumulate list over all units in update path
                allPathsWithMatch.AddRange(pathsMatchingOneOFNames);
            }

            return allPathsWithMatch;
        }

        /// <summary>
        /// Splits on backslashes, then on "=", and returns the value of the first segment with that
        /// key, or null if none. For example, ("Unit=A\Name=X", "Name") gives "X". A matching
        /// segment with no "=" would throw on split[1].
        /// </summary>
        public static string GetPart(string path, string pathKey)
        {
            // Get any key part, given any key from path
            return path.Split('\\', StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Split('='))
                .Where(split => split[0] == pathKey)
                .Select(split => split[1])
                .FirstOrDefault();
        }
    }
}
