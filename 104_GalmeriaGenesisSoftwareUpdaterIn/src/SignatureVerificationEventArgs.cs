/*
 * Event data telling whether signature verification is starting (false) or has finished (true).
 */
using System;

namespace Galmeria.Genesis.SoftwareUpdater.InstallationManager
{
	public class SignatureVerificationEventArgs : EventArgs
	{
		public bool VerificationDone { get; private set; }
		public SignatureVerificationEventArgs(bool done)
		{
			VerificationDone = done;
		}
	}
}
