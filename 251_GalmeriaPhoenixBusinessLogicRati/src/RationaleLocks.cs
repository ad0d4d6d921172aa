namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native
{
  /// <summary>
  /// Stores locks for each rationale supported by RationaleEngine
  /// This is used to ensure that thread-unsafe calls are locked
  /// </summary>
  public sealed class RationaleLocks
  {
    /// <summary>
    /// One lock object per native library, so different rationales can run at the same time.
    /// </summary>
    public object NalNl2Lock { get; } = new();
    public object DslLock { get; } = new();
    public object NalNl1Lock { get; } = new();
  }
}
