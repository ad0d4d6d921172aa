/*
 * Defines a serializable download error that can carry the DownloadJob it concerns. The job-taking
 * constructors build a text report from the base exception text and the job's id, folder, server
 * URI, status, byte and file progress and file names. ToString shows that report plus the stack
 * trace. Serialization stores and restores only the job, not the report.
 */
using System;
using System.Text;
using System.Runtime.Serialization;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
    [Serializable]
    public class DownloadServiceException : SoftwareUpdaterException, ISerializable
    {
        #region ISerialization Implementation part
        [System.Security.SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The key "DownloadJob" must match the one read back in the deserialization
            // constructor.
            info.AddValue("DownloadJob", downloadJobValue, typeof(DownloadJob));
            base.GetObjectData(info, context);
        }
        #endregion

        /// <summary>
        /// Set only by the job-taking constructors and by deserialization, so it stays null after
        /// the message-only constructors.
        /// </summary>
        private DownloadJob downloadJobValue = default(DownloadJob);
        /// <summary>
        /// Built once at construction and never serialized, so it is null after deserialization or
        /// when no job was given.
        /// </summary>
        private string descriptionValue;

        public DownloadJob DownloadJob
        {
            get
            {
                return this.downloadJobValue;
            }
        }

        public string Description
        {
            get
            {
                return this.descriptionValue;
            }
        }

        public DownloadServiceException() : base()
        {
        }

        public DownloadServiceException(string message) : base(message)
        {
        }

        public DownloadServiceException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected DownloadServiceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Rejects a null info before reading the job back.
            if (info == null)
                throw new ArgumentNullException("info", "Cannot deserialize DownloadServiceException.");
            // Restores only the job, so Description stays null and ToString falls back to the base
            // text.
            downloadJobValue = (DownloadJob)info.GetValue("DownloadJob", typeof(DownloadJob));
        }

        public DownloadServiceException(string message, DownloadJob job) : base(message)
        {
            this.downloadJobValue = job;
            // The report is built here, before the exception is thrown, so it holds no stack
            // trace; ToString appends that later.
            descriptionValue = this.GetJobDescription(job);
        }

        public DownloadServiceException(string message, Exception inner, DownloadJob job)
            : base(message, inner)
        {
            this.downloadJobValue = job;
            descriptionValue = this.GetJobDescription(job);
        }

        public override string ToString()
        {
            // StackTrace is null until the exception is thrown, and concatenating null adds
            // nothing. If the base text was empty, the report is an empty string, so only the
            // stack trace is shown.
            return this.descriptionValue != null ? this.descriptionValue + StackTrace : base.ToString();
        }

        private string GetJobDescription(DownloadJob downloadJob)
        {
            StringBuilder sBuilder = new StringBuilder(128);
            sBuilder.Append(base.ToString());
            // The job details are appended only when the base exception produced some text.
            if (sBuilder.Length > 0)
            {
                sBuilder.Append("\n\n");

                sBuilder.AppendLine(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "Job ID             : {0}", downloadJob.JobId));
                // Every line after Job ID carries an extra "\n" on top of AppendLine, so those
                // entries come out double-spaced.
                sBuilder.AppendLine(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "Destination folder : {0}\n", downloadJob.DestinationFolder));
                sBuilder.AppendLine(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "Server URI         : {0}\n", downloadJob.ServerUri));
                sBuilder.AppendLine(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "Status             : {0}\n", downloadJob.Status.ToString()));
                sBuilder.AppendLine(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "Bytes total/transf : {0}/{1}\n",
                    downloadJob.JobProgress.BytesTotal,
                    downloadJob.JobProgress.BytesTransferred));
                sBuilder.AppendLine(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "Files total/transf : {0}/{1}\n",
                    downloadJob.JobProgress.FilesTotal,
                    downloadJob.JobProgress.FilesTransferred));
                // A null file list prints "No files", while an empty list prints no file section
                // at all.
                if (downloadJob.Files != null)
                {
                    if (downloadJob.Files.Count > 0)
                    {
                        sBuilder.AppendLine("Files:");
                        foreach (DownloadJobFile file in downloadJob.Files)
                        {
                            sBuilder.AppendLine(String.Format(
                                System.Globalization.CultureInfo.InvariantCulture,
                                "  {0}",
                                file.FileName));
                        }
                    }
                }
                else
                {
                    sBuilder.AppendLine("No files");
                }
            }
            return sBuilder.ToString();
        }

    }
}
