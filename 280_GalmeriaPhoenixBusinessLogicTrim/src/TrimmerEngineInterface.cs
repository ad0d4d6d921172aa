// using Galmeria.Phoenix.BusinessLogic.ProdReg;
// using Galmeria.Phoenix.BusinessLogic.Trimmer;
using System.Linq;
using System.Runtime.Serialization;
// using Galmeria.Phoenix.BasicTypes;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    /// <summary>
    /// Trimmer displays object:
    ///  displays trimmer values for one selected location (buttonId), sections and framegroup
    ///      contains all datas to for one line of trimmer control (array of trimmer per band)
    ///
    /// </summary>
    [KnownType(typeof(double[][]))]
    [DataContract]
    public class MatrixTrimmer
    {
        [DataMember]
        public TrimmerLocator Locator { get; set; }

        [DataMember]
        public bool IsReadOnly { get; set; }

        [DataMember]
        public double[][] Value { get; set; }

        [DataMember]
        public double[][] MaxLimit { get; set; }

        [DataMember]
        public double[][] MinLimit { get; set; }

        [DataMember]
        public double MinDelta { get; set; }

        [DataMember]
        public double[] Levels { get; set; }

        /// <summary>
        /// List of response curve frequencies
        /// </summary>
        [DataMember]
        public double[] Frequencies { get; set; }

        /// <summary>
        /// List of frequencies when the crossover changes
        /// Crossover index quantity is one more element that Frequencies: first element is always lower limit (e.g. 90)
        /// last one is final upper limit (e.g. 18000)
        /// </summary>
        [DataMember]
        public double[] CrossoverFrequencies { get; set; }

        /// <summary>
        /// FittingBandContext is passed through unchanged and is not read in this code.
        /// </summary>
        [DataMember]
        public string FittingBandContext { get; set; }
    }

    /// <summary>
    /// KnownType lets the serializer handle the jagged double arrays for this generic subtype as
    /// well as for the base class.
    /// </summary>
    [KnownType(typeof(double[][]))]
    [DataContract]
    public class MatrixTrimmer<T> : MatrixTrimmer where T : TrimmerPropertiesBase
    {
        public MatrixTrimmer()
        {

        }

        /// <summary>
        /// This copies the arrays by reference, so the new object and the source share the same
        /// Value and limit arrays, and a change made through one shows in the other.
        /// TrimmerProperties is not copied and stays null.
        /// </summary>
        public MatrixTrimmer(MatrixTrimmer matrixTrimmer)
        {
            CrossoverFrequencies = matrixTrimmer.CrossoverFrequencies;
            Frequencies = matrixTrimmer.Frequencies;
            FittingBandContext = matrixTrimmer.FittingBandContext;
            IsReadOnly = matrixTrimmer.IsReadOnly;
            Levels = matrixTrimmer.Levels;
            Locator = matrixTrimmer.Locator;
            MaxLimit = matrixTrimmer.MaxLimit;
            MinDelta = matrixTrimmer.MinDelta;
            MinLimit = matrixTrimmer.MinLimit;
            Value = matrixTrimmer.Value;
        }

        [DataMember]
        public T TrimmerProperties { get; set; }
    }

    /// <summary>
    /// MatrixTrimmerAction contains the fields to describe the full set of trimmer actions
    /// on the matrix.  It is constructed such that actions can only be applied to the 'set' of trimmers
    /// therefore when any action is applied all fields must be set
    /// </summary>
    [DataContract]
    public class MatrixTrimmerAction
    {
        [DataMember]
        public TrimmerLocator Locator { get; set; }

        /// <summary>
        /// A delta value (level rosette positions before frequency positions) to add to the selected band trimmer
        /// </summary>
        [DataMember]
        public double[][] Delta { get; set; }

        [DataMember]
        public double[] Levels { get; set; }

        /// <summary>
        /// List of response curve frequencies
        /// </summary>
        [DataMember]
        public double[] Frequencies { get; set; }

        /// <summary>
        ///  List of frequencies when the crossover changes
        //     Crossover index quantity is one more element that Frequencies: first element will always lower band (e.g. 90)
        //     last one is final upper band (e.g. 18000)
        /// </summary>
        [DataMember]
        public double[] CrossoverFrequencies { get; set; }

        /// <summary>
        /// Returns the delta value for a parameter at the given frequency and SPL level
        /// </summary>
        /// <param name="frequency">The frequency.</param>
        /// <param name="level">The SPL level.</param>
        public double GetDelta(double frequency, double level)
        {
            int levelIdx = GetLevelIndex(level);
            //if the level requested is not available then return 0 delta
            if (levelIdx < 0 || levelIdx >= Delta.Length)
                return 0;
            return GetDeltaInternal(frequency, levelIdx);
        }

        /// <summary>
        /// Returns the delta value for a parameter at the given frequency and the first SPL level
        /// </summary>
        /// <param name="frequency">The frequency.</param>
        public double GetDelta(double frequency)
        {
            // This always reads the first level row. An empty Delta throws here, because only the
            // overload that takes a level checks the row index.
            return GetDeltaInternal(frequency, 0);
        }

        private double GetDeltaInternal(double frequency, int levelIdx)
        {
            int freqIdx = GetFrequencyIndex(frequency);
            //if frequency requested is not in range by some chance then default to 0
            if (freqIdx < 0 || freqIdx >= Delta[levelIdx].Length)
                return 0;

            // Delta is indexed with the level first and then the frequency band, the same order as
            // the Delta comment describes.
            return Delta[levelIdx][freqIdx];
        }

        /// <summary>
        /// returns an index to the <see cref="Levels"/> for the given <paramref name="level"/>
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private int GetLevelIndex(double level)
        {
            // The level is matched by exact double equality, so a level that differs from an entry
            // in Levels only by rounding is not found and the result is -1.
            return Levels.ToList().IndexOf(level);
        }

        private int GetFrequencyIndex(double frequency)
        {
            var freqList = CrossoverFrequencies;
            //All items are found to be lower than the frequency being looked up (we are probably way up high - use the index to the
            //last item in list)
            int idx = freqList.Length - 1;
            //Look for first frequency in the crossover list that applies to the given crossover frequency
            for (int ii = 0; ii < freqList.Length - 1; ++ii)
            {
                // A crossover frequency maps to the band whose upper edge lies strictly above it,
                // so a value equal to an edge belongs to the higher band. With edges {90, 500,
                // 2000, 18000}, 500 gives band 1 and 499 gives band 0.
                if (freqList[ii + 1] > frequency)
                {
                    idx = ii;
                    break;
                }
            }
            return idx;
        }
    }

    [DataContract]
    public class Trimmer
    {
        [DataMember]
        public TrimmerLocator Locator { get; set; }

        [DataMember]
        public bool IsReadOnly { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public string[] PossibleValues { get; set; }

        /// <summary>
        /// DisabledValues is kept separately from PossibleValues, so a choice can be listed but
        /// still not be selectable.
        /// </summary>
        [DataMember]
        public string[] DisabledValues { get; set; }
    }

    [DataContract]
    public class TrimmerAction
    {
        [DataMember]
        public TrimmerLocator Locator { get; set; }

        [DataMember]
        public string Value { get; set; }
    }

    /// <summary>
    /// Provides a single package to represent the Trimmer action result.
    /// </summary>
    [DataContract]
    public class TrimmerActionResult
    {
        /// <summary>
        /// This carries the device setup after the action has been applied, so the caller can
        /// refresh without asking for it again.
        /// </summary>
        [DataMember]
        public SystemProdRegs HISystemConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the ResponseCurveScope[] associated with the trimmer action.
        /// </summary>
        [DataMember]
        public Galmeria.Phoenix.Sideable<ResponseCurveScope[]> ModifiedCurves { get; set; }

        /// <summary>
        /// Gets or sets the modified trimmers associated with the trimmer action result.
        /// </summary>
        [DataMember]
        public TrimmerLocator[] ModifiedTrimmers { get; set; }
    }
}
