namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry
{
  /// <summary>
  /// Each member mirrors an IsaCurveType member, with a Marker suffix.
  /// </summary>
  public enum IsaMarkerType
  {
    StimulusFrequencyMarker,
    StimulusFrequencyStoredMarker,
    // The threshold markers 174's in-situ audiogram graph side draws (own values)
    Unmasked, UnmaskedNoResponse, UnmaskedUnmeasurable, Masked, MaskedNoResponse, MaskedUnmeasurable,
  }
}
