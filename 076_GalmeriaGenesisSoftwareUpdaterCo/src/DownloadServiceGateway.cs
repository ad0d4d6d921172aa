/*
 * Relays download outcomes to subscribers: DownloadingComplete and DownloadManagerError each raise
 * their matching event, and as a MarshalByRefObject the gateway is reached by reference from other
 * application domains.
 */
using System;

#pragma warning disable 1591

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	[Serializable]
	public class DownloadServiceGateway : MarshalByRefObject
	{
		public event EventHandler<DownloadCompleteEventArgs> DownloadIsComplete;
		private void OnDownloadIsComplete(DownloadCompleteEventArgs args)
		{
			// Sender is null, so handlers must read the job from args.
			DownloadIsComplete?.Invoke(null, args);
		}

		public event EventHandler<DownloadErrorEventArgs> DownloadingError;
		private void OnDownloadError(DownloadErrorEventArgs args)
		{
			DownloadingError?.Invoke(null, args);
		}

		public void DownloadingComplete(DownloadCompleteEventArgs args)
		{
			OnDownloadIsComplete(args);
		}

		public void DownloadManagerError(DownloadErrorEventArgs args)
		{
			OnDownloadError(args);
		}

		/// <summary>
		/// prevent the expiration of the service object.
		/// </summary>
		[System.Security.SecurityCritical]
		public override Object InitializeLifetimeService()
		{
			// Null means the lease never expires.
			return null;
		}
	}
}
