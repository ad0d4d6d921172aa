/*
 * Named transducer option with a mutable key and title. Fitting writes the key after
 * "-transducer", and ToString returns the title. The constructor is internal to this assembly.
 */
namespace Gallavia.Speechmap
{
    class Transducer : ITransducer
    {
        override public string ToString()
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

        internal Transducer(string key, string title)
        {
            _key = key;
            _title = title;
        }


        string _key;
        string _title;
    }
}
