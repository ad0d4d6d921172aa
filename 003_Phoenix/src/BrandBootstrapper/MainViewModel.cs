/*
 * Brand view model that builds each feature's display name from a localized format string filled
 * with the model's ReleaseName value, and names the options header resource key.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Windows;
using WixToolset.BootstrapperApplicationApi;
using Phoenix.Bootstrapper;
using Phoenix.Mvvm;

namespace Phoenix.BrandBootstrapper
{
    public class MainViewModel : MainViewModelBase
    {
        protected override string LookupFeatureName(string id)
        {
            // For id "X" the key read is "String.FeaturesSelection.X.Format(ReleaseName)", and the
            // invariant-culture format then puts ReleaseName into that string's placeholder.
            string featureString = PhoenixStringProviderExtension.GetString("String.FeaturesSelection." + id + ".Format(ReleaseName)");
            string releaseName = this.model.GetBurnVariable("ReleaseName");
            return String.Format(CultureInfo.InvariantCulture, featureString, releaseName);
        }
        public MainViewModel(MainModel newModel) : base(newModel)
        {
        }
        /// <summary>
        /// The property is virtual, so a subclass can point the header at another resource key.
        /// </summary>
        public virtual string OptionsHeaderLabelKey => "String.Options.Header";
    }
}
