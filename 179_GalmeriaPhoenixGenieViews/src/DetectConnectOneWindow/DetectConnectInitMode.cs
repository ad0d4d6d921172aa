namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow
{
    /// <summary>
    /// Chooses what the one-window detect and connect dialog does first when it opens.
    /// </summary>
    public enum DetectConnectInitMode
    {
        Detection,
        Connection,
        ImmediateConnection,
        ExpectedInstrumentsNotFound
    }
}
