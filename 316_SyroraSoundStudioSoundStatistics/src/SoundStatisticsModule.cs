/*
 * Declares an empty module type whose behaviour comes entirely from
 * Registration.AutoRegisteringModule.
 */
namespace Syrora.SoundStudio.SoundStatistics
{
    public sealed class SoundStatisticsModule : Registration.AutoRegisteringModule
    {
    }
}
