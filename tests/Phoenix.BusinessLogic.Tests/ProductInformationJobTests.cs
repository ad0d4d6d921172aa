using Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider;
using Galmeria.Phoenix.BusinessLogic.Office;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class ProductInformationJobTests
{
    private const string ServerAddress = "http://127.0.0.1:5392/evteno/";

    [Fact]
    public void ProductInformationIsPostedToTheServerTheSettingsFileNames()
    {
        // The settings file the provider reads beside the program names the (stand-in) server on loopback.
        var directory = Path.GetDirectoryName(typeof(IEvtenoDataProvider).Assembly.Location)!;
        File.WriteAllText(Path.Combine(directory, "EvtenoDataProviderConfig.xml"),
            $"<EvtenoConfiguration><EvtenoServerAddress>{ServerAddress}</EvtenoServerAddress><NoahServerName>NOAHSERVER</NoahServerName>" +
            "<CertHash /><CertValidation>True</CertValidation></EvtenoConfiguration>");
        using var server = new EvtenoServer.StandIn.EvtenoServer(ServerAddress);
        var connection = new OfficeConnectionKey { ConnectionData = "noah", ModuleId = 1 };
        var client = new OfficeClientId { Id = "42", ConnectionKey = connection };
        using var provider = ExportComposition.Compose(
            services =>
            {
                services.AddSingleton(OutsideHost<IOfficeSystemManager>.Create(new()
                {
                    ["GetOfficeSummary"] = _ => new OfficeSummary { Launcher = OfficeId.Noah3 },
                    ["GetOfficeServerMachineSummary"] = _ => new OfficeServerMachineSummary { Name = "NOAHSERVER" },
                }));
                services.AddSingleton(OutsideHost<IOfficeClientManager>.Create(new()
                {
                    ["LoadClientSummary"] = _ => new OfficeClientSummary { ClientId = client, ClientNumber = "C-0042", FirstName = "Ann", LastName = "Lee" },
                }));
                services.AddSingleton(OutsideHost<IOfficeUserManager>.Create(new()
                {
                    ["GetActiveUser"] = _ => null,
                }));
            });

        var info = provider.GetRequiredService<IEvtenoDataProvider>().SendData("session-1", client.ToString(), null);

        Assert.Equal(EvtenoStatus.DataSentToEvtenoServer, info.EvtenoStatus);
        Assert.Contains(server.Received, body => body.Contains("\"PatientNo\":\"C-0042\"") && body.Contains("\"ServerName\":\"NOAHSERVER\""));
    }
}
