/*
 * Event data that adds an audible settings update state and a fitting id to the port.
 */
using System;

namespace Syrora.MpHal.ChipService;

internal class ChipControllerAudibleSettingsEventArgs : ChipControllerEventArgs
{
    public AudibleSettingsUpdateState AudibleSettingsUpdateState { get; set; }
    public Guid FittingId { get; set; }
}
