/*
 * Exposes the process command-line arguments behind an interface exported as a singleton, so
 * consumers depend on the interface instead of Environment directly.
 */
using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

[Export(typeof(IEnvironmentWrapper), IsSingleton = true)]
internal class EnvironmentWrapper : IEnvironmentWrapper
{
    public string[] GetCommandLineArgs()
    {
        return Environment.GetCommandLineArgs();
    }
}

internal interface IEnvironmentWrapper
{
    string[] GetCommandLineArgs();
}
