/*
 * Supplies per-side password-protection state for the save-and-exit flow by extending
 * PasswordProtectionDataBase<int>, and is created fresh for each import through the Factory
 * delegate. The constructor hands most services to the base and keeps only the string resolver and
 * the lazily resolved feature toggles for label lookup. The status overrides read each side's own
 * state only, and the activate label depends on the GenieNewFrontEnd toggle.
 */
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.PasswordProtection;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.SaveAndExit
{
    [Export(typeof(PasswordProtectionData), IsSingleton = false)]
    public class PasswordProtectionData : PasswordProtectionDataBase<int>
    {
        [ImportingFactory]
        public delegate PasswordProtectionData Factory();

        private IPhoenixStringResolver phoenixStringResolver;
        /// <summary>
        /// The lazy toggle configuration is not resolved at construction but on the first call to
        /// GetActivatePasswordLabel.
        /// </summary>
        private readonly System.Lazy<IQueryFeatureTogglesConfiguration> featureToggles;

        [ImportingConstructor]
        public PasswordProtectionData(
            Lazy<IPasswordManagerFactory> passwordManagerFactory,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            IPhoenixStringResolver phoenixStringResolver,
            Lazy<Galmeria.Phoenix.CommonUI.Preferences.IPreferenceManager> preferenceManager,
            Lazy<IQueryFeatureTogglesConfiguration> featureToggles)
            : base(passwordManagerFactory, displayDateTimeProvider, viewModelSupport, selectionSupport, phoenixStringResolver, preferenceManager)
        {
            this.phoenixStringResolver = phoenixStringResolver;
            this.featureToggles = featureToggles;
        }

        /// <summary>
        /// The protection flag comes from this side's own value only; otherSideValue is ignored, so
        /// one side's setting never follows the other.
        /// </summary>
        protected override bool GetProtectionStatus(StrictSide side, bool otherSideValue)
        {
            return isDataProtectionEnabled.Value(side);
        }

        /// <summary>
        /// The result is whether this side's continue-password command is checked; otherSideValue
        /// is ignored here as well.
        /// </summary>
        protected override bool GetContinuePasswordStatus(StrictSide side, bool otherSideValue)
        {
            return ContinuePasswordCommand[side].IsChecked;
        }

        /// <summary>
        /// With GenieNewFrontEnd enabled the plain label key is used, otherwise the
        /// ".Format(Value)" key; the toggle is queried on every call, so the label follows its
        /// current state.
        /// </summary>
        protected override string GetActivatePasswordLabel()
        {
            return featureToggles.Value.IsEnabled(FeatureName.GenieNewFrontEnd) ?
                    phoenixStringResolver.GetString("String.SaveAndExit.Command.ActivatePasswordProtection.Label") :
                    phoenixStringResolver.GetString("String.SaveAndExit.Command.ActivatePasswordProtection.Label.Format(Value)");
        }
    }
}
