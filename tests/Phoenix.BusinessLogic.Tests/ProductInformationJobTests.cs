using System.Reflection;
using DryIoc;
using Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider;
using Galmeria.Phoenix.BusinessLogic.Office;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class ProductInformationJobTests
{
    private const string ServerAddress = "http://127.0.0.1:5392/evteno/";

    /// <summary>The application layer's parts the office reports to (its callback, 170, over the application core, 168).</summary>
    private static readonly string[] Application = { "Galmeria.Phoenix.Application.BusinessTierFacade", "Galmeria.Phoenix.Application.ApplicationCore" };

    [Fact]
    public void ProductInformationIsPostedToTheServerTheSettingsFileNames()
    {
        // The settings file the provider reads beside the program names the (stand-in) server on loopback and the Noah server
        // (the Noah host stand-in runs on this machine).
        var directory = Path.GetDirectoryName(typeof(IEvtenoDataProvider).Assembly.Location)!;
        File.WriteAllText(Path.Combine(directory, "EvtenoDataProviderConfig.xml"),
            $"<EvtenoConfiguration><EvtenoServerAddress>{ServerAddress}</EvtenoServerAddress><NoahServerName>{Environment.MachineName}</NoahServerName>" +
            "<CertHash /><CertValidation>True</CertValidation></EvtenoConfiguration>");
        using var server = new EvtenoServer.StandIn.EvtenoServer(ServerAddress);

        // The program as Noah starts a fitting module: with the module API argument on its command line (the host's part).
        var commandLine = typeof(Environment).GetField("s_commandLineArgs", BindingFlags.NonPublic | BindingFlags.Static)!;
        var ownCommandLine = commandLine.GetValue(null);
        commandLine.SetValue(null, new[] { Environment.ProcessPath, "-NoahModuleAPI:Module=1" });
        try
        {
            using var container = ExportComposition.Compose(model => ProductModels.Describe(model, new(), new()),
                services => services.AddSingleton<Prism.Events.IEventAggregator>(new Prism.Events.EventAggregator()));
            Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration.RegisterExports(container, Application.Select(Assembly.Load));

            // The office connected as the start connects it (OfficeSetup.InitializeOffice): to the office the launcher names,
            // here Noah (the Noah host stand-in behind the Noah proxy console), with the patient Noah has open.
            var office = container.Resolve<IOfficeSystemManager>();
            var connection = office.Connect(new OfficeConnectionParameters
            {
                ApplicationGuid = Guid.NewGuid().ToString(), UserName = "Fitter", ModuleId = 1, Provider = office.GetOfficeSummary().Launcher, ConnectionString = string.Empty,
            });
            var client = container.Resolve<IOfficeClientManager>().LoadClientSummaryWithoutSessionInfo(connection, 0, 1).Single().ClientId;

            var info = container.Resolve<IEvtenoDataProvider>().SendData("session-1", client.ToString(), null);
            office.Disconnect(connection);

            Assert.Equal(EvtenoStatus.DataSentToEvtenoServer, info.EvtenoStatus);
            // The Noah server's machine and the Noah user, as the Noah host (stand-in) reports them.
            Assert.Contains(server.Received, body => body.Contains($"\"ServerName\":\"{Environment.MachineName}\"") && body.Contains($"\"UserName\":\"{Environment.UserName}\""));
        }
        finally
        {
            commandLine.SetValue(null, ownCommandLine);
        }
    }
}
