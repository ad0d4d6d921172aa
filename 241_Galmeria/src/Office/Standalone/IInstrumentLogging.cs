using System;

namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Cares about instrument logging and its interaction with stand alone database.
    /// </summary>
    public interface IInstrumentLogging
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        int Id { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        string Data { get; set; }

        /// <summary>
        /// Gets or sets the date created.
        /// </summary>
        /// <value>
        /// The date created.
        /// </value>
        DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the data format version.
        /// </summary>
        /// <value>
        /// The data format version.
        /// </value>
        int? DataFormatVersion { get; set; }
    }
}
