/*
 * IUser view over a module-API User that exposes only its name, read on each access.
 */
using Himsa.Noah.Modules;

namespace Galmeria.Phoenix.ModuleApi.NetFramework
{
    public sealed class UserWrapper : IUser
    {
        private readonly User user;

        public UserWrapper(User user)
        {
            this.user = user;
        }

        public string Name => user.Name;
    }
}
