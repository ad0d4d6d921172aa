using ConsentService.StandIn;
using Syrora.OneApp.Lib.InternalFramework.Location;
using Syrora.OneApp.Lib.User.Contracts.DataLocation;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels;

namespace OneApp.Modules.Tests;

public sealed partial class AccountJobTests
{
    /// <summary>The consent service starts the move (its first status) and reports it completed when next asked.</summary>
    [Fact]
    public async Task SignedInUsersDataLocationChangeEndsOnItsResult()
    {
        using var consentService = new ConsentServer(System.Net.IPAddress.Loopback);
        using var phone = ConsentHost(consentService);
        await Run(Assert.IsType<MyProfileViewModel>(phone.CurrentViewModel).SignInCommand);

        using var _ = phone.Resolve<IDataLocationFlow>().Start(new CountryEntity(new CountryCode("DE"), "Germany")).Subscribe();
        // Polls every 50 ms, up to 300 times (about 15 seconds); if the success page never
        // appears, the assert below fails on whatever view model is on top.
        for (var wait = 0; wait < 300 && phone.CurrentViewModel is not ChangeDataLocationSucceedViewModel; wait++)
            await Task.Delay(50);

        Assert.IsType<ChangeDataLocationSucceedViewModel>(phone.CurrentViewModel);
    }
}
