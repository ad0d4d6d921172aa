// This is done due to legacy reason where the file common DLL is used across multiple repositories.
// ReSharper disable once CheckNamespace
namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Represents a Standalone user.
    /// </summary>
    public interface IStandaloneUser
    {
        /// <summary>
        /// Identifier for the user
        /// </summary>
        int Id { get; }
       
        /// <summary>
        /// Name of the user
        /// </summary>
        string Name { get; }
      
        /// <summary>
        /// User preference
        /// </summary>
        string Preference { get; }
       
        /// <summary>
        /// Fitting module identifier.
        /// </summary>
        int FittingModuleId { get; }

        /// <summary>
        /// Data format version.
        /// </summary>
        /// <remarks>
        /// NULL means that the data format has not been versioned yet.
        /// </remarks>
        int? DataFormatVersion { get; }
    }
}
