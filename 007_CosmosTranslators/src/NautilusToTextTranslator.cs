
/*
 * Holds one NautilusProtocol reference, read and replaced directly through the Protocol property.
 */
namespace CosmosTranslators
{
	public class NautilusToTextTranslator
	{
		private NautilusProtocol CurrentProtocol ;

		public NautilusProtocol Protocol
		{
			get { return CurrentProtocol ; }
			set { CurrentProtocol = value ; }
		}
	}
}
