/*
 * Lists the steps the detect-and-connect window can show, such as detection, settings selection,
 * conflict handling, replacement, success and failure.
 */
namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow
{
    public enum DetectConnectStepEnum
    {
        Detection,
        Entertainment,
        SelectSettings,
        ConflictSelection,
        ConflictConfirmation,
        Replacement,
        Success,
        Failure,
        ExpectedInstrumentsNotFound,
        SelectedInstrumentsConflict,
        TechnicalSettings,
        TelririaProgrammer
    }
}
