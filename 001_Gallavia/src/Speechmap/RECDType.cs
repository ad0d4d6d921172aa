/*
 * Named RECD type with a mutable key and title. RECD writes the key after "-<side>recdtype", and
 * the key "wrecd" selects the wide curve there. ToString returns the title.
 */
namespace Gallavia.Speechmap
{
    class RECDType : IRECDType
    {
        public override string ToString()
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

        internal RECDType(string key, string title)
        {
            _key = key;
            _title = title;
        }


        string _key;
        string _title;

    }
}
