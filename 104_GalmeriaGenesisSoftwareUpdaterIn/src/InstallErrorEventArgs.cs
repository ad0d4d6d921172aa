/*
 * Event data for a failed installation, holding the setup exit code or native error number that
 * the executer reported.
 */
using System;

namespace Galmeria.Genesis.SoftwareUpdater.InstallationManager
{
	public class InstallErrorEventArgs : EventArgs
	{
		private int setupExitCode;

		public InstallErrorEventArgs(int newSetupExitCode)
		{
			setupExitCode = newSetupExitCode;
		}

		public int SetupExitCode
		{
			get
			{
				return setupExitCode;
			}
			set
			{
				setupExitCode = value;
			}
		}
	}
}
