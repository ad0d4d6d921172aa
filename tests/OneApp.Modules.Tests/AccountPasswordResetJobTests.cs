using Syrora.OneApp.Module.Authentication.Core.Flows.SendEmail.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Navigation;

namespace OneApp.Modules.Tests;

public sealed partial class AccountJobTests
{
    /// <summary>
    /// "Forgot password" (the sign-in's reset request starts the create-account flow in reset mode, as the profile does):
    /// the mail typed into the page goes to the identity provider's account service, which sends the reset mail.
    /// </summary>
    [Fact]
    public async Task PasswordResetOpensTheCheckEmailPage()
    {
        using var host = new AppHost();
        host.Cloud.AddAccount("user@example.invalid");
        host.Cloud.SetCapability("Identity", $"{{\"client_id\":\"oneapp-client\",\"tenant_name\":\"tenant.example\",\"onecustomer_api_endpoint_base\":\"{host.Cloud.AccountServiceEndpoint}\",\"external_redirects\":{{\"password_reset\":\"https://reset.example/done\"}}}}");
        Compose(host);
        host.StartServices();

        host.Resolve<ICreateAccountFlow>().Start(new CreateAccountNavigationParameter(string.Empty, CheckEmailType.Reset));
        var sendEmail = Assert.IsType<SendEmailViewModel>(host.CurrentViewModel);
        AppHost.OnMainThread(() => sendEmail.Email.Value = "user@example.invalid");
        await Run(sendEmail.ContinueCommand);

        Assert.Equal(new[] { "user@example.invalid" }, host.Cloud.ResetMails);
        Assert.IsType<CheckEmailViewModel>(host.CurrentViewModel);
    }
}
