/*
 * Adapts the library's versions provider to the Phoenix IHalVersionsProvider. The Phoenix
 * participant is mapped to the library participant and the library provider is queried. A non-null
 * answer is mapped back to the Phoenix HalRemotingVersions.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using Syrora.MpHal.HardwareAbstractionInterfaces;

    using Galmeria.Phoenix.Composition;

    [Export(typeof(IHalVersionsProvider), IsSingleton = false)]
    public class HalVersionInfoProviderWrapper : IHalVersionsProvider
    {
        private readonly Syrora.MpHal.HardwareAbstractionInterfaces.IHalVersionsProvider halVersionsProvider;

        [ImportingConstructor]
        public HalVersionInfoProviderWrapper(
            Syrora.MpHal.HardwareAbstractionInterfaces.IHalVersionsProvider halVersionsProvider)
        {
            this.halVersionsProvider = halVersionsProvider;
        }

        public HalRemotingVersions GetVersions(
            Participant current)
        {
            // ToHalType yields null for any participant other than Hcp or EndUser. For those,
            // .Value throws InvalidOperationException before the library is called.
            var versions = this.halVersionsProvider.GetVersions(current.ToHalType().Value);
            // A null answer from the library is passed on as null rather than converted.
            if (versions is null)
            {
                return null;
            }

            return versions.ToPhoenixType();
        }
    }
}
