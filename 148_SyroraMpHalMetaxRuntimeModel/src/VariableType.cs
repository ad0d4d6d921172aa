/*
 * Classifies a variable as other, control vector, region or content.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    public enum VariableType
    {
        Other = 0,
        ControlVector = 1,
        Region = 2,
        Content = 3
    }
}
