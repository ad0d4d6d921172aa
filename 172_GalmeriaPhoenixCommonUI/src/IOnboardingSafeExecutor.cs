/*
 * Executes a caller-supplied action through the executor.
 */
using System;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IOnboardingSafeExecutor
    {
        void Execute(Action action);
    }
}
