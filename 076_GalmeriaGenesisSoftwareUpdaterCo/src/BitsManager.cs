/*
 * Runs BITS download jobs for DownloadJob objects and reports progress, completion and errors
 * through events. StartNewJob and ResumeJob put the DownloadJob into jobSortedList, keyed by its
 * BITS job id, and register this object for the job's callbacks. The callback methods find the
 * DownloadJob again by that id, so it must be listed before BITS calls back. Cancel, suspend and
 * resume reach the BITS job through a new BackgroundCopyManager and the stored id, and each wraps
 * any failure in DownloadServiceException. SetStatus writes every status change back into the
 * list, and UpdateJob reads it from there.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

#endregion

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	public class BitsManager : MarshalByRefObject, IBitsManager, IBackgroundCopyCallback
	{
		/// <summary>
		/// Keyed by BITS job id. It holds the latest status and progress of each job for UpdateJob
		/// and for the callbacks.
		/// </summary>
		private readonly SortedList<Guid, DownloadJob> jobSortedList;
		private readonly ILogHandler logHandler;

		public BitsManager()
		{
			jobSortedList = new SortedList<Guid, DownloadJob>();
			logHandler = LogHandler.Instance;
		}

		public event EventHandler<DownloadCompleteEventArgs> DownloadComplete;
		public event EventHandler<DownloadErrorEventArgs> DownloadError;
		public event EventHandler<JobProgressEventArgs> JobProgress;

		private void OnDownloadComplete(DownloadCompleteEventArgs args)
		{
			DownloadComplete?.Invoke(this, args);
		}

		private void OnDownloadError(DownloadErrorEventArgs args)
		{
			DownloadError?.Invoke(this, args);
		}

		private void OnJobProgress(JobProgressEventArgs args)
		{
			JobProgress?.Invoke(this, args);
		}

		public DownloadJob StartNewJob(DownloadJob job)
		{
			IBackgroundCopyJob copyJob = null;
			var jobId = Guid.Empty;

			try
			{
				// BackgroundCopyManager is the BITS COM class, cast to its interface to create
				// jobs.
				var copyManager = (IBackgroundCopyManager) new BackgroundCopyManager();

				// The order matters. The folder comes first, then the job, whose id keys the
				// DownloadJob, then the files. The job is listed and its callbacks are set before
				// Resume, because once it runs BITS may call JobModification or JobTransferred,
				// and GetDownloadJob throws for an id that is not in the list.
				PrepareDestinationFolder(job);
				BITSHelper.CreateCopyJob(copyManager, out copyJob, ref jobId, Config.BitsJobName, Config.BitsJobDescription);
				job.SetJobId(jobId);
				BITSHelper.AddFilesToJob(copyJob, job);

				jobSortedList.Add(jobId, job);

				CallbackRegistration(copyJob);

				copyJob.Resume();
				SetStatus(ref job, DownloadJobStatus.Started);
			}
			catch (Exception ex)
			{
				// Every failure, including COM errors and a duplicate key from SortedList.Add,
				// reaches the caller as DownloadServiceException carrying the job.
				throw new DownloadServiceException("Start new job failed", ex, job);
			}

			return job;
		}

		public DownloadJob CancelJob(DownloadJob job)
		{
			IBackgroundCopyJob copyJob = null;
			_ = (IBackgroundCopyManager) new BackgroundCopyManager();

			try
			{
				// Copied into a local because GetJob takes the id by ref.
				var jobId = job.JobId;
				((IBackgroundCopyManager)new BackgroundCopyManager()).GetJob(ref jobId, out copyJob);
				if (copyJob != null)
				{
					copyJob.Cancel();

					// SetStatus on the next line assigns through the indexer, which adds the entry
					// back. The list therefore still holds the canceled job, now with status
					// Canceled.
					jobSortedList.Remove(job.JobId);
					SetStatus(ref job, DownloadJobStatus.Canceled);
				}
				else
				{
					// The catch below also catches this exception and wraps it, so the caller gets
					// the outer message with this one as the inner exception.
					throw new DownloadServiceException("Cancel download job failed, job not found", job);
				}
			}
			catch (Exception ex)
			{
				throw new DownloadServiceException("Cancel download job failed", ex, job);
			}

			return job;
		}

		public DownloadJob SuspendJob(DownloadJob job)
		{
			IBackgroundCopyJob copyJob = null;
			_ = (IBackgroundCopyManager) new BackgroundCopyManager();

			try
			{
				var jobId = job.JobId;
				((IBackgroundCopyManager)new BackgroundCopyManager()).GetJob(ref jobId, out copyJob);
				if (copyJob != null)
				{
					// Only the status changes here. The list entry and the callback registration
					// stay as they were.
					copyJob.Suspend();
					SetStatus(ref job, DownloadJobStatus.Suspended);
				}
				else
				{
					throw new DownloadServiceException("Suspend job failed, job not found", job);
				}
			}
			catch (Exception ex)
			{
				throw new DownloadServiceException("Suspend job failed", ex, job);
			}

			return job;
		}

		public DownloadJob ResumeJob(DownloadJob job)
		{
			IBackgroundCopyJob copyJob = null;
			_ = (IBackgroundCopyManager) new BackgroundCopyManager();

			try
			{
				var jobId = job.JobId;
				((IBackgroundCopyManager)new BackgroundCopyManager()).GetJob(ref jobId, out copyJob);
				if (copyJob != null)
				{
					// Only StartNewJob and ResumeJob add entries, so a job this instance did not
					// start is missing until it is added here. Without it, the callbacks for the
					// job would throw.
					if (!jobSortedList.ContainsKey(jobId))
					{
						jobSortedList.Add(jobId, job);
					}

					// Registers this instance as the job's notify interface, so callbacks come
					// here even if another object set the job up.
					CallbackRegistration(copyJob);


					copyJob.Resume();
					SetStatus(ref job, DownloadJobStatus.Started);
					logHandler.AddInformation("BitsManager: Download resumed");
				}
				else
				{
					throw new DownloadServiceException("Resume job failed, job not found", job);
				}
			}
			catch (Exception ex)
			{
				throw new DownloadServiceException("Resume job failed", ex, job);
			}

			return job;
		}

		/// <summary>
		/// Returns the entry for this id as SetStatus and JobModification last stored it. The
		/// passed job supplies only its JobId.
		/// </summary>
		public DownloadJob UpdateJob(DownloadJob job)
		{
			try
			{
				return jobSortedList[job.JobId];
			}
			catch (KeyNotFoundException ex)
			{
				throw new DownloadServiceException("Failed to update BITS job.", ex, job);
			}
		}

		/// <summary>
		/// Enumeration flag 0 lists the current user's BITS jobs. A job is kept only if both its
		/// display name and its description equal the values from Config, so jobs created under
		/// another brand name are not found.
		/// </summary>
		private static IList<IBackgroundCopyJob> FindGenesisUpdaterJobs()
		{
			var copyManager = (IBackgroundCopyManager) new BackgroundCopyManager();
			try
			{
				copyManager.EnumJobs(0, out var enumJobs);

				IBackgroundCopyJob currentJob = null;
				var jobs = new List<IBackgroundCopyJob>();
				uint numJobs = 0;
				enumJobs.GetCount(out numJobs);

				uint numJobsReturned = 0;
				for (var i = 0; i < numJobs; i++)
				{
					// Next fetches one job per call, numJobs times.
					enumJobs.Next(1, out currentJob, out numJobsReturned);
					var jobName = "";
					var jobDescription = "";
					currentJob.GetDescription(out jobDescription);
					currentJob.GetDisplayName(out jobName);

					if (jobName == Config.BitsJobName && jobDescription == Config.BitsJobDescription)
					{
						jobs.Add(currentJob);
					}
				}

				return jobs;
			}
			catch (Exception ex)
			{
				throw new DownloadServiceException("Failed while searching for Updater Bits jobs", ex);
			}
		}

		public void CancelAllJobs()
		{
			// Cancels the matching BITS jobs but leaves jobSortedList untouched. A failed cancel
			// is logged and the loop goes on. A failure of the search itself is thrown to the
			// caller.
			foreach (var currentJob in FindGenesisUpdaterJobs())
			{
				try
				{
					currentJob.Cancel();
				}
				catch (Exception e)
				{
					logHandler.AddError(LogLevel.Level1Error, "Exception caught while cancelling a download job.", e);
				}
			}
		}

		/// <summary>
		/// BITS keeps downloaded files under temporary names until Complete is called, so that call
		/// comes before the job is reported as Completed. GetDownloadJob throws if the id is not in
		/// jobSortedList.
		/// </summary>
		void IBackgroundCopyCallback.JobTransferred(IBackgroundCopyJob pJob)
		{
			pJob.Complete();
			DownloadJob downloadJob = GetDownloadJob(pJob);
			SetStatus(ref downloadJob, DownloadJobStatus.Completed);

			OnDownloadComplete(new DownloadCompleteEventArgs(downloadJob));
		}

		void IBackgroundCopyCallback.JobError(IBackgroundCopyJob pJob, IBackgroundCopyError pError)
		{
			DownloadJob downloadJob = GetDownloadJob(pJob);

			pError.GetErrorContextDescription(0, out var errorDescriptionContext);
			pError.GetErrorDescription(0, out var errorDescription);
			pError.GetFile(out var remoteFile);
			remoteFile.GetRemoteName(out var remoteFileName);
			pError.GetError(out var errorContext, out var errorCode);

			string errorStr = $"BITSManager: Job error, job ID: {downloadJob.JobId}{Environment.NewLine}" +
				              $"File: {remoteFileName}{Environment.NewLine}" +
				              $"Context: {errorDescriptionContext}{Environment.NewLine}" +
				              $" ( {errorContext}){errorDescription}" +
				              $" ( {errorCode.ToString(CultureInfo.InvariantCulture)})";

			// The error details are logged at information level before the event is raised.
			logHandler.AddInformation(errorStr);

			var downloadErrorEventArgs = new DownloadErrorEventArgs(downloadJob);
			// Only errors in the remote-file context are marked as resumable. Every other context
			// leaves ResumePossible at its default.
			if (errorContext == BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE)
			{
				downloadErrorEventArgs.ResumePossible = true;
			}

			OnDownloadError(downloadErrorEventArgs);
		}

		/// <summary>
		/// Copies the BITS byte and file counters into a new DownloadJobProgress, stores the job
		/// and raises JobProgress. UpdateJob returns these figures afterwards.
		/// </summary>
		void IBackgroundCopyCallback.JobModification(IBackgroundCopyJob job, uint dwReserved)
		{
			job.GetProgress(out _BG_JOB_PROGRESS progress);

			DownloadJob downloadJob = GetDownloadJob(job);
			downloadJob.JobProgress = new DownloadJobProgress(progress.BytesTotal, progress.BytesTransferred,
				progress.FilesTotal, progress.FilesTransferred);

			jobSortedList[downloadJob.JobId] = downloadJob;
			OnJobProgress(new JobProgressEventArgs(downloadJob));
		}

		private static void PrepareDestinationFolder(DownloadJob downloadJob)
		{
			// CreateDirectory also creates any missing parent folders.
			if (!Directory.Exists(downloadJob.DestinationFolder))
			{
				Directory.CreateDirectory(downloadJob.DestinationFolder);
			}
		}

		/// <summary>
		///     Returns the internal BITS job id
		/// </summary>
		private static Guid GetJobId(IBackgroundCopyJob job)
		{
			var guid = Guid.Empty;
			job.GetId(out guid);
			return guid;
		}

		private DownloadJob GetDownloadJob(IBackgroundCopyJob job)
		{
			return jobSortedList[GetJobId(job)];
		}

		/// <summary>
		/// The indexer setter adds the entry or replaces it, so a job that is not listed yet gets
		/// added.
		/// </summary>
		private void SetStatus(ref DownloadJob downloadJob, DownloadJobStatus newStatus)
		{
			downloadJob.Status = newStatus;
			jobSortedList[downloadJob.JobId] = downloadJob;
		}

		/// <summary>
		///     Register this instance as callback interface for status changes
		///     The following flags are set:
		///     BG_NOTIFY_JOB_TRANSFERRED = 0x0001;
		///     BG_NOTIFY_JOB_ERROR       = 0x0002;
		///     BG_NOTIFY_JOB_MODIFICATION = 0x0008;
		/// </summary>
		private void CallbackRegistration(IBackgroundCopyJob copyJob)
		{
			copyJob.SetNotifyInterface(this);
			// 0x000B is the three flags in the summary ORed together (0x1 | 0x2 | 0x8). They match
			// the three IBackgroundCopyCallback methods above.
			copyJob.SetNotifyFlags(0x000B);
		}

		[System.Security.SecurityCritical]
		public override object InitializeLifetimeService()
		{
			// Return null to indicate unlimited lifetime.
			return null;
		}
	}
}
