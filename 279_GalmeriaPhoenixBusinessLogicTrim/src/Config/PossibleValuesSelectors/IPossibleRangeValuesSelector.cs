namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
	/// <summary>
	/// Interface for getting possible values from a a range type trimmer configuration.
	/// </summary>
	internal interface IPossibleRangeValuesSelector
	{
		/// <summary>
		/// Name of the selector.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Gets the possible values for the configuration.
		/// </summary>
		/// <param name="config">Range trimmer configuration including max and min limits</param>
		/// <param name="arguments">Additional arguments that are needed to support the operation</param>
		IRangeTrimmerPossibleValues GetValues(RangeTrimmerConfig config, PossibleValuesSelectorArguments arguments);
    }
}
