/*
 * Contract to turn framed input bytes into output bytes, plus a Reset call.
 */
namespace CosmosTranslators
{
	public interface IDeframer
	{
		byte[] Deframe( byte[] Data ) ;

		void Reset() ;
	}
}
