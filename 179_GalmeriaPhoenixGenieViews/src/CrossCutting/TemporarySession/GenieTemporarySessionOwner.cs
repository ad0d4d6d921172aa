using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.CrossCutting.TemporarySession
{
    /// <summary>
    /// Defines Genie usages of TemporarySessionOwner.
    /// </summary>
    public class GenieTemporarySessionOwner : TemporarySessionOwner
    {
        /// <summary>
        /// Defines the Detection owner. Used for starting temporary instrument session during on-demand detections.
        /// </summary>
        public static readonly TemporarySessionOwner Detection = TemporarySessionOwner.Create("Detection");

        /// <summary>
        /// Defines the Detection2 owner. Used for starting temporary instrument session during on-demand detections.
        /// </summary>
        public static readonly TemporarySessionOwner Detection2 = TemporarySessionOwner.Create("Detection2");

        /// <summary>
        /// Defines the WirelessDetection owner. Used for starting temporary instrument session during wireless detections.
        /// </summary>
        public static readonly TemporarySessionOwner WirelessDetection = TemporarySessionOwner.Create("WirelessDetection");

        /// <summary>
        /// Defines the QuickTools owner. Used for starting temporary instrument session during QuickTools operations.
        /// </summary>
        public static readonly TemporarySessionOwner QuickTools = TemporarySessionOwner.Create("QuickTools");

        /// <summary>
        /// Defines the AcousticsForReprescription owner. Used for starting temporary instrument session during Acoustics which will not save the changes during represcription.
        /// </summary>
        public static readonly TemporarySessionOwner AcousticsForReprescription = TemporarySessionOwner.Create("AcousticsForReprescription");

        /// <summary>
        /// Defines the InstrumentSelectionBackup owner. Used to backup and restore the instrument session during instrument selection
        /// for Wireless detections.
        /// </summary>
        public static readonly TemporarySessionOwner InstrumentSelectionBackup = TemporarySessionOwner.Create("InstrumentSelectionBackup");

        /// <summary>
        /// Defines the VerifyAcoustics owner. Used for starting temporary instrument session during Verification of Acoustics which will not save the changes during session closing.
        /// </summary>
        public static readonly TemporarySessionOwner VerifyAcoustics = TemporarySessionOwner.Create("VerifyAcoustics");

        /// <summary>
        /// The constructor is private and no instance of this class is created here; every owner is
        /// produced by TemporarySessionOwner.Create, so owners are identified by their name
        /// strings, which must stay distinct.
        /// </summary>
        private GenieTemporarySessionOwner(string name) : base(name)
        {
        }
    }
}
