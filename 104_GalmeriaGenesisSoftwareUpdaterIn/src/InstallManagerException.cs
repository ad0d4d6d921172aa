using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.InstallationManager
{
    /// <summary>
    /// Exception class for the installation manager.
    /// </summary>
    [Serializable]
    public class InstallManagerException: SoftwareUpdaterException, ISerializable
    {
        /// <summary>
        /// GetObjectData writes both fields and the serialization constructor reads them back under
        /// the keys "DownloadJobFile" and "InstallJob". Renaming a key on only one side makes
        /// deserialization fail. Both types must themselves be serializable for the exception to
        /// serialize.
        /// </summary>
        private FileInstallationJob installJob;
        private DownloadJobFile downloadJobFile;

        /// <summary>
        /// Gets the install job for the Exception.
        /// </summary>
        public FileInstallationJob InstallJob
        {
            // Null unless built with a FileInstallationJob constructor or restored from data that
            // held one.
            get { return installJob; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public InstallManagerException()
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">
        /// A <see cref="System.String"/> with the error message.
        /// </param>
        public InstallManagerException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">
        /// A <see cref="System.String"/> with the error message.
        /// </param>
        /// <param name="inner">
        /// An <see cref="System.Exception"/> with the inner exception.
        /// </param>
        public InstallManagerException(string message, Exception inner)
            : base(message, inner)
        {

        }

        /// <summary>
        /// Gets the download job file for the Exception.
        /// </summary>
        public DownloadJobFile DownloadJobFile
        {
            // Null unless built with a DownloadJobFile constructor or restored from data that held
            // one.
            get { return downloadJobFile; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">
        /// A <see cref="System.String"/> with the error message.
        /// </param>
        /// <param name="inner">
        /// An <see cref="System.Exception"/> with the inner exception.
        /// </param>
        /// <param name="file">
        /// A <see cref="DownloadJobFile"/> containing the file for which the installation caused an exception.
        /// </param>
        public InstallManagerException(string message, Exception inner, DownloadJobFile file)
            : base(message, inner)
        {
            // Only the file is kept here; InstallJob stays null, so each constructor sets at most
            // one of the two fields.
            downloadJobFile = file;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">
        /// A <see cref="System.String"/> with the error message.
        /// </param>
        /// <param name="inner">
        /// An <see cref="System.Exception"/> with the inner exception.
        /// </param>
        /// <param name="job">
        /// A <see cref="FileInstallationJob"/> containing the Installation Job that causes the exception.
        /// </param>
        public InstallManagerException(string message, Exception inner, FileInstallationJob job)
            : base(message, inner)
        {
            installJob = job;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">
        /// A <see cref="System.String"/> with the error message.
        /// </param>
        /// <param name="newInstallJob">
        /// A <see cref="FileInstallationJob"/> that should be put on the exception.
        /// </param>
        public InstallManagerException(string message, FileInstallationJob newInstallJob)
            : base(message)
        {
            installJob = newInstallJob;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">
        /// A <see cref="System.String"/> with the error message.
        /// </param>
        /// <param name="newDownloadJobFile">
        /// A <see cref="DownloadJobFile"/> that should be put on the exception.
        /// </param>
        public InstallManagerException(string message, DownloadJobFile newDownloadJobFile)
            : base(message)
        {
            downloadJobFile = newDownloadJobFile;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallManagerException"/> class with serialized data.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual information about the source or destination.
        ///  </param>
        protected InstallManagerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Validate the info parameter.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Deserialize the DownloadJobFile.
            downloadJobFile = (DownloadJobFile)info.GetValue("DownloadJobFile", typeof(DownloadJobFile));

            // Deserialize the InstallJob.
            installJob = info.GetValue("InstallJob", typeof(FileInstallationJob)) as FileInstallationJob;
        }

        /// <summary>
        /// Sets the <see cref="SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual information about the source or destination.
        /// </param>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Serialize the DownloadJobFile.
            info.AddValue("DownloadJobFile", downloadJobFile, typeof(DownloadJobFile));

            // Serialize the InstallJob.
            info.AddValue("InstallJob", installJob, typeof(FileInstallationJob));

            // Call the base class.
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/>  that represents the current <see cref="System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/>  that represents the current <see cref="System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // base.ToString() supplies the type, message, inner exception and stack trace; the job
            // details follow it.
            sb.Append(base.ToString());
            // Details are appended only when the base text is not empty.
            if (sb.Length > 0)
            {
                // A line is added only for a field that is set, so an exception with neither field
                // set yields just the base text.
                if (installJob != null)
                {
                    // Invariant culture keeps this text the same whatever the current culture is;
                    // a null FileName prints as an empty name.
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Installation file name: {0}", installJob.FileName));
                }

                if (downloadJobFile != null)
                {
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "DownloadJobFile name: {0}", downloadJobFile.FileName));
                }
            }

            return sb.ToString();
        }
    }
}
