/*
 * Disposable facade over a medium that opens with a property map and closes asynchronously. It
 * exchanges bytes or reads identification on a named port for a given read size. It can update
 * properties, detect programming devices with a cancellation token, and return version pairs, and
 * it reports IsOpen and SupportsHighSpeed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.HiPro
{
	public interface IHiproMediumFacade : IDisposable
	{
		bool IsOpen { get; }

		void OpenMedium(IReadOnlyDictionary<string, MediumProperty> mediumProperties);
		Task CloseMediumAsync();

		bool SupportsHighSpeed { get; }

		void MediumNeedsInitialization();
		void UpdateMediumProperties(IReadOnlyDictionary<string, MediumProperty> currentProperties, params MediumProperty[] newProperties);
		Task<byte[]> SendReceiveAsync(string port, byte[] writeData, int readSize);
		Task<byte[]> ReadIdentificationAsync(string port, int readSize);
		ICollection<IDictionary<string, string>> DetectProgrammingDevice(IReadOnlyDictionary<string, MediumProperty> mediumProperties, CancellationToken cancellationToken);
		IDictionary<string, string> GetVersion();
	}
}
