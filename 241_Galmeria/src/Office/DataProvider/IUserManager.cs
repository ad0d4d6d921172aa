/*
 * Users of the office system: the active user, listing ids, loading one by id, and saving one.
 */
using System.Collections.Generic;

namespace Galmeria.Office.DataProvider
{
    public interface IUserManager
    {
        IUser ActiveUser { get; }

        IList<IUserId> GetUserIds();
        IUser LoadUser(IUserId userId);

        IUser SaveUser(IUser userData);
    }
}
