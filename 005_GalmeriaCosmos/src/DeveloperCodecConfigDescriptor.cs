/*
 * Holds a name and a description string for one codec configuration.
 */
namespace Galmeria.Cosmos
{
    public class DeveloperCodecConfigDescriptor
    {
        public string sName;
        public string sDescription;
    }
}
