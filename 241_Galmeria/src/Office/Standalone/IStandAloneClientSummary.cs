using System;

// This is done due to legacy reason where the file common DLL is used across multiple repositories.
// ReSharper disable once CheckNamespace
namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Represents client summary.
    /// </summary>
    public interface IStandAloneClientSummary
    {
        /// <summary>
        /// Gets or sets the Id of the client
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// Gets or sets the Client Number of the client.
        /// </summary>
        string ClientNo { get; set; }

        /// <summary>
        /// Gets or sets the first name of the client.
        /// </summary>
        string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name of a client.
        /// </summary>
        string LastName { get; set; }

        /// <summary>
        /// Gets or sets the birthdate of the client.
        /// </summary>
        DateTime DateBirth { get; set; }
    }
}
