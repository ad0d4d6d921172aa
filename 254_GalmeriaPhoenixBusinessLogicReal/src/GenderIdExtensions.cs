using Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine;

/// <summary>
/// The client's gender as the native rationale library takes it.
/// </summary>
internal static class GenderIdExtensions
{
    internal static RationaleEngine.Native.GenderId ToNative(this BusinessLogic.GenderId gender)
    {
        if (gender == BusinessLogic.GenderId.Male)
        {
            return RationaleEngine.Native.GenderId.Male;
        }

        return gender == BusinessLogic.GenderId.Female ? RationaleEngine.Native.GenderId.Female : RationaleEngine.Native.GenderId.Unknown;
    }
}
