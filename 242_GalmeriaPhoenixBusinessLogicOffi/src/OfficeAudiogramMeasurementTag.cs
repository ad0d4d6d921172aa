namespace Galmeria.Phoenix.BusinessLogic.Office
{
  public enum OfficeAudiogramMeasurementTag
  {
    Unmasked = 0,
    UnmaskedNoResponse,
    UnmaskedUnmeasurable,
    Masked,
    MaskedNoResponse,
    MaskedUnmeasurable,
    Unknown,
    NoStatus,
    AlwaysResponse,
    CouldNotTest,
    DidNotTest,
    HTL = 11,
    HATL = 12,
    HAHL = 13,
    HADL = 14,
    MCL = 15,
    Discomfort = 16,
    NoResponse = 17,
    Lab3 = 18,
    Lab4 = 19,
    HathThreshold = 20,
    HathResult = 21,
    NotMeasurable = 200,
    // The tag names 174's audiogram tooltip parses: a normal reading (None, Measurable), no response, unmeasurable (own values)
    None = 201, Measurable = 202, MeasurableNoResponse = 203, UnmeasurableNoResponse = 204, MeasurableUnmeasurable = 205, UnmeasurableUnmeasurable = 206
  }
}
