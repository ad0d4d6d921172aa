/*
 * Module type with no members of its own, deriving from AutoRegisteringModule.
 */
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Localization
{
    public class LocalizationModule : AutoRegisteringModule
    { }
}
