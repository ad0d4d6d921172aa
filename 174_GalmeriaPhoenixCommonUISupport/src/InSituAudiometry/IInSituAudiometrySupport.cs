namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry
{
  /// <summary>
  /// The parameterless overload takes no side. Use the StrictSide overload to ask about a single
  /// ear.
  /// </summary>
  public interface IInSituAudiometrySupport
  {
    /// <summary>
    /// Gets value indicating whether InSituAudiometryData is not empty.
    /// </summary>
    /// <returns></returns>
    public bool GetHasInSituAudiometryData();

    /// <summary>
    /// Gets value indicating whether InSituAudiometryData is not empty.
    /// </summary>
    /// <returns></returns>
    public bool GetHasInSituAudiometryData(StrictSide side);
  }
}
