/*
 * Empty module class whose behaviour comes entirely from its AutoRegisteringModule base.
 */
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Logic
{
    public class LogicModule : AutoRegisteringModule
    {
    }
}
