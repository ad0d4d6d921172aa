/*
 * Creates and fills the BITS download jobs that BitsManager starts. CreateCopyJob must run first,
 * because it returns the job interface and the id that BITS assigns. AddFilesToJob then queues one
 * remote-to-local pair for each file of the DownloadJob, creating that file's parent folder before
 * adding it.
 */
#region

using System;
using System.IO;

#endregion

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	internal static class BITSHelper
	{
		/// <summary>
		/// Passed to SetNoProgressTimeout, which BITS reads in seconds.
		/// </summary>
		private const int BitsNoProgressTimeout = 5;
		private const int BitsMinimumRetryDelay = 0;

		internal static void CreateCopyJob(IBackgroundCopyManager copyManager, out IBackgroundCopyJob copyJob, ref Guid jobId, string jobName, string jobDesc)
		{
			copyManager.CreateJob(jobName, BG_JOB_TYPE.BG_JOB_TYPE_DOWNLOAD, out jobId, out copyJob);
			copyJob.SetDescription(jobDesc);
			copyJob.SetMinimumRetryDelay(BitsMinimumRetryDelay);
			copyJob.SetNoProgressTimeout(BitsNoProgressTimeout);
			copyJob.SetPriority(BG_JOB_PRIORITY.BG_JOB_PRIORITY_HIGH);
		}

		internal static void AddFilesToJob(IBackgroundCopyJob backgroundCopyJob, DownloadJob downloadJob)
		{
			foreach (DownloadJobFile downloadJobFile in downloadJob.Files)
			{
				string localPath = Path.Combine(downloadJob.DestinationFolder, downloadJobFile.FileName);
				// If ServerUri ends in neither '/' nor '\', Path.Combine puts a backslash between
				// it and the file name. If the file name is rooted, the result is the file name
				// alone.
				string url = Path.Combine(downloadJob.ServerUri, downloadJobFile.FileName);

				// Creates the parent folder of the full local path, so file names with folder
				// parts also get their subfolders. CreateDirectory does nothing for a folder that
				// already exists.
				EnsureFolderExist(localPath);
				backgroundCopyJob.AddFile(url, localPath);
			}
		}

		private static void EnsureFolderExist(string fullName)
		{
			var fileInfo = new FileInfo(fullName);
			Directory.CreateDirectory(fileInfo.DirectoryName);
		}
	}
}
