/*
 * Exposes the ConnectionStateChanged event with ConnectionStateChangedEventArgs.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor
{
	public interface IConnectionStateObserver
	{
		event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;
	}
}
