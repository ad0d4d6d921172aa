/*
 * Reads and updates office users through the data provider of a connection registered in
 * IOasConnectionManager. Each call finds the connection from the key passed in or from the one
 * carried by the user id. It converts between office and provider user types with a shared
 * OfficeConvert. A successful save is announced to the callbacks.
 */
using System.Collections.Generic;
using Galmeria.Office.DataProvider;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    [Export("ErrorHandledImplementation", typeof(IOfficeUserManager), IsSingleton = true)]
    public class OfficeUserManager : IOfficeUserManager, ILoggable
    {
        private readonly Lazy<IOfficeSystemCallback> callbacks;
        private readonly IOasConnectionManager oasConnectionManager;
        private readonly OfficeConvert officeConvert;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public OfficeUserManager(
            Lazy<IOfficeSystemCallback> callbacks,
            IOasConnectionManager oasConnectionManager,
            IOasDataProviderFactory oasDataProviderFactory,
            [Instance(IsOptional = true)] ILogging<OfficeUserManager>? logging = null)
        {
            this.callbacks = callbacks;
            this.oasConnectionManager = oasConnectionManager;
            // Logging must be assigned before this.Log() is passed to the converter below.
            Logging = logging;

            // One converter serves every call on this singleton.
            this.officeConvert = new OfficeConvert(oasDataProviderFactory, this.Log());
        }

        public OfficeUser GetActiveUser(OfficeConnectionKey connection)
        {
            // The connection must already be registered under this key, as Connect does.
            var oasDataProvider = oasConnectionManager.GetConnection(connection).DataProvider;

            var user = oasDataProvider.GetUserManager().ActiveUser;

            return officeConvert.ToOfficeUser(connection, user);
        }

        public OfficeUserId[] GetUserIds(OfficeConnectionKey connection)
        {
            // Each provider user id is converted with the connection key so the returned ids point
            // back to this connection.
            var userIds = new List<OfficeUserId>();
            var oasDataProvider = this.oasConnectionManager.GetConnection(connection).DataProvider;

            var oasUserIds = oasDataProvider.GetUserManager().GetUserIds();
            foreach (var oasUserId in oasUserIds)
            {
                var userId = officeConvert.ToUserId(connection, oasUserId);
                userIds.Add(userId);
            }

            return userIds.ToArray();
        }

        public OfficeUser? LoadUser(OfficeUserId userId)
        {
            // The connection key travels inside the user id, so no separate key is needed.
            OfficeConnectionKey officeConnectionKey = userId.ConnectionKey;

            var oasDataProvider = this.oasConnectionManager.GetConnection(officeConnectionKey).DataProvider;

            var oasUserId = officeConvert.ToUserId(userId);

            var oasUser = oasDataProvider.GetUserManager().LoadUser(oasUserId);
            if (oasUser == null)
            {
                // A missing user is logged and reported as null rather than thrown.
                this.Log().Debug("User {0} does not exist ", userId.Id);
                return null;
            }

            return officeConvert.ToOfficeUser(officeConnectionKey, oasUser);
        }

        public OfficeUser? SaveUser(OfficeUser officeUser)
        {
            OfficeConnectionKey officeConnectionKey = officeUser.UserId.ConnectionKey;

            var oasDataProvider = this.oasConnectionManager.GetConnection(officeConnectionKey).DataProvider;
            var oasUserManager = oasDataProvider.GetUserManager();

            var oasUserId = officeConvert.ToUserId(officeUser.UserId);

            // Load user first
            var oldOasUser = oasUserManager.LoadUser(oasUserId);
            if (oldOasUser == null)
            {
                this.Log().Debug("User {0} does not exist ", officeUser.UserId.Id);
                return null;
            }

            // do save
            oldOasUser.Data = officeUser.Data;
            var oasUser = oasUserManager.SaveUser(oldOasUser);
            // When loading or saving returns null, the method returns null and no UserDataChanged
            // is raised.
            if (oasUser == null)
            {
                this.Log().Debug("User {0} could not be saved ", officeUser.UserId.Id);
                return null;
            }

            // Raised before the conversion, with the id as given by the caller.
            this.callbacks.Value.UserDataChanged(officeUser.UserId);

            return officeConvert.ToOfficeUser(officeConnectionKey, oasUser);
        }
    }
}
