/*
 * Declares the provider of cultures: default UI and content cultures, and three lists of installed
 * cultures, namely all of them, those for the UI and those for content.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Resources;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.UI.Logic
{
    public interface ICultureInfoProvider
    {
        CultureInfo DefaultUICulture { get; }

        CultureInfo DefaultContentCulture { get; }

        IEnumerable<CultureInfo> GetInstalledCultures();

        IEnumerable<CultureInfo> GetInstalledUICultures();

        IEnumerable<CultureInfo> GetInstalledContentCultures();

    }
}
