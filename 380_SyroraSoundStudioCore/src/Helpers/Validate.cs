using System;

namespace Syrora.SoundStudio.Helpers
{
    /// <summary>
    /// Argument checks.
    /// </summary>
    public static class Validate
    {
        public static void ArgumentIsNotNull(object argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }
    }
}
