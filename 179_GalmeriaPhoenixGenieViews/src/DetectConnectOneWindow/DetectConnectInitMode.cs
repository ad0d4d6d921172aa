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
        ExpectedInstrumentsNotFound,
        // DetectConnectCommandWrapper's names: a connect from the connect command, and one after a firmware upgrade (the one
        // connect mode that goes to the connection without the programmer step)
        Connect = Connection,
        ConnectAfterUpgrade = ImmediateConnection
    }
}
