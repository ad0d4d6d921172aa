/*
 * Checks that fitting default preferences set for one session through the preference manager are
 * written into that session's stored HCP preferences, and come back with the fitting rationales
 * that the brand's system variability model offers. The composition writes the three
 * FSVM.FittingRationale variants into the configuration database and replaces the event broker
 * with a recording one. Session "session-p" is created and committed before any preference call,
 * so the manager's calls have a session in storage to read and write.
 */
using System.Xml.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.PreferenceManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig;

namespace Phoenix.BusinessLogic.Tests;

public class PreferencesJobTests
{
    [Fact]
    public void HcpFittingPreferencesAreStoredInTheSessionAndOfferedWithTheAvailableRationales()
    {
        using var provider = ExportComposition.Compose(
            model => ProductModels.Describe(model, new Dictionary<string, object>(), new Dictionary<string, string[]>
            {
                ["FSVM.FittingRationale"] = new[] { "FVM.FittingRationale.NALNL2", "FVM.FittingRationale.DSL50aPaed", "FVM.FittingRationale.DSL50aAdult" },
            }),
            services => services.AddSingleton<Galmeria.Phoenix.BusinessLogic.EventBroker.IFittingEngineEventBroker>(new ClientJobTests.RecordingEventBroker()));
        var storage = provider.GetRequiredService<ISessionStorage>();
        // TryGetOrCreateSessionForWrite returns false when it gives no transaction. Disposing the
        // transaction after Commit ends the write.
        Assert.True(storage.TryGetOrCreateSessionForWrite("session-p", out var transaction));
        using (transaction)
        {
            transaction.Commit();
        }

        var preferences = provider.GetRequiredService<IPreferenceManager>();
        preferences.SetFittingDefaultPreferences("session-p", new PreferenceData
        {
            DefaultLanguage = "Japanese",
            DefaultRationaleSet = new RationaleSet { AdultDefaultRationale = "FVM.FittingRationale.NALNL2", ChildDefaultRationale = "FVM.FittingRationale.DSL50aPaed" },
        });

        var stored = preferences.GetFittingDefaultPreferences("session-p");
        Assert.Equal("Japanese", stored.DefaultLanguage);
        // Reads the session straight from storage rather than through the manager, so this shows
        // the child rationale was written into the session itself.
        Assert.Equal("FVM.FittingRationale.DSL50aPaed", storage.GetSessionForRead("session-p").HcpPreferences.ChildDefaultRationale);
        Assert.Contains("FVM.FittingRationale.DSL50aPaed", stored.DefaultRationaleSet.ChildAvailableRationales);
        // The stored ABR corrections' frequency list does not hold 125.
        Assert.DoesNotContain(125d, stored.ABRCorrections.Frequencies);
    }
}
