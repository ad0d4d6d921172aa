using System;

namespace Gallavia.FittingSystem
{
    /// <summary>
    /// A simple class intended for queueing command to be send via the ConnectionManagers
    /// threads SEND handler.
    /// </summary>
    class Command
    {
        /// <summary>
        /// The id is fixed at construction so a queued send can be matched to its request later.
        /// </summary>
        int _id;
        /// <summary>
        /// This is the exact text to transmit. It is stored as given, without checks.
        /// </summary>
        String _sendString;

        /// <summary>
        /// Constructor for the command class.
        /// </summary>
        internal Command(int id, String sendString)
        {
            _id = id;
            _sendString = sendString;
        }

        /// <summary>
        /// Command's ID
        /// </summary>
        internal int ID { get { return _id; } }
        /// <summary>
        /// Command's send string
        /// </summary>
        internal String SendString { get { return _sendString; } }

    }
}
