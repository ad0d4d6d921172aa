/*
 * Contract to accept raw bytes through Receive, produce text through Translate, and Reset.
 */
namespace CosmosTranslators
{
	public interface ITranslator
	{
		bool Receive( byte[] Data ) ;

		string Translate() ;

		void Reset() ;
	}
}
