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
    DidNotTest
  }
}
