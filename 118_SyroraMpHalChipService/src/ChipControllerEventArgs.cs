/*
 * Abstract base for chip controller event data, carrying the port the event concerns.
 */
using System;

namespace Syrora.MpHal.ChipService;

internal abstract class ChipControllerEventArgs : EventArgs
{
    public string Port { get; set; }
}
