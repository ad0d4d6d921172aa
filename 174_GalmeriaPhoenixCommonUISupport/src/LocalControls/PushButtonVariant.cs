namespace Galmeria.Phoenix.CommonUI.Support.LocalControls
{
  public enum PushButtonVariant
  {
    /// <summary>
    /// Unspecified is zero and is the default when no variant is set.
    /// </summary>
    Unspecified,
    Single,
    Double,
    // The variants 179/180's overviews assign (read as resource-key parts "{text}.{variant}": own values)
    SingleOfDouble,
    NoVariant,
    PushButtonBFlipFlopWithShortLongPress,
    Simple
  }
}
