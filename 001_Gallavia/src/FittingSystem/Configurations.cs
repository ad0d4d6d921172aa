/*
 * Holds a list of IMaxTMSPL entries given at construction and returns that same list instance
 * through a read-only property.
 */
using Gallavia.Exceptions;
using System.Collections.Generic;

namespace Gallavia.FittingSystem
{
    internal class Configurations : IConfigurations
    {
        private List<IMaxTMSPL> _maxtmspl = null;

        public List<IMaxTMSPL> maxtmspl
        {
            get { return _maxtmspl; }
        }

        internal Configurations(List<IMaxTMSPL> maxtmspl)
        {
            _maxtmspl = maxtmspl;
        }
    }
}
