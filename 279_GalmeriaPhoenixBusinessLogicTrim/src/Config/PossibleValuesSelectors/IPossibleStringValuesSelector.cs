namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
	/// <summary>
	/// Interface for getting possible values from a a string type trimmer configuration.
	/// </summary>
	internal interface IPossibleStringValuesSelector
	{
		/// <summary>
		/// Name of the selector.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Gets the possible values for the configuration.
		/// </summary>
		/// <param name="config">String trimmer configuration including max and min limits</param>
		/// <param name="arguments">Additional arguments that are needed to support the operation</param>
		IStringTrimmerPossibleValues GetValues(StringTrimmerConfig config, PossibleValuesSelectorArguments arguments);
    }
}
