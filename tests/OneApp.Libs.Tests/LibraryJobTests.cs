/*
 * Runs library services on an AppHost without the HAL: the no-internet message following the
 * network state, log export to an encrypted package, the encrypted key-value store, core dump
 * upload with retries, consent and data location for a signed-out user, and log points written as
 * analytics events. Each test builds its own host and, where a service reads cloud capabilities,
 * sets them before StartServices.
 */
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.AppLogExport;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.Networking.Contracts.CoreDumps;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.User.Contracts.DataLocation;

namespace OneApp.Libs.Tests;

public sealed class LibraryJobTests
{
    [Fact]
    public void AppMessagingCenterShowsAndClearsTheNoInternetMessage()
    {
        using var host = new AppHost();
        var messagingCenter = host.Resolve<IAppMessagingCenter>();
        ((IAppStartService)messagingCenter).Start();

        // After Start, network changes show at once in AllMessages: None adds the message,
        // Internet removes it.
        MauiPlatformStandIn.PhonePlatform.Network.NetworkAccess = Microsoft.Maui.Networking.NetworkAccess.None;
        Assert.Contains(messagingCenter.AllMessages.Items, m => m is NetworkDisconnectedMessage);

        MauiPlatformStandIn.PhonePlatform.Network.NetworkAccess = Microsoft.Maui.Networking.NetworkAccess.Internet;
        Assert.DoesNotContain(messagingCenter.AllMessages.Items, m => m is NetworkDisconnectedMessage);
    }

    [Fact]
    public void NoInternetMessageStaysHiddenForAPhoneBackOnlineBeforeTheStart()
    {
        using var host = new AppHost();
        // The phone goes offline and back online before Start, so at Start the network is up and
        // no message is added.
        MauiPlatformStandIn.PhonePlatform.Network.NetworkAccess = Microsoft.Maui.Networking.NetworkAccess.None;
        var messagingCenter = host.Resolve<IAppMessagingCenter>();

        MauiPlatformStandIn.PhonePlatform.Network.NetworkAccess = Microsoft.Maui.Networking.NetworkAccess.Internet;
        ((IAppStartService)messagingCenter).Start();

        Assert.DoesNotContain(messagingCenter.AllMessages.Items, m => m is NetworkDisconnectedMessage);
    }

    [Fact]
    public async Task LogsGoToFileAndExportAsEncryptedPackage()
    {
        using var host = new AppHost();
        using var rsa = RSA.Create(2048);
        // Only the public modulus is published as the export's encryption key; the private half
        // stays here to decrypt the password.
        var modulus = Convert.ToBase64String(rsa.ExportParameters(false).Modulus!);
        host.Cloud.SetCapability("OneApp", "{\"consumer_emails\":{\"encryption_public_key\":{\"key\":\"" + modulus + "\"}}}");
        host.StartServices();
        host.Resolve<IAppLoggerConfigurator>().EnsureLoggerConfigured();
        // Taken before the log line so that the export window, from start for one minute, covers
        // it.
        var start = DateTime.Now;

        host.Resolve<IAppLogger<LibraryJobTests>>().Information("Hearing aids paired: {Count}", 2);
        // Flushes the buffered log events to the file before the export reads it.
        Serilog.Log.CloseAndFlush();

        var packagePath = await host.Resolve<ILogsPackageExporter>()
            .ExportLogPackage(new LogExportRequest(start, TimeSpan.FromMinutes(1), "logs.zip", Encrypted: true));

        Assert.NotNull(packagePath);
        using var package = new ZipFile(packagePath);
        var encryptedPassword = ReadEntry(package, "Password.txt");
        // Password.txt holds the inner archive's password as base64 RSA ciphertext with OAEP SHA-1
        // padding; decrypting it with the private key gives the password.
        var password = Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(encryptedPassword), RSAEncryptionPadding.OaepSHA1));
        // The inner archive is copied to a file under the host root so that it can be opened as a
        // ZipFile from a path.
        var innerZipPath = Path.Combine(host.Root, "inner.zip");
        using (var inner = package.GetInputStream(package.GetEntry("AppLogs.zip")))
        using (var file = File.Create(innerZipPath))
            inner.CopyTo(file);
        using var logs = new ZipFile(innerZipPath) { Password = password };
        // Single also checks that the inner archive holds exactly one log file.
        var logText = ReadEntry(logs, logs.Cast<ZipEntry>().Single().Name);
        Assert.Contains("Hearing aids paired: 2", logText);
    }

    [Fact]
    public async Task KeyValueStorageKeepsValuesInTheEncryptedDatabase()
    {
        using var host = new AppHost();
        host.StartServices();
        var repository = host.Resolve<IRepository<JsonStoreable<string>>>();
        var id = Guid.NewGuid();

        // The stored value is a JSON string, quotes included.
        await repository.InsertAsync(new JsonStoreable<string>(id, "\"left and right\""));

        Assert.Equal("\"left and right\"", (await repository.GetAsync(id)).SerializedData);
        var databaseFile = Directory.GetFiles(host.Root, "oneapp.sqlite", SearchOption.AllDirectories).Single();
        // The plain text is absent from the database file's bytes, which shows the value is stored
        // encrypted.
        Assert.DoesNotContain("left and right", Encoding.UTF8.GetString(File.ReadAllBytes(databaseFile)));
    }

    [Fact]
    public async Task CoreDumpsAreSentToTheCloudEndpointFromTheConfigurationWithRetries()
    {
        using var host = new AppHost();
        // The upload takes its endpoint and subscription key from this capability.
        host.Cloud.SetCapability("CoreDumpLogging",
            "{\"api\":{\"endpoint\":\"" + host.Cloud.CoreDumpEndpoint + "\",\"Ocp-Apim-Subscription-Key\":\"" + AppHost.CoreDumpSubscriptionKey + "\"}}");
        var dumps = new CoreDumpsDto(new Version(1, 0), "SN-1", new Version(2, 3, 4), 7, "{}", DateTimeOffset.UtcNow,
            new[] { new CoreDumpItem(5, "blob-5"), new CoreDumpItem(6, "blob-6") });
        host.StartServices();
        // The core dump service is made unavailable for 1 before the upload, so the upload
        // succeeds only through a retry; the expected count of 3 requests includes that one.
        host.Cloud.MakeCoreDumpServiceUnavailableFor(1);

        var results = await host.Resolve<ICoreDumpsService>().UploadCoreDumpsAsync(new[] { dumps });

        Assert.True(results.Single().IsSuccess);
        Assert.Equal(new long[] { 5, 6 }, host.Cloud.StoredCoreDumpIds("SN-1"));
        Assert.Equal(3, host.Cloud.CoreDumpRequestCount);
    }

    [Fact]
    public async Task SignedOutUserKeepsAnonymousConsentAndGetsThePredictedDataLocation()
    {
        using var host = new AppHost();
        host.Cloud.SetCapability("Identity", "{\"client_id\":\"oneapp-client\",\"tenant_name\":\"tenant.example\",\"aad_instance\":\"https://login.example/\",\"policies\":{\"sign_in\":\"B2C_1_signin\"},\"fallback_country\":\"DE\"}");
        host.Cloud.SetCapability("DataLocation", "{\"countries\":[{\"code\":\"DE\",\"name\":\"Germany\"},{\"code\":\"GB\",\"name\":\"United Kingdom\"}]}");
        host.StartServices();
        var consents = host.Resolve<IConsentDefinitionProvider>();
        var consentStorage = host.Resolve<IConsentStorage>();

        // Consent is granted while no user is signed in.
        await consentStorage.GrantAsync(consents.AnonymousDataConsent);

        Assert.False(await host.Resolve<ITokenProvider>().IsUserLoggedInAsync());
        Assert.Equal(ConsentStatus.Granted, await consentStorage.IsGrantedAsync(consents.AnonymousDataConsent));
        // The predicted residency is expected to be GB, not the fallback country DE given in the
        // Identity capability.
        Assert.Equal("GB", (await host.Resolve<IPredictedDataResidencyProvider>().GetPredictedResidencyAsync()).Code.CodeIsoAlpha2);
    }

    private static string ReadEntry(ZipFile zip, string name)
    {
        // Reads the whole named entry as text.
        using var reader = new StreamReader(zip.GetInputStream(zip.GetEntry(name)));
        return reader.ReadToEnd();
    }

    [Fact]
    public async Task LogPointsAreRecordedAsAnalyticsEvents()
    {
        using var host = new AppHost();
        host.StartServices();
        host.Resolve<Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI.IUIEventLogger>().LogThemeEvent(
            Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI.Models.AppThemeType.Dark,
            Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI.Models.OsThemeType.Light,
            Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI.Models.ThemeEventTriggerSource.AppStart);
        string recorded = null;
        // Polls up to 100 times, 100 ms apart, about 10 s in all, for a file under the host root
        // whose path contains "Analytics" and whose text holds the theme event's name.
        for (var i = 0; i < 100 && recorded == null; i++)
        {
            await Task.Delay(100);
            recorded = Directory.GetFiles(host.Root, "*", SearchOption.AllDirectories)
                .Where(f => f.Contains("Analytics"))
                .Select(File.ReadAllText)
                .FirstOrDefault(text => text.Contains("Syrora.OneApp.Theme"));
        }
        Assert.NotNull(recorded);
    }
}
