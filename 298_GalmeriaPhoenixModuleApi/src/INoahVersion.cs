namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>
    /// Represents the version information of Noah.
    /// </summary>
    public interface INoahVersion
    {
        /// <summary>
        /// Gets the major version number of Noah.
        /// </summary>
        int FileMajorPart { get; }

        /// <summary>
        /// Gets the minor version number of the file.
        /// </summary>
        int FileMinorPart { get; }
    }
}
