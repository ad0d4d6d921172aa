/*
 * Plays side-recognition beeps on the instrument detected at the uninitialized execution context's
 * port, using the command's volume. It returns a new command that echoes that volume. A semaphore
 * with one slot serialises calls on the same processor instance, so two beep sequences never run
 * at the same time. Dispose releases the semaphore.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class SideRecognitionBeepsChipCommandProcessor : ControlChipCommandProcessor, IDisposable
    {
        private readonly SemaphoreSlim semaphoreSlim = new(1);
        public override Type ChipCommandType { get; } = typeof(SideRecognitionBeepsChipCommand);

        internal override async Task<ChipCommand> ProcessCommandAsync(
            CommandProcessorParamsControl commandParams,
            ChipCommand chipCommand)
        {
            // The "as" cast gives null for any other command type, and command.Volume then throws
            // NullReferenceException.
            var command = chipCommand as SideRecognitionBeepsChipCommand;
            await semaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                // The instrument is looked up in the session's detected instruments using the port
                // of this execution context as the key.
                await commandParams.ExecutionContextUninitialized.PlaySideRecognitionBeepsAsync(
                    commandParams.SessionData.DetectedInstruments[commandParams.ExecutionContextUninitialized.Port],command.Volume).ConfigureAwait(false);
            }
            finally
            {
                // Releasing in finally means a failed playback does not leave the semaphore held,
                // which would block every later call.
                semaphoreSlim.Release();
            }

            return CreateResultCommand(command);
        }

        private static ChipCommand CreateResultCommand(SideRecognitionBeepsChipCommand command)
        {
            return new SideRecognitionBeepsChipCommand
            {
                Volume = command.Volume
            };
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                semaphoreSlim?.Dispose();
            }
        }
    }
}
