/*
 * One major-version upgrade step for stored preference XML, identified by the versions it converts
 * from and to.
 */
using System.Xml.Linq;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    public interface IHcpPreferenceSingleVersionResolver
    {
        XDocument Resolve(string defaultHcpPreferences, XDocument originalUserData);
        System.Version PreviousVersion { get; }
        System.Version NewVersion { get; }
    }
}
