/*
 * Holds two bindable values, a connected flag and a nullable update-available flag, where null
 * keeps the update state undetermined.
 */
namespace Galmeria.Phoenix.GenieViews.QuickTools.Updater
{
    using CommonUI.Core;

    public class QuickToolsUpdateInformation : NotifyPropertyChanged
    {
        public bool IsConnected
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool? UpdateAvailable
        {
            get { return GetBackingValue<bool?>(); }
            set { SetBackingValue(value); }
        }
    }
}
