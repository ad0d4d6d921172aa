using System;
using System.ComponentModel;
using System.Globalization;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Localization
{
    /// <summary>Defines strategy and root state for culture to be used in various places in the code.</summary>
    /// <remarks>
    /// <para>There are no <see cref="INotifyPropertyChanged"/> notifications raised by this class;
    /// changes are signalled through the <see cref="UiCultureChanged"/> and
    /// <see cref="ContentCultureChanged"/> events.</para>
    /// </remarks>
    [Component(Lifecycle.Singleton, Ownership.External)]
    public class CurrentCultureManager : ICurrentCultureManager
    {
        private CultureInfo uiCulture;
        private CultureInfo contentCulture;

        public event EventHandler UiCultureChanged;
        public event EventHandler ContentCultureChanged;

        public CultureInfo UiCulture
        {
            get { return uiCulture; }
            set
            {
                // Static Equals tolerates null; assigning the same culture, or null over null,
                // raises no event.
                if (Equals(value, uiCulture)) return;
                uiCulture = value;
                // Raised after the field is set, so handlers read the new culture.
                UiCultureChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public CultureInfo ContentCulture
        {
            get { return contentCulture; }
            set
            {
                if (Equals(value, contentCulture)) return;
                contentCulture = value;
                ContentCultureChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
