using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Syrora.MpHal.HIConnectionManager;
namespace DeviceLayer.Managers.Tests;
public class DebugTests
{
    sealed class FileProv : ILoggerProvider, Microsoft.Extensions.Logging.ILogger
    {
        public Microsoft.Extensions.Logging.ILogger CreateLogger(string categoryName) => this;
        public void Dispose() { }
        public IDisposable BeginScope<TState>(TState state) => null;
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        { lock (this) File.AppendAllText("/tmp/h4b/log.txt", logLevel + " " + formatter(state, exception) + " " + exception + "\n"); }
    }
    [Fact]
    public async Task Dbg()
    {
        File.Delete("/tmp/h4b/log.txt");
        var host = new Host(s => s.AddSingleton<ILoggerFactory>(LoggerFactory.Create(b => b.AddProvider(new FileProv()).SetMinimumLevel(LogLevel.Trace))));
        var connectionManager = host.Get<IHIConnectionManager>();
        var log = new List<string>();
        connectionManager.InstrumentDetected += (_, e) => log.Add("detected " + e.Instrument);
        connectionManager.DetectError += (_, e) => log.Add("error " + e.ErrorId + " " + e.InfoMessage);
        connectionManager.DetectStateChanged += (_, e) => log.Add("state " + e.DetectState);
        connectionManager.CreateSession("session", new SessionInfo { ApplicationId = 1 });
        await connectionManager.AssignMediumAsync("session", "Name=Wired;SerialNo=7");
        try { await connectionManager.DetectAsync("session"); } catch (Exception e) { log.Add("EX " + e); }
        File.WriteAllLines("/tmp/h4b/dbg.txt", log);
    }
}
