/*
 * Declares the two cultures the application tracks, UI and content, each with a change
 * notification.
 */
using System;
using System.Globalization;

namespace Syrora.SoundStudio.Localization
{
    public interface ICurrentCultureManager
    {
        event EventHandler UiCultureChanged;

        event EventHandler ContentCultureChanged;

        CultureInfo UiCulture { get; set; }

        CultureInfo ContentCulture { get; set; }
    }
}
