/*
 * Decides whether the current client is under 18, using age in months. It first uses the birth
 * date from the office client summary for the fitting support's ClientId. If that date is
 * unspecified, it falls back to the age in the clinical personal profile for the given fitting
 * session. It is exported as a singleton, and its Lazy dependencies are resolved on the first
 * call.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using System;

    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic.ClientManager;
    using Galmeria.Phoenix.BusinessLogic.Office;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;
    [Export(typeof(IClientSupport), IsSingleton = true)]
    internal class ClientSupport : IClientSupport
    {
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IDateTimeProvider> dateTimeProvider;
        private readonly Lazy<IAgeHelper> ageHelper;

        [ImportingConstructor]
        public ClientSupport(
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IDateTimeProvider> dateTimeProvider,
            Lazy<IAgeHelper> ageHelper)
        {
            this.fittingSupport = fittingSupport;
            this.clinicalDataManager = clinicalDataManager;
            this.officeClientManager = officeClientManager;
            this.dateTimeProvider = dateTimeProvider;
            this.ageHelper = ageHelper;
        }

        public bool IsClientUnder18(string fittingSessionId)
        {
            // 18 years old in months, 18 * 12 months
            const int youngMonthThreshold = 216;
            // The client id comes from fitting support, not from fittingSessionId;
            // DateConstants.Unspecified marks a missing birth date.
            var clientBirthDate = this.officeClientManager.Value.LoadClientSummary(this.fittingSupport.Value.ClientId).BirthDate;
            if (clientBirthDate != DateConstants.Unspecified)
            {
                var dateToday = this.dateTimeProvider.Value.GetToday();
                var ageInMonths = this.ageHelper.Value.ToAgeInMonthsDateDiff(clientBirthDate, dateToday);
                // The comparison is strict, so 215 months gives true and exactly 216 months gives
                // false.
                return ageInMonths < youngMonthThreshold;
            }

            // Fitting may not exist, if connected to officelight without an active fitting
            var fineTutingClientData = this.clinicalDataManager.Value.GetBasicPersonalProfile(fittingSessionId);
            // Only this fallback path uses the fittingSessionId argument.
            return fineTutingClientData.AgeInMonths < youngMonthThreshold;
        }
    }
}
