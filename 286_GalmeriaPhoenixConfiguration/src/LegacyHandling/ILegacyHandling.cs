/*
 * Declares a mapping from five unsigned hardware values to a LegacyInstrument.
 */
namespace Galmeria.Phoenix.Configuration.LegacyHandling
{
	public interface ILegacyHandling
	{
		LegacyInstrument GetInstrumentFromHardwareValues(uint manufacturer, uint familyIdB0, uint familyIdB1, uint style, uint options);
	}
}
