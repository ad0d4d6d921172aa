/*
 * Runs the manifest's installer file as a separate process and watches for it to exit. Exit code 0
 * is reported to the client as completion and any other code as failure. Start errors either throw
 * InstallManagerException or are reported as failures, depending on the native error code.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.InstallationManager
{

	public class WindowsInstallerInstallationExecuter : InstallationExecuter
	{
		public WindowsInstallerInstallationExecuter(IInstallationExecuterClient client) : base(client)	{}

		public override void Install(UpdateManifest manifest, string installationFolder)
		{
			var setupFile = Path.Combine(installationFolder, manifest.InstallationJob.FileName);
			try
			{				                 
				// EnableRaisingEvents must be set, or Exited is never raised and the client is
				// never called back.
				var installProcess = new Process()
					{
					    StartInfo =
					    {
					        FileName = setupFile
					    },
					    EnableRaisingEvents = true
					};

			    installProcess.Exited += installProcess_Exited;
                // Arguments are set before Start because the process reads them only when it
                // launches.
                installProcess.StartInfo.Arguments = "-MediaType=Updater";
				installProcess.Start();
			}
			catch (InvalidOperationException ex)
			{
				// Files are unlocked here because a start error means no exit callback will run to
				// release them.
				InstallationExecuterClient.UnlockDownloadedFiles();
				throw new InstallManagerException(ex.Message, manifest.InstallationJob);
			}
			catch (Win32Exception ex)
			{
				InstallationExecuterClient.UnlockDownloadedFiles();
				var errorMessage = new StringBuilder("Installation file error.");

				// Codes 2 and 5 become exceptions for the caller; any other code is reported
				// through InstallationFail without throwing.
				switch (ex.NativeErrorCode)
				{
					case 2:
						errorMessage.Append(" File not found. ErrorCode: 2");
						throw new InstallManagerException(errorMessage.ToString(), ex, manifest.InstallationJob);					
					case 5:
						errorMessage.Append(" Access denied. ErrorCode: 5");
						throw new InstallManagerException(errorMessage.ToString(), ex, manifest.InstallationJob);							
					default:
						InstallationExecuterClient.InstallationFail(ex.NativeErrorCode);
					 return;
				}				
			}
		}

	    /// <summary>
	    /// Used when the setup process was started elsewhere; it only subscribes to that process's
	    /// exit, using the same handler as Install.
	    /// </summary>
	    public override void ContinueInstallation(Process process)
		{
			process.EnableRaisingEvents = true;
			process.Exited += installProcess_Exited;
		}

		private void installProcess_Exited(object sender, EventArgs e)
		{
			try
			{
				var installProcess = sender as Process;
				// The handler unsubscribes itself so that one exit is reported once; Dispose runs
				// in the finally block even if the client callback throws.
				installProcess.Exited -= installProcess_Exited;
				if (installProcess.ExitCode == 0)
				{
					InstallationExecuterClient.InstallationComplete();
					return;
				}
				InstallationExecuterClient.InstallationFail(installProcess.ExitCode);
			}
			finally
			{
				Dispose();
			}

		}
	}
}
