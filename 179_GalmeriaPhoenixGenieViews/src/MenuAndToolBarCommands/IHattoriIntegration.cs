using System.Threading.Tasks;

using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.MenuAndToolBarCommands;

/// <summary>
/// Additional methods for <see cref="IMenuAndToolBarCommands"/>,
/// with integration for a launching Hattori, which will only
/// be provided in an OPA specific implementation, or in some test.
/// </summary>
/// <remarks>
/// This enables the shared assembly to call these methods through IMenuAndToolBarCommands,
/// but does not force a real instance to implement them.
///
/// Another solution would be to just not call these methods anywhere in the shared assembly.
/// That would require a partial implementation of IMenuAndToolBarCommands in GenieViews,
/// because IMenuAndToolBarCommands is not shared across assemblies at compile time.
/// One of those partial implementations would have to perform the service call, which would only
/// be implemented in OPA.
/// </remarks>
public interface IHattoriIntegration
{
    /// <summary>
    /// Launch the instrument (firmware) update process.
    /// </summary>
    /// <param name="hiInfos">The two (right and left) instruments to update, if any.</param>
    Task ForceLaunchInstrumentFirmwareUpdater(Sideable<IInstrumentData> hiInfos);

    /// <summary>
    /// Launch the DemoFlex wizard.
    /// </summary>
    /// <param name="hiInfos">The two (right and left) instruments to upgrade, if any.</param>
    Task ForceLaunchDemoFlexWizard(Sideable<IInstrumentData> hiInfos);

    /// <summary>
    /// Gets a value indicating whether sources to launch DemoFlex are available.
    /// </summary>
    /// <returns>True if OPA should be able to launch DemoFlex, False otherwise.</returns>
    bool CanForceLaunchDemoFlexWizard();

    /// <summary>
    /// Gets a value indicating whether the firmware update process should be allowed to only update one side.
    /// </summary>
    bool CanUpdateOnlyOneSide();
}
