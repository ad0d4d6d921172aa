/*
 * Fluent builder of DetectCommand arrays; each Add returns the builder for chaining, and a shared
 * int token ties AddParameter calls to an AddCommand.
 */
using System;

namespace Syrora.MpHal.HIConnectionManager
{
    public interface IDetectCommandBuilder
    {
        IDetectCommandBuilder AddCommand(String name, int commandToken);
        IDetectCommandBuilder AddParameter(int commandToken, String name, Object value);
        DetectCommand[] Build();
    }
}
