using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using OneApp.Start;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

// The app started as its host starts it, on a fresh stand-in phone (first launch), with no screen.
var phone = args.Length > 0 ? args[0] : Directory.CreateTempSubdirectory("oneapp-phone-").FullName;
using var start = new AppStart(phone);
await start.StartAsync();
var page = await start.WaitForFirstPageAsync(TimeSpan.FromSeconds(60));
Console.WriteLine($"Phone: {phone}");
Console.WriteLine($"First page: {page.GetType().FullName}");
Console.WriteLine($"View model: {page.BindingContext?.GetType().FullName ?? "(none)"}");

// The HAL and its session manager, started by the App: the session opens on the instrument's medium once the app's
// start services have opened the database.
var state = (ISessionStateTracker)start.MauiApp.Services.GetService(typeof(ISessionStateTracker));
var sessionId = await state.Select(s => s.SessionId).FirstAsync(id => !string.IsNullOrEmpty(id)).ToTask()
    .WaitAsync(TimeSpan.FromSeconds(15)).ContinueWith(t => t.IsCompletedSuccessfully ? t.Result : null);
Console.WriteLine($"HAL session manager: {start.SessionManager.CurrentSessionMode?.GetType().Name}, session {sessionId ?? "not open"}");
