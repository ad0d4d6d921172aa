/*
 * Contract for one parameterless, synchronous initialization entry point.
 */
using System.Diagnostics.CodeAnalysis;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts;

public interface IHalInitializer
{
    void Initialize();
}
