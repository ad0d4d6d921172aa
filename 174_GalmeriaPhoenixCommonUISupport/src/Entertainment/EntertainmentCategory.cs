namespace Galmeria.Phoenix.CommonUI.Support.Entertainment
{
    /// <summary>
    /// Which waiting screen to show.
    /// </summary>
    public enum EntertainmentCategory
    {
        SwitchClient,
        Disconnecting,
        VerifitCommunicating,
        AutoFitCommunicating,
        ExitInSituMode
    }
}
