/*
 * Pairs a key with a title, both fixed at construction and readable through properties. ToString
 * returns the title, so anything that formats the object as text shows the title rather than the
 * key.
 */
using Gallavia.FittingSystem;
using System;

namespace Gallavia.FittingSystem
{
    internal class MaxTMSPL : IMaxTMSPL
    {
        private String _key = null;
        private String _title = null;

        public override String ToString()
        {
            return _title;
        }

        public String key
        {
            get { return _key; }
        }

        public String title
        {
            get { return _title; }
        }

        internal MaxTMSPL(string key, string title)
        {
            _key = key;
            _title = title;
        }
    }
}
