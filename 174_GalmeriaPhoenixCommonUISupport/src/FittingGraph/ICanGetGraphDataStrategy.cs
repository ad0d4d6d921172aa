namespace Galmeria.Phoenix.CommonUI.Support.FittingGraph
{
  /// <summary>
  /// Asked per ear side, so one side can report graph data while the other side cannot.
  /// </summary>
  public interface ICanGetGraphDataStrategy
  {
    /// <summary>
    /// This method defines whether it is possible to get graph data from hearing instrument on one of the ear sides.
    /// Typically instrument has no graph data if session is in offline mode or connection is not established.
    /// </summary>
    /// <param name="side">Ear side, from which graph data shall be requested.</param>
    /// <returns>True if it is possible to get graph data for ear side.</returns>
    public bool CanGetGraphData(StrictSide side);
  }
}
