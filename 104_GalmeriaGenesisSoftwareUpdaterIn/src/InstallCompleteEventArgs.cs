/*
 * Event data with no content, raised when an installation finishes successfully.
 */
using System;

namespace Galmeria.Genesis.SoftwareUpdater.InstallationManager
{
	public class InstallCompleteEventArgs : EventArgs
	{
		public InstallCompleteEventArgs()
		{
		}
	}
}
