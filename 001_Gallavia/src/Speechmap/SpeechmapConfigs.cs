/*
 * Bundles the mode, side and test-number lists given to the internal constructor and exposes each
 * through a getter-only property.
 */
using System.Net.Sockets;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace Gallavia.Speechmap
{
    internal class SpeechmapConfigs : ISpeechmapConfigs
    {
        List<IMode> _modes;
        public List<IMode> modes { get { return _modes; } }

        List<ISide> _sides;
        public List<ISide> sides { get { return _sides; } }

        List<ITestNumber> _testnumbers;
        public List<ITestNumber> testnumbers { get { return _testnumbers; } }

        /// <summary>
        /// The lists are stored by reference without checks, so a null argument reads back as null,
        /// and changes made through the caller's list or a property show in both.
        /// </summary>
        internal SpeechmapConfigs
        (
            List<IMode> modes,
            List<ISide> sides,
            List<ITestNumber> testnumbers
        )
        {
            _modes = modes;
            _sides = sides;
            _testnumbers = testnumbers;
        }
    }
}
