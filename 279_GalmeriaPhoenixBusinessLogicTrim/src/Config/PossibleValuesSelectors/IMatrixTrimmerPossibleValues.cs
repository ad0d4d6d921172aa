namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
	/// <summary>
	/// Possible values for a matrix type trimmer.
	/// </summary>
	/// <seealso cref="IRangeTrimmerPossibleValues"/>
	/// <seealso cref="IStringTrimmerPossibleValues"/>
	public interface IMatrixTrimmerPossibleValues
	{
		/// <summary>
		/// The max values that the trimmer supports (combined/applied max values). <see cref="TrimmerDefinition.MaxLimit"/> and <see cref="TrimmerDefinition.PlatoMaxLimit"/>.
		/// </summary>
		double[][] MaxLimit { get; }

		/// <summary>
		/// The min values that the trimmer supports (combined/applied min values). <see cref="TrimmerDefinition.MinLimit"/> and <see cref="TrimmerDefinition.PlatoMinLimit"/>.
		/// </summary>
		double[][] MinLimit { get; }

		/// <summary>
		/// The minimum change required for a trim
		/// </summary>
		double MinDelta { get; }

		/// <summary>
		/// The bands that needs to be removed in the final Prod reg
		/// </summary>
		int[] RemovedBandIndexes { get; }

		/// <summary>
		/// The bands that need to be collapsed in the final Prod reg
		/// </summary>
		int[] BandCollapsingIndexes { get; }

		/// <summary>
		/// Signifies if the overall number of bands has been reduced through interpolation
		/// </summary>
		bool HasReducedNumberOfBands { get; }

		/// <summary>
		/// Signifies if the model has been configured to have collapsing bands
		/// </summary>
		bool NeedsCollapsing { get; }

		/// <summary>
		/// The frequencies that the trimmer supports.
		/// </summary>
		double[] Frequencies { get; }

		/// <summary>
		/// The crossover frequencies that the trimmer supports.
		/// </summary>
		double[] CrossoverFrequencies { get; }

		/// <summary>
		/// The frequencies, the virtual levels and the band crossovers for the current instruments.
		/// </summary>
		double[] Levels { get; }

		/// <summary>
		/// The full frequency model mapping for the current instruments.
		/// </summary>
		double[] ModelFrequencies { get; }

		/// <summary>
		/// The crossovers, possibly reduced, frequency model mapping for the current instruments.
		/// </summary>
		double[] FilteredModelCrossoverFrequencies { get; }

		/// <summary>
		/// Kneepoint levels as a jagged array, held beside the limit matrices.
		/// </summary>
		double[][] Kneepoints { get; }
	}
}
