using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Context for exclusive sessions; adds program slot handling and RAM writes to the general
/// context.
/// </summary>
internal interface IExecutionContextExclusive : IExecutionContextGeneral
{
    HiidData? CurrentModel { get; }
    /// <summary>
    /// The slot is used both to clear program memory and to tell the instrument which program to
    /// use.
    /// </summary>
    Task WriteRamAsync(int newSlot, params IVariable[] variables);

    /// <summary>
    ///     Writes Ram variables with Nvram variables, allowing to clean Eus cache if needed.
    ///     This method is used for cases when we need peer Eus reset when user switches program during Exclusive session.
    /// </summary>
    /// <param name="newSlot">Used to clean program memory and pass slot to Hi.</param>
    /// <param name="endUserSettings">Every passed not null Eu will be reseted. </param>
    /// <param name="variables">Variables with values to write.</param>
    /// <returns>Task that represents the asynchronous operation.</returns>
    Task WriteRamAsync(int newSlot, IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables);

    /// <summary>
    /// Reads variables as seen in RAM for the given program slot from the container.
    /// </summary>
    Task<IVariable[]> GetRamViewVariablesAsync(IMemoryMapContainer container, int programSlot);
    int GetActualSlot();
    Task SetControlledStateTimeoutAsync();
    Task<string> GetProgramNameAsync(int? optionalSlot = null);
    void RaiseAudibleSettingsUpdateStateChanged(AudibleSettingsUpdateState audibleSettingsUpdateState, Guid fittingId);
    Task SafetyUnmute();

    /// <summary>
    ///     Property to get the variables needed to set the IC Time.
    /// </summary>
    /// <returns>Enumeration of variables need to set the time and program cycle.</returns>
    IEnumerable<IVariable> BuildTimeControlAndProgramCycleSetup { get; }

    /// <summary>
    /// Raises a state change carrying the program name.
    /// </summary>
    void RaiseStateChanged(string program);
    /// <summary>
    /// Switches the active program slot; skipPlayBeeps suppresses the audible confirmation.
    /// </summary>
    Task SetHiProgramAsync(int newSlot, bool skipPlayBeeps);

    Task ExecuteHiCommandsAsync(
        params HiCommandInfo[] commands); //Note: This method is used to support modul test commands needed during StartModulTest and StopModulTest, no additional exclusive commands is desirable
}
