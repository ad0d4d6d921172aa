/*
 * Times string ids against Timeout. TryRemove returns the elapsed time and a timeout flag through
 * out parameters.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Android.Device
{
	public interface ISimpleTimer
	{
		TimeSpan Timeout { get; }

		void Add(string id);
		bool TryRemove(string id, out TimeSpan elapsedTime, out bool hasTimeout);
	}
}
