/*
 * Extends uninitialization with raising program and audible-settings state changes.
 */
namespace Syrora.MpHal.ChipService;

public interface IStateChangedNotifierAndUninitializer : IUninitializeController
{
    void RaiseStateChanged(string program);
    void RaiseAudibleSettingsUpdateStateChanged(AudibleSettingsUpdateState audibleSettingsUpdateState, Guid fittingId);
}
