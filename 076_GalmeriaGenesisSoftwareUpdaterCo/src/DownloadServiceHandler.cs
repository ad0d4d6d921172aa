/*
 * Event-argument types for the download events; [Serializable] lets them be copied by value when
 * passed between application domains, such as through the gateway's events.
 */
using System;

#pragma warning disable 1591

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	[Serializable]
	public class DownloadErrorEventArgs : EventArgs
	{
		private readonly DownloadJob downloadJob;
		public DownloadJob DownloadJob { get { return downloadJob; } }

		/// <summary>
		/// The only mutable member of the error arguments; it stays false unless something sets it
		/// after construction.
		/// </summary>
		private bool resumePossible;
		public bool ResumePossible
		{
			get { return resumePossible; }
			set { resumePossible = value; }
		}

		public DownloadErrorEventArgs(DownloadJob newDownloadJob)
		{
			downloadJob = newDownloadJob;
		}
	}

	[Serializable]
	public class DownloadCompleteEventArgs : EventArgs
	{
		private readonly DownloadJob downloadJob;
		public DownloadJob DownloadJob { get { return downloadJob; } }

		public DownloadCompleteEventArgs(DownloadJob newDownloadJob)
		{
			downloadJob = newDownloadJob;
		}
	}

	[Serializable]
	public class ServiceNotRunningEventArgs : EventArgs
	{
		private readonly Exception ex;
		public Exception Error { get { return ex; } }

		/// <summary>
		/// The exception is stored without a null check.
		/// </summary>
		public ServiceNotRunningEventArgs(Exception ex)
		{
			this.ex = ex;
		}
	}

	[Serializable]
	public class JobProgressEventArgs : EventArgs
	{
		/// <summary>
		/// Unlike the other argument types, the job here can be replaced after construction through
		/// the setter.
		/// </summary>
		private DownloadJob downloadJob;
		/// <summary>
		/// Initializes a new instance of the <see cref="JobProgressEventArgs"/> class.
		/// </summary>
		/// <param name="downloadJob">The download job.</param>
		public JobProgressEventArgs(DownloadJob downloadJob)
		{
			DownloadJob = downloadJob;
		}

		/// <summary>
		/// Gets or sets the download job.
		/// </summary>
		/// <value>The download job.</value>
		public DownloadJob DownloadJob { 
			get  { return downloadJob; }
			set { downloadJob = value; } 
		}

	}
}
