/*
 * Wraps the user manager registered as "ErrorHandledImplementation" and is exported as the
 * "Implementation" of IOfficeUserManager. Reads pass straight through to it. SaveUser runs inside
 * the base class's ExecuteCommand, so a failed save is handed to retry storage instead of
 * throwing.
 */
using System;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// Auto-generated wrapper for IOfficeUserManager.
    /// </summary>
    [Export("Implementation", new Type[] { typeof(IOfficeUserManager) }, IsSingleton = true)]
    public sealed class IOfficeUserManagerErrorHandlerWrapper : BaseErrorHandlerWrapper, IOfficeUserManager
    {
        private readonly IOfficeUserManager officeUserManager;
        private readonly IQueryFeatureTogglesConfiguration featureTogglesConfiguration;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="IOfficeUserManagerErrorHandlerWrapper" /> class.
        /// </summary>
        /// <param name="officeRetryStorage">The office retry storage</param>
        /// <param name="officeUserManager">The underlying classes where the instructions are supposed to be executed.</param>
        /// <param name="featureTogglesConfiguration">Use query feature togggles</param>
        /// <param name="logging">Used for logging.</param>
        [ImportingConstructor]
        public IOfficeUserManagerErrorHandlerWrapper(
            [Instance("Implementation")] Lazy<IOfficeRetryStorage> officeRetryStorage,
            [Instance("ErrorHandledImplementation")] IOfficeUserManager officeUserManager,
            IQueryFeatureTogglesConfiguration featureTogglesConfiguration,
            [Instance(IsOptional = true)] Lazy<ILogging<BaseErrorHandlerWrapper>> logging = null)
            : base(officeRetryStorage, logging)
        {
            this.officeUserManager = officeUserManager;
            this.featureTogglesConfiguration = featureTogglesConfiguration;
        }

        /// <inheritdoc />
        public OfficeUser GetActiveUser(OfficeConnectionKey connection)
        {
            return this.officeUserManager.GetActiveUser(connection);
        }

        /// <inheritdoc />
        public OfficeUserId[] GetUserIds(OfficeConnectionKey connection)
        {
            return this.officeUserManager.GetUserIds(connection);
        }

        /// <inheritdoc />
        public OfficeUser LoadUser(OfficeUserId userId)
        {
            return this.officeUserManager.LoadUser(userId);
        }

        /// <inheritdoc />
        public OfficeUser SaveUser(OfficeUser user)
        {
            // Starts as null and is set only if the inner SaveUser returns. After a failure,
            // ExecuteCommand swallows the exception and null is returned to the caller.
            OfficeUser result = null;
            // user.UserId.ConnectionKey is read before ExecuteCommand's try, so a null user or
            // UserId throws to the caller. The action passed to retry storage includes the
            // assignment to result.
            ExecuteCommand(() => result = this.officeUserManager.SaveUser(user), nameof(this.SaveUser), user.UserId.ConnectionKey);

            return result;
        }

    }
}
