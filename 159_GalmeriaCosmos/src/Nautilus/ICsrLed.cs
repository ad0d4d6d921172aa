/*
 * Declares one LED configuration call that returns a bool and a status byte.
 */
namespace Galmeria.Cosmos.Nautilus

{
	public interface ICsrLed
	{
		bool CsrLedLedConfigure(byte Led, byte Key, byte Value, out byte Status);
	}

}
