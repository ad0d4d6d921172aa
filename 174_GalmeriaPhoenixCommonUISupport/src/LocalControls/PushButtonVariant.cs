namespace Galmeria.Phoenix.CommonUI.Support.LocalControls
{
  public enum PushButtonVariant
  {
    /// <summary>
    /// Unspecified is zero and is the default when no variant is set.
    /// </summary>
    Unspecified,
    Single,
    Double
  }
}
