/*
 * Holds a register name, its region and the value it links to.
 */
namespace Syrora.MpHal.EffectsTransformationEngine;
internal class RegisterDefinition
{
    public string Name
    { get; set; }

    public string Region
    { get; set; }

    public string Link
    { get; set; }
}
