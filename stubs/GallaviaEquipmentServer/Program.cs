// Stand-in for the measurement equipment's network server: starts the simulated equipment on the given address until Enter is pressed.
using System;
using System.Globalization;
using System.Net;

namespace Gallavia.EquipmentServer
{
    public static class Program
    {
        /// <summary>
        /// Options: --address A (default 127.0.0.1), --port P (command port, default 8040),
        /// --http-port H (service list, default 80), --model vf1|vf2 (default vf2), --version V (the
        /// version the equipment reports; default the simulator's own).
        /// </summary>
        public static int Main(string[] args)
        {
            string Option(string name, string fallback)
            {
                var i = Array.IndexOf(args, name);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
            }

            var address = IPAddress.Parse(Option("--address", "127.0.0.1"));
            var port = int.Parse(Option("--port", "8040"), CultureInfo.InvariantCulture);
            var httpPort = int.Parse(Option("--http-port", "80"), CultureInfo.InvariantCulture);

            using (var server = new EquipmentServer(address, port, httpPort, Option("--model", "vf2"), Option("--version", null)))
            {
                server.Start();
                Console.WriteLine("Simulated equipment at {0}: services on http port {1}, commands on port {2}. Press Enter to stop.", address, httpPort, server.CommandPort);
                Console.ReadLine();
            }

            return 0;
        }
    }
}
