using System;
using Galmeria.Office.DataProvider;

// This is done due to legacy reason where the file common DLL is used across multiple repositories.
// ReSharper disable once CheckNamespace
namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Entity class for the session.
    /// </summary>
    public interface ISession : IStandaloneSessionSummary, ICloneable
    {
        /// <summary>
        /// Gets or sets fitting system.
        /// </summary>
        FittingSystems FittingSystem { get; set; }

        /// <summary>
        /// Gets or sets journal.
        /// </summary>
        string Journal { get; set; }

        #region audiogram properties
        /// <summary>
        /// Gets the is audiogram dirty.
        /// </summary>
        Sideable<bool> IsAudiogramDirty { get; }

        /// <summary>
        /// Gets the audiogram id.
        /// </summary>
        Sideable<int> AudiogramId { get; }

        /// <summary>
        /// Gets the audiogram data.
        /// </summary>
        Sideable<string> AudiogramData { get; }

        /// <summary>
        /// Gets the audiogram creation date.
        /// </summary>
        Sideable<DateTime> AudiogramCreationDate { get; }

        /// <summary>
        /// Gets ACT for prediction from audiogram.
        /// </summary>
        double? AudibleContrastThreshold { get; set; }

        /// <summary>
        /// Gets the audiogram data format version.
        /// </summary>
        Sideable<int?> AudiogramDataFormatVersion { get; }

        /// <summary>
        /// Gets the audiogram module id.
        /// </summary>
        Sideable<int> AudiogramModuleId { get; }
        #endregion

        #region selection properties
        /// <summary>
        /// Gets is selection dirty.
        /// </summary>
        Sideable<bool> IsSelectionDirty { get; }

        /// <summary>
        /// Gets the selection id.
        /// </summary>
        Sideable<int> SelectionId { get; }

        /// <summary>
        /// Gets the selection data.
        /// </summary>
        Sideable<string> SelectionData { get; }

        /// <summary>
        /// Gets the selection creation date.
        /// </summary>
        Sideable<DateTime> SelectionCreationDate { get; }

        /// <summary>
        /// Gets the selection description.
        /// </summary>
        Sideable<string> SelectionDescription { get; }

        /// <summary>
        /// Gets the selection data format version.
        /// </summary>
        Sideable<int?> SelectionDataFormatVersion { get;}
        #endregion

        #region instrument logging properties
        /// <summary>
        /// Gets insrument logging is dirty.
        /// </summary>
        Sideable<bool> IsInstrumentLoggingDirty { get; }

        /// <summary>
        /// Gets the instrument logging id.
        /// </summary>
        Sideable<int> InstrumentLoggingId { get; }

        /// <summary>
        /// Gets the instruemnt logging data.
        /// </summary>
        Sideable<string> InstrumentLoggingData { get; }

        /// <summary>
        /// Gets the instrument logging creation date.
        /// </summary>
        Sideable<DateTime> InstrumentLoggingCreationDate { get; }

        /// <summary>
        /// Gets the instrument logging description.
        /// </summary>
        Sideable<string> InstrumentLoggingDescription { get; }

        /// <summary>
        /// Gets the instrument logging data format version.
        /// </summary>
        Sideable<int?> InstrumentLoggingDataFormatVersion { get; }
        #endregion

        #region fitting properties
        /// <summary>
        /// Gets is fitting dirty.
        /// </summary>
        Sideable<bool> IsFittingDirty { get; }

        /// <summary>
        /// Gets the fitting id.
        /// </summary>
        Sideable<int> FittingId { get; }

        /// <summary>
        /// Gets the fitting data.
        /// </summary>
        Sideable<string> FittingData { get; }

        /// <summary>
        /// Gets the fitting creation date.
        /// </summary>
        Sideable<DateTime> FittingCreationDate { get; }

        /// <summary>
        /// Gets the fitting description.
        /// </summary>
        Sideable<string> FittingDescription { get; }

        /// <summary>
        /// Gets the fitting data format version.
        /// </summary>
        Sideable<int?> FittingDataFormatVersion { get; }
        #endregion

        #region client private properties
        /// <summary>
        /// Gets or sets is client private dirty.
        /// </summary>
        bool IsClientPrivateDirty { get; set; }

        /// <summary>
        /// Gets or sets client private id.
        /// </summary>
        int ClientPrivateId { get; set; }

        /// <summary>
        /// Gets or sets the client private data.
        /// </summary>
        string ClientPrivateData { get; set; }

        /// <summary>
        /// Gets or sets the client private creation date.
        /// </summary>
        DateTime ClientPrivateCreationDate { get; set; }

        /// <summary>
        /// Gets or sets the client private description.
        /// </summary>
        string ClientPrivateDescription { get; set; }

        /// <summary>
        /// Gets or sets the client private data format version.
        /// </summary>
        int? ClientPrivateDataFormatVersion { get; set; }
        #endregion

        #region remote control properties
        /// <summary>
        /// Gets or sets remote control is dirty.
        /// </summary>
        bool IsRemoteControlDirty { get; set; }

        /// <summary>
        /// Gets or sets remote control id.
        /// </summary>
        int RemoteControlId { get; set; }

        /// <summary>
        /// Gets or sets remote control data.
        /// </summary>
        string RemoteControlData { get; set; }

        /// <summary>
        /// Gets or sets remote control creation date.
        /// </summary>
        DateTime RemoteControlCreationDate { get; set; }

        /// <summary>
        ///  Gets or sets remote control description.
        /// </summary>
        string RemoteControlDescription { get; set; }

        /// <summary>
        /// Gets or sets remote control data format version.
        /// </summary>
        int? RemoteControlDataFormatVersion { get; set; }
        #endregion

        /// <summary>
        /// Sets if all existing blobs of this session are dirty.
        /// </summary>
        /// <remarks>
        /// Has to be a method so we have an explicit interface to the data access class.
        /// </remarks>
        /// <param name="dirty">Whether the blobs are dirty.</param>
        void SetAllDirty(bool dirty);

        /// <summary>
        /// Compares this session with the session specified in parameter.
        /// </summary>
        /// <param name="otherSession">Session to compare.</param>
        /// <returns>If session is value equal to this.</returns>
        bool Equals(object otherSession);
    }
}
