using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    /// <summary>
    /// Handler class used to register start-up decision factory for message if Application expiryDate date.
    /// </summary>
    public static class ExpiryDateHandler
    {
        /// <summary>
        /// Update the start-up decision factory for Applications, registering information for both End User and developer whether Application is expired.
        /// </summary>
        /// <param name="conditionCatalog">The Condition catalog.</param>
        /// <param name="expiryDate">The expiry date.</param>
        public static void RegisterExpiryDateCondition(IConditionCatalog conditionCatalog, DateTime expiryDate)
        {
            // The check compares dates only, so the build still counts as not expired on its
            // expiry day itself.
            if (expiryDate.Date >= DateTime.Today.Date)
            {
                // The condition ignores its argument and returns a value fixed at registration. A
                // date crossing while the app runs is not re-evaluated.
                conditionCatalog.RegisterCondition("IsExpired", (o) => false);

                return;
            }

            conditionCatalog.RegisterCondition("IsExpired", (o) => true);
        }
    }
}
