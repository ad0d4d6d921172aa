/*
 * Maps a tinnitus modulation item, by its Type, to a pair of automation identifier and icon
 * resource name for its button. Any Type outside the five listed values throws
 * InvalidOperationException.
 */
namespace Syrora.OneApp.Module.RemoteControl.UI.Tinnitus;

using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Module.RemoteControl.Core.Tinnitus;

public static class TinnitusModulationTypeExtensions
{
    /// <summary>
    /// Only Type is switched on, so items with the same Type always get the same pair. The
    /// modulations view reads only the icon element and discards the automation identifier.
    /// </summary>
    public static (string automationId, string icon) Details(this TinnitusModulationItem self) =>
        self.Type switch
        {
            TinnitusModulationType.Off => ("RemoteControl_TinnitusBottomSheet_ModulationOff_IconButton", "icon_tinnitus_modulation_off_SVG"),
            TinnitusModulationType.Tranquil => ("RemoteControl_TinnitusBottomSheet_ModulationTranquil_IconButton", "icon_tinnitus_modulation_tranquil_SVG"),
            TinnitusModulationType.Mild => ("RemoteControl_TinnitusBottomSheet_ModulationMild_IconButton", "icon_tinnitus_modulation_mild_SVG"),
            TinnitusModulationType.Spirited => ("RemoteControl_TinnitusBottomSheet_ModulationSpirited_IconButton", "icon_tinnitus_modulation_spirited_SVG"),
            TinnitusModulationType.Bustling => ("RemoteControl_TinnitusBottomSheet_ModulationBustling_IconButton", "icon_tinnitus_modulation_busting_SVG"),
            _ => throw new InvalidOperationException($"Unexpected {nameof(self.Type)}: {self.Type}")
        };
}
