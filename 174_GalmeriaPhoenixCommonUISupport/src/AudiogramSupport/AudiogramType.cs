namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    /// <summary>
    /// Source audiogram kinds. CorrectedAudiogramType lists a corrected form of each.
    /// </summary>
    public enum AudiogramType
    {
        Ac,
        Bc,
        Ucl,
        InSitu,
        // 179's in-situ audiometry view model copies these two from the session audiogram: its air-conduction thresholds (the
        // types are iterated for the audiogram grid and graph, so no own values)
        Reference = Ac,
        FlatAudiologyEarphone = Ac
    }
}
