/*
 * Exposes module-API NoahProperties as INoahProperties and reduces the server version to its file
 * major and minor parts, held in an immutable NoahVersion.
 */
using Himsa.Noah.Modules;

namespace Galmeria.Phoenix.ModuleApi.NetFramework
{
    public sealed class NoahPropertiesWrapper : INoahProperties
    {
        private readonly NoahProperties noahProperties;

        public NoahPropertiesWrapper(NoahProperties noahProperties)
        {
            this.noahProperties = noahProperties;
        }

        public int? MaxFastViewBlobSize => noahProperties.MaxFastViewBlobSize;
        public string ServerMachineName => noahProperties.ServerMachineName;

        public INoahVersion? ServerVersion
        {
            get
            {
                // Without a server version the property returns null. Otherwise each read builds a
                // new NoahVersion; a file version 4.12, for example, gives FileMajorPart 4 and
                // FileMinorPart 12.
                if (noahProperties.ServerVersion != null)
                {
                    return new NoahVersion(noahProperties.ServerVersion.FileMajorPart,
                        noahProperties.ServerVersion.FileMinorPart);
                }

                return null;
            }
        }
    }

    public sealed class NoahVersion : INoahVersion
    {
        public NoahVersion(int fileMajorPart, int fileMinorPart)
        {
            FileMajorPart = fileMajorPart;
            FileMinorPart = fileMinorPart;
        }

        public int FileMajorPart { get; }
        public int FileMinorPart { get; }
    }
}
