/*
 * A brand module that changes one switch of the shared hazard-warning provider. It passes the
 * three lazily resolved services to the base unchanged and overrides the banner flag to true.
 */
namespace Galmeria.Phoenix.GenieViews.ConfirmationService
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.NotificationCenter;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// The brand's instrument hazard warnings: shown as notification banners, as its in-situ confirmation shows its warning.
    /// </summary>
    [Export(typeof(IInstrumentHazardsWarningNotificationProvider), IsSingleton = true)]
    public class InstrumentHazardsWarningNotificationProvider : InstrumentHazardsWarningNotificationProviderBase
    {
        /// <summary>
        /// The services arrive as Lazy wrappers, so none of them is resolved when this provider is
        /// constructed.
        /// </summary>
        [ImportingConstructor]
        public InstrumentHazardsWarningNotificationProvider(
            Lazy<IConfirmationService> confirmationService,
            Lazy<INotificationService> notificationService,
            Lazy<INotificationTokensProvider> notificationTokensProvider)
            : base(confirmationService, notificationService, notificationTokensProvider)
        {
        }

        /// <summary>
        /// The base class declares this switch. Overriding it to true is the only behaviour this
        /// class adds.
        /// </summary>
        protected override bool UseNotificationBanners => true;
    }
}
