/*
 * Named binaural option with a mutable key and title. Fitting writes the key of its IBinaural
 * after "-binaural", while ToString returns the title, so formatting the object as text shows the
 * title.
 */
namespace Gallavia.Speechmap
{
    class Binaural : IBinaural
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

        internal Binaural(string key, string title)
        {
            _key = key;
            _title = title;
        }


        string _key;
        string _title;

    }
}
