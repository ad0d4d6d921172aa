namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry
{
  /// <summary>
  /// Each member mirrors an IsaCurveType member, with a Marker suffix.
  /// </summary>
  public enum IsaMarkerType
  {
    StimulusFrequencyMarker,
    StimulusFrequencyStoredMarker,
  }
}
