/*
 * Callbacks an installation executer uses to report its outcome and release file locks.
 */
namespace Galmeria.Genesis.SoftwareUpdater.InstallationManager
{

	public interface IInstallationExecuterClient
	{
		void InstallationComplete();
		void InstallationFail(int errorType);
		void UnlockDownloadedFiles();
	}
}
