/*
 * Shows the name and age of the single selected office client as two bindable strings. Initialize
 * takes the starting selection from the fitting session's client, and the selection-changed and
 * client-changed events later replace or reload it. Each path ends in UpdateClientData, which
 * loads the client summary and fills both strings from localized format templates. The locale kept
 * from Initialize is later passed to the age-group lookup used for clients younger than adult age.
 */
using System;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.ClientProfileAgeGroup;

namespace Galmeria.Phoenix.GenieViews.TaskPane
{
    /// <summary>
    /// Provides information about client.
    /// </summary>
    [Export(typeof(ClientInfoViewModel), IsSingleton = false)]
    public class ClientInfoViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// 216 months is 18 years; younger clients get an age-group name instead of a number of
        /// years.
        /// </summary>
        private const int AdultAgeInMonths = 216;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<IAgeHelper> ageHelper;
        private OfficeClientId selectedClientId;
        /// <summary>
        /// Set in Initialize and passed to the age-group lookup in GetClientAge.
        /// </summary>
        private string locale;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientInfoViewModel"/> class.
        /// </summary>
        /// <param name="fittingSupport">The fitting support.</param>
        /// <param name="officeClientManager">The office client manager.</param>
        /// <param name="ageHelper">The age helper.</param>
        /// <param name="viewModelSupport">The view model support.</param>
        [ImportingConstructor]
        public ClientInfoViewModel(
            Lazy<IFittingSupport> fittingSupport, 
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IAgeHelper> ageHelper,
            IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.fittingSupport = fittingSupport;
            this.officeClientManager = officeClientManager;
            this.ageHelper = ageHelper;
        }
        
        /// <summary>
        /// Gets client name.
        /// </summary>
        public string ClientName
        {
            get => GetBackingValue<string>();
            private set => SetBackingValue(value);
        }
        
        /// <summary>
        /// Gets client age.
        /// </summary>
        public string ClientAge
        {
            get => GetBackingValue<string>();
            private set => SetBackingValue(value);
        }
        
        /// <inheritdoc />
        public override void Initialize(object state, string locale)
        {
            base.Initialize(state, locale);
            // Stored before UpdateClientData runs, because a child client's age text depends on
            // it.
            this.locale = locale;
            // Starts from the fitting session's client; a null id leaves both strings empty.
            selectedClientId = fittingSupport.Value.ClientId;
            UpdateClientData();
        }

        /// <inheritdoc />
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // These two handlers are removed again in UnsubscribeFromEvents, which must stay in
            // step with this list.
            this.SubscribeToEvent<ClientsSelectionChangedEvent>(OnSelectedClientsChanged);
            this.SubscribeToEvent<OfficeClientChangedEvent>(OnOfficeClientChanged);
        }
        
        /// <inheritdoc />
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            this.UnsubscribeFromEvent<ClientsSelectionChangedEvent>(OnSelectedClientsChanged);
            this.UnsubscribeFromEvent<OfficeClientChangedEvent>(OnOfficeClientChanged);
        }

        private void OnSelectedClientsChanged(ClientsSelectionChangedEvent obj)
        {
            // Only a selection of exactly one client is shown; zero or several clients clear the
            // id, so UpdateClientData blanks the name and age.
            selectedClientId = obj.SelectedClients.Count() == 1
                                   ? obj.SelectedClients.Single()
                                   : null;
            UpdateClientData();
        }

        private void OnOfficeClientChanged(OfficeClientChangedEvent e)
        {
            // Changes to other clients are ignored; only the client on display is reloaded.
            if (e.ClientId == selectedClientId)
            {
                UpdateClientData();
            }
        }
        
        [LanguageChangeAware]
        private void UpdateClientData()
        {
            string clientName = string.Empty;
            string clientAge = string.Empty;
            // Both the selection and the fitting session's client must be present; otherwise the
            // properties are reset to empty strings rather than keeping the previous client's
            // data.
            if (selectedClientId != null && fittingSupport.Value.ClientId != null)
            {
                var officeClientSummary = officeClientManager.Value.LoadClientSummary(selectedClientId);
                string clientNameFormat = GetLocalizedString("String.Shell.TaskPane.ClientInfo.ClientName.Format(FirstName.LastName)");
                clientName = string.Format(CultureInfo.CurrentUICulture, clientNameFormat, officeClientSummary.FirstName, officeClientSummary.LastName);
                string clientAgeFormat = GetLocalizedString("String.Shell.TaskPane.ClientInfo.ClientAge.Format(Age)");
                // A birth date equal to DateConstants.Unspecified gets a localized placeholder
                // instead of a computed age.
                string age = officeClientSummary.BirthDate == DateConstants.Unspecified
                                 ? GetLocalizedString("String.Shell.TaskPane.ClientInfo.ClientAge.Unspecified")
                                 : GetClientAge(officeClientSummary.BirthDate);
                clientAge = string.Format(CultureInfo.CurrentUICulture, clientAgeFormat, age);
            }

            // Assigned even when empty, so a cleared selection also clears the view.
            ClientName = clientName;
            ClientAge = clientAge;
        }

        private string GetClientAge(DateTime birthDate)
        {
            // Below 216 months the age becomes a localized age-group name for the stored locale;
            // otherwise whole years are shown, rounded down and formatted with the invariant
            // culture, e.g. 250 months gives 250 / 12 = 20.83, shown as "20".
            return ageHelper.Value
                            .ToAgeInMonths(birthDate) < AdultAgeInMonths
                       ? PersonalProfileAgeGroupDefinition.GetLocalizedClientAgeName(
                           ageHelper.Value.ToAgeInMonths(birthDate),
                           locale)
                       : Math.Floor(ageHelper.Value.ToAgeInMonths(birthDate) / 12d).ToString(CultureInfo.InvariantCulture);
        }
    }
}
