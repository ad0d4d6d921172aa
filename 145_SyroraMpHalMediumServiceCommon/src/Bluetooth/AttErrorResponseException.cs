using System;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	/// <summary>
	/// The peer answered a GATT request with an ATT error response; the code is the ATT error code
	/// (GATT Attribute Error Code spec. v2.0 section 3.4.1).
	/// </summary>
	public class AttErrorResponseException : Exception
	{
		public AttErrorResponseException(string message, byte attErrorCode, Exception innerException = null)
			: base(message, innerException)
		{
			AttErrorCode = attErrorCode;
		}

		public byte AttErrorCode { get; }
	}
}
