/*
 * Event data carrying the exception that ended signature verification, as caught by the worker.
 */
using System;

namespace Galmeria.Genesis.SoftwareUpdater.InstallationManager
{
	public class SignatureVerificationFailedEventArgs : EventArgs
	{
		public Exception Error { get; private set; }

		public SignatureVerificationFailedEventArgs(Exception error)
		{
			Error = error;
		}		
	}
}
