/*
 * Extends IBLEMaster with asynchronous pause and resume of scanning.
 */
namespace Galmeria.Cosmos
{
    public interface IBLEMaster2 : IBLEMaster
    {
        System.Threading.Tasks.Task PauseScanning();

        System.Threading.Tasks.Task ResumeScanning();
    }
}
