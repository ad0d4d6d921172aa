/*
 * Read-only key and title for an ear. Assessment matches the key against "left" and "right", and
 * Audiometry and RECD use it as the prefix of their flags, as in "-lefthl".
 */
using System;

namespace Gallavia.Speechmap
{
    class Side : ISide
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

        internal Side(String key, String title)
        {
            _key = key;
            _title = title;
        }

        string _key;
        string _title;
    }
}
