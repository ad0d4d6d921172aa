/*
 * Supplies the singleton IInsituConfirmationService by reusing InsituConfirmationServiceBase with
 * notification banners switched on and with each notification request passed to the audiogram
 * warning provider.
 */
namespace Galmeria.Phoenix.GenieViews.ConfirmationService
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.GenieViews.CrossCutting.AudiogramNotification;

    [Export(typeof(IInsituConfirmationService), IsSingleton = true)]
    public class InsituConfirmationService : InsituConfirmationServiceBase
    {
        private readonly IAudiogramWarningNotificationProvider audiogramNotificationProvider;
        protected override bool UseNotificationBanners { get; }

        [ImportingConstructor]
        public InsituConfirmationService(
            IConfirmationService confirmationService,
            IPhoenixStringResolver phoenixStringResolver,
            IDispatcher dispatcher,
            IAudiogramWarningNotificationProvider audiogramNotificationProvider)
            : base(confirmationService, phoenixStringResolver, dispatcher)
        {
            this.audiogramNotificationProvider = audiogramNotificationProvider;
            // Set once in the constructor and never changed, so this instance always reports
            // banners as enabled to its base class.
            this.UseNotificationBanners = true;
        }

        /// <summary>
        /// Forwards to the audiogram provider, so the base class's notification requests produce an
        /// audiogram warning.
        /// </summary>
        protected override void RequestNotification()
        {
            this.audiogramNotificationProvider.RequestAudiogramNotification();
        }
    }
}
