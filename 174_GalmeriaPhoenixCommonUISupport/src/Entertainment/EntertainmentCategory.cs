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
        ExitInSituMode,
        // The waiting screens 179's EntertainmentModule registers (own values; the names are the view keys)
        AcousticKickstartStreaming, AcousticKickstartFileBased, Tone, SoundFile, Entertainment
    }
}
