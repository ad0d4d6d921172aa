/*
 * Disposable fitting service that reads status, version, core dump info, core dumps by id and the
 * Hiid. It exchanges raw bytes through SendReceiveAsync with a read length, resets authentication,
 * and raises StatusChanged.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public interface IFittingService : IDisposable
	{
		event EventHandler<StatusInformationEventArgs> StatusChanged;

		Task<StatusInformation> GetStatusInformationAsync();
		Task<VersionInformation> GetVersionInformationAsync();
		Task<CoreDumpInfo> GetCoreDumpInfoAsync();
		Task<CoreDump[]> GetCoreDumpDataAsync(params int[] coreDumpIds);
		Task<byte[]> ReadHiidAsync();
		Task<byte[]> SendReceiveAsync(byte[] data, int readLength);
		void ResetAuthentication();
	}
}
