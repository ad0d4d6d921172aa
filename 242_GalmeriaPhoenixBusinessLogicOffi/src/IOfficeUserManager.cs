/*
 * Lists a connection's user ids, reads its active user, loads a user by id and saves one. All four
 * calls wait for a reply.
 */
using System.ServiceModel;


namespace Galmeria.Phoenix.BusinessLogic.Office
{
  [ServiceContract(), ContextResolver(typeof(OfficeContextResolver))]
  public interface IOfficeUserManager
  {
    [OperationContract()]
    OfficeUser GetActiveUser(OfficeConnectionKey connection);

    [OperationContract()]
    OfficeUserId[] GetUserIds(OfficeConnectionKey connection);

    [OperationContract()]
    OfficeUser LoadUser(OfficeUserId userId);

    [OperationContract()]
    OfficeUser SaveUser(OfficeUser user);
  }
}
