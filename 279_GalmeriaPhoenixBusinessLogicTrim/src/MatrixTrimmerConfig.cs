/*
 * Holds a matrix trimmer's named PossibleMatrixSet entries and the id of a default set. The limit,
 * delta and values properties forward to that default set: getters give null or zero when it is
 * absent, while setters create it first.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

[DataContract(Namespace = "")]
public class MatrixTrimmerConfig
{
    private string defaultMatrixSetId = string.Empty;

    [DataMember]
    [XmlAttribute]
    public string? ConfigName { get; set; }

    [DataMember]
    [XmlAttribute]
    public string? ValueSelectorName { get; set; }

    [DataMember]
    public string DefaultMatrixSetId
    {
        get
        {
            if (string.IsNullOrWhiteSpace(this.defaultMatrixSetId))
            {
                // With no id set, a single set lends its own id, so one set with Id "A" makes "A"
                // the default, and any other count gives "Default". The result is stored, so later
                // changes to MatrixSets do not change it.
                this.defaultMatrixSetId = this.MatrixSets?.Length == 1 ? this.MatrixSets[0].Id : "Default";
            }

            return this.defaultMatrixSetId;
        }

        set
        {
            this.defaultMatrixSetId = value;
        }
    }

    [DataMember]
    public PossibleMatrixSet[]? MatrixSets { get; set; }

    public PossibleMatrixSet? MatrixSet(string matrixSetId, bool allowDefault)
    {
        // SingleOrDefault throws if two sets share the requested id.
        var res = this.MatrixSets?.SingleOrDefault(set => set.Id!.Equals(matrixSetId));

        if (res is null && allowDefault)
        {
            // The fallback is only looked up, never created, so the result can still be null.
            res = GetDefaultMatrixSet(false);
        }

        return res;
    }

    public double[][]? MaxLimit
    {
        get => GetDefaultMatrixSet(false)?.MaxLimit;
        // Setting a limit through this property creates the default set when none exists yet.
        set => this.GetDefaultMatrixSet(true).MaxLimit = value!;
    }

    public double[][]? MinLimit
    {
        get => GetDefaultMatrixSet(false)?.MinLimit;
        set => GetDefaultMatrixSet(true).MinLimit = value!;
    }

    public double MinDelta
    {
        get => GetDefaultMatrixSet(false)?.MinDelta ?? 0;
        set => this.GetDefaultMatrixSet(true).MinDelta = value;
    }

    public ValuesDefinition Levels
    {
        get => GetDefaultMatrixSet(false)?.Levels!;
        set => GetDefaultMatrixSet(true).Levels = value;
    }

    public ValuesDefinition Frequencies
    {
        get => GetDefaultMatrixSet(false)?.Frequencies!;
        set => GetDefaultMatrixSet(true).Frequencies = value;
    }

    public ValuesDefinition CrossoverFrequencies
    {
        get => GetDefaultMatrixSet(false)?.CrossoverFrequencies!;
        set => GetDefaultMatrixSet(true).CrossoverFrequencies = value;
    }

    private PossibleMatrixSet? GetDefaultMatrixSet(bool enforce)
    {
        // FirstOrDefault is used here, so with duplicate ids the first set wins.
        var defaultMatrixSet = this.MatrixSets?.FirstOrDefault(item => item.Id!.Equals(this.DefaultMatrixSetId));

        if (defaultMatrixSet is null && enforce)
        {
            defaultMatrixSet = new PossibleMatrixSet
            {
                Id = this.DefaultMatrixSetId,
                Levels = new ValuesDefinition(),
                Frequencies = new ValuesDefinition(),
                CrossoverFrequencies = new ValuesDefinition(),
            };
            // The array is set to hold only this newly created set.
            this.MatrixSets = new[] { defaultMatrixSet };
        }

        return defaultMatrixSet;
    }
}
