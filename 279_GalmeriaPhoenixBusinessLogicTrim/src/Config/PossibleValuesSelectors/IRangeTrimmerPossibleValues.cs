namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
	/// <summary>
	/// Possible values for a range type trimmer.
	/// </summary>
	public interface IRangeTrimmerPossibleValues
    {
        /// <summary>
        /// Values reachable by a range trimmer; the setter lets a selector replace the whole list.
        /// </summary>
        int[] PossibleValues { get; set; }
    }
}
