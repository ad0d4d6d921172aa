/*
 * Holds the list of sides supplied at construction and exposes it through the sides property;
 * ProbeGUIDE fills it with left and right.
 */
using Gallavia.Exceptions;
using Gallavia.Speechmap;
using System.Collections.Generic;

namespace Gallavia.ProbeGUIDE
{
    internal class Configs : IConfigs
    {
        private List<ISide> _sides = null;
        private List<ITestNumber> _testnumbers = null;

        public List<ISide> sides
        {
            get { return _sides; }
        }

        internal Configs(List<ISide> sides)
        {
            _sides = sides;
        }
    }
}
