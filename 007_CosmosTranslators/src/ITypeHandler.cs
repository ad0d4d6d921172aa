
/*
 * Contract that gives a named type's size and renders or converts its value bytes.
 */
namespace CosmosTranslators
{
	public interface ITypeHandler
	{
		int SizeOf( string TypeName ) ;

		string ToString( string TypeName, string View, byte[] ValueBytes ) ;

		bool ToUint32( byte[] ValueBytes, out uint Value ) ;
	}
}
