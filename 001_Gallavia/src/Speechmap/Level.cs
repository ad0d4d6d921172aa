/*
 * Mutable key-and-title pair used in a Stimulus level list. ToString returns the title, so text
 * formatting shows it rather than the key, and the internal constructor limits creation to this
 * assembly.
 */
using System;

namespace Gallavia.Speechmap
{
    class Level : ILevel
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

            set
            {
                _key = value;
            }
        }

        public string title
        {
            get
            {
                return _title;
            }

            set
            {
                _title = value;
            }
        }

        internal Level(String key, String title)
        {
            _key = key;
            _title = title;
        }

        string _key;
        string _title;
    }
}
