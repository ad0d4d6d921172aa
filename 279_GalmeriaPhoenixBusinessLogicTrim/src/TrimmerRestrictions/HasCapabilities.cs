/*
 * Six rules for matching capabilities across sides; AnyCapability is the default value zero.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
	public enum HasCapabilities
	{
		AnyCapability,
		AnyCapabilityOnAnySide,
		AllCapabilitiesOnAnySide,
		AllCapabilitiesOnBothSides,
		AllCapabilitiesOnOneSide,
		NoCapabilityOnOneSide
	}
}
