/*
 * Read and write results. OK is 0, and the rest name failure causes.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro
{
	public enum HiProReadWriteStatusCode
	{
		OK = 0,
		TimeoutWaitingForSCL = 1,
		DataMishmatch = 2,
		AckNoBitReceived = 3
	}
}
