/*
 * Shows warnings about instrument hazards (high power, child safety, earmould), either as a
 * notification banner or as a warning dialog with an Ok button. The abstract
 * UseNotificationBanners switch set by subclasses decides both which message key is used and which
 * service displays it. Each public request method picks its title key, its message key and a token
 * from the tokens provider, then passes them to RequestNotification.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Support;


namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Provides the notification to be shown in various views.
    /// </summary>
    /// <seealso cref="Galmeria.Phoenix.CommonUI.Support.IInstrumentHazardsWarningNotificationProvider" />
    public abstract class InstrumentHazardsWarningNotificationProviderBase : IInstrumentHazardsWarningNotificationProvider
    {
        protected const string ChildSafetyTitleKey = "String.InstrumentSelection.Warning.ChildSafety.Title";
        protected const string ChildSafetyMessageKey = "String.InstrumentSelection.Warning.ChildSafety.Message";

        private const string HighPowerTitleKey = "String.InstrumentSelection.Warning.HighPowerInstruments.Title";
        private const string HighPowerMessageKey = "String.InstrumentSelection.Warning.HighPowerInstruments.Message";
        private const string EarmouldTitleKey = "String.InstrumentSelection.Warning.ChildSafety.Title";
        private const string EarmouldMessageKey = "String.InstrumentSelection.Warning.Earmould.Message";
        private const string NotificationBannersHighPowerMessageKey711 = "String.InstrumentSelection.Warning.HighPowerInstruments";
        private const string NotificationBannersHighPowerMessageKey2cc = "String.InstrumentSelection.Warning.HighPowerInstruments2cc";
        private const string NotificationBannersChildSafetyMessageKey = "String.InstrumentSelection.Warning.ChildSafety";
        private const string NotificationBannersEarmouldMessageMessageKey = "String.InstrumentSelection.Warning.Earmould";

        /// <summary>
        /// Each service is read through Value only when a request is made, so none is resolved
        /// while the object is constructed.
        /// </summary>
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<INotificationService> notificationService;
        private readonly Lazy<INotificationTokensProvider> notificationTokensProvider;

        /// <summary>
        /// Read again on every request, by the key selectors and by RequestNotification.
        /// </summary>
        protected abstract bool UseNotificationBanners { get; }
        /// <summary>
        /// Banner mode picks a key from the IEC 711 flag: true gives the 711 key, false the 2cc
        /// key; without banners the flag is ignored and the plain high-power message key is
        /// returned.
        /// </summary>
        private string GetHighPowerKey(bool isIec711Warning)
        {
            var message = isIec711Warning ? NotificationBannersHighPowerMessageKey711 : NotificationBannersHighPowerMessageKey2cc;
            return this.UseNotificationBanners ? message : HighPowerMessageKey;
        }

        /// <summary>
        /// The banner key when banners are used, otherwise the dialog message key; EarmouldKey
        /// below follows the same rule.
        /// </summary>
        private string ChildSafetyKey =>
            this.UseNotificationBanners ? NotificationBannersChildSafetyMessageKey : ChildSafetyMessageKey;
        
        private string EarmouldKey =>
            this.UseNotificationBanners ? NotificationBannersEarmouldMessageMessageKey : EarmouldMessageKey;

        protected InstrumentHazardsWarningNotificationProviderBase(
            Lazy<IConfirmationService> confirmationService,
            Lazy<INotificationService> notificationService,
            Lazy<INotificationTokensProvider> notificationTokensProvider)
        {
            this.confirmationService = confirmationService;
            this.notificationService = notificationService;
            this.notificationTokensProvider = notificationTokensProvider;
        }

        public void RequestHighPowerNotification(bool isIec711Warning) => 
            this.RequestNotification(
                HighPowerTitleKey, 
                this.GetHighPowerKey(isIec711Warning), 
                this.notificationTokensProvider.Value.HighPowerToken);

        /// <summary>
        /// Virtual, so a subclass can replace how the child-safety warning is raised.
        /// </summary>
        public virtual void RequestChildSafetyNotification() => RequestNotification(ChildSafetyTitleKey, this.ChildSafetyKey, this.notificationTokensProvider.Value.ChildSafetyToken);

        /// <summary>
        /// Uses the child-safety title key as the dialog title for the earmould warning.
        /// </summary>
        public void RequestEarmouldNotification() => RequestNotification(ChildSafetyTitleKey, this.EarmouldKey, this.notificationTokensProvider.Value.EarmouldToken);

        /// <summary>
        /// The title key and the token are each used by only one path: the token goes to the
        /// banner, the title to the dialog. The token defaults to null.
        /// </summary>
        protected void RequestNotification(string messageTitleKey, string messageKey, Guid? token = null)
        {
            if (UseNotificationBanners)
            {
                // An empty action dictionary, so the banner gets no buttons.
                this.notificationService.Value.RequestNotification(
                    new Dictionary<string, Action>(),
                    messageKey,
                    Severity.Warning,
                    token);
                return;
            }

            // Offers a single "Ok" button whose action is null.
            this.confirmationService.Value.RequestConfirmation(
                new Dictionary<string, Action> { { "Ok", null } },
                messageTitleKey,
                messageKey,
                Severity.Warning,
                true,
                false);
        }
    }
}
