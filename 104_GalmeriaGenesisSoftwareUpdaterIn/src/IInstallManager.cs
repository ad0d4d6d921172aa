/*
 * Contract for running an update installation: StartInstall takes a manifest, an executer and a
 * flag for signature checks, and ContinueInstallation hooks into a process that is already
 * running. The four events report verification progress, verification failure, completion and
 * errors.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.InstallationManager
{
	public interface IInstallManager
	{		
		event EventHandler<SignatureVerificationEventArgs> VerifyingSignatures;		
		event EventHandler<SignatureVerificationFailedEventArgs> SignatureVerificationFailed;		
		event EventHandler<InstallCompleteEventArgs> InstallComplete;
		event EventHandler<InstallErrorEventArgs> InstallError;	

		void StartInstall(UpdateManifest manifest, InstallationExecuter executer, bool verifyFileSignatures);
		void ContinueInstallation(Process process, InstallationExecuter executer);
	}
}
