using System;
using System.Net;
using System.Threading.Tasks;
using Gallavia.EquipmentServer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gallavia.Tests
{
    /// <summary>
    /// The simulated equipment on the address of the GALLAVIA_EQUIPMENT_ADDRESS setting
    /// (127.0.0.1 when unset), listing its services on HTTP port 80 as the scanner expects.
    /// </summary>
    public sealed class EquipmentFixture : IDisposable
    {
        public const string DeviceVersion = "3.3.21962";

        public EquipmentFixture()
        {
            Address = IPAddress.Parse(Environment.GetEnvironmentVariable("GALLAVIA_EQUIPMENT_ADDRESS") ?? "127.0.0.1");
            Server = new EquipmentServer.EquipmentServer(Address, 0, 80, "vf2", DeviceVersion);
            Server.Start();
        }

        public IPAddress Address { get; }

        public EquipmentServer.EquipmentServer Server { get; }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    internal static class Wait
    {
        /// <summary>
        /// Subscribes, starts the request and waits for the event's value.
        /// </summary>
        public static T For<T>(Action<EventHandler<T>> subscribe, Func<bool> start, int seconds = 30, Func<string> errors = null)
        {
            var answer = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            subscribe((sender, value) => answer.TrySetResult(value));
            Assert.True(start());
            Assert.True(answer.Task.Wait(TimeSpan.FromSeconds(seconds)), "no answer from " + typeof(T).Name + " event " + errors?.Invoke());
            return answer.Task.Result;
        }
    }
}
