/*
 * Drives the Noah proxy console process over a named pipe from the application's side. The test
 * connects as a module, reads the patient and saves a fitting action. It then reads the actions,
 * the action's public data and the session, disconnects and expects the process to exit.
 * ApplicationEnd extends ImcProxyServer to send commands and to collect the Noah event
 * notifications the proxy pushes back.
 */
using Galmeria.Phoenix.ModuleApi;
using Galmeria.Phoenix.Office.NamedPipeImcProxy;
using Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;
using Microsoft.Extensions.Logging.Abstractions;

namespace Noah.Tests;

public class NoahProxyConsoleTests
{
    /// <summary>The application end of the pipe, sending module-API commands as 297 does.</summary>
    private sealed class ApplicationEnd() : ImcProxyServer(NullLogger.Instance, TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(2))
    {
        public List<NoahNotificationEventArgsDto> Events { get; } = new();

        /// <summary>
        /// Wraps a command type and its arguments into a CommandDto, using an empty dictionary when
        /// no arguments are given.
        /// </summary>
        public Task<T> Call<T>(CommandType type, Dictionary<string, object> arguments = null) =>
            ClientCallThatReturnsObject<T>(new CommandDto { Command = type, Arguments = arguments ?? new Dictionary<string, object>() });

        /// <summary>
        /// Only NoahEvent is handled here: the event is stored under a lock and answered with the
        /// command's id. ContinueRunning keeps the server processing; every other command goes to
        /// the base class.
        /// </summary>
        public override Task<ProcessDataResult> ProcessResponse(CommandDto command)
        {
            if (command.Command != CommandType.NoahEvent) return base.ProcessResponse(command);
            lock (Events) Events.Add((NoahNotificationEventArgsDto)command.Data);
            npc.Respond(null, command.Id);
            return Task.FromResult(ProcessDataResult.ContinueRunning);
        }
    }

    [Fact]
    public async Task NoahProxyConsoleServesPatientSessionAndSavedFittingFromNoah()
    {
        var pipeName = "Phoenix.NoahProxy.Console.test" + Environment.ProcessId;
        using var process = ProxyProcess.Start("NoahProxy", "Phoenix.NoahProxy.Console.exe", pipeName);
        try
        {
            using var app = new ApplicationEnd();
            app.Start(pipeName, true);

            await app.Call<object>(CommandType.Connect, new() { ["moduleId"] = 5 });
            var patient = await app.Call<IPatient>(CommandType.GetCurrentPatient);
            var newAction = new NewActionDto
            {
                ActionGroup = DateTime.Now,
                DataType = new DataTypeDto { Code = 4, Format = 500, FormatExt = 1 },
                Description = "Fitting",
                PublicData = new byte[] { 1, 2, 3 },
                PrivateData = new byte[] { 9 },
                ReferencedActions = Array.Empty<int>(),
            };
            // The SaveAction result is read as long and narrowed to int to compare with action
            // ids.
            var actionId = (int)await app.Call<long>(CommandType.SaveAction, new() { ["action"] = newAction });
            var actions = await app.Call<IReadOnlyList<ActionDto>>(CommandType.GetActions);
            var publicData = await app.Call<byte[]>(CommandType.ActionGetPublicData, new() { ["actionId"] = actionId });
            var session = await app.Call<SessionDto>(CommandType.GetCurrentSession);

            Assert.True(patient.Id > 0);
            var saved = Assert.Single(actions, a => a.Id == actionId);
            Assert.Equal("Fitting", saved.Description);
            Assert.Equal(500, saved.DataType.Format);
            Assert.Equal(new byte[] { 1, 2, 3 }, publicData);
            Assert.Contains(session.Actions, a => a.Id == actionId);

            Assert.True(await app.Disconnect());
            Assert.True(process.WaitForExit(20000));
            // Events are checked after disconnecting, so any notification sent during the session
            // counts.
            Assert.Contains(app.Events, e => e.NotificationType == NoahNotificationType.ActionAdded && e.ActionId == actionId);
        }
        finally
        {
            if (!process.HasExited) process.Kill();
        }
    }
}
