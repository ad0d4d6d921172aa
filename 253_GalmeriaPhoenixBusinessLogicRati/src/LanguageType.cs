/*
 * Language category with NonTonal as zero, hence the enum's default value.
 */
namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

public enum LanguageType
{
    NonTonal = 0,
    Tonal=1
}
