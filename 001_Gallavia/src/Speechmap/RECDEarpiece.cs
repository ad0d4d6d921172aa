/*
 * Named earpiece option with a mutable key and title. RECD writes the key after
 * "-<side>recdearpiece", while ToString returns the title, so text formatting shows the title
 * instead.
 */
namespace Gallavia.Speechmap
{
    class RECDEarpiece : IRECDEarpiece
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

        internal RECDEarpiece(string key, string title)
        {
            _key = key;
            _title = title;
        }


        string _key;
        string _title;

    }
}
