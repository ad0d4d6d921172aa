/*
 * Describes a list of named diagnostics tests. Each test runs on a BackgroundWorker and writes to
 * a TextWriter, and a test with RequiresUserConfirm set takes the user's answer through
 * UserConfirm.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Galmeria.Cosmos
{
    public interface IDiagnosticsTest
    {
        string Name { get; }
        void UserConfirm(bool value);
        void Run(BackgroundWorker context, DoWorkEventArgs eventArgs, TextWriter output);
        bool RequiresUserConfirm { get; }
    }

    public interface IDeveloperDiagnostics
    {
        IList<IDiagnosticsTest> Tests { get; }
    }
}
