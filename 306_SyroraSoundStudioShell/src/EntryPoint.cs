/*
 * Starts the program on an STA thread and passes the command-line arguments to
 * AppInstanceManager.Run.
 */
using System;

namespace Syrora.SoundStudio.Shell
{
    public static class EntryPoint
    {

        [STAThread]
        // application entry point
        public static void Main(string[] args)
        {
            var instanceManager = new AppInstanceManager();
            instanceManager.Run(args);
        }
    }
}
