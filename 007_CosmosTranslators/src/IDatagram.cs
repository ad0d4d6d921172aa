/*
 * Contract for a datagram that reports its own validity and text form.
 */
namespace CosmosTranslators
{
	public interface IDatagram
	{
		bool IsValid() ;

		string ToString() ;
	}
}
