namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>
    /// Represents a data type.
    /// </summary>
    public interface IDataType
    {
        /// <summary>
        /// Gets the code of the data type.
        /// </summary>
        short Code { get; }
        
        /// <summary>
        /// Gets the format of the data type.
        /// </summary>
        short Format { get; }
        
        /// <summary>
        /// Gets the extended format of the data type.
        /// </summary>
        short FormatExt { get; }
    }
}
