namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

using Syrora.MpConfig;

[DataContract(Namespace = "")]
public class PossibleMatrixSet
{
    private object syncLock = new object();
    private double[][]? minLimit;
    private double[][]? maxLimit;
    /// <summary>
    /// Reading MinLimit or MaxLimit throws until LimitsCheck has run or both arrays have been set.
    /// </summary>
    private bool limitsCheckDone;

    /// <summary>
    /// Gets or sets the id of this set.
    /// </summary>
    [DataMember]
    [XmlAttribute]
    public string? Id { get; set; }

    /// <summary>
    /// Gets or sets the maximum limit of all bands.
    /// </summary>
    [DataMember]
    public double MaxLimitAllBands { get; set; }

    /// <summary>
    /// Gets or sets the minimum limit of all bands.
    /// </summary>
    [DataMember]
    public double MinLimitAllBands { get; set; }

    /// <summary>
    /// Gets or sets the maximum limit per band.
    /// </summary>
    [DataMember]
    public double[][] MaxLimit
    {
        get
        {
            if (!this.limitsCheckDone)
            {
                throw new InvalidOperationException("Attempt to read maximum limits without checking them first!");
            }

            return this.maxLimit!;
        }

        set
        {
            this.maxLimit = value;
            // Setting both limits directly, for example by deserialization, also counts as
            // checked.
            if (this.minLimit != null && this.maxLimit != null)
            {
                this.limitsCheckDone = true;
            }
        }
    }

    /// <summary>
    /// Gets or sets the minimum limit per band.
    /// </summary>
    [DataMember]
    public double[][] MinLimit
    {
        get
        {
            if (!this.limitsCheckDone)
            {
                throw new InvalidOperationException("Attempt to read minimum limits without checking them first!");
            }

            return this.minLimit!;
        }

        set
        {
            this.minLimit = value;
            if (this.minLimit != null && this.maxLimit != null)
            {
                this.limitsCheckDone = true;
            }
        }
    }

    /// <summary>
    /// Gets or sets the minimum delta between bands.
    /// </summary>
    [DataMember]
    public double MinDelta { get; set; }

    /// <summary>
    /// Gets or sets the possible values for the levels (setpoint).
    /// </summary>
    [DataMember]
    public ValuesDefinition? Levels { get; set; }

    /// <summary>
    /// Gets or sets the possible values for the frequencies.
    /// </summary>
    [DataMember]
    public ValuesDefinition? Frequencies { get; set; }

    /// <summary>
    /// Gets or sets the possible values for the crossover frequencies.
    /// </summary>
    [DataMember]
    public ValuesDefinition? CrossoverFrequencies { get; set; }

    /// <summary>
    /// Gets or sets the indexes of bands that should be collapsed into a single band.
    /// </summary>
    [DataMember]
    [XmlAttribute(nameof(BandCollapsingIndexes))]
    public int[]? BandCollapsingIndexes { get; set; }

    /// <summary>
    /// Gets or sets the indexes of bands that should be removed.
    /// </summary>
    [DataMember]
    [XmlAttribute(nameof(RemovedBandIndexes))]
    public int[]? RemovedBandIndexes { get; set; }

    /// <summary>
    /// Gets a value indicating whether the number of bands should be reduced by removing some of them.
    /// </summary>
    public bool HasReducedNumberOfBands => (this.RemovedBandIndexes is not null) && this.RemovedBandIndexes.Length > 0;

    /// <summary>
    /// Gets a value indicating whether collapsing is necessary for this set.
    /// </summary>
    public bool NeedsCollapsing => (this.BandCollapsingIndexes is not null) && this.BandCollapsingIndexes.Length > 0;

    /// <summary>
    /// Ensures that all minimum and maximum arrays with limits are defined.
    /// </summary>
    /// <param name="constants">Constants query model.</param>
    /// <param name="hiKey">Current hipc query.</param>
    public void LimitsCheck(IQueryConstantsModel constants, Phoenix.HipcConfiguration hiKey)
    {
        // The lock makes filling the limits happen once, even when several threads call
        // LimitsCheck at the same time.
        lock (this.syncLock)
        {
            if (this.limitsCheckDone)
            {
                return;
            }

            var undefinedMax = this.maxLimit is null;
            var undefinedMin = this.minLimit is null;

            if (undefinedMax || undefinedMin)
            {
                var haveDefinedFrequencies = this.Frequencies?.ConfigurationKey is not null;
                // The band count comes from Frequencies first. Crossover frequencies give one band
                // fewer, for example 4 crossovers give 3 bands. The configured constants are used
                // only when no explicit values or indexes exist.
                var count = haveDefinedFrequencies ? GetCount(this.Frequencies!) : -1;
                if (count < 0)
                {
                    var haveDefinedCrossOverFrequencies = this.CrossoverFrequencies?.ConfigurationKey is not null;
                    if (haveDefinedCrossOverFrequencies)
                    {
                        count = GetCount(this.CrossoverFrequencies!) - 1;
                    }

                    if (count < 0)
                    {
                        if (haveDefinedFrequencies)
                        {
                            count = constants.GetFirstExistingConstant<double[]>(hiKey, this.Frequencies!.ConfigurationKey!).Length;
                        }
                        else if (haveDefinedCrossOverFrequencies)
                        {
                            count = constants.GetFirstExistingConstant<double[]>(hiKey, this.CrossoverFrequencies!.ConfigurationKey!).Length - 1;
                        }
                        else
                        {
                            // At least one of Frequencies or CrossoverFrequencies must name a
                            // configuration key, otherwise the band count cannot be worked out.
                            throw new InvalidOperationException("Either the frequencies or crossover frequencies must define the configuration key");
                        }
                    }
                }

                if (undefinedMax)
                {
                    // Only missing limits are filled, so a configured array is never overwritten.
                    this.MaxLimit = MakeArray(this.MaxLimitAllBands, count);
                }

                if (undefinedMin)
                {
                    this.MinLimit = MakeArray(this.MinLimitAllBands, count);
                }
            }

            this.limitsCheckDone = true;
        }
    }

    private double[][] MakeArray(double valueAllBands, int nrOfBands)
    {
        // One row per level index, with at least one row. For example, 3 level indexes and 8 bands
        // give a 3x8 array filled with the all-bands value. Levels and Levels.Index must be set,
        // or this throws.
        var result = new double[Math.Max(1, this.Levels!.Index!.Length)][];
        for (var i = 0; i < result.Length; i++)
        {
            result[i] = Enumerable.Repeat(valueAllBands, nrOfBands).ToArray();
        }

        return result;
    }

    private static int GetCount(ValuesDefinition valuesDefinition)
    {
        if (valuesDefinition.HasValues)
        {
            return valuesDefinition.Values!.Length;
        }

        if (valuesDefinition.HasIndexes)
        {
            return valuesDefinition.Index!.Length;
        }

        // -1 means neither values nor indexes are defined, which tells the caller to fall back to
        // constants.
        return -1;
    }

    [OnDeserializing]
    private void OnDeserializing(StreamingContext context)
    {
        this.syncLock = new object();
    }
}
