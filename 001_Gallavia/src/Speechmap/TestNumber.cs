/*
 * Read-only key and title pair set by the internal constructor. ToString returns the title, so
 * formatting the object as text shows the title rather than the key.
 */
using System;

namespace Gallavia.Speechmap
{
    class TestNumber : ITestNumber
    {
        override public String ToString()
        {
            return _title;
        }

        public string key
        {
            get
            {
                return _key;
            }
        }

        public string title
        {
            get
            {
                return _title;
            }
        }

        internal TestNumber(String key, String title)
        {
            _key = key;
            _title = title;
        }

        string _key;
        string _title;

    }
}
