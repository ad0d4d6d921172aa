/*
 * Loads and saves splash screen settings as an XML XDocument.
 */
using System.Xml.Linq;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface ISplashScreenSettingsFile
    {
        XDocument LoadFile();

        void SaveFile(XDocument input);
    }
}
