namespace Galmeria.Phoenix.GenieViews
{
    using System;

    /// <summary>
    /// Presumably a layout state; the default value of the enum is Full, since it comes first.
    /// </summary>
    public enum GridName
    {
        Full,
        Reduced,
        Collapsed
    }

    /// <summary> Specifying the type of coordination between the instruments </summary>
    public enum SelectionMode
    {
        Single,
        Multiple,
        Toggle
    }

    /// <summary> Specifying the id's of the printout handler </summary>
    public enum PrintoutId
    {
        /// <summary>
        /// Undefined is first, so it is the default value of an uninitialised PrintoutId.
        /// </summary>
        Undefined,
        ClientReport,
        ClientReportSimple,
        ClientReportGraphs,
        ClientReportNumbers,
        ClientReportFull,
        UserInstruction,
        AutoFitReport,
        VeriFitReport,
        SpeechmappingReport,
        UserInstructionsAudioClip,
        CareAndMaintenance,
        CommunicationStrategies,
        PairAccessories,
        TinnitusGuide,
        TechnicalData,
        TitlePage,
        SelectedColoringBooks,
        FastDataViewReport,
        /// <summary>
        /// Added at the end; putting new members anywhere else would shift the numbers of the
        /// members after them.
        /// </summary>
        ClientReportTransferSettings
    }
}
