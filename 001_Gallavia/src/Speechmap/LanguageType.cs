/*
 * Named language option with a mutable key and title. Prescription writes the key after
 * "-languagetype", and ToString returns the title. Only this assembly can construct one because
 * the constructor is internal.
 */
namespace Gallavia.Speechmap
{
    class LanguageType : ILanguageType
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

        internal LanguageType(string key, string title)
        {
            _key = key;
            _title = title;
        }


        string _key;
        string _title;

    }
}
