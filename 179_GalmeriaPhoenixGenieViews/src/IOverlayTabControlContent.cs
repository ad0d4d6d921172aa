/*
 * Exposes an overlay flag with a change event, plus a message key string.
 */
using System;

namespace Galmeria.Phoenix.GenieViews
{
    public interface IOverlayTabControlContent
    {
        string MessageKeyString { get; }

        bool ShowOverlay { get; }
        event EventHandler ShowOverlayChanged;
    }
}
