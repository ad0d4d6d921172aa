/*
 * Holds the state of one audiogram setting, which is bound for display: its Id, a header resource
 * key built from the Id, the option commands, the selected command and an enabled flag, all kept
 * in the base class's backing values.
 */
using System.Globalization;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.MVVM;

namespace Galmeria.Phoenix.GenieViews.AudiometricAudiogram
{
    public class MeasurementSetting : PhoenixLanguageAwareBase
    {
        public MeasurementSetting(string settingName)
        {
            this.Id = settingName;
            // For example, the Id "Transducer" gives the header key
            // "String.AudiometricAudiogram.Settings.Transducer".
            this.HeaderKey = string.Format(CultureInfo.InvariantCulture, "String.AudiometricAudiogram.Settings.{0}", settingName);
        }

        /// <summary>
        /// Set once in the constructor; AudiometricMeasurementSettings looks settings up by this
        /// value.
        /// </summary>
        public string Id { get; private set; }

        public bool IsEnabled
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        [LanguageChangeAware]
        public string HeaderKey
        {
            get { return GetBackingValue<string>(); }
            private set { SetBackingValue(value); }
        }
        public UICollection<IUICommand> Options
        {
            get { return GetBackingValue<UICollection<IUICommand>>(); }
            set { SetBackingValue(value); }
        }

        public IUICommand SelectedOption
        {
            get { return GetBackingValue<IUICommand>(); }
            set { SetBackingValue(value); }
        }
    }
}
