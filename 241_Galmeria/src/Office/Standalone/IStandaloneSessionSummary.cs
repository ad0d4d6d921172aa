using System;
using Galmeria.Office.DataProvider;

// This is done due to legacy reason where the file common DLL is used across multiple repositories.
// ReSharper disable once CheckNamespace
namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Contains session summary properties.
    /// </summary>
    public interface IStandaloneSessionSummary
    {
        /// <summary>
        /// Gets or sets the identifier for this session.
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// Gets or sets the  client ID to which the fitting session has been assigned.
        /// </summary>
        int ClientId { get; set; }

        /// <summary>
        /// Gets or sets the date and time the session record was created.
        /// </summary>
        /// <value>
        /// DateTime.Min = empty.
        /// </value>
        /// <remarks>
        /// Note that this value may be in a form that is relevant only to specific applications and databases.
        /// </remarks>
        DateTime CreationDate { get; set; }

        /// <summary>
        /// The module id to which the session belongs
        /// </summary>
        /// <remarks>
        /// on DOS, although there was a field for this, it was always set to 1, and never used or relied upon.
        /// In the successor databases, it means something, and must be set properly.
        /// </remarks>
        int ModuleId { get; set; }

        /// <summary>
        /// Gets the name of the instrument.
        /// </summary>
        Sideable<string> InstrumentName { get; }

        /// <summary>
        /// Gets the serial number of the instrument
        /// </summary>
        Sideable<string> InstrumentSerialNumber { get; }

        /// <summary>
        /// Gets or sets the name of the remote control.
        /// </summary>
        string RemoteControlName { get; set; }

        /// <summary>
        /// Gets or sets the serial number of the remote control.
        /// </summary>
        string RemoteControlSerialNumber { get; set; }
    }
}
