namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry
{
  /// <summary>
  /// Client is zero, so it is the default selection value.
  /// </summary>
  public enum AudiogramSelection
  {
    Client,
    InSitu,
    // 179's in-situ audiometry view model: use the in-situ audiogram, or the client's (reference) one
    UseInSituAudiogram = InSitu,
    ReferenceAudiogram = Client
  }
}
