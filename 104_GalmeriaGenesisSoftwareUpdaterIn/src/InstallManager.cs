/*
 * Coordinates installing a downloaded update. It opens every downloaded file and the installer
 * file for shared reading so they stay unchanged, optionally checks their signatures on a
 * background worker, and then hands the manifest to an InstallationExecuter. The executer reports
 * back through IInstallationExecuterClient, and both completion and failure close the held streams
 * before raising InstallComplete or InstallError. StartInstall sets lockedFiles, the executer and
 * the manifest, and the worker and the callbacks read them, so StartInstall must run before any of
 * those.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.Common.SignVerification;

namespace Galmeria.Genesis.SoftwareUpdater.InstallationManager
{
	public class InstallManager : IInstallManager, IInstallationExecuterClient
	{
		private string installFilesFolder;
		/// <summary>
		/// One open stream per locked file, in download-file order, with the installer last when it
		/// is not among the download files; null once the files are unlocked.
		/// </summary>
		private FileStream[] lockedFiles;
		private InstallationExecuter installationExecuter;
		private UpdateManifest updateManifest;
		/// <summary>
		/// Every job file name is resolved against this folder and must stay inside it.
		/// </summary>
		public InstallManager(string newInstallFilesFolder)
		{
			installFilesFolder = newInstallFilesFolder;
		}

		public event EventHandler<SignatureVerificationEventArgs> VerifyingSignatures;		
		public event EventHandler<SignatureVerificationFailedEventArgs> SignatureVerificationFailed;		
		public event EventHandler<InstallCompleteEventArgs> InstallComplete;
		public event EventHandler<InstallErrorEventArgs> InstallError;

		private void OnInstallComplete(object sender, InstallCompleteEventArgs args)
		{
			if (InstallComplete != null)
			{ 
				InstallComplete(sender, args); 
			}
		}

		private void OnInstallError(object sender, InstallErrorEventArgs args)
		{
			if (InstallError != null)
			{ 
				InstallError(this, args); 
			}
		}

		public void StartInstall(UpdateManifest manifest, InstallationExecuter executer, bool verifyFileSignatures)
		{
			// Locking comes first, so if a file is missing or resolves outside the folder, the
			// exception reaches the caller before the executer or manifest is stored and before
			// any event fires.
			LockDownloadedFiles(installFilesFolder, manifest.DownloadJob, manifest.InstallationJob);			
			installationExecuter = executer;
			updateManifest = manifest;

			if (verifyFileSignatures)
			{				
				// Raised with false to mark that verification has started;
				// worker_RunWorkerCompleted raises it again with true.
				if (VerifyingSignatures != null) VerifyingSignatures(this, new SignatureVerificationEventArgs(false));
				var worker = new BackgroundWorker();
				worker.DoWork += new DoWorkEventHandler(worker_DoWork);
				worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
				// The file list is built on the calling thread and passed as the worker argument,
				// so the background work only reads it.
				worker.RunWorkerAsync(BuildFilesCollection());
			}
			else
			{
			 // Without verification, the executer starts at once on the calling thread.
			 installationExecuter.Install(updateManifest, installFilesFolder);
			}
		}

		/// <summary>
		/// Returns the download files plus the installer file when it is not already one of them,
		/// the same set LockDownloadedFiles locks. Items are stored as object so both job types fit
		/// in one list, and VerifyFileSignatures sorts them back by type.
		/// </summary>
		private List<object> BuildFilesCollection()
		{
			var files = updateManifest.DownloadJob.Files.Select(job => (object) job).ToList();
			if (!updateManifest.DownloadJob.ContainsInstallationJob(updateManifest.InstallationJob))
			{
				files.Add(updateManifest.InstallationJob);
			}
			return files;
		}

		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{			
			// Verification is reported as finished before the outcome is checked, whether it
			// passed or not.
			if (VerifyingSignatures != null) VerifyingSignatures(this, new SignatureVerificationEventArgs(true));
			// An exception thrown in worker_DoWork, such as a failed signature, arrives here as
			// e.Error; installation is then skipped and the failure event carries that exception.
			if (e.Error != null)
			{
				if (SignatureVerificationFailed != null) SignatureVerificationFailed(this, new SignatureVerificationFailedEventArgs(e.Error));
				return;
			}
			installationExecuter.Install(updateManifest, installFilesFolder);
		}

		private void worker_DoWork(object sender, DoWorkEventArgs e)
		{
			var files = e.Argument as List<object>;
			VerifyFileSignatures(files);
		}

		/// <summary>
		/// Attaches to a process that is already running; no files are locked and no signatures are
		/// checked on this path.
		/// </summary>
		public void ContinueInstallation(Process process, InstallationExecuter executer)
		{
			executer.ContinueInstallation(process);
		}

		/// <summary>
		/// Called by the executer when setup exits with code 0; the locks are released before
		/// listeners are told.
		/// </summary>
		public void InstallationComplete()
		{
			UnlockDownloadedFiles();
			OnInstallComplete(this, new InstallCompleteEventArgs());
		}

		/// <summary>
		/// Called by the executer with a nonzero exit code or a native error number, which becomes
		/// InstallErrorEventArgs.SetupExitCode.
		/// </summary>
		public void InstallationFail(int errorType)
		{
			UnlockDownloadedFiles();
			OnInstallError(this, new InstallErrorEventArgs(errorType));
		}

		private void LockDownloadedFiles(string newInstallFilesFolder, DownloadJob downloadJob, FileInstallationJob installationJob)
		{
			// Example: three download files and an installer not among them give an array of four,
			// with the installer at index 3; if the installer is among them, the array holds
			// three.
			var totalFiles = downloadJob.ContainsInstallationJob(installationJob) ?
				downloadJob.Files.Count : downloadJob.Files.Count + 1;
			lockedFiles = new FileStream[totalFiles];

			for (var i = 0; i < downloadJob.Files.Count; i++)
			{
				var job = downloadJob.Files[i];
				LockJobFile(i, newInstallFilesFolder, job);
			}

			if (!downloadJob.ContainsInstallationJob(installationJob))
			{
				LockJobFile(downloadJob.Files.Count, newInstallFilesFolder, installationJob);
			}
		}

		/// <summary>
		/// Resolves both paths to absolute form and checks, ignoring case, that the file path
		/// starts with the folder plus one separator. Example: folder C:\Upd with a\b.msi gives
		/// C:\Upd\a\b.msi and passes, while ..\x.exe gives C:\x.exe and fails. The added separator
		/// keeps C:\Upd2\x from matching C:\Upd, and an empty folder is treated as the current
		/// directory.
		/// </summary>
		private static bool IsInsideFolder(string folder, string fileName)
		{
			var fullPath = Path.GetFullPath(Path.Combine(folder, fileName));
			var basePath = Path.GetFullPath(folder.Length == 0 ? "." : folder);
			basePath = basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		private void LockJobFile(int index, string newInstallFilesFolder, DownloadJobFile downloadJob)
		{
			// A name that resolves outside the folder is rejected before any file is opened.
			if (!IsInsideFolder(newInstallFilesFolder, downloadJob.FileName))
			{
				throw new InstallManagerException("Error while locking downloaded files", downloadJob);
			}
			try
			{
				// FileShare.Read lets others read the file but blocks writing or deleting until
				// UnlockDownloadedFiles closes the stream.
				lockedFiles[index] = new FileStream(Path.Combine(newInstallFilesFolder, downloadJob.FileName),
											FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			catch (FileNotFoundException ex)
			{
				// Only missing-file and missing-folder errors are wrapped; other IO or access
				// errors propagate unchanged.
				throw new InstallManagerException("Error while locking downloaded files", ex, downloadJob);
			}
			catch (DirectoryNotFoundException ex)
			{
				throw new InstallManagerException("Error while locking downloaded files", ex, downloadJob);
			}
		}

		/// <summary>
		/// Same as the overload above, but for the installer file and with its own messages.
		/// </summary>
		private void LockJobFile(int index, string newInstallFilesFolder, FileInstallationJob installationJob)
		{
			if (!IsInsideFolder(newInstallFilesFolder, installationJob.FileName))
			{
				throw new InstallManagerException("Error while locking installation file", installationJob);
			}
			try
			{
				lockedFiles[index] = new FileStream(Path.Combine(newInstallFilesFolder, installationJob.FileName),
												FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			catch (FileNotFoundException ex)
			{
				throw new InstallManagerException("Error while locking installation file", ex, installationJob);
			}
			catch (DirectoryNotFoundException ex)
			{
				throw new InstallManagerException("Error while locking installation file", ex, installationJob);
			}
		}

		public void UnlockDownloadedFiles()
		{
			// Returns at once when nothing is locked, so repeated calls from the completion,
			// failure and verification paths do no harm.
			if (lockedFiles == null) return;
				
			foreach (var file in lockedFiles)
			{				
					// Slots that were never filled stay null, for example when locking stopped at
					// a failing file.
					if (file != null)
						file.Close();
			}

			lockedFiles = null;
		}

		/// <summary>
		/// Runs on the worker thread. The first file whose signature fails throws, which stops the
		/// loop and ends the worker with that exception.
		/// </summary>
		private void VerifyFileSignatures(IEnumerable<object> files)
		{
			foreach (var fileObj in files)
			{
				if (fileObj is DownloadJobFile)
				{
					var file = (DownloadJobFile) fileObj;
					// SignVerifier.Instance and the manifest's Algorithm are used for every file.
					VerifyFileSignature(SignVerifier.Instance, file, updateManifest.Algorithm);
					continue;
				}
				var installFile = fileObj as FileInstallationJob;
				if (fileObj != null)
				{
					VerifyFileSignature(SignVerifier.Instance, installFile, updateManifest.Algorithm);
				}
			}
		}

		private void VerifyFileSignature(SignVerifier signVerifier, DownloadJobFile file, string algorithm)
		{
			if (!signVerifier.VerifyFileSignature(Path.Combine(installFilesFolder, file.FileName), file.Sign, algorithm))
			{
				// The streams are closed before throwing because, after a verification error,
				// neither Install nor a completion or failure callback runs to close them.
				UnlockDownloadedFiles();
				throw new InstallManagerException("Verification of download file signature failed", file);
			}
		}

		private void VerifyFileSignature(SignVerifier signVerifier, FileInstallationJob file, string algorithm)
		{
			if (!signVerifier.VerifyFileSignature(Path.Combine(installFilesFolder, file.FileName), file.Sign, algorithm))
			{
				UnlockDownloadedFiles();
				throw new InstallManagerException("Verification of installation file signature failed", file);
			}
		}
	}
}
