/*
 * Read-only key and title for a venting choice. Fitting writes the key after "-leftventing" or
 * "-rightventing", and ToString returns the title.
 */
using System;

namespace Gallavia.Speechmap
{
    class Venting : IVenting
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

        internal Venting(String key, String title)
        {
            _key = key;
            _title = title;
        }

        string _key;
        string _title;
    }
}
