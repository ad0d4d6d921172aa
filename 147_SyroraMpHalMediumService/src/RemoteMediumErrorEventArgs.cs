/*
 * Carries a remote medium's name and ErrorId for the RemoteMediumError event; both are set once in
 * the constructor.
 */
using System;

namespace Syrora.MpHal.MediumService
{
    public class RemoteMediumErrorEventArgs : EventArgs
    {
        public RemoteMediumErrorEventArgs(string name, ErrorId errorId)
        {
            Name = name;
            ErrorId = errorId;
        }

        public string Name { get; }

        public ErrorId ErrorId { get; }
    }
}
