namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
	/// <summary>
	/// Possible values for a string type trimmer.
	/// </summary>
	public interface IStringTrimmerPossibleValues
    {
        /// <summary>
        /// The states that are reachable for the trimmer
        /// </summary>
        string[] PossibleValues { get; set; }
    }
}
