using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
  public interface ITransferSettingsSourceSessionManager
  {
    string GetSessionId();

    void UpdateSession();

    /// <summary>
    /// Creates a new session for each detected instrument and sets the session as the temp session for the existing session.
    /// Any old temp sessions will be closed before creating new ones.
    /// Temp sessions are used to temporarily store the latest good state of an instrument.  
    /// </summary>
    void UpdateTemporarySessionsStoringPreviousSelection();

    /// <summary>
    /// DemoFlex counterpart of UpdateTemporarySessionsStoringPreviousSelection.
    /// </summary>
    void UpdateTemporarySessionsStoringPreviousSelectionForDemoFlex();

    int NumberOfProgramsInSourceSession();

    /// <summary>
    /// Detected instruments are passed per side via Sideable.
    /// </summary>
    PreviousSelectionData GetPreviousSelectionData(string sessionIdWithPreviousSelection, Sideable<InstrumentKey> detectedInstruments, bool allowDifferentRemovableSpeaker);

    /// <summary>
    /// Closes the temporary sessions created by the two update methods above.
    /// </summary>
    void CloseTemporarySessions();
  }
}
